using System.Drawing;
using System.Text;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// A line across the whole plot area at one Y value. As a plot it asks for a Y axis that holds
	/// the value (a transparent line keeps a value, e.g. the origin, in view).
	/// </summary>
	public class HorizontalLine2D : BasePlot2D
	{
		public HorizontalLine2D(double ordinateValue, Color color)
		{
			OrdinateValue = ordinateValue;
			Pen = new Pen(color);
			ShowInLegend = false;
		}

		public HorizontalLine2D(double ordinateValue, Pen pen)
		{
			OrdinateValue = ordinateValue;
			Pen = pen;
			ShowInLegend = false;
		}

		public double OrdinateValue { get; set; }

		public Pen Pen { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			float y = yAxis.WorldToPhysical(OrdinateValue, false).Y;
			float x1 = xAxis.PhysicalMin.X;
			float x2 = xAxis.PhysicalMax.X;
			Utils.DrawLine(g, Pen, x1, y, x2, y);
			_boundingBox = Rectangle.FromLTRB((int)System.Math.Min(x1, x2), (int)y, (int)System.Math.Max(x1, x2) + 1, (int)y + 1);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			int y = (startEnd.Top + startEnd.Bottom) / 2;
			Utils.DrawLine(g, Pen, startEnd.Left, y, startEnd.Right, y);
		}

		public override Axis SuggestXAxis()
		{
			return null;
		}

		public override Axis SuggestYAxis()
		{
			return new LinearAxis(OrdinateValue, OrdinateValue);
		}
	}

	/// <summary>
	/// A line across the whole plot area at one X value; as a plot it asks for an X axis that
	/// holds the value.
	/// </summary>
	public class VerticalLine2D : BasePlot2D
	{
		public VerticalLine2D(double abscissaValue, Color color)
		{
			AbscissaValue = abscissaValue;
			Pen = new Pen(color);
			ShowInLegend = false;
		}

		public double AbscissaValue { get; set; }

		public Pen Pen { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			float x = xAxis.WorldToPhysical(AbscissaValue, false).X;
			float y1 = yAxis.PhysicalMin.Y;
			float y2 = yAxis.PhysicalMax.Y;
			Utils.DrawLine(g, Pen, x, y1, x, y2);
			_boundingBox = Rectangle.FromLTRB((int)x, (int)System.Math.Min(y1, y2), (int)x + 1, (int)System.Math.Max(y1, y2) + 1);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			int x = (startEnd.Left + startEnd.Right) / 2;
			Utils.DrawLine(g, Pen, x, startEnd.Top, x, startEnd.Bottom);
		}

		public override Axis SuggestXAxis()
		{
			return new LinearAxis(AbscissaValue, AbscissaValue);
		}

		public override Axis SuggestYAxis()
		{
			return null;
		}
	}
}

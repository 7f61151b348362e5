/*
 * Draws series of 3D points, given as separate X, Y and Z lists, as lines, markers or both. The
 * base class wraps the lists in a new SequenceAdapter3D for every query and splits the transformed
 * points into unbroken runs. DrawLines and DrawMarkers also return the pixel area they cover.
 * LinePlot3D, PointPlot3D and CombiPlot3D call one or both and keep that area as their bounding
 * box. Projections onto the box faces are drawn with a pen made translucent by the given alpha.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// Base of the 3D plots of X, Y and Z value lists.
	/// </summary>
	public abstract class BaseSequencePlot3D : ControlOnNPlot, IPlot3D
	{
		protected Rectangle _boundingBox = Rectangle.Empty;

		public IList<double> XData { get; set; }

		public IList<double> YData { get; set; }

		public IList<double> ZData { get; set; }

		public bool ShowInLegend { get; set; } = true;

		public string Label { get; set; } = string.Empty;

		public Rectangle BoundingBox
		{
			get { return _boundingBox; }
		}

		/// <summary>
		/// The faded colour of a projection onto a face of the plot box.
		/// </summary>
		public static Color GetProjectionColor(Color color)
		{
			// The alpha is fixed at 80 out of 255, independent of the projectionAlphaValue the
			// draw methods receive.
			return Color.FromArgb(80, color);
		}

		public SequenceAdapter3D GetSequenceAdapter()
		{
			// A fresh adapter on each call, so axis suggestions, data export and drawing all read
			// the current lists.
			return new SequenceAdapter3D(XData, YData, ZData);
		}

		public Axis SuggestXAxis()
		{
			return GetSequenceAdapter().SuggestXAxis();
		}

		public Axis SuggestYAxis()
		{
			return GetSequenceAdapter().SuggestYAxis();
		}

		public Axis SuggestZAxis()
		{
			return GetSequenceAdapter().SuggestZAxis();
		}

		public void WriteData(StringBuilder sb, RectangleD3D region, bool onlyInRegion)
		{
			sb.Append("Label: ");
			sb.Append(Label);
			sb.Append("\r\n");
			GetSequenceAdapter().WriteData(sb, region, onlyInRegion);
		}

		public abstract void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd);

		public abstract Rectangle Draw(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue);

		/// <summary>
		/// Lines only (no markers).
		/// </summary>
		public virtual Rectangle DrawFast(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			// Always gray lines, whatever pen or marker a subclass holds.
			Pen pen = new Pen(Color.Gray);
			return DrawLines(graphics, transformation, axisProjectionType, projectionAlphaValue, pen);
		}

		/// <summary>
		/// The pixels of the points, runs broken at points that cannot be placed.
		/// </summary>
		protected List<Point[]> Runs(ITransform3D transformation, AxisProjectionType axisProjectionType)
		{
			var runs = new List<Point[]>();
			var run = new List<Point>();
			SequenceAdapter3D data = GetSequenceAdapter();
			int n = data.Count;
			for (int i = 0; i < n; ++i)
			{
				PointD3D w = data[i];
				// NaN points get the int.MinValue sentinel, and a transformation that returns
				// int.MinValue for X breaks the run the same way.
				Point p = PointD3D.IsNaN(w) ? new Point(int.MinValue, int.MinValue) : transformation.WorldToPhysical2D(w, axisProjectionType);
				if (p.X == int.MinValue)
				{
					// Worked: points p0, p1, a NaN point and p3 give the runs [p0, p1] and [p3].
					if (run.Count > 0) runs.Add(run.ToArray());
					run.Clear();
					continue;
				}
				run.Add(p);
			}
			if (run.Count > 0)
				runs.Add(run.ToArray());
			return runs;
		}

		protected static Pen ProjectionPen(Pen pen, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			if (axisProjectionType == AxisProjectionType.None)
				return pen;
			return new Pen(Color.FromArgb(projectionAlphaValue, pen.Color), pen.Width);
		}

		protected Rectangle DrawLines(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue, Pen pen)
		{
			Pen p = ProjectionPen(pen, axisProjectionType, projectionAlphaValue);
			Rectangle box = Rectangle.Empty;
			foreach (Point[] run in Runs(transformation, axisProjectionType))
			{
				// A one-point run draws no line but still adds its pixel to the box.
				if (run.Length > 1)
				{
					// Overflow from DrawLines is rethrown as GraphicsOverflowException with the
					// original as inner exception.
					try { g.DrawLines(p, run); }
					catch (OverflowException ex) { throw new GraphicsOverflowException("Coordinates exceed the drawing range", ex); }
				}
				foreach (Point pt in run)
				{
					var r = new Rectangle(pt.X, pt.Y, 1, 1);
					// The box is the union of 1×1 rectangles at the run's pixels, not of the pen's
					// full width.
					box = box.IsEmpty ? r : Rectangle.Union(box, r);
				}
			}
			return box;
		}

		protected Rectangle DrawMarkers(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue, Marker marker, int rate)
		{
			Rectangle box = Rectangle.Empty;
			// The marker's pen is swapped for a translucent one only while drawing projections and
			// is restored in finally, even if drawing throws.
			Pen old = marker.Pen;
			if (axisProjectionType != AxisProjectionType.None)
				marker.Pen = ProjectionPen(old, axisProjectionType, projectionAlphaValue);
			try
			{
				SequenceAdapter3D data = GetSequenceAdapter();
				int n = data.Count;
				// A rate of 0 or below acts as 1; rate 3 visits points 0, 3, 6, and a skipped NaN
				// point still counts in that stepping.
				for (int i = 0; i < n; i += Math.Max(1, rate))
				{
					PointD3D w = data[i];
					if (PointD3D.IsNaN(w))
						continue;
					Point p = transformation.WorldToPhysical2D(w, axisProjectionType);
					if (p.X == int.MinValue)
						continue;
					Rectangle r = marker.Draw(g, p);
					box = box.IsEmpty ? r : Rectangle.Union(box, r);
				}
			}
			finally
			{
				marker.Pen = old;
			}
			return box;
		}
	}

	/// <summary>
	/// The points joined by straight lines.
	/// </summary>
	public class LinePlot3D : BaseSequencePlot3D
	{
		public Pen Pen { get; set; } = new Pen(Color.Black);

		public override Rectangle Draw(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			_boundingBox = DrawLines(graphics, transformation, axisProjectionType, projectionAlphaValue, Pen);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			// The legend sample is a horizontal line through the middle of the given rectangle.
			int y = (startEnd.Top + startEnd.Bottom) / 2;
			Utils.DrawLine(g, Pen, startEnd.Left, y, startEnd.Right, y);
		}
	}

	/// <summary>
	/// A marker at each point.
	/// </summary>
	public class PointPlot3D : BaseSequencePlot3D
	{
		public Marker Marker { get; set; } = new Marker();

		public override Rectangle Draw(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			_boundingBox = DrawMarkers(graphics, transformation, axisProjectionType, projectionAlphaValue, Marker, 1);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			Marker.Draw(g, new Point((startEnd.Left + startEnd.Right) / 2, (startEnd.Top + startEnd.Bottom) / 2));
		}
	}

	/// <summary>
	/// The points joined by lines, with a marker on every DatapointVsMarkerRate-th point.
	/// </summary>
	public class CombiPlot3D : BaseSequencePlot3D
	{
		public CombiPlot3D(Marker marker)
		{
			Marker = marker;
		}

		public Marker Marker { get; set; }

		public Pen Pen { get; set; } = new Pen(Color.Black);

		/// <summary>
		/// Colour of the markers.
		/// </summary>
		public Color Color
		{
			// Colour is read from and written to Marker, so a null Marker throws
			// NullReferenceException.
			get { return Marker.Color; }
			set { Marker.Color = value; }
		}

		public int DatapointVsMarkerRate { get; set; } = 1;

		public override Rectangle Draw(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			Rectangle lines = DrawLines(graphics, transformation, axisProjectionType, projectionAlphaValue, Pen);
			Rectangle markers = DrawMarkers(graphics, transformation, axisProjectionType, projectionAlphaValue, Marker, DatapointVsMarkerRate);
			// An empty side is skipped, since Rectangle.Union with an empty rectangle at 0,0 would
			// stretch the box to the origin.
			_boundingBox = lines.IsEmpty ? markers : markers.IsEmpty ? lines : Rectangle.Union(lines, markers);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			int y = (startEnd.Top + startEnd.Bottom) / 2;
			Utils.DrawLine(g, Pen, startEnd.Left, y, startEnd.Right, y);
			Marker.Draw(g, new Point((startEnd.Left + startEnd.Right) / 2, y));
		}
	}
}

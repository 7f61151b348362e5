/*
 * Draws straight 3D plot lines that run across the whole range of one axis at fixed coordinates on
 * the other two. The base class asks each subclass for the two world end points, projects both to
 * the page, draws the segment and keeps its pixel box. Each subclass also suggests zero-width axes
 * at its two fixed coordinates, so those values fall inside the plot range. Ends reads the axis
 * range on every draw, so a line always spans the axes as they are when drawn.
 */
using System.Drawing;
using System.Text;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// A line through the whole plot box along one axis, at fixed values of the other two. As a
	/// plot it asks for axes that hold those values (a transparent line keeps the origin in view).
	/// </summary>
	public abstract class AxisLine3D : ControlOnNPlot, IPlot3D
	{
		protected AxisLine3D(Color color)
		{
			Pen = new Pen(color);
		}

		/// <summary>
		/// Page box of the last Draw. It is empty before the first draw and after a draw whose ends
		/// could not be projected.
		/// </summary>
		protected Rectangle _boundingBox = Rectangle.Empty;

		public Pen Pen { get; set; }

		public bool ShowInLegend { get; set; }

		public string Label { get; set; } = string.Empty;

		public Rectangle BoundingBox
		{
			get { return _boundingBox; }
		}

		/// <summary>
		/// The two world ends of the line, given the current axes.
		/// </summary>
		protected abstract void Ends(ITransform3D t, out PointD3D start, out PointD3D end);

		public Rectangle Draw(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			PointD3D a, b;
			// The span comes from the transform passed to this call, so after a rescale the next
			// draw stretches the line to the new range.
			Ends(transformation, out a, out b);
			Point p1 = transformation.WorldToPhysical2D(a, axisProjectionType);
			Point p2 = transformation.WorldToPhysical2D(b, axisProjectionType);
			// An end whose X comes back as int.MinValue counts as not projectable. The whole line
			// is skipped and the stored box is cleared.
			if (p1.X == int.MinValue || p2.X == int.MinValue)
				return _boundingBox = Rectangle.Empty;
			Pen pen = Pen;
			// Projections use a new pen whose alpha is the pen's own alpha scaled by
			// projectionAlphaValue/255, keeping width and colour. For example, alpha 200 with
			// projection value 128 gives 200*128/255 = 100 in integer arithmetic.
			if (axisProjectionType != AxisProjectionType.None)
				pen = new Pen(Color.FromArgb(projectionAlphaValue * Pen.Color.A / 255, Pen.Color), Pen.Width);
			Utils.DrawLine(graphics, pen, p1, p2);
			// One pixel is added to the right and bottom so a flat segment still has nonzero size.
			// For example, p1 (10,5) and p2 (40,5) give a box from (10,5) to (41,6).
			_boundingBox = Rectangle.FromLTRB(System.Math.Min(p1.X, p2.X), System.Math.Min(p1.Y, p2.Y), System.Math.Max(p1.X, p2.X) + 1, System.Math.Max(p1.Y, p2.Y) + 1);
			return _boundingBox;
		}

		public Rectangle DrawFast(System.Drawing.Graphics graphics, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			// There is no cheaper path; the fast draw is the full draw.
			return Draw(graphics, transformation, axisProjectionType, projectionAlphaValue);
		}

		public void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			// The legend sample is a horizontal line through the middle of the box, always drawn
			// with the unfaded pen.
			int y = (startEnd.Top + startEnd.Bottom) / 2;
			Utils.DrawLine(g, Pen, startEnd.Left, y, startEnd.Right, y);
		}

		/// <summary>
		/// The base suggests no axis. Subclasses override only their two fixed coordinates, leaving
		/// the spanned axis unconstrained.
		/// </summary>
		public virtual Axis SuggestXAxis() { return null; }

		public virtual Axis SuggestYAxis() { return null; }

		public virtual Axis SuggestZAxis() { return null; }

		public void WriteData(StringBuilder sb, RectangleD3D region, bool onlyInRegion)
		{
		}

		/// <summary>
		/// Returns the lower end of the range whichever way round WorldMin and WorldMax are stored.
		/// A null axis gives 0, so the line then starts at zero.
		/// </summary>
		protected static double Min(Axis a) { return a == null ? 0.0 : System.Math.Min(a.WorldMin, a.WorldMax); }

		protected static double Max(Axis a) { return a == null ? 0.0 : System.Math.Max(a.WorldMin, a.WorldMax); }
	}

	/// <summary>
	/// Line along X at (y, z).
	/// </summary>
	public class HorizontalLine3D : AxisLine3D
	{
		public HorizontalLine3D(double y, double z, Color color) : base(color) { Y = y; Z = z; }

		public double Y { get; set; }

		public double Z { get; set; }

		protected override void Ends(ITransform3D t, out PointD3D start, out PointD3D end)
		{
			// Runs from the smaller to the larger X world value, so a reversed axis still gives a
			// full-length line.
			start = new PointD3D(Min(t.PhysicalXAxis.Axis), Y, Z);
			end = new PointD3D(Max(t.PhysicalXAxis.Axis), Y, Z);
		}

		/// <summary>
		/// A LinearAxis from Y to Y asks only that Y lie in the y range.
		/// </summary>
		public override Axis SuggestYAxis() { return new LinearAxis(Y, Y); }

		public override Axis SuggestZAxis() { return new LinearAxis(Z, Z); }
	}

	/// <summary>
	/// Line along Y at (x, z).
	/// </summary>
	public class VerticalLine3D : AxisLine3D
	{
		public VerticalLine3D(double x, double z, Color color) : base(color) { X = x; Z = z; }

		public double X { get; set; }

		public double Z { get; set; }

		protected override void Ends(ITransform3D t, out PointD3D start, out PointD3D end)
		{
			// Runs from the smaller to the larger Y world value at fixed X and Z.
			start = new PointD3D(X, Min(t.PhysicalYAxis.Axis), Z);
			end = new PointD3D(X, Max(t.PhysicalYAxis.Axis), Z);
		}

		public override Axis SuggestXAxis() { return new LinearAxis(X, X); }

		public override Axis SuggestZAxis() { return new LinearAxis(Z, Z); }
	}

	/// <summary>
	/// Line along Z at (x, y).
	/// </summary>
	public class DepthLine3D : AxisLine3D
	{
		public DepthLine3D(double x, double y, Color color) : base(color) { X = x; Y = y; }

		public double X { get; set; }

		public double Y { get; set; }

		protected override void Ends(ITransform3D t, out PointD3D start, out PointD3D end)
		{
			// Runs from the smaller to the larger Z world value at fixed X and Y.
			start = new PointD3D(X, Y, Min(t.PhysicalZAxis.Axis));
			end = new PointD3D(X, Y, Max(t.PhysicalZAxis.Axis));
		}

		public override Axis SuggestXAxis() { return new LinearAxis(X, X); }

		public override Axis SuggestYAxis() { return new LinearAxis(Y, Y); }
	}
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Drawing helpers used by the plot items. Each call passes straight to System.Drawing; the
	/// overflow GDI+ raises for coordinates far outside the device space is reported as
	/// GraphicsOverflowException, which the zoom interactions catch to undo a zoom step.
	/// </summary>
	public static class Utils
	{
		private static GraphicsOverflowException Overflow(OverflowException ex)
		{
			return new GraphicsOverflowException("Coordinates exceed the drawing range", ex);
		}

		public static void DrawLine(System.Drawing.Graphics g, Pen pen, int x1, int y1, int x2, int y2)
		{
			try { g.DrawLine(pen, x1, y1, x2, y2); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void DrawLine(System.Drawing.Graphics g, Pen pen, float x1, float y1, float x2, float y2)
		{
			// Points that are not finite (log of zero, NaN data) have no place on the page.
			if (!IsFinite(x1) || !IsFinite(y1) || !IsFinite(x2) || !IsFinite(y2))
				return;
			try { g.DrawLine(pen, x1, y1, x2, y2); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void DrawLine(System.Drawing.Graphics g, Pen pen, Point p1, Point p2)
		{
			DrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public static void DrawLine(System.Drawing.Graphics g, Pen pen, PointF p1, PointF p2)
		{
			DrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public static void DrawPath(System.Drawing.Graphics g, Pen pen, GraphicsPath path)
		{
			try { g.DrawPath(pen, path); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void FillPath(System.Drawing.Graphics g, Brush brush, GraphicsPath path)
		{
			try { g.FillPath(brush, path); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void DrawEllipse(System.Drawing.Graphics g, Pen pen, int x, int y, int width, int height)
		{
			try { g.DrawEllipse(pen, x, y, width, height); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void FillEllipse(System.Drawing.Graphics g, Brush brush, int x, int y, int width, int height)
		{
			try { g.FillEllipse(brush, x, y, width, height); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		/// <summary>
		/// Adds to the path only; the graphics is passed for symmetry with the draw calls.
		/// </summary>
		public static void AddEllipse(System.Drawing.Graphics g, GraphicsPath path, int x, int y, int width, int height)
		{
			try { path.AddEllipse(x, y, width, height); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void AddPolygon(System.Drawing.Graphics g, GraphicsPath path, Point[] points)
		{
			try { path.AddPolygon(points); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void DrawImageUnscaled(System.Drawing.Graphics g, Image image, int x, int y)
		{
			try { g.DrawImageUnscaled(image, x, y); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		public static void DrawString(System.Drawing.Graphics g, string text, Font font, Brush brush, float x, float y)
		{
			try { g.DrawString(text, font, brush, x, y); }
			catch (OverflowException ex) { throw Overflow(ex); }
		}

		/// <summary>
		/// A copy of the font with its size multiplied by scale (at least 1 unit).
		/// </summary>
		public static Font ScaleFont(Font initial, double scale)
		{
			float size = (float)(initial.Size * scale);
			if (size < 1.0f)
				size = 1.0f;
			return new Font(initial.FontFamily, size, initial.Style, initial.Unit);
		}

		/// <summary>
		/// Distance between two points, rounded to whole pixels.
		/// </summary>
		public static int Distance(Point a, Point b)
		{
			double dx = b.X - a.X;
			double dy = b.Y - a.Y;
			return (int)Math.Round(Math.Sqrt(dx * dx + dy * dy));
		}

		/// <summary>
		/// Equality within a relative tolerance of 1e-12 (absolute near zero).
		/// </summary>
		public static bool DoubleAlmostEquals(double a, double b)
		{
			if (a == b)
				return true;
			double scale = Math.Max(Math.Abs(a), Math.Abs(b));
			if (scale < 1e-300)
				return true;
			return Math.Abs(a - b) <= 1e-12 * scale;
		}

		public static bool IsFinite(double v)
		{
			return !double.IsNaN(v) && !double.IsInfinity(v);
		}
	}
}

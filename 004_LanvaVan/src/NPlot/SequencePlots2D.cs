/*
 * Draws 2D sequence plots from a SequenceAdapter2D onto a Graphics through an x and a y
 * PhysicalAxis: lines, steps, histogram bars, markers, and lines with markers. SequencePlotPoints
 * holds the shared steps. It maps each point to the page, splits the mapped points into runs at
 * any point with a non-finite page position, draws each run as a polyline and measures a pixel box
 * over all runs. Each plot's Draw stores its box in _boundingBox and returns it, and DrawInLegend
 * draws a small sample inside the given legend rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Maps the points of a sequence plot to the page. Points with a NaN (or non finite) place
	/// break the line.
	/// </summary>
	internal static class SequencePlotPoints
	{
		/// <summary>
		/// For example, mapped points A, B, bad, C, D, E give the runs [A,B] and [C,D,E]. A lone
		/// finite point between two bad ones becomes a run of length one, which DrawLines later
		/// skips.
		/// </summary>
		public static List<PointF[]> Runs(SequenceAdapter2D data, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			var runs = new List<PointF[]>();
			var run = new List<PointF>();
			int n = data.Count;
			for (int i = 0; i < n; ++i)
			{
				PointF p = Map(data, i, xAxis, yAxis);
				if (!Utils.IsFinite(p.X) || !Utils.IsFinite(p.Y))
				{
					// A bad first point, or several bad points in a row, never adds an empty run.
					if (run.Count > 0)
						runs.Add(run.ToArray());
					run.Clear();
					continue;
				}
				run.Add(p);
			}
			// Adds the last run, which has no bad point after it to flush it.
			if (run.Count > 0)
				runs.Add(run.ToArray());
			return runs;
		}

		public static PointF Map(SequenceAdapter2D data, int i, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			// Each coordinate uses only its own axis: X comes from the x axis's page point and Y
			// from the y axis's.
			return new PointF(
				xAxis.WorldToPhysical(data.X(i), false).X,
				yAxis.WorldToPhysical(data.Y(i), false).Y);
		}

		public static void DrawLines(System.Drawing.Graphics g, Pen pen, PointF[] points)
		{
			// Fewer than two points draw nothing, instead of calling Graphics.DrawLines, which
			// needs at least two.
			if (points.Length < 2)
				return;
			// An OverflowException from drawing is rethrown as GraphicsOverflowException, with the
			// original kept as the inner exception.
			try { g.DrawLines(pen, points); }
			catch (OverflowException ex) { throw new GraphicsOverflowException("Coordinates exceed the drawing range", ex); }
		}

		public static Rectangle Box(List<PointF[]> runs)
		{
			// The bounds start inverted, so with no points l stays above r and the result is
			// empty.
			float l = float.MaxValue, t = float.MaxValue, r = float.MinValue, b = float.MinValue;
			foreach (var run in runs)
			{
				foreach (var p in run)
				{
					l = Math.Min(l, p.X); t = Math.Min(t, p.Y);
					r = Math.Max(r, p.X); b = Math.Max(b, p.Y);
				}
			}
			if (l > r)
				return Rectangle.Empty;
			// Edges are clamped to ±1e6 before the int cast, and 1 is added to the right and
			// bottom. For example, points (3.7,2) and (10.2,8) give the box from (3,2) to (11,9).
			return Rectangle.FromLTRB((int)Math.Max(l, -1e6f), (int)Math.Max(t, -1e6f), (int)Math.Min(r, 1e6f) + 1, (int)Math.Min(b, 1e6f) + 1);
		}
	}

	/// <summary>
	/// The points joined by straight lines.
	/// </summary>
	public class LinePlot2D : BaseSequencePlot2D
	{
		public LinePlot2D()
		{
			Pen = new Pen(Color.Black);
		}

		public Pen Pen { get; set; }

		public Color Color
		{
			get { return Pen.Color; }
			// Changes the current Pen object in place rather than creating a new pen.
			set { Pen.Color = value; }
		}

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			var runs = SequencePlotPoints.Runs(GetSequenceAdapter(), xAxis, yAxis);
			foreach (var run in runs)
				SequencePlotPoints.DrawLines(g, Pen, run);
			_boundingBox = SequencePlotPoints.Box(runs);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			int y = (startEnd.Top + startEnd.Bottom) / 2;
			Utils.DrawLine(g, Pen, startEnd.Left, y, startEnd.Right, y);
		}
	}

	/// <summary>
	/// The points joined by steps: level from each point to the next x, then up or down.
	/// </summary>
	public class StepPlot2D : BaseSequencePlot2D
	{
		public StepPlot2D()
		{
			Pen = new Pen(Color.Black);
		}

		public Pen Pen { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			var runs = SequencePlotPoints.Runs(GetSequenceAdapter(), xAxis, yAxis);
			foreach (var run in runs)
			{
				// After each point, a corner is inserted at its x and the previous point's y. For
				// example, the run (0,10),(5,20),(8,15) becomes
				// (0,10),(5,10),(5,20),(8,20),(8,15).
				var steps = new List<PointF>();
				for (int i = 0; i < run.Length; ++i)
				{
					if (i > 0)
						steps.Add(new PointF(run[i].X, run[i - 1].Y));
					steps.Add(run[i]);
				}
				// Each run gets its own step path, so no step is drawn across a gap.
				SequencePlotPoints.DrawLines(g, Pen, steps.ToArray());
			}
			// The box is measured from the run points only; every corner takes its x and y from
			// points of the same run, so it lies inside.
			_boundingBox = SequencePlotPoints.Box(runs);
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			int xm = (startEnd.Left + startEnd.Right) / 2;
			// The legend sample is low over the left half, rises at the middle and is high over
			// the right half, inset one pixel from the top and bottom.
			var pts = new[]
			{
				new Point(startEnd.Left, startEnd.Bottom - 1), new Point(xm, startEnd.Bottom - 1),
				new Point(xm, startEnd.Top + 1), new Point(startEnd.Right, startEnd.Top + 1)
			};
			g.DrawLines(Pen, pts);
		}
	}

	/// <summary>
	/// A bar from zero to each point; a bar is BaseWidth times the distance to the next point
	/// wide.
	/// </summary>
	public class HistogramPlot2D : BaseSequencePlot2D
	{
		public HistogramPlot2D()
		{
			Pen = new Pen(Color.Black);
			BaseWidth = 1.0f;
		}

		public Pen Pen { get; set; }

		public float BaseWidth { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			_boundingBox = Rectangle.Empty;
			SequenceAdapter2D data = GetSequenceAdapter();
			int n = data.Count;
			if (n == 0)
				return _boundingBox;

			double ymin = Math.Min(yAxis.Axis.WorldMin, yAxis.Axis.WorldMax);
			double ymax = Math.Max(yAxis.Axis.WorldMin, yAxis.Axis.WorldMax);
			// Bars start at zero when zero lies in the y range, otherwise at the nearer end. For
			// example, the range 2..8 gives a base of 2, -5..-1 gives -1, and -3..4 gives 0.
			double baseValue = Math.Max(ymin, Math.Min(0.0, ymax));
			float yBase = yAxis.WorldToPhysical(baseValue, true).Y;
			for (int i = 0; i < n; ++i)
			{
				double x = data.X(i);
				double y = data.Y(i);
				if (double.IsNaN(x) || double.IsNaN(y))
					continue;
				double width;
				// A single point gets width 1, each other point the gap to the next x, and the
				// last point the gap to the previous x. For example, x 0,2,5 give widths 2,3,3;
				// with BaseWidth 1 the last bar spans 3.5 to 6.5. A NaN neighbour makes the width
				// NaN.
				if (n == 1)
					width = 1.0;
				else if (i < n - 1)
					width = data.X(i + 1) - x;
				else
					width = x - data.X(i - 1);
				// Abs keeps the half-width positive when x decreases.
				double half = Math.Abs(width) * BaseWidth / 2.0;
				float x1 = xAxis.WorldToPhysical(x - half, false).X;
				float x2 = xAxis.WorldToPhysical(x + half, false).X;
				float yp = yAxis.WorldToPhysical(y, false).Y;
				var pts = new[]
				{
					new PointF(x1, yBase), new PointF(x1, yp), new PointF(x2, yp), new PointF(x2, yBase)
				};
				// A bar with any non-finite edge, including one from a NaN width, is skipped
				// entirely and adds nothing to the box.
				if (!Utils.IsFinite(x1) || !Utils.IsFinite(x2) || !Utils.IsFinite(yp))
					continue;
				// The outline has three sides, up, across and down, with no line along the base.
				SequencePlotPoints.DrawLines(g, Pen, pts);
				var r = Rectangle.FromLTRB((int)Math.Min(x1, x2), (int)Math.Min(yp, yBase), (int)Math.Max(x1, x2) + 1, (int)Math.Max(yp, yBase) + 1);
				// The box is the union of the drawn bars; if no bar is drawn it stays empty.
				_boundingBox = _boundingBox.IsEmpty ? r : Rectangle.Union(_boundingBox, r);
			}
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			// The legend sample is a rectangle in the middle third of the box, at least 2 pixels
			// wide.
			int w = Math.Max(2, startEnd.Width / 3);
			g.DrawRectangle(Pen, startEnd.Left + w, startEnd.Top, w, startEnd.Height - 1);
		}
	}

	/// <summary>
	/// A marker at each point.
	/// </summary>
	public class PointPlot2D : BaseSequencePlot2D
	{
		public PointPlot2D()
			: this(new Marker())
		{
		}

		public PointPlot2D(Marker marker)
		{
			Marker = marker;
		}

		public Marker Marker { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			_boundingBox = Rectangle.Empty;
			SequenceAdapter2D data = GetSequenceAdapter();
			int n = data.Count;
			for (int i = 0; i < n; ++i)
			{
				// Every point goes to the Marker, including non-finite ones, but only nonempty
				// rectangles join the box.
				PointF p = SequencePlotPoints.Map(data, i, xAxis, yAxis);
				Rectangle r = Marker.Draw(g, p);
				if (!r.IsEmpty)
					_boundingBox = _boundingBox.IsEmpty ? r : Rectangle.Union(_boundingBox, r);
			}
			return _boundingBox;
		}

		public override void DrawInLegend(System.Drawing.Graphics g, Rectangle startEnd)
		{
			Marker.Draw(g, new Point((startEnd.Left + startEnd.Right) / 2, (startEnd.Top + startEnd.Bottom) / 2));
		}
	}

	/// <summary>
	/// The point plot the data set uses for its main (XY) curve.
	/// </summary>
	public class LabelPointPlot2D : PointPlot2D
	{
		public LabelPointPlot2D(Marker marker)
			: base(marker)
		{
		}
	}

	/// <summary>
	/// The points joined by lines, with a marker on every DatapointVsMarkerRate-th point.
	/// </summary>
	public class CombiPlot2D : BaseSequencePlot2D
	{
		public CombiPlot2D(Marker marker)
		{
			Marker = marker;
			Pen = new Pen(Color.Black);
			DatapointVsMarkerRate = 1;
		}

		public Marker Marker { get; set; }

		public Pen Pen { get; set; }

		/// <summary>
		/// Colour of the markers.
		/// </summary>
		public Color Color
		{
			get { return Marker.Color; }
			set { Marker.Color = value; }
		}

		/// <summary>
		/// Data points per marker: 1 marks every point, 5 every fifth.
		/// </summary>
		public int DatapointVsMarkerRate { get; set; }

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			SequenceAdapter2D data = GetSequenceAdapter();
			var runs = SequencePlotPoints.Runs(data, xAxis, yAxis);
			// Lines are drawn first so the markers sit on top of them.
			foreach (var run in runs)
				SequencePlotPoints.DrawLines(g, Pen, run);
			_boundingBox = SequencePlotPoints.Box(runs);

			// A rate below 1 counts as 1. Rate 3 marks points 0,3,6,…, counted over all points
			// including those in gaps.
			int rate = Math.Max(1, DatapointVsMarkerRate);
			int n = data.Count;
			for (int i = 0; i < n; i += rate)
			{
				Rectangle r = Marker.Draw(g, SequencePlotPoints.Map(data, i, xAxis, yAxis));
				if (!r.IsEmpty)
					_boundingBox = _boundingBox.IsEmpty ? r : Rectangle.Union(_boundingBox, r);
			}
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

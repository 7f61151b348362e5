using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// The 2D chart surface: drawables, each bound to one X axis (bottom or top) and one Y axis
	/// (left or right), drawn with title, axes, grid and legend into a rectangle. Adding a plot
	/// widens its axes to the range the plot suggests (unless LockAxes is set). Each Draw leaves
	/// the plot area and the physical axes in the caches, which the interactions map the mouse
	/// with.
	/// </summary>
	public class PlotSurface2D : PlotSurface
	{
		private readonly List<XAxisPosition> _xAxisPositions = new List<XAxisPosition>();
		private readonly List<YAxisPosition> _yAxisPositions = new List<YAxisPosition>();
		private readonly List<AxesConstraint> _axesConstraints = new List<AxesConstraint>();

		public PlotSurface2D()
		{
			ChartTitle = new Title2D();
			AxesCoupled = AxesCoupling.Independent;
		}

		#region Axes

		public Axis XAxis { get; set; }

		public Axis YAxis { get; set; }

		public Axis XAxis2 { get; set; }

		public Axis YAxis2 { get; set; }

		public PhysicalAxis PhysicalXAxisCache { get; private set; }

		public PhysicalAxis PhysicalYAxisCache { get; private set; }

		public PhysicalAxis PhysicalXAxis2Cache { get; private set; }

		public PhysicalAxis PhysicalYAxis2Cache { get; private set; }

		/// <summary>
		/// While set, adding or removing drawables leaves the axes as they are.
		/// </summary>
		public bool LockAxes { get; set; }

		/// <summary>
		/// How the X and Y scales are coupled; stored for the chart, which adjusts the limits.
		/// </summary>
		public AxesCoupling AxesCoupled { get; set; }

		public void AddAxesConstraint(AxesConstraint constraint)
		{
			_axesConstraints.Add(constraint);
		}

		public void ClearAxesConstraints()
		{
			_axesConstraints.Clear();
		}

		/// <summary>
		/// The X axis a drawable of this surface is drawn against (null when it is not here).
		/// </summary>
		public Axis WhichXAxis(object drawable)
		{
			int i = Drawables.IndexOf(drawable);
			if (i < 0)
				return null;
			return _xAxisPositions[i] == XAxisPosition.Bottom ? XAxis : XAxis2;
		}

		public Axis WhichYAxis(object drawable)
		{
			int i = Drawables.IndexOf(drawable);
			if (i < 0)
				return null;
			return _yAxisPositions[i] == YAxisPosition.Left ? YAxis : YAxis2;
		}

		/// <summary>
		/// Widens the axes at the given positions to hold what the plot suggests; an empty axis
		/// slot takes the suggested axis.
		/// </summary>
		private void UpdateAxes(IDrawable2D drawable, XAxisPosition xp, YAxisPosition yp)
		{
			var plot = drawable as IPlot;
			if (plot == null)
				return;

			Axis sx = plot.SuggestXAxis();
			Axis sy = plot.SuggestYAxis();
			if (sx != null)
			{
				if (xp == XAxisPosition.Bottom)
				{
					if (XAxis == null) XAxis = sx; else XAxis.LUB(sx);
				}
				else
				{
					if (XAxis2 == null) XAxis2 = sx; else XAxis2.LUB(sx);
				}
			}
			if (sy != null)
			{
				if (yp == YAxisPosition.Left)
				{
					if (YAxis == null) YAxis = sy; else YAxis.LUB(sy);
				}
				else
				{
					if (YAxis2 == null) YAxis2 = sy; else YAxis2.LUB(sy);
				}
			}
		}

		/// <summary>
		/// Sets every axis back from the remaining plots.
		/// </summary>
		private void RefreshAxes()
		{
			XAxis = null;
			YAxis = null;
			XAxis2 = null;
			YAxis2 = null;
			for (int i = 0; i < Drawables.Count; ++i)
				UpdateAxes(Drawables[i] as IDrawable2D, _xAxisPositions[i], _yAxisPositions[i]);
		}

		#endregion

		#region Drawables

		/// <summary>
		/// Adds against the bottom X and the left Y axis.
		/// </summary>
		public void Add(IDrawable2D drawable)
		{
			Add(drawable, XAxisPosition.Bottom, YAxisPosition.Left, true);
		}

		public void Add(IDrawable2D drawable, bool updateAxes)
		{
			Add(drawable, XAxisPosition.Bottom, YAxisPosition.Left, updateAxes);
		}

		public void Add(IDrawable2D drawable, XAxisPosition xp, YAxisPosition yp)
		{
			Add(drawable, xp, yp, true);
		}

		public void Add(IDrawable2D drawable, XAxisPosition xp, YAxisPosition yp, bool updateAxes)
		{
			if (drawable == null)
				return;
			Drawables.Add(drawable);
			_xAxisPositions.Add(xp);
			_yAxisPositions.Add(yp);
			if (updateAxes && !LockAxes)
				UpdateAxes(drawable, xp, yp);
		}

		/// <summary>
		/// Removes the drawable; with updateAxes (and no LockAxes) the axes are rebuilt from the
		/// remaining plots.
		/// </summary>
		public void Remove(IDrawable2D drawable, bool updateAxes)
		{
			int i = Drawables.IndexOf(drawable);
			if (i < 0)
				return;
			Drawables.RemoveAt(i);
			_xAxisPositions.RemoveAt(i);
			_yAxisPositions.RemoveAt(i);
			if (updateAxes && !LockAxes)
				RefreshAxes();
		}

		/// <summary>
		/// Removes all drawables; the axes go too unless LockAxes is set.
		/// </summary>
		public void ClearData()
		{
			Drawables.Clear();
			_xAxisPositions.Clear();
			_yAxisPositions.Clear();
			if (!LockAxes)
			{
				XAxis = null;
				YAxis = null;
				XAxis2 = null;
				YAxis2 = null;
			}
		}

		/// <summary>
		/// Removes all drawables, axes and axes constraints.
		/// </summary>
		public void Clear()
		{
			Drawables.Clear();
			_xAxisPositions.Clear();
			_yAxisPositions.Clear();
			_axesConstraints.Clear();
			XAxis = null;
			YAxis = null;
			XAxis2 = null;
			YAxis2 = null;
			PhysicalXAxisCache = null;
			PhysicalYAxisCache = null;
			PhysicalXAxis2Cache = null;
			PhysicalYAxis2Cache = null;
		}

		#endregion

		#region Layout and drawing

		private static Axis DrawingAxis(Axis axis)
		{
			// An axis without a usable range is drawn over 0..1 (or widened when it is one value).
			if (axis == null)
				return null;
			if (!Utils.IsFinite(axis.WorldMin) || !Utils.IsFinite(axis.WorldMax))
			{
				if (!Utils.IsFinite(axis.WorldMin) && !Utils.IsFinite(axis.WorldMax))
				{
					axis.WorldMin = 0.0;
					axis.WorldMax = 1.0;
				}
				else if (!Utils.IsFinite(axis.WorldMin))
					axis.WorldMin = axis.WorldMax - 1.0;
				else
					axis.WorldMax = axis.WorldMin + 1.0;
			}
			if (axis.WorldMin == axis.WorldMax)
				axis.IncreaseRange(0.08);
			return axis;
		}

		private void MakePhysicalAxes(Rectangle area, Axis x1, Axis y1, Axis x2, Axis y2,
			out PhysicalAxis px1, out PhysicalAxis py1, out PhysicalAxis px2, out PhysicalAxis py2)
		{
			const float down = (float)(Math.PI / 2.0);
			x1.TicksAngle = down;
			y1.TicksAngle = -down;
			x2.TicksAngle = -down;
			y2.TicksAngle = down;
			px1 = new PhysicalAxis(x1, new Point(area.Left, area.Bottom), new Point(area.Right, area.Bottom));
			py1 = new PhysicalAxis(y1, new Point(area.Left, area.Bottom), new Point(area.Left, area.Top));
			px2 = new PhysicalAxis(x2, new Point(area.Left, area.Top), new Point(area.Right, area.Top));
			py2 = new PhysicalAxis(y2, new Point(area.Right, area.Bottom), new Point(area.Right, area.Top));
		}

		/// <summary>
		/// A stand-in for a missing axis: same range as its partner, drawn as a plain line.
		/// </summary>
		private static Axis Partner(Axis axis)
		{
			var a = (Axis)axis.Clone();
			a.Label = string.Empty;
			a.Hidden = true;
			return a;
		}

		/// <summary>
		/// Draws the surface into bounds.
		/// </summary>
		public void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe)
		{
			g.SmoothingMode = SmoothingMode;
			float scale = DetermineScaleFactor(bounds.Width, bounds.Height);
			int padding = PaddingInt;

			// Title band.
			var title = ChartTitle as Title2D;
			int titleHeight = title != null ? title.GetHeight(g, scale) : 0;
			var outer = Rectangle.FromLTRB(bounds.Left + padding, bounds.Top + padding, bounds.Right - padding, bounds.Bottom - padding);
			if (titleHeight > 0)
			{
				_titleBoundingBoxCache = title.Draw(g, new Rectangle(outer.X, outer.Y, outer.Width, titleHeight), scale);
				outer = Rectangle.FromLTRB(outer.Left, outer.Top + titleHeight + padding / 2, outer.Right, outer.Bottom);
			}
			else
			{
				_titleBoundingBoxCache = Rectangle.Empty;
			}

			Axis x1 = DrawingAxis(XAxis) ?? DrawingAxis(XAxis2);
			Axis y1 = DrawingAxis(YAxis) ?? DrawingAxis(YAxis2);
			if (x1 == null || y1 == null || outer.Width < 10 || outer.Height < 10)
			{
				return;
			}
			if (XAxis == null) x1 = Partner(x1);
			if (YAxis == null) y1 = Partner(y1);
			Axis x2 = XAxis2 != null ? DrawingAxis(XAxis2) : Partner(x1);
			Axis y2 = YAxis2 != null ? DrawingAxis(YAxis2) : Partner(y1);

			// Room for a legend outside the left or right edge.
			var legend = Legend as Legend2D;
			if (legend != null && legend.Visible)
			{
				int w = legend.OutsideWidth(g, Drawables);
				if (w > 0)
					outer = Rectangle.FromLTRB(outer.Left, outer.Top, outer.Right - w, outer.Bottom);
				else if (w < 0)
					outer = Rectangle.FromLTRB(outer.Left - w, outer.Top, outer.Right, outer.Bottom);
			}

			// Shrink the plot area until the axes with their text fit into the outer rectangle.
			Rectangle area = outer;
			PhysicalAxis px1, py1, px2, py2;
			for (int pass = 0; pass < 2; ++pass)
			{
				MakePhysicalAxes(area, x1, y1, x2, y2, out px1, out py1, out px2, out py2);
				Rectangle all = area;
				foreach (PhysicalAxis pa in new[] { px1, py1, px2, py2 })
				{
					Rectangle b = pa.GetBoundingBox();
					if (!b.IsEmpty)
						all = Rectangle.Union(all, b);
				}
				area = Rectangle.FromLTRB(
					outer.Left + (area.Left - all.Left),
					outer.Top + (area.Top - all.Top),
					outer.Right - (all.Right - area.Right),
					outer.Bottom - (all.Bottom - area.Bottom));
				if (area.Width < 10 || area.Height < 10)
					return;
			}
			MakePhysicalAxes(area, x1, y1, x2, y2, out px1, out py1, out px2, out py2);

			if (_axesConstraints.Count > 0)
			{
				foreach (AxesConstraint c in _axesConstraints)
					c.ApplyConstraint(px1, py1, px2, py2);
				area = Rectangle.FromLTRB(px1.PhysicalMin.X, py1.PhysicalMax.Y, px1.PhysicalMax.X, py1.PhysicalMin.Y);
				MakePhysicalAxes(area, x1, y1, x2, y2, out px1, out py1, out px2, out py2);
			}

			_plotAreaBoundingBoxCache = area;
			PhysicalXAxisCache = px1;
			PhysicalYAxisCache = py1;
			PhysicalXAxis2Cache = px2;
			PhysicalYAxis2Cache = py2;

			// Background.
			if (PlotBackImage != null)
			{
				g.DrawImage(PlotBackImage, area);
			}
			else if (PlotBackBrush != null)
			{
				g.FillRectangle(PlotBackBrush.Get(area), area);
			}

			if (legend != null && LegendZOrder < 0)
				_legendBoundingBoxCache = legend.Draw(g, Drawables, area);

			var grid = Grid as Grid2D;
			if (grid != null)
				grid.Draw(g, px1, py1);

			// Drawables, clipped to the plot area.
			var clip = g.Clip;
			g.SetClip(new Rectangle(area.X, area.Y, area.Width + 1, area.Height + 1));
			try
			{
				for (int i = 0; i < Drawables.Count; ++i)
				{
					var drawable = Drawables[i] as IDrawable2D;
					if (drawable == null)
						continue;
					PhysicalAxis dx = _xAxisPositions[i] == XAxisPosition.Bottom ? px1 : px2;
					PhysicalAxis dy = _yAxisPositions[i] == YAxisPosition.Left ? py1 : py2;
					drawable.Draw(g, dx, dy);
				}
			}
			finally
			{
				g.Clip = clip;
			}

			// Axes; a missing one is drawn as a plain edge line.
			var bbs = new List<Rectangle>();
			foreach (PhysicalAxis pa in new[] { px1, py1, px2, py2 })
			{
				Rectangle b;
				if (pa.Axis.Hidden)
				{
					using (var pen = new Pen(pa.Axis.AxisColor))
						Utils.DrawLine(g, pen, pa.PhysicalMin, pa.PhysicalMax);
					b = Rectangle.Empty;
				}
				else
				{
					pa.Draw(g, out b);
				}
				bbs.Add(b);
			}
			_axesBoundingBoxes = bbs;

			if (legend != null && LegendZOrder >= 0)
				_legendBoundingBoxCache = legend.Draw(g, Drawables, area);
			else if (legend == null || !legend.Visible)
				_legendBoundingBoxCache = Rectangle.Empty;

			if (ShowBoundingBoxes)
			{
				using (var pen = new Pen(Color.Orange))
				{
					g.DrawRectangle(pen, area);
					foreach (Rectangle b in bbs)
						if (!b.IsEmpty) g.DrawRectangle(pen, b);
					if (!_legendBoundingBoxCache.IsEmpty) g.DrawRectangle(pen, _legendBoundingBoxCache);
					if (!_titleBoundingBoxCache.IsEmpty) g.DrawRectangle(pen, _titleBoundingBoxCache);
				}
			}
		}

		/// <summary>
		/// Boxes of XAxis, YAxis, XAxis2, YAxis2 from the last draw.
		/// </summary>
		private List<Rectangle> _axesBoundingBoxes = new List<Rectangle>();

		/// <summary>
		/// What lies at p: drawables whose box holds it (topmost first), the legend, the title,
		/// an axis, and this surface when p is in the plot area.
		/// </summary>
		public override List<object> HitTest(Point p)
		{
			return HitTest(p, new Axis[] { XAxis, YAxis, XAxis2, YAxis2 }, _axesBoundingBoxes);
		}

		#endregion
	}
}

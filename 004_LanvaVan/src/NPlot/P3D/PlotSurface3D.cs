using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.MathExtra;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// The 3D chart surface: drawables in a box spanned by the X, Y and Z axes, turned by
	/// RotationMatrix and scaled by ScaleMatrix, with title, grid, axes and legend. Adding a plot
	/// widens the axes to what it suggests. Each Draw leaves the plot area and the transform
	/// used, which the interactions map the mouse with.
	/// </summary>
	public class PlotSurface3D : PlotSurface
	{
		public PlotSurface3D()
		{
			ChartTitle = new Title2D();
			RotationMatrix = Matrix3.RotationXYZ(Math.PI, 0.0, 0.0);
			ScaleMatrix = Matrix3.ScaleXYZ(1.05, 1.05, 1.05);
			ProjectionType = ProjectionType.Orthogonal;
			ProjectionAlphaValue = 60;
		}

		public Axis XAxis { get; set; }

		public Axis YAxis { get; set; }

		public Axis ZAxis { get; set; }

		public Matrix3 RotationMatrix { get; set; }

		public Matrix3 ScaleMatrix { get; set; }

		public ProjectionType ProjectionType { get; set; }

		/// <summary>
		/// Also draw each drawable projected onto the three min faces of the box.
		/// </summary>
		public bool ProjectionOnAxes { get; set; }

		/// <summary>
		/// Opacity (0..255) of the projected copies.
		/// </summary>
		public int ProjectionAlphaValue { get; set; }

		/// <summary>
		/// Draw the plots as plain lines (while turning).
		/// </summary>
		public bool FastDraw { get; set; }

		/// <summary>
		/// The transform of the last draw (null before the first).
		/// </summary>
		public ITransform3D Transformation { get; private set; }

		private static void Widen(ref Axis axis, Axis suggested)
		{
			if (suggested == null)
				return;
			if (axis == null)
				axis = suggested;
			else
				axis.LUB(suggested);
		}

		public void Add(IDrawable3D drawable)
		{
			if (drawable == null)
				return;
			Drawables.Add(drawable);
			var plot = drawable as IPlot3D;
			if (plot != null)
			{
				Axis x = XAxis, y = YAxis, z = ZAxis;
				Widen(ref x, plot.SuggestXAxis());
				Widen(ref y, plot.SuggestYAxis());
				Widen(ref z, plot.SuggestZAxis());
				XAxis = x;
				YAxis = y;
				ZAxis = z;
			}
		}

		public void Remove(IDrawable3D drawable)
		{
			Drawables.Remove(drawable);
		}

		private static Axis Usable(Axis axis)
		{
			if (axis == null)
				return new LinearAxis(0.0, 1.0);
			if (!Utils.IsFinite(axis.WorldMin) || !Utils.IsFinite(axis.WorldMax))
			{
				axis.WorldMin = Utils.IsFinite(axis.WorldMin) ? axis.WorldMin : (Utils.IsFinite(axis.WorldMax) ? axis.WorldMax - 1.0 : 0.0);
				axis.WorldMax = Utils.IsFinite(axis.WorldMax) ? axis.WorldMax : axis.WorldMin + 1.0;
			}
			if (axis.WorldMin == axis.WorldMax)
				axis.IncreaseRange(0.08);
			return axis;
		}

		private List<Rectangle> _axesBoundingBoxes = new List<Rectangle>();

		/// <summary>
		/// Draws the surface into bounds; fix is kept for the control's draw call.
		/// </summary>
		public void Draw(System.Drawing.Graphics g, Rectangle bounds, bool fix)
		{
			g.SmoothingMode = SmoothingMode;
			float scale = DetermineScaleFactor(bounds.Width, bounds.Height);
			int padding = PaddingInt;

			var area = Rectangle.FromLTRB(bounds.Left + padding, bounds.Top + padding, bounds.Right - padding, bounds.Bottom - padding);
			var title = ChartTitle as Title2D;
			int titleHeight = title != null ? title.GetHeight(g, scale) : 0;
			if (titleHeight > 0)
			{
				_titleBoundingBoxCache = title.Draw(g, new Rectangle(area.X, area.Y, area.Width, titleHeight), scale);
				area = Rectangle.FromLTRB(area.Left, area.Top + titleHeight + padding / 2, area.Right, area.Bottom);
			}
			else
			{
				_titleBoundingBoxCache = Rectangle.Empty;
			}
			if (area.Width < 10 || area.Height < 10)
				return;
			_plotAreaBoundingBoxCache = area;

			if (PlotBackImage != null)
				g.DrawImage(PlotBackImage, area);
			else if (PlotBackBrush != null)
				g.FillRectangle(PlotBackBrush.Get(area), area);

			Axis x = Usable(XAxis), y = Usable(YAxis), z = Usable(ZAxis);
			var t = new PlotTransform3D(area, x, y, z, RotationMatrix, ScaleMatrix, ProjectionType);
			Transformation = t;

			var legend = Legend as Legend3D;
			if (legend != null && LegendZOrder < 0)
				_legendBoundingBoxCache = legend.Draw(g, Drawables, area);

			var grid = Grid as Grid3D;
			if (grid != null)
				grid.Draw(g, t);

			// Each axis along a box edge chosen by its Position.
			var boxes = new List<Rectangle>();
			Axis[] all = { x, y, z };
			for (int i = 0; i < 3; ++i)
			{
				double[] edge = { -1.0, -1.0, -1.0 };
				if (all[i].Position == Axis.AxisPosition.Maximum)
					edge[(i + 1) % 3] = 1.0;
				else if (all[i].Position == Axis.AxisPosition.MaximumAlternate)
					edge[(i + 2) % 3] = 1.0;
				double[] world = new double[3];
				for (int k = 0; k < 3; ++k)
					world[k] = k == i ? double.NaN : PlotTransform3D.FromBox(all[k], edge[k]);
				edge[i] = -1.0;
				Point min = t.BoxToPhysical(edge[0], edge[1], edge[2]);
				edge[i] = 1.0;
				Point max = t.BoxToPhysical(edge[0], edge[1], edge[2]);
				Rectangle b;
				all[i].Draw3D(g, min, max, out b, t, world[0], world[1], world[2]);
				boxes.Add(b);
			}
			_axesBoundingBoxes = boxes;

			var clip = g.Clip;
			g.SetClip(area);
			try
			{
				foreach (object o in Drawables)
				{
					var d = o as IDrawable3D;
					if (d == null)
						continue;
					if (ProjectionOnAxes)
					{
						foreach (var p in new[] { AxisProjectionType.XY_ZMin, AxisProjectionType.XZ_YMin, AxisProjectionType.YZ_XMin })
						{
							if (FastDraw) d.DrawFast(g, t, p, ProjectionAlphaValue);
							else d.Draw(g, t, p, ProjectionAlphaValue);
						}
					}
					if (FastDraw) d.DrawFast(g, t, AxisProjectionType.None, 255);
					else d.Draw(g, t, AxisProjectionType.None, 255);
				}
			}
			finally
			{
				g.Clip = clip;
			}

			if (legend != null && LegendZOrder >= 0)
				_legendBoundingBoxCache = legend.Draw(g, Drawables, area);
			else if (legend == null || !legend.Visible)
				_legendBoundingBoxCache = Rectangle.Empty;
		}

		/// <summary>
		/// What lies at p: drawables whose box holds it, the legend, the title, an axis, and this
		/// surface when p is in the plot area.
		/// </summary>
		public override List<object> HitTest(Point p)
		{
			return HitTest(p, new Axis[] { XAxis, YAxis, ZAxis }, _axesBoundingBoxes);
		}
	}
}

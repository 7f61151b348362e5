/*
 * Keeps a vertical reversible line at the mouse's x position across the plot area. Each move
 * toggles off the previous line by redrawing it, then draws the new one. Leaving the area removes
 * the last line.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	public class GuidelineVertical : Guideline
	{
		public GuidelineVertical() : base()
		{
		}

		public GuidelineVertical(Color lineColor) : base(lineColor)
		{
		}

		public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
		{
			PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
			// The right bound is Right - 1, so the last pixel column of the plot area counts as
			// outside.
			if (e.X > ps.PlotAreaBoundingBoxCache.Left && e.X < ps.PlotAreaBoundingBoxCache.Right - 1 && e.Y > ps.PlotAreaBoundingBoxCache.Top && e.Y < ps.PlotAreaBoundingBoxCache.Bottom)
			{
				// No line is drawn until the x axis cache exists.
				if (ps.PhysicalXAxisCache != null)
				{
					Rectangle r = GetClipRectangle(ctr, ps);

					Point cPoint = ctr.PointToScreen(new Point(e.X, e.Y));

					// Redrawing at the stored position toggles the old line off.
					if (_barPos != -1)
					{
                        ControlPaint.DrawReversibleLine(new Point(_barPos, r.Top), new Point(_barPos, r.Bottom), _color);
					}
					// If the screen point is outside the clip rectangle, nothing is drawn and the
					// position is marked as none.
					if (cPoint.X < r.Right && cPoint.X > r.Left)
					{
                        ControlPaint.DrawReversibleLine(new Point(cPoint.X, r.Top), new Point(cPoint.X, r.Bottom), _color);
						_barPos = cPoint.X;
					}
					else
					{
						_barPos = -1;
					}
				}
			}
			else
			{
				Rectangle r = GetClipRectangle(ctr, ps);

				// The line is erased only if one is currently drawn.
				if (_barPos != -1)
				{
                    ControlPaint.DrawReversibleLine(new Point(_barPos, r.Top), new Point(_barPos, r.Bottom), _color);
                    _barPos = -1;
				}
			}
		}
	}
}

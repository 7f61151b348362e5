/*
 * Keeps a horizontal reversible line at the mouse's height across the plot area. Each move first
 * redraws the old line to toggle it off, then draws the new one. Leaving the plot area removes the
 * last line.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	public class GuidelineHorizontal : Guideline
	{
		public GuidelineHorizontal() : base()
		{
		}

		public GuidelineHorizontal(Color lineColor) : base(lineColor)
		{
		}

		public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
		{
			PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
			// The bottom bound is Bottom - 1, so the last pixel row of the plot area counts as
			// outside.
			if (e.X > ps.PlotAreaBoundingBoxCache.Left && e.X < ps.PlotAreaBoundingBoxCache.Right && e.Y > ps.PlotAreaBoundingBoxCache.Top && e.Y < ps.PlotAreaBoundingBoxCache.Bottom - 1)
			{
				if (ps.PhysicalXAxisCache != null)
				{
					Rectangle r = GetClipRectangle(ctr, ps);

					Point cPoint = ctr.PointToScreen(new Point(e.X, e.Y));

					// Drawing the same reversible line again toggles its pixels back, which
					// removes the old line.
					if (_barPos != -1)
					{
                        ControlPaint.DrawReversibleLine(new Point(r.Left, _barPos), new Point(r.Right, _barPos), _color);
					}
					// Outside the screen clip rectangle nothing is drawn, and _barPos goes to -1
					// so nothing is erased next time.
					if (cPoint.Y < r.Bottom && cPoint.Y > r.Top) 
					{
                        ControlPaint.DrawReversibleLine(new Point(r.Left, cPoint.Y), new Point(r.Right, cPoint.Y), _color);
                        _barPos = cPoint.Y;
					}
					else
					{
						_barPos = -1;
					}
				}
			}
			else if (_barPos != -1)
			{
				// On leaving the plot area, the last line is erased once and the position is
				// cleared.
				Rectangle r = GetClipRectangle(ctr, ps);

                ControlPaint.DrawReversibleLine(new Point(r.Left, _barPos), new Point(r.Right, _barPos), _color);
                _barPos = -1;
			}
		}
	}
}

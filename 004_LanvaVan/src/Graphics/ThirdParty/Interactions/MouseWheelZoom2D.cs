/*
 * Zooms the axes of a 2D plot in or out by whole steps from the keyboard. AdjustAxis narrows or
 * widens one axis's world range: it multiplies the ends of log axes and moves the ends of linear
 * axes in by a fraction of their length. ZoomAllAxes caches the control's axes and applies
 * AdjustAxis to all four axes of the inner surface. It then raises the control's interaction
 * event. DoKeyDown turns the Add and Subtract keys into positive or negative step counts.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.NPlot.MathExtra;
using LanvaVan.Graphics.ThirdParty;
using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    /// <summary>
    /// Summary description for MouseWheelZoom.
    /// </summary>
    public class MouseWheelZoom2D : ExtendedInteraction
    {
        /// <summary>
        /// Per-step factor for log axes: n steps divide or multiply each end by 1.1^n.
        /// </summary>
        const double logRatio = 1.1;
        /// <summary>
        /// Per-step fraction of the current world length that each end of a linear axis moves by.
        /// </summary>
        const double linearRatio = 0.02;

        /// <summary>
        /// Positive steps zoom in and negative steps zoom out; a null axis or zero steps does
        /// nothing. ctr must be an NPlot2DPlot, because the tooltip path casts it.
        /// </summary>
        public static void AdjustAxis(Axis axis, int steps, UserControl ctr)
        {
            if (axis != null && steps != 0)
            {
                if (axis is LogAxis)
                {
                    // For example, steps = -2 gives len 1.21, so a range [10, 1000] widens to
                    // about [8.26, 1210].
                    double len = Math.Pow(logRatio, Math.Abs(steps));
                    if (steps < 0)
                    {
                        axis.WorldMin = axis.WorldMin / len;
                        axis.WorldMax = axis.WorldMax * len;
                    }
                    else
                    {
                        axis.WorldMin = axis.WorldMin * len;
                        axis.WorldMax = axis.WorldMax / len;
                        // Zooming in can cross the ends when max/min is below len^2; for example
                        // [1, 1.1] with len 1.1 becomes [1.1, 1], so the step is undone.
                        if (axis.WorldMin > axis.WorldMax)
                        {	// stop when our world Rect collapses to nothing.
                            axis.WorldMin = axis.WorldMin / len;
                            axis.WorldMax = axis.WorldMax * len;
                        }
                    }
                }
                else
                {
                    double zoomLen = axis.WorldLength;
                    // Zooming in is refused when the range is tiny next to its centre's distance
                    // from zero: centre 1e9 with length 1 gives 1e9 > 1e8. This returns for this
                    // axis only, so the other axes still zoom. Zooming out is never refused here.
                    if (steps > 0 && Math.Abs((axis.WorldMin + axis.WorldMax) / 2 / axis.WorldLength) > 100000000)
                    {
                        ((NPlot2DPlot)ctr).ShowOneToolTipMessage(Properties.Resource.NoZoomFurther);
                        return;
                    }
                    // For example, length 100 and steps 3 give zoomLen 6, so [0, 100] becomes [6,
                    // 94]; negative steps move both ends outward instead.
                    zoomLen *= steps * linearRatio;
                    axis.WorldMin = axis.WorldMin + zoomLen;
                    axis.WorldMax = axis.WorldMax - zoomLen;
                }
            }
        }

        public void ZoomAllAxes(UserControl ctr, int numberOfZoomSteps)
        {
            PlotSurface2D ips = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            if (ips == null)
            {
                return;
            }
            ((NPlot2DPlot)ctr).CacheAxes(false);
            // All four axes are adjusted independently with the same step count; AdjustAxis skips
            // null secondary axes.
            AdjustAxis(ips.XAxis, numberOfZoomSteps, ctr);
            AdjustAxis(ips.YAxis, numberOfZoomSteps, ctr);
            AdjustAxis(ips.XAxis2, numberOfZoomSteps, ctr);
            AdjustAxis(ips.YAxis2, numberOfZoomSteps, ctr);
            ((NPlotSurface2D)ctr).OnInteractionOccured(this);
        }

        /// <summary>
        /// The step is 1, doubled with Ctrl and tripled with Shift, so Ctrl+Shift gives 6.
        /// </summary>
        public override void DoKeyDown(KeyEventArgs ke, UserControl ctr)
        {
            int step = 1;
            if (((NPlot2DPlot)ctr).IsControlKeyDown)
            {
                step = step * 2;
            }
            if (((NPlot2DPlot)ctr).IsShiftKeyDown)
            {
                step = step * 3;
            }

            if (ke.KeyCode == Keys.Add)
            {
                ZoomAllAxes(ctr, step);
            }
            else if (ke.KeyCode == Keys.Subtract)
            {
                ZoomAllAxes(ctr, -step);
            }
            else
            {
                // Keys other than Add and Subtract go to the base interaction unchanged.
                base.DoKeyDown(ke, ctr);
            }
        }
    }
}

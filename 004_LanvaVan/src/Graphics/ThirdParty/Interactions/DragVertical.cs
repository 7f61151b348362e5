/*
 * Pans the plot's y axes while the configured mouse button is dragged. A press strictly inside the
 * plot area arms the drag and stores the point. Each move takes the vertical pixel change since
 * the previous event and applies it to the first and second y axes separately. Each axis gets its
 * own reversal flip and its own shift, or a clamped ratio if it is logarithmic. The surface is
 * then notified. Any release while armed resets the state.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public class DragVertical : ExtendedInteraction
    {
        /// <summary>
        /// This is the step for logarithmic axes, and minRatio and maxRatio cap each event at a ±5%
        /// factor.
        /// </summary>
        private const double zoomRatio = 0.24;
        private const double minRatio = 0.95;
        private const double maxRatio = 1.05;

        public override void Reset()
        {
            base.Reset();
            _lastPoint = _unset;
        }

        /// <summary>
        /// A press is accepted only with the configured button and strictly inside the plot-area
        /// rectangle.
        /// </summary>
        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            if (e.Button == this.MouseButtonResponse)
            {
                PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;

                if (e.X > ps.PlotAreaBoundingBoxCache.Left
                    && e.X < ps.PlotAreaBoundingBoxCache.Right)
                {
                    if (e.Y > ps.PlotAreaBoundingBoxCache.Top
                        && e.Y < ps.PlotAreaBoundingBoxCache.Bottom)
                    {
                        _selectionInitiated = true;
                        _lastPoint.X = e.X;
                        _lastPoint.Y = e.Y;
                    }
                }
            }
        }

        public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
        {
            if (e.Button == this.MouseButtonResponse && this.SelectionInitiated)
            {
                PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;

                NPlot2DPlot plot = (NPlot2DPlot)ctr;

                // With only two axes, both y axes take their reversal and type from index 1. With
                // more than two, the second y axis reads index 2.
                int rangeIndex1st = 1; //(0 = domain, 1 = 1st range)
                int rangeIndex2nd = 1; //(0 = domain, 1 = 2nd range)

                if (plot.Axes.Length > 2)
                {
                    rangeIndex2nd = 2;
                }

                // The delta is measured from the previous move event. Its sign is the reverse of
                // the one in the horizontal drag because window pixel y grows downward.
                int diffToPass = e.Y - _lastPoint.Y;
                // This is a separate copy so that each y axis can be flipped on its own reversal
                // flag.
                int diffToPass2 = diffToPass;
                if (diffToPass != 0)
                {
                    if (plot.Axes[rangeIndex1st].Reversed == true)
                    {
                        diffToPass = -diffToPass;
                    }
                    if (plot.Axes[rangeIndex2nd].Reversed == true)
                    {
                        diffToPass2 = -diffToPass2;
                    }
                }

                // Runs before the physical axis caches are read.
                plot.CacheAxes(false);

                //1st Axis                
                if (plot.Axes[rangeIndex1st].AxisType == AxisType.LogarithmicAbsolute)
                {
                    if (ps.YAxis != null && ps.PhysicalYAxisCache != null)
                    {
                        // Example: diffToPass -10 and PixelWorldLength 0.05 give 1 - 0.12 = 0.88,
                        // which is clamped to 0.95. Both ends are multiplied by it.
                        double ratio = 1 + (diffToPass * zoomRatio * ps.PhysicalYAxisCache.PixelWorldLength);
                        if (ratio < minRatio) ratio = minRatio;
                        else if (ratio > maxRatio) ratio = maxRatio;
                        ps.YAxis.WorldMin *= ratio;
                        ps.YAxis.WorldMax *= ratio;
                    }
                }
                else
                {
                    if (ps.YAxis != null && ps.PhysicalYAxisCache != null)
                    {
                        // Adding the same offset to both ends keeps the span. Example: 0.5 * 4
                        // raises both ends by 2.
                        ps.YAxis.WorldMin += ps.PhysicalYAxisCache.PixelWorldLength * diffToPass;
                        ps.YAxis.WorldMax += ps.PhysicalYAxisCache.PixelWorldLength * diffToPass;
                    }
                }

                //2nd Axis
                if (plot.Axes[rangeIndex2nd].AxisType == AxisType.LogarithmicAbsolute)
                {
                    // Whether the second axis is logarithmic is read from rangeIndex2nd, not from
                    // the first axis.
                    if (ps.YAxis2 != null && ps.PhysicalYAxis2Cache != null)
                    {
                        double ratio = 1 + (diffToPass2 * zoomRatio * ps.PhysicalYAxis2Cache.PixelWorldLength);
                        if (ratio < minRatio) ratio = minRatio;
                        else if (ratio > maxRatio) ratio = maxRatio;
                        ps.YAxis2.WorldMin *= ratio;
                        ps.YAxis2.WorldMax *= ratio;
                    }
                }
                else
                {
                    if (ps.YAxis2 != null && ps.PhysicalYAxis2Cache != null)
                    {
                        ps.YAxis2.WorldMin += ps.PhysicalYAxis2Cache.PixelWorldLength * diffToPass2;
                        ps.YAxis2.WorldMax += ps.PhysicalYAxis2Cache.PixelWorldLength * diffToPass2;
                    }
                }

                // Stored so the next event's delta is incremental.
                _lastPoint = new Point(e.X, e.Y);
                ((NPlotSurface2D)ctr).OnInteractionOccured(this);
            }
        }

        /// <summary>
        /// Any release ends an armed drag, whichever button it was.
        /// </summary>
        public override void DoMouseUp(MouseEventArgs e, Control ctr)
        {
            if (this.SelectionInitiated)
            {
                this.Reset();
            }
        }

        private Point _lastPoint = new Point(-1, -1);
    }
}

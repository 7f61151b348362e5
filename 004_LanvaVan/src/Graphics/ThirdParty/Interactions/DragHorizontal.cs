/*
 * Pans the plot's x axes while the configured mouse button is dragged. A press strictly inside the
 * plot area arms the drag and stores the point. Each later move takes the horizontal pixel change
 * since the previous event, shifts both x axes by it, stores the new point and notifies the
 * surface. Logarithmic domain axes are scaled by a clamped ratio instead of shifted. Any release
 * while armed resets the state.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public class DragHorizontal : ExtendedInteraction
    {
        /// <summary>
        /// Turns per-pixel world length into the multiplicative step used for logarithmic axes.
        /// </summary>
        private const double zoomRatio = 0.24;
        /// <summary>
        /// Together with maxRatio, this limits each move event to at most a 5% change of a
        /// logarithmic axis.
        /// </summary>
        private const double minRatio = 0.95;
        private const double maxRatio = 1.05;

        /// <summary>
        /// Returns the last point to the unset marker, so a new drag needs a fresh press.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _lastPoint = _unset;
        }

        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            if (e.Button == this.MouseButtonResponse)
            {
                PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;

                // The comparisons are strict, so a press exactly on the plot-area border does not
                // start a drag.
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
            // ctr is cast to both NPlotSurface2D and NPlot2DPlot, so this handler expects a
            // control that is both.
            PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            if (e.Button == this.MouseButtonResponse && this.SelectionInitiated)
            {
                // This is measured from the previous move, not from the press, so each event
                // applies only the extra motion.
                int diff = e.X - _lastPoint.X;
                if (diff != 0)
                {
                    // Axes[0] is the domain axis, and when it is reversed the delta is negated.
                    if (((NPlot2DPlot)ctr).Axes[0].Reversed == true)
                    {
                        diff = -diff;
                    }
                }

                NPlot2DPlot plot = (NPlot2DPlot)ctr;
                // Runs before the physical axis caches are read below.
                plot.CacheAxes(false);

                // For a log axis, both ends are multiplied by the same ratio. For a linear axis,
                // the same world offset is subtracted from both ends, which keeps the span
                // unchanged.
                if (plot.Axes[0].AxisType == AxisType.LogarithmicAbsolute)
                {
                    if (ps.XAxis != null && ps.PhysicalXAxisCache != null)
                    {
                        // Example: diff 10, PixelWorldLength 0.05 gives 1 - 10*0.24*0.05 = 0.88,
                        // which is clamped to 0.95.
                        double ratio = 1 - (diff * zoomRatio * ps.PhysicalXAxisCache.PixelWorldLength);
                        if (ratio < minRatio) ratio = minRatio;
                        else if (ratio > maxRatio) ratio = maxRatio;
                        ps.XAxis.WorldMin *= ratio;
                        ps.XAxis.WorldMax *= ratio;
                    }
                    // The second x axis uses the same diff but its own pixel length, and the axis
                    // type still comes from Axes[0].
                    if (ps.XAxis2 != null && ps.PhysicalXAxis2Cache != null)
                    {
                        double ratio = 1 - (diff * zoomRatio * ps.PhysicalXAxis2Cache.PixelWorldLength);
                        if (ratio < minRatio) ratio = minRatio;
                        else if (ratio > maxRatio) ratio = maxRatio;
                        ps.XAxis2.WorldMin *= ratio;
                        ps.XAxis2.WorldMax *= ratio;
                    }
                }
                else
                {
                    if (ps.XAxis != null && ps.PhysicalXAxisCache != null)
                    {
                        // Example: PixelWorldLength 0.5 and diff 4 lower both WorldMin and
                        // WorldMax by 2.
                        ps.XAxis.WorldMin -= ps.PhysicalXAxisCache.PixelWorldLength * diff;
                        ps.XAxis.WorldMax -= ps.PhysicalXAxisCache.PixelWorldLength * diff;
                    }
                    if (ps.XAxis2 != null && ps.PhysicalXAxis2Cache != null)
                    {
                        ps.XAxis2.WorldMin -= ps.PhysicalXAxis2Cache.PixelWorldLength * diff;
                        ps.XAxis2.WorldMax -= ps.PhysicalXAxis2Cache.PixelWorldLength * diff;
                    }
                }

                // The next move measures its delta from here.
                _lastPoint = new Point(e.X, e.Y);
                ((NPlotSurface2D)ctr).OnInteractionOccured(this);
            }
        }

        /// <summary>
        /// The button is not checked, so any release ends an armed drag.
        /// </summary>
        public override void DoMouseUp(MouseEventArgs e, Control ctr)
        {
            if (this.SelectionInitiated)
            {
                this.Reset();
            }
        }

        /// <summary>
        /// Starts at (-1,-1), and Reset later sets it to _unset.
        /// </summary>
        private Point _lastPoint = new Point(-1, -1);
    }
}

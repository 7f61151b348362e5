/*
 * Implements rubber-band zooming on a 2D plot. Mouse down records the start corner and suspends
 * refreshing. Mouse moves redraw a reversible dashed frame, erasing the previous frame by drawing
 * it again. Mouse up turns the selected rectangle into new world limits for all four axes and
 * aligns isometric axes. It then raises the interaction event, zooming back one step if that
 * overflows, and resets. _unset is the inherited sentinel for a point that is not set.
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
	/// Summary description for ZoomSelection.
	/// </summary>
	public class ZoomSelection : ExtendedInteraction
	{
        /// <summary>
        /// Corner where the drag started, in client pixels.
        /// </summary>
        protected Point _startPoint = new Point(-1, -1);
        /// <summary>
        /// Last corner drawn; while it equals _unset, no frame is on screen to erase.
        /// </summary>
        protected Point _endPoint = new Point(-1, -1);

        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            // Refresh stays suspended from here until the button is released.
            if (e.Button == MouseButtonResponse)
            {
                ((IPeldaDor)ctr).SuspendRefresh = true;

                ctr.Cursor = Cursors.SizeAll;

                _selectionInitiated = true;
                _startPoint.X = e.X;
                _startPoint.Y = e.Y;
    			
                // Clearing the end point keeps the first move from erasing a frame that was never
                // drawn.
                _endPoint = _unset;
            }
        }

        public override void Reset()
        {
            _endPoint = _unset;
            _startPoint = _unset;
            base.Reset();
        }

        public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
        {
            if (e.Button == MouseButtonResponse && SelectionInitiated)
            {
                Point p = new Point(e.X, e.Y);

                // Dragging up-left or down-right shows the NWSE cursor; every other direction,
                // including purely horizontal or vertical drags, shows NESW.
                if (e.X - _startPoint.X < 0 && e.Y - _startPoint.Y < 0 || e.X - _startPoint.X > 0
                    && e.Y - _startPoint.Y > 0)
                {
                    ctr.Cursor = Cursors.SizeNWSE;
                }
                else
                {
                    ctr.Cursor = Cursors.SizeNESW;
                }

                // DrawReversibleFrame inverts pixels, so drawing the old frame again removes it
                // before the new frame is drawn.
                if (_endPoint != _unset)
                {
                    DrawRubberBand(_startPoint, _endPoint, ctr);
                }

                _endPoint = p;

                DrawRubberBand(_startPoint, _endPoint, ctr);
            }
        }

        public override void DoMouseUp(MouseEventArgs e, Control ctr)
        {
            if (SelectionInitiated)
            {
                if (e.Button == MouseButtonResponse)
                {
                    NPlotSurface2D optionsctr = ctr as NPlotSurface2D;
                    PlotSurface2D ips = optionsctr.InnerPlotSurface2D;

                    _endPoint.X = e.X;
                    _endPoint.Y = e.Y;

                    if (_endPoint != _unset)
                    {
                        DrawRubberBand(_startPoint, _endPoint, ctr);
                    }

                    Point minNPoint = Point.Empty;
                    minNPoint.X = Math.Min(_startPoint.X, _endPoint.X);
                    minNPoint.Y = Math.Min(_startPoint.Y, _endPoint.Y);

                    Point maxNPoint = Point.Empty;
                    maxNPoint.X = Math.Max(_startPoint.X, _endPoint.X);
                    maxNPoint.Y = Math.Max(_startPoint.Y, _endPoint.Y);

                    Rectangle plotArea = ips.PlotAreaBoundingBoxCache;

                    // A click without movement gives equal corners and zooms nothing; refresh
                    // still resumes and the state resets below.
                    if (minNPoint != maxNPoint)
                    {
                        optionsctr.CacheAxes();
                        int adjustCounter = 0;


                        // Only the primary X and Y results are counted; the tooltip appears when
                        // their sum exceeds 1. The secondary axes are set but not counted.
                        adjustCounter += ips.PhysicalXAxisCache.SetWorldLimitsFromPhysical(minNPoint, maxNPoint);
                        ips.PhysicalXAxis2Cache.SetWorldLimitsFromPhysical(minNPoint, maxNPoint);
                        // For Y, the corners are passed in reverse order because screen Y grows
                        // downward, so the lower, larger-Y edge becomes the world minimum.
                        adjustCounter += ips.PhysicalYAxisCache.SetWorldLimitsFromPhysical(maxNPoint, minNPoint);
                        ips.PhysicalYAxis2Cache.SetWorldLimitsFromPhysical(maxNPoint, minNPoint);

                        if (adjustCounter > 1)
                        {
                            optionsctr.ShowToolTipMessage(Properties.Resource.NoZoomSelected);
                        }
                        NPlot2DPlot.AdjustIsoMetricAxis((NPlot2DPlot)optionsctr, false, NPlot2DPlot.AdjustAxisRule.TakeOuterValues);
                        try
                        {
                            // If raising the event overflows the graphics, the zoom is rolled back
                            // one step.
                            optionsctr.OnInteractionOccured(this);
                        }
                        catch (GraphicsOverflowException)
                        {
                            ((NPlot2DPlot)ctr).ZoomBackOneStep();
                        }
                    }

                    ((IPeldaDor)ctr).SuspendRefresh = false;
                }

                // On every release after a selection began, even with another button, the cursor
                // is restored and the state is reset.
                ctr.Cursor = Cursors.Default;
                Reset();
            }
        }

        /// <summary>
        /// DrawReversibleFrame works in screen coordinates, so the corners and the plot area are
        /// converted to screen space first. The band is clipped to the plot area before drawing.
        /// </summary>
        protected void DrawRubberBand(Point start, Point end, Control ctr)
        {
            PlotSurface2D ips = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            Rectangle MovingRect;

            MovingRect = new Rectangle();

            Rectangle test = ctr.RectangleToScreen(new Rectangle(ips.PlotAreaBoundingBoxCache.X, ips.PlotAreaBoundingBoxCache.Y, ips.PlotAreaBoundingBoxCache.Width, ips.PlotAreaBoundingBoxCache.Height));

            start = ctr.PointToScreen(start);
            end = ctr.PointToScreen(end);

            if (start.X < end.X)
            {
                MovingRect.X = start.X;
                MovingRect.Width = end.X - start.X;
            }
            else
            {
                MovingRect.X = end.X;
                MovingRect.Width = start.X - end.X;
            }

            if (start.Y < end.Y)
            {
                MovingRect.Y = start.Y;
                MovingRect.Height = end.Y - start.Y;
            }
            else
            {
                MovingRect.Y = end.Y;
                MovingRect.Height = start.Y - end.Y;
            }

            // If the band and the plot area do not overlap, Intersect returns an empty rectangle.
            MovingRect = Rectangle.Intersect(MovingRect, test);

            ControlPaint.DrawReversibleFrame(new Rectangle(MovingRect.X, MovingRect.Y, MovingRect.Width,
                MovingRect.Height), Color.White, FrameStyle.Dashed);
        }
	}
}

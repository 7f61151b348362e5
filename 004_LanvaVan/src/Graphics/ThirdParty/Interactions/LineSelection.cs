/*
 * Lets the user drag a rubber-band line over the plot and reports its ends in world coordinates. A
 * press inside the plot area stores the start. Each move with the configured button toggles off
 * the previous reversible line and draws the new one. On release the line is drawn once more. If
 * the ends differ and either lies in the plot area, both ends are converted using the first x axis
 * with each y axis. The result is passed to OnLineSelect on the control, which is cast to
 * IPeldaDor.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.Utils;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public class LineSelection : ExtendedInteraction
    {
        /// <summary>
        /// Both points go back to the unset marker before base state is cleared.
        /// </summary>
        public override void Reset()
        {
            _startPoint = _unset;
            _endPoint = _unset;
            base.Reset();
        }

        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            Rectangle r = ((NPlotSurface2D)ctr).InnerPlotSurface2D.PlotAreaBoundingBoxCache;

            // Only the position is checked here; the button is checked on move and release.
            if (e.X > r.Left && e.X < r.Right && e.Y > r.Top && e.Y < r.Bottom)
            {
                _selectionInitiated = true;
                _startPoint.X = e.X;
                _startPoint.Y = e.Y;
                // The end is cleared so the first move does not toggle a line that was never
                // drawn.
                _endPoint = _unset;
            }
        }

        public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
        {
            if (e.Button == this.MouseButtonResponse && this.SelectionInitiated)
            {
                Point endPoint = new Point(e.X, e.Y);

                // Redrawing the previous line toggles it off before the new one is drawn.
                if (_endPoint != _unset)
                {
                    DrawReversibleLine(_startPoint, _endPoint, ctr);
                }
                _endPoint = endPoint;
                DrawReversibleLine(_startPoint, _endPoint, ctr);
            }
        }

        public override void DoMouseUp(MouseEventArgs e, Control ctr)
        {
            PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            if (e.Button == this.MouseButtonResponse && this.SelectionInitiated)
            {
                _endPoint.X = e.X;
                _endPoint.Y = e.Y;
                // Clearing the flag stops later moves from drawing.
                this._selectionInitiated = false;

                if (_endPoint != _unset)
                {
                    DrawReversibleLine(_startPoint, _endPoint, ctr);
                }

                Rectangle r = ps.PlotAreaBoundingBoxCache;
                // A click without movement produces no selection.
                if (_startPoint != _endPoint)
                {
                    // One inside end is enough. For example, a drag from inside the plot to past
                    // its right edge still selects.
                    if (r.Contains(_startPoint) || r.Contains(_endPoint))
                    {
                        // Points 1 and 2 pair x with the first y axis, while points 3 and 4 pair x
                        // with the second y axis.
                        XYPosition selectedPoint1 = new XYPosition(-1, ps.PhysicalXAxisCache.PhysicalToWorld(_startPoint, true), ps.PhysicalYAxisCache.PhysicalToWorld(_startPoint, true));
                        XYPosition selectedPoint2 = new XYPosition(-1, ps.PhysicalXAxisCache.PhysicalToWorld(_endPoint, true), ps.PhysicalYAxisCache.PhysicalToWorld(_endPoint, true));

                        XYPosition selectedPoint3 = new XYPosition(-1, ps.PhysicalXAxisCache.PhysicalToWorld(_startPoint, true), ps.PhysicalYAxis2Cache.PhysicalToWorld(_startPoint, true));
                        XYPosition selectedPoint4 = new XYPosition(-1, ps.PhysicalXAxisCache.PhysicalToWorld(_endPoint, true), ps.PhysicalYAxis2Cache.PhysicalToWorld(_endPoint, true));

                        // Both points are cleared before the event is raised.
                        _startPoint = _unset;
                        _endPoint = _unset;

                        ((IPeldaDor)ctr).OnLineSelect(new SelectPointsEventArgs(selectedPoint1, selectedPoint2, selectedPoint3, selectedPoint4));
                    }
                }
            }
        }

        /// <summary>
        /// Converts both points to screen coordinates and clamps only the end point to the plot
        /// area. Example: with r.X 100 and r.Width 300, an end.X of 450 becomes 400.
        /// </summary>
        private void DrawReversibleLine(Point start, Point end, Control ctr)
        {
            PlotSurface2D ps = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            Rectangle r = ctr.RectangleToScreen(new Rectangle(ps.PlotAreaBoundingBoxCache.X, ps.PlotAreaBoundingBoxCache.Y, ps.PlotAreaBoundingBoxCache.Width, ps.PlotAreaBoundingBoxCache.Height));

            start = ctr.PointToScreen(start);
            end = ctr.PointToScreen(end);

            if (end.X > r.X + r.Width)
            {
                end.X = r.X + r.Width;
            }
            if (end.X < r.X)
            {
                end.X = r.X;
            }
            if (end.Y > r.Y + r.Height)
            {
                end.Y = r.Y + r.Height;
            }
            if (end.Y < r.Y)
            {
                end.Y = r.Y;
            }

            // Drawn in white as a reversible line, so drawing the same segment again removes it.
            ControlPaint.DrawReversibleLine(start, end, Color.White);
        }

        private XYPosition _linePhysical1 = XYPosition.NaN;
        private XYPosition _linePhysical2 = XYPosition.NaN;

        /// <summary>
        /// Starts at (-1,-1), and Reset later sets both points to _unset.
        /// </summary>
        private Point _startPoint = new Point(-1, -1);
        private Point _endPoint = new Point(-1, -1);
    }
}

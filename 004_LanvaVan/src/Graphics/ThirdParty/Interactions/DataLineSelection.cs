/*
 * Lets the user drag a line from one data point on a plot surface and reports the line through the
 * control's OnLineSelect. Mouse down snaps the start to the nearest visible data point on screen.
 * Mouse move redraws a reversible line from that point to the cursor. Mouse up finds the point
 * nearest the release position, erases the line and raises the selection in world coordinates for
 * both Y axes. The handlers share the start and end pixels, the found indices and the plot
 * reference, so DoMouseDown must run before the other two, and Reset clears that shared state.
 */
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public class DataLineSelection : ExtendedInteraction
    {
        private IPeldaDor _plot;
        private XYPosition _linePhysical1 = XYPosition.NaN;
        private XYPosition _linePhysical2 = XYPosition.NaN;

        /// <summary>
        /// Pixel positions in control client coordinates. After a mouse down that finds a point,
        /// _startPoint holds the snapped pixel of that data point rather than the click position,
        /// while _endPoint follows the cursor.
        /// </summary>
        private Point _startPoint = new Point(-1, -1);
        private Point _endPoint = new Point(-1, -1);
        private int _index1 = -1;
        private int _index2 = -1;
        /// <summary>
        /// Dataset that held the start point; -1 until a mouse down finds one.
        /// </summary>
        private int _datasetIndex = -1;

        /// <summary>
        /// Clears the drag state so the next DoMouseDown starts fresh, then lets the base class
        /// clear its own state.
        /// </summary>
        public override void Reset()
        {
            _startPoint = _unset;
            _endPoint = _unset;
            _index1 = -1;
            _index2 = -1;
            _datasetIndex = -1;
            base.Reset();
        }

        public override void DoMouseDown(MouseEventArgs e, Control ctr)
        {
            _selectionInitiated = true;
            _startPoint.X = e.X;
            _startPoint.Y = e.Y;
            // The control must be both an NPlotSurface2D and an IPeldaDor, or these casts throw.
            var surf = (NPlotSurface2D)ctr;
            // The plot is kept in a field because FindClosestDatapoint reads the dataset list from
            // it, including when DoMouseUp calls it later.
            _plot = (IPeldaDor)ctr;
            
            if (e.Button == MouseButtonResponse)
            {
                // Find the closest datapoint to the start point
                int dataSetIndex;
                System.Drawing.Point closestPoint;
                _index1 = FindClosestDatapoint(surf.InnerPlotSurface2D, _startPoint, out dataSetIndex,out closestPoint);

                // On a miss, _startPoint keeps the raw click position and no line is drawn.
                if (_index1 == -1)
                {
                    // Datapoint not found.
                    return;
                }
                
            
                _datasetIndex = dataSetIndex;
                // The cursor becomes the end and the snapped data point becomes the start, so the
                // first line already runs from the data point to the mouse. Example: a click at
                // (120, 80) whose nearest point lies at (118, 84) draws from (118, 84) to (120,
                // 80).
                _endPoint = _startPoint;

                _startPoint = closestPoint;
                if (!_selectionInitiated)
                {
                    _selectionInitiated = true;

                }

                // This first draw is what DoMouseMove erases on the next move, since drawing the
                // same reversible line twice restores the screen.
                DrawReversibleLine(_startPoint, _endPoint, ctr);
            }
        }

        /// <summary>
        /// Returns the index of the closest datapoint. Returns -1 when no datapoint was found
        /// </summary>
        private int FindClosestDatapoint(PlotSurface2D ps, Point findPoint,out int datasetIndex,out Point closestScreenDataPoint)
        {

            // Searches every visible dataset whose PlotStyleIsFixed is false, converts each point
            // to pixels and keeps the one with the smallest squared distance, so no square root is
            // needed to compare. Because the test is strictly less-than, a tie keeps the point
            // found first. With no candidate datasets, or with null or empty value lists, the
            // result stays -1 with (-1, -1) as the pixel.
            var closest = double.MaxValue;
            var index = -1;
            datasetIndex = -1;
            closestScreenDataPoint=new Point(-1,-1);
            for (var plot2DIndex = 0; plot2DIndex < _plot.Datasets.Count; plot2DIndex++)
            {
                if (_plot.Datasets[plot2DIndex].Visible && !_plot.Datasets[plot2DIndex].PlotStyleIsFixed)
                    {


                        var yValues = _plot.Datasets[plot2DIndex].X.Values;
                        var zValues = _plot.Datasets[plot2DIndex].Y.Values;
                        if (yValues != null && zValues != null)
                        {
                            for (var pointIndex = 0; pointIndex < yValues.Count; pointIndex++)
                            {
                                var physicalYValues =
                                    ps.PhysicalXAxisCache
                                        .WorldToPhysical(yValues[pointIndex], true);
                                // The Y position comes from the axis the dataset is drawn
                                // against.
                                var physicalZValues =
                                    (_plot.Datasets[plot2DIndex].UseDefaultYAxis ? ps.PhysicalYAxisCache : ps.PhysicalYAxis2Cache)
                                        .WorldToPhysical(zValues[pointIndex], true);

                                // Pixel coordinates are truncated to int before the distance is
                                // taken.
                                var point = new Point((int) physicalYValues.X, (int) physicalZValues.Y);

                                double diffX = findPoint.X - point.X;
                                double diffY = findPoint.Y - point.Y;
                                // Example: searching from (100, 50) against a point at (103, 54)
                                // gives diffs -3 and -4 and a squared distance of 25.
                                var current = (diffX*diffX + diffY*diffY);
                                if (current < closest)
                                {
                                    datasetIndex = plot2DIndex;
                                    index = pointIndex;
                                    closest = current;
                                    closestScreenDataPoint=new Point(point.X,point.Y);
                                }
                            }
                        }
                    
                }
            }

            return index;
        }

        public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
        {
            // Acts only while the drag button is held and a selection is in progress. The previous
            // line, if any, is drawn again to erase it, then the line to the new cursor is drawn;
            // the start pixel stays fixed during the drag.
            if (e.Button == MouseButtonResponse && SelectionInitiated)
            {
                var endPoint = new Point(e.X, e.Y);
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
            var surf = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            if (e.Button == MouseButtonResponse && SelectionInitiated)
            {
                _endPoint.X = e.X;
                _endPoint.Y = e.Y;

                // Find the closest datapoint to the end point
                int dataSetIndex;
                System.Drawing.Point closestPoint;

                // Only the index of the nearest point is kept; the end position reported below is
                // the raw release pixel, not the snapped one.
                _index2 = FindClosestDatapoint(surf, _endPoint, out dataSetIndex, out closestPoint);

                // Clearing the flag ends the drag, so later mouse moves draw nothing.
                _selectionInitiated = false;
                if (_endPoint != _unset)
                {
                    // Erases the last line drawn by DoMouseMove or DoMouseDown.
                    DrawReversibleLine(_startPoint, _endPoint, ctr);
                }

                var bbox = surf.PlotAreaBoundingBoxCache;
                // A click without movement, or a line with neither end inside the plot area,
                // raises no selection, and the start and end pixels stay as they are until the
                // next mouse down or Reset.
                if (_startPoint != _endPoint)
                {
                    if (bbox.Contains(_startPoint) || bbox.Contains(_endPoint))
                    {
                        // Each end is converted to world coordinates twice, once against the
                        // primary Y axis and once against the secondary one, so the listener gets
                        // both readings; the indices from the two searches travel with the
                        // positions.
                        var physical1 = new XYPosition(_index1, surf.PhysicalXAxisCache.PhysicalToWorld(_startPoint, true),
                                                       surf.PhysicalYAxisCache.PhysicalToWorld(_startPoint, true));
                        var physical2 = new XYPosition(_index2, surf.PhysicalXAxisCache.PhysicalToWorld(_endPoint, true),
                                                       surf.PhysicalYAxisCache.PhysicalToWorld(_endPoint, true));


                        var physicalAlt1 = new XYPosition(_index1, surf.PhysicalXAxisCache.PhysicalToWorld(_startPoint, true),
                                                          surf.PhysicalYAxis2Cache.PhysicalToWorld(_startPoint, true));

                        var physicalAlt2 = new XYPosition(_index2, surf.PhysicalXAxisCache.PhysicalToWorld(_endPoint, true),
                                                        surf.PhysicalYAxis2Cache.PhysicalToWorld(_endPoint, true));
                        // The points are cleared before the event is raised.
                        _startPoint = _unset;
                        _endPoint = _unset;


                        ((IPeldaDor)ctr).OnLineSelect(new SelectPointsEventArgs(physical1, physical2,physicalAlt1,physicalAlt2));
                    }
                }
            }

        }

        private void DrawReversibleLine(Point start, Point end, Control ctr)
        {
            var surf = ((NPlotSurface2D)ctr).InnerPlotSurface2D;
            // The plot area is converted to screen coordinates because
            // ControlPaint.DrawReversibleLine works in screen coordinates, not client ones.
            var plotArea = ctr.RectangleToScreen(new Rectangle(surf.PlotAreaBoundingBoxCache.X, surf.PlotAreaBoundingBoxCache.Y,
                                                               surf.PlotAreaBoundingBoxCache.Width, surf.PlotAreaBoundingBoxCache.Height));

            start = ctr.PointToScreen(start);
            end = ctr.PointToScreen(end);
            //right maximum
            if (end.X > plotArea.X + plotArea.Width)
            {
                end.X = plotArea.X + plotArea.Width;
            }
            //left minimum
            if (end.X < plotArea.X)
            {
                end.X = plotArea.X;
            }
            if (end.Y > plotArea.Y + plotArea.Height)
            {
                end.Y = plotArea.Y + plotArea.Height;
            }
            if (end.Y < plotArea.Y)
            {
                end.Y = plotArea.Y;
            }
            // Drawing the same line again with the same colour reverses the first draw, which
            // DoMouseMove and DoMouseUp rely on to erase it.
            ControlPaint.DrawReversibleLine(start, end, Color.White);
        }

    }
}

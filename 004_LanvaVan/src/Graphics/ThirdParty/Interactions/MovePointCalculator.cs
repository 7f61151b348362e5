/*
 * Moves a plotted point with the keyboard and reports each move through PositionChanged, which
 * carries the original position and the new one. Assigning NPlot2DPlot hooks that plot's KeyDown
 * event and unhooks the previous plot's, so keys act only once a plot is set. In snap mode Left
 * and Right step along the dataset's own points by index. Otherwise the arrow keys move the point
 * by whole pixels, and the new pixel is converted back to world values. Enter signals the end with
 * a NaN pair; Escape first restores the original position and then sends the same pair, and
 * MinimumX and MaximumX, when not NaN, block moves that reach them.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Maths;
using LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public class MovePointCalculator : ExtendedInteraction
    {
        public int _datasetIndex;
        /// <summary>
        /// The position at construction time; it is sent as the old value with every change and
        /// restored by Escape.
        /// </summary>
        private readonly XYPosition _originalPosition;
        private XYPosition _presentPosition;
        private readonly bool _snapToDatapoints;
        private double _minimumX;
        private double _maximumX;
        private NPlot2DPlot _plot2d;
        /// <summary>
        /// Reverse swaps which way Left and Right walk through the dataset's indices in snap mode.
        /// </summary>
        private readonly Direction _direction = Direction.Forward;

        /// <summary>
        /// Both the original and the present position start as the given one. Passing NaN for
        /// minimumX or maximumX removes that limit.
        /// </summary>
        public MovePointCalculator(XYPosition position, bool snapToDatapoints, double minimumX, double maximumX, int datasetIndex, Direction direction)
        {
            _originalPosition = position;
            _presentPosition = position;
            _snapToDatapoints = snapToDatapoints;
            _minimumX = minimumX;
            _maximumX = maximumX;
            _datasetIndex = datasetIndex;
            _direction = direction;
        }

        public int DatasetIndex
        {
            get { return _datasetIndex; }
            set { _datasetIndex = value; }
        }

        public double MinimumX
        {
            get { return _minimumX; }
            set { _minimumX = value; }
        }

        public double MaximumX
        {
            get { return _maximumX; }
            set { _maximumX = value; }
        }

        public NPlot2DPlot NPlot2DPlot
        {
            get { return _plot2d; }
            set
            {
                // Unsubscribing from the old plot before switching keeps a replaced plot from
                // still driving this calculator.
                if (_plot2d != null)
                {
                    _plot2d.KeyDown -= (_plot2d_KeyDown);
                }
                _plot2d = value;
                if (_plot2d != null)
                {
                    _plot2d.KeyDown += (_plot2d_KeyDown);
                }
            }
        }

        /// <summary>
        /// Ctrl multiplies the step by 10 and Shift by 5, so Ctrl+Shift gives 50. Example: Left
        /// with both held turns -1 into -50.
        /// </summary>
        private static int GetNrOfSteps(int initialSteps, KeyEventArgs e)
        {
            var nrOfSteps = initialSteps;
            if (e.Control)
            {
                nrOfSteps = nrOfSteps*10;
            }
            if (e.Shift)
            {
                nrOfSteps = nrOfSteps*5;
            }
            return nrOfSteps;
        }

        /// <summary>
        /// Returns the dataset index holding exactly the position's X and Y. The stored Index is
        /// tried first, then a linear search using exact double equality. If nothing matches, the
        /// stored Index is returned unchanged, and it may lie outside the dataset.
        /// </summary>
        private int FindIndex(XYPosition position)
        {
            if (position.Index >= 0 && position.Index < NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count)
            {
                if (NPlot2DPlot.Datasets[DatasetIndex].X.Values[position.Index] == position.X
                    && NPlot2DPlot.Datasets[DatasetIndex].Y.Values[position.Index] == position.Y)
                    return position.Index;
            }

            var count = NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count;
            for (var i = 0; i < count; i++)
            {
                if (NPlot2DPlot.Datasets[DatasetIndex].X.Values[i] == position.X &&
                    NPlot2DPlot.Datasets[DatasetIndex].Y.Values[i] == position.Y)
                {
                    return i;
                }
            }
            return position.Index;
        }

        private void _plot2d_KeyDown(object sender, KeyEventArgs e)
        {
            // Ignores keys until a plot with datasets is assigned and DatasetIndex is within
            // range.
            if (NPlot2DPlot == null || NPlot2DPlot.Datasets == null || DatasetIndex >= NPlot2DPlot.Datasets.Count)
                return;
            if (DatasetIndex < 0) return;
            if (_snapToDatapoints)
            {
                // The step starts from the index where the present values actually sit, found by
                // value, because _presentPosition.Index can drift from the data index through the
                // tracking below.
                var index = FindIndex(_presentPosition);
                // This index moves by the raw step whatever the Direction and is never clamped. It
                // becomes the new position's Index, while X and Y come from the clamped data
                // index.
                var today = _presentPosition.Index;
                switch (e.KeyCode)
                {
                    case Keys.Left:
                        if (_direction == Direction.Reverse)
                            index += GetNrOfSteps(1, e);
                        else
                            index += GetNrOfSteps(-1, e);

                        today += GetNrOfSteps(-1, e);

                        // The data index is clamped to the dataset. Example: at index 3 in Forward
                        // direction, Left with Shift gives 3 - 5 = -2, which becomes 0.
                        if (index < 0) index = 0;
                        if (index >= NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count) index = NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count - 1;
                        var leftPosition = new XYPosition(index,
                            NPlot2DPlot.Datasets[DatasetIndex].X.Values[index],
                            NPlot2DPlot.Datasets[DatasetIndex].Y.Values[index]);

                        // Left is checked only against MinimumX; a point reaching or passing it
                        // leaves the position unchanged and raises no event.
                        if ((!Double.IsNaN(MinimumX)) && (leftPosition.X <= MinimumX))
                        {
                            // Limit the reached
                            return;
                        }
                        // The new position takes X and Y from the dataset and its Index from the
                        // tracked value.
                        _presentPosition = new XYPosition(leftPosition);
                        _presentPosition.Index = today;
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(_originalPosition, _presentPosition));
                        break;
                    case Keys.Right:
                        if (_direction == Direction.Reverse)
                            index += GetNrOfSteps(-1, e);
                        else
                            index += GetNrOfSteps(1, e);

                        today += GetNrOfSteps(1, e);

                        // Example: with 10 points, index 8 in Forward direction, Right with Ctrl
                        // gives 8 + 10 = 18, which is clamped to 9.
                        if (index < 0) index = 0;
                        if (index >= NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count) index = NPlot2DPlot.Datasets[DatasetIndex].X.Values.Count - 1;
                        var rightPosition = new XYPosition(index,
                            NPlot2DPlot.Datasets[DatasetIndex].X.Values[index],
                            NPlot2DPlot.Datasets[DatasetIndex].Y.Values[index]);

                        // Right is checked only against MaximumX, with the same effect as the Left
                        // check.
                        if ((!Double.IsNaN(MaximumX)) && (rightPosition.X >= MaximumX))
                        {
                            // Limit the reached
                            return;
                        }
                        _presentPosition = new XYPosition(rightPosition);
                        _presentPosition.Index = today;
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(_originalPosition, _presentPosition));
                        break;
                    case Keys.Enter:
                        // Enter keeps the present position and sends a NaN old/new pair.
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(XYPosition.NaN, XYPosition.NaN));
                        break;
                    case Keys.Escape:
                        // Escape returns to the original position, reports that change, then sends
                        // the same NaN pair as Enter.
                        _presentPosition = _originalPosition;
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(_originalPosition, _presentPosition));
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(XYPosition.NaN, XYPosition.NaN));
                        break;
                }
            }
            else
            {
                // Free mode works in pixels. The present world position is mapped against the X
                // axis and whichever Y axis the dataset uses, and the +0.5 rounds non-negative
                // coordinates to the nearest pixel.
                var surface = NPlot2DPlot.InnerPlotSurface2D;
                var present = surface.PhysicalXAxisCache.WorldToPhysical(_presentPosition.X, true);
                var presentY = NPlot2DPlot.Datasets[DatasetIndex].UseDefaultYAxis ? surface.PhysicalYAxisCache.WorldToPhysical(_presentPosition.Y, true) : surface.PhysicalYAxis2Cache.WorldToPhysical(_presentPosition.Y, true);
                var presentPixel = new System.Drawing.Point((int)(present.X + 0.5f), (int)(presentY.Y + 0.5f));
                switch (e.KeyCode)
                {
                        case Keys.Up:
                        // Up subtracts from Y because pixel Y grows downward in WinForms; each
                        // press moves 1, 10, 5 or 50 pixels depending on Ctrl and Shift.
                        presentPixel.Y += GetNrOfSteps(-1, e);
                        break;
                        case Keys.Down:
                        presentPixel.Y += GetNrOfSteps(1, e);
                        break;
                        case Keys.Left:
                        presentPixel.X += GetNrOfSteps(-1, e);
                        break;
                        case Keys.Right:
                        presentPixel.X += GetNrOfSteps(1, e);
                        break;
                         case Keys.Enter:
                         OnPositionChanged(new ValueChangeEventArgs<XYPosition>(XYPosition.NaN, XYPosition.NaN));
                         return;
                        case Keys.Escape:
                        _presentPosition = _originalPosition;
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(_originalPosition, _presentPosition));
                        OnPositionChanged(new ValueChangeEventArgs<XYPosition>(XYPosition.NaN, XYPosition.NaN));
                        return;
                        // Any other key leaves everything unchanged and raises nothing.
                        default:
                        return;
                }

                // The moved pixel is mapped back to world values; the result gets Index -1 because
                // it is not tied to a data point.
                var presentWorldX = surface.PhysicalXAxisCache.PhysicalToWorld(presentPixel, true);
                var presentWorldY = NPlot2DPlot.Datasets[DatasetIndex].UseDefaultYAxis ? surface.PhysicalYAxisCache.PhysicalToWorld(presentPixel, true): surface.PhysicalYAxis2Cache.PhysicalToWorld(presentPixel, true);
                var position = new XYPosition(-1, presentWorldX, presentWorldY);

                // Unlike snap mode, both limits are checked on every move, so any move that leaves
                // X at or beyond a limit is dropped, vertical moves included.
                if ((!Double.IsNaN(MaximumX)) && (position.X >= MaximumX))
                {
                    return;
                }

                if ((!Double.IsNaN(MinimumX)) && (position.X <= MinimumX))
                {
                    return;
                }

                _presentPosition = position;
                OnPositionChanged(new ValueChangeEventArgs<XYPosition>(_originalPosition, _presentPosition));
            }    


        }

        public event ValueChangeEventHandler<XYPosition> PositionChanged;

        /// <summary>
        /// Raises PositionChanged for any subscribers; with none it does nothing.
        /// </summary>
        public void OnPositionChanged(ValueChangeEventArgs<XYPosition> e)
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, e);
            }
        }
    }
}

/*
 * Draws a connector that joins any number of input points on the left to any number of output
 * points on the right, and limits how those points may be dragged. OnRender rebuilds the line
 * geometry from the current point positions. Move then shifts the stored line ends of a dragged
 * point and re-runs AdjustGeometry, which puts the shared vertical line midway between the
 * rightmost input end and the leftmost output end. CanMove reads the Inputs and Outputs list order
 * as top-to-bottom order and trims offsets so points keep 20-unit gaps and stay apart
 * horizontally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    [Serializable]
    class MultiConnection : Connection
    {
        public MultiConnection()
        {
            Inputs = new List<ConnectionPoint>();
            Outputs = new List<ConnectionPoint>();
        }

        /// <summary>
        /// CanMove treats list order as vertical order: the entry at index i-1 is the point above,
        /// and it must stay at least 20 units higher.
        /// </summary>
        public IList<ConnectionPoint> Inputs { get; private set; }
        public IList<ConnectionPoint> Outputs { get; private set; }

        /// <summary>
        /// Yields all inputs first and then all outputs. It is lazy, so it reflects the lists at
        /// the moment of enumeration.
        /// </summary>
        public override IEnumerable<ConnectionPoint> ConnectionPoints
        {
            get
            {
                foreach(var input in Inputs)
                    yield return input;
                foreach(var output in Outputs)
                    yield return output;
            }
        }

        // Lines to be drawn in OnRender.
        [NonSerialized]
        Dictionary<ConnectionPoint, LineGeometry> _inputLines;
        /// <summary>
        /// The line dictionaries are keyed by connection point so Move can find the line of a
        /// dragged point. These fields are not serialized, so they are null after deserialization
        /// until OnRender runs again.
        /// </summary>
        [NonSerialized]
        Dictionary<ConnectionPoint, LineGeometry> _outputLines;
        [NonSerialized]
        LineGeometry _verticalLine;

        public override void OnRender(DrawingContext drawingContext)
        {
            // Set the outer end points of the lines from the connection points
            _inputLines = new Dictionary<ConnectionPoint, LineGeometry>();
            // Each input line starts at the right edge of its point, at half the point's height.
            // Its inner end is set later by AdjustGeometry.
            foreach(var input in Inputs)
            {
                var line = new LineGeometry();
                line.StartPoint = new Point(input.X + input.Width, input.Y + input.Height / 2);
                _inputLines.Add(input, line);
            }
            _outputLines = new Dictionary<ConnectionPoint, LineGeometry>();
            // Each output line ends at the left edge of its point, at half the point's height.
            foreach(var output in Outputs)
            {
                var line = new LineGeometry();
                line.EndPoint = new Point(output.X, output.Y + output.Height / 2);
                _outputLines.Add(output, line);
            }
            // The vertical line's ends are filled in by AdjustGeometry from the extreme Y values.
            _verticalLine = new LineGeometry();

            // Update geometry to match connected points. Allign vertical line between inputs and outputs.
            AdjustGeometry();

            // Now draw the lines
            foreach(var input in _inputLines.Values)
                drawingContext.DrawGeometry(null, _pen, input);
            foreach(var output in _outputLines.Values)
                drawingContext.DrawGeometry(null, _pen, output);
            drawingContext.DrawGeometry(null, _pen, _verticalLine);
        }

        public override bool ContainsPoint(Point point)
        {
            var contained = false;
            // The null checks cover the time before the first render. A hit is any line stroke
            // within 5 units of the point; once one hit is found, `||` skips the remaining
            // StrokeContains calls.
            if(_inputLines != null)
                foreach(var inputLine in _inputLines.Values)
                    contained = contained || inputLine.StrokeContains(_pen, point, 5, ToleranceType.Absolute);
            if(_outputLines != null)
                foreach(var outputLine in _outputLines.Values)
                    contained = contained || outputLine.StrokeContains(_pen, point, 5, ToleranceType.Absolute);
            if (_verticalLine != null)
                contained = contained || _verticalLine.StrokeContains(_pen, point, 5, ToleranceType.Absolute);
            return contained;
        }

        public override Vector CanMove(Shape shape, Vector offset)
        {
            if(IsSelected) return offset; // No solo moves inside group.
            var point = shape as ConnectionPoint;
            // The offset returned by one point's check is passed to the next point, so a group
            // move ends with the offset left after every point's check.
            if(shape == this)
                foreach(var cp in ConnectionPoints) // Move group -> check each point.
                    offset = cp.CanMove(this, offset);
            else if(point != null)
            {
                if(Inputs.Contains(point))
                {
                    var pointIndex = Inputs.IndexOf(point);

                    // Example: the input above is at Y=100 and this one at Y=140, so limitUp =
                    // 100-140+20 = -20. A move of -30 is clamped to -20, which leaves the point 20
                    // below its neighbour. The first input has no upper limit.
                    var limitUp = (pointIndex == 0)
                        ? offset.Y
                        : Inputs[pointIndex - 1].Y - point.Y + 20;
                    if(offset.Y < 0)
                        offset.Y = Math.Max(offset.Y, limitUp);
                    else if(offset.Y > 0)
                    {
                        // Mirror of limitUp: the point must stay at least 20 above the next input,
                        // and the last input has no lower limit.
                        var limitDown = (pointIndex == Inputs.Count - 1)
                        ? offset.Y
                        : Inputs[pointIndex + 1].Y - point.Y - 20;
                        offset.Y = Math.Min(offset.Y, limitDown);
                    }
                    if(offset.X > 0)
                    {
                        // Connection(this) cannot be moved close to RIGHT of the input points.
                        var limitRight = Double.PositiveInfinity;
                        // Example: outputs at X=200 and X=180 and this input at X=100 give
                        // limitRight = 180-100-20 = 60.
                        foreach(var output in Outputs)
                            limitRight = Math.Min(limitRight, output.X);
                        limitRight = limitRight - point.X - 20;
                        offset.X = Math.Min(offset.X, limitRight);
                    }
                }
                else if(Outputs.Contains(point))
                {
                    var pointIndex = Outputs.IndexOf(point);
                    if(offset.Y < 0)
                    {
                        var limitUp = (pointIndex == 0)
                            ? offset.Y
                            : Outputs[pointIndex - 1].Y - point.Y + 20;
                        offset.Y = Math.Max(offset.Y, limitUp);
                    }
                    else if(offset.Y > 0)
                    {
                        var limitDown = (pointIndex == Outputs.Count - 1)
                            ? offset.Y
                            : Outputs[pointIndex + 1].Y - point.Y - 20;
                        offset.Y = Math.Min(offset.Y, limitDown);
                    }
                    if(offset.X < 0)
                    {
                        // Connection(this) cannot be moved close to LEFT of the output points.
                        var limitLeft = Double.NegativeInfinity;
                        // Example: inputs at X=40 and X=60 and this output at X=200 give limitLeft
                        // = 60-200+20 = -120, so the output can move at most 120 to the left.
                        foreach(var input in Inputs)
                            limitLeft = Math.Max(limitLeft, input.X);
                        limitLeft = limitLeft - point.X + 20;
                        offset.X = Math.Max(offset.X, limitLeft);
                    }
                }
            }
            return offset;
        }

        public override void Move(Shape shape, Vector offset)
        {
            var point = shape as ConnectionPoint;
            // When the whole connector is moved while selected, neither branch runs and nothing
            // changes here.
            if(shape == this && !IsSelected) // Move entire group (only when not selected)
            {
                foreach(var cp in ConnectionPoints)
                    cp.Move(cp, offset);
            }
            else if(point != null)
            {
                // These lookups use the dictionaries built by OnRender, so they depend on at least
                // one render having happened. Only the outer end of the dragged point's line is
                // shifted; AdjustGeometry recomputes the inner ends.
                if(_inputLines.ContainsKey(point))
                    _inputLines[point].StartPoint += offset;
                if(_outputLines.ContainsKey(point))
                    _outputLines[point].EndPoint += offset;
                AdjustGeometry();
            }
        }

        public ConnectionPoint AddInput()
        {
            var point = new ConnectionPoint(true);
            point.Connection = this;
            // The new point goes 20 below the current last input, which matches the spacing
            // CanMove enforces. Inputs must not be empty, because Last throws on an empty
            // sequence.
            point.Location = Inputs.Last().Location + new Vector(0, 20);
            point.IsSelected = IsSelected;
            Inputs.Add(point);
            return point;
        }

        public ConnectionPoint RemoveInput()
        {
            // Removes and returns the bottom input. Last throws if Inputs is empty.
            var point = Inputs.Last();
            Inputs.Remove(point);
            return point;
        }

        public ConnectionPoint AddOutput()
        {
            var point = new ConnectionPoint(false);
            point.Connection = this;
            // Same placement as AddInput: 20 below the current last output, which must exist.
            point.Location = Outputs.Last().Location + new Vector(0, 20);
            point.IsSelected = IsSelected;
            Outputs.Add(point);
            return point;
        }

        public ConnectionPoint RemoveOutput()
        {
            var point = Outputs.Last();
            Outputs.Remove(point);
            return point;
        }

        /// <summary>
        /// Uses only the outer line ends that OnRender or Move set. It derives the Y span over
        /// every end and the X position of the vertical line.
        /// </summary>
        private void AdjustGeometry()
        {
            // Determine bounding box
            double minY = double.PositiveInfinity;
            double maxY = double.NegativeInfinity;
            double maxInputX = double.NegativeInfinity;
            foreach(var input in _inputLines.Values)
            {
                maxInputX = Math.Max(maxInputX, input.StartPoint.X);
                minY = Math.Min(minY, input.StartPoint.Y);
                maxY = Math.Max(maxY, input.StartPoint.Y);
            }
            double minOutputX = double.PositiveInfinity;
            foreach(var output in _outputLines.Values)
            {
                minOutputX = Math.Min(minOutputX, output.EndPoint.X);
                minY = Math.Min(minY, output.EndPoint.Y);
                maxY = Math.Max(maxY, output.EndPoint.Y);
            }

            // Vertical line in center of bounding box width.
            double x = (maxInputX + minOutputX) / 2;
            // Example: input ends at X=110 and X=130 and an output end at X=301 give x =
            // (130+301)/2 = 215.5. Math.Round's default to-even rule makes that 216, so all
            // horizontal lines meet the vertical line at a whole-unit X.
            x = Math.Round(x);

            // Draw lines horizontal to this x position.
            foreach(var input in _inputLines.Values)
                input.EndPoint = new Point(x, input.StartPoint.Y);
            foreach(var output in _outputLines.Values)
                output.StartPoint = new Point(x, output.EndPoint.Y);
            // The vertical line spans from the highest to the lowest line end across both inputs
            // and outputs.
            _verticalLine.StartPoint = new Point(x, minY);
            _verticalLine.EndPoint = new Point(x, maxY);
        }
    }
}

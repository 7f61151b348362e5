/*
 * Draws a fixed three-point junction where two inputs merge into one output, and limits how each
 * point may be dragged. OnRender builds four lines: one from each input to a shared X, a vertical
 * line joining their inner ends, and one from that X to the output. CanMove reads the current line
 * ends to keep Input1 above the output line, Input2 below it, and the output to the right of both
 * inputs. Move shifts the outer end of a dragged point's line and re-runs AdjustGeometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    [Serializable]
    class ParallelJoin : Connection
    {
        public ConnectionPoint Input1 { get; set; }
        public ConnectionPoint Input2 { get; set; }
        public ConnectionPoint Output { get; set; }

        public override IEnumerable<ConnectionPoint> ConnectionPoints
        {
            get
            {
                // The order is fixed: the two inputs, then the output.
                yield return Input1;
                yield return Input2;
                yield return Output;
            }
        }

        // Lines to be drawn in OnRender.
        [NonSerialized]
        LineGeometry _line1;
        [NonSerialized]
        LineGeometry _line2;
        [NonSerialized]
        LineGeometry _line3;
        [NonSerialized]
        LineGeometry _line4;

        public override void OnRender(DrawingContext drawingContext)
        {
            // Obtain the outer end points from the connection points.
            var point1 = new Point(Input1.X + Input1.Width, Input1.Y + Input1.Height / 2);
            var point2 = new Point(Input2.X + Input2.Width, Input2.Y + Input2.Height / 2);
            var point3 = new Point(Output.X, Output.Y + Output.Height / 2);

            // The lines are rebuilt on every render and only their outer ends are set here.
            // AdjustGeometry fills in the rest, so CanMove, Move and ContainsPoint see the
            // geometry from the latest render.
            _line1 = new LineGeometry(); _line2 = new LineGeometry(); _line3 = new LineGeometry(); _line4 = new LineGeometry();
            _line1.StartPoint = point1;
            _line2.StartPoint = point2;
            _line4.EndPoint = point3;
            AdjustGeometry();

            // Now draw the lines
            drawingContext.DrawGeometry(null, _pen, _line1);
            drawingContext.DrawGeometry(null, _pen, _line2);
            drawingContext.DrawGeometry(null, _pen, _line3);
            drawingContext.DrawGeometry(null, _pen, _line4);
        }

        public override bool ContainsPoint(Point point)
        {
            // A hit is any of the four strokes within 5 units of the point.
            return _line1.StrokeContains(_pen, point, 5, ToleranceType.Absolute)
                || _line2.StrokeContains(_pen, point, 5, ToleranceType.Absolute)
                || _line3.StrokeContains(_pen, point, 5, ToleranceType.Absolute)
                || _line4.StrokeContains(_pen, point, 5, ToleranceType.Absolute);
        }

        public override Vector CanMove(Shape shape, Vector offset)
        {
            if(shape == this) // Move entire parallel group.
            {
                // Each point's check receives the offset left by the previous one.
                offset = Input1.CanMove(this, offset);
                offset = Input2.CanMove(this, offset);
                offset = Output.CanMove(this, offset);
            }
            else if(shape == Input1)
            {
                // Connection cannot be moved closer to RIGHT than output.
                var limitRight = _line4.EndPoint.X - _line1.StartPoint.X - 10;
                // Input1 must stay at least 10 left of the output end, and at least 10 above the
                // output line.
                var limitDown = _line4.EndPoint.Y - _line1.StartPoint.Y - 10;
                offset = new Vector(Math.Min(offset.X, limitRight), Math.Min(offset.Y, limitDown));
            }
            else if(shape == Input2)
            {
                // Connection cannot be moved closer to RIGHT than output.
                var limitRight = _line4.EndPoint.X - _line2.StartPoint.X - 10;
                // Input2 may not go within 10 of the output line from below. Math.Max keeps the
                // upward move no larger than that limit.
                var limitUp = _line4.EndPoint.Y - _line2.StartPoint.Y + 10;
                offset = new Vector(Math.Min(offset.X, limitRight), Math.Max(offset.Y, limitUp));
            }
            else if(shape == Output)
            {
                // Connection cannot be moved closer to LEFT than any input.
                var limitLeft = Math.Max(_line1.StartPoint.X, _line2.StartPoint.X) - _line4.EndPoint.X + 10;
                // Example: Input1 at Y=100, Input2 at Y=200 and the output at Y=150 give limitUp =
                // -40 and limitDown = 40, so a move of 60 becomes 40. If the two limits cross,
                // limitUp wins because it is applied last.
                var limitUp = _line1.StartPoint.Y - _line4.StartPoint.Y + 10;
                var limitDown = _line2.StartPoint.Y - _line4.StartPoint.Y - 10;
                offset = new Vector(Math.Max(offset.X, limitLeft), Math.Max(limitUp, Math.Min(limitDown, offset.Y)));
            }
            return offset;
        }

        public override void Move(Shape shape, Vector offset)
        {
            if(shape == this && !IsSelected) // Move entire group (only when not selected)
            {
                Input1.Move(Input1, offset);
                Input2.Move(Input2, offset);
                Output.Move(Output, offset);
            }
            else // Move connection
            {
                // When the whole connector is moved while selected, none of these tests match, and
                // only AdjustGeometry runs.
                if(shape == Input1)
                    _line1.StartPoint += offset;
                if(shape == Input2)
                    _line2.StartPoint += offset;
                if(shape == Output)
                    _line4.EndPoint += offset;

                AdjustGeometry();
            }
        }

        private void AdjustGeometry()
        {
            // Vertical line at average of input and output points.
            double x = (Math.Max(_line1.StartPoint.X, _line2.StartPoint.X) + _line4.EndPoint.X) / 2;
            x = Math.Round(x);
            _line1.EndPoint = new Point(x, _line1.StartPoint.Y);
            _line2.EndPoint = new Point(x, _line2.StartPoint.Y);
            // The vertical line joins the inner ends of both input lines, so it spans between the
            // two inputs' Y values, and the output line leaves it at the output's Y.
            _line3.StartPoint = _line1.EndPoint;
            _line3.EndPoint = _line2.EndPoint;
            _line4.StartPoint = new Point(x, _line4.EndPoint.Y);
        }
    }
}

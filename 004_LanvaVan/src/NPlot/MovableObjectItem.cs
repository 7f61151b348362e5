/*
 * Places a hosted Windows Forms control at a world position on a plot. Draw maps Position through
 * the two axes to pixels and moves the control there, centring it when it is a MarkerControl. It
 * also records a bounding box, which BoundingBox returns until the next Draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.NPlot
{
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// MovableObjectItem
    /// </summary>
    public class MovableObjectItem : Control, IDrawable2D
    {
        private Rectangle _boundingBox = Rectangle.Empty;

        public MovableObjectItem(Control obj, double x, double y)
        {
            Object = obj;
            Position = new PointD(x, y);
        }

        public Control Object { get; }

        public PointD Position { get; set; }

        /// <returns>Bounding box for the drawn object.</returns>
        public Rectangle Draw(Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
        {
            // Only X from the x-axis mapping and Y from the y-axis mapping are used, and the int
            // casts drop any fraction.
            Point point = new Point(
                (int)xAxis.WorldToPhysical(Position.X, false).X,
                (int)yAxis.WorldToPhysical(Position.Y, false).Y);

            Point location = new Point((int)point.X, (int)point.Y);
            var control = Object as MarkerControl;
            if (control != null)
                Object.Location = control.GetCenteredPosition(location);
            else
                Object.Location = location;
            _boundingBox = new Rectangle(location.X, location.Y, Width, Height);
            return _boundingBox;
        }

        public Rectangle BoundingBox => _boundingBox;
    }
}

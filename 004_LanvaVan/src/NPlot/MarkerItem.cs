using System;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// Declaration of markers of all kind.
    /// </summary>
    [Serializable]
    public class MarkerItem : Drawable
    {
        /// <summary>
        /// The marker instance is shared, not copied. The constructor and the Color and Size
        /// setters change it for every holder.
        /// </summary>
        private readonly Marker _marker;
        private PointD3D _position;

        /// <summary>
        /// Constructor for the MarkerItem.
        /// </summary>
        public MarkerItem(Marker marker, PointD position)
            : this(marker, position.ToPointD3D(), Color.Black, 11)
        {
        }
        
        /// <summary>
        /// Constructor for the MarkerItem.
        /// </summary>
        public MarkerItem(Marker marker, PointD position, Color color, int size)
            : this(marker, position.ToPointD3D(), color, size)
        {
        }

        /// <summary>
        /// Constructor for the MarkerItem.
        /// </summary>
        public MarkerItem(Marker marker, PointD3D position)
            : this(marker, position, Color.Black, 11)
        {
        }

        /// <summary>
        /// Constructor for the MarkerItem.
        /// </summary>
        public MarkerItem(Marker marker, PointD3D position, Color color, int size)
        {
            // Markers carry no label text by default. Clone copies only the font and brush.
            Text = string.Empty;
            _marker = marker;
            _position = position;
            // Overwrites the size and colour of the passed marker. The shorter constructors set 11
            // and black.
            _marker.Size = size;
            _marker.Color = color;
        }

        /// <summary>
        /// Position where the marker is located
        /// </summary>
        public PointD3D Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Draw markeritem with points of the reference axis.
        /// </summary>
        /// <returns>Bounding box for the drawn object.</returns>
        public override Rectangle Draw(Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
        {
            Rectangle boundingBox = Rectangle.Empty;
            if (PointD3D.IsNaN(Position))
                return boundingBox;

            double x = _position.X;
            double y = _position.Y;

            // On an absolute axis the magnitude is plotted, so -3 and 3 land at the same place.
            if (xAxis.Axis.IsAbsolute) x = Math.Abs(_position.X);
            if (yAxis.Axis.IsAbsolute) y = Math.Abs(_position.Y);

            // Each coordinate takes only its own axis component of the physical point, giving a
            // pixel position from two independent axes.
            PointF point = new PointF(
                xAxis.WorldToPhysical(x, false).X,
                yAxis.WorldToPhysical(y, false).Y);

            // Truncates instead of rounding, unlike Draw(Graphics, PointF), so fractional
            // positions can shift by up to one pixel.
            return _marker.Draw(g, (int)point.X, (int) point.Y);
        }

        /// <summary>
        /// Draws the marker in Navigator
        /// </summary>
        /// <param name="axisProjectionType">Type of the axis projection</param>
        /// <param name="projectionAlphaValue">Pre multiplied Alpha channel value</param>
        /// <returns>Bounding box for the drawn object.</returns>
        public override Rectangle Draw(Graphics g, ITransform3D transformation, 
            AxisProjectionType axisProjectionType, int projectionAlphaValue)
        {
            // Markers appear only in the XY projection. Other projections and NaN positions return
            // the stored bounding box without drawing.
            if (axisProjectionType != AxisProjectionType.XY_ZMin)
                return _boundingBox;

            if (PointD3D.IsNaN(Position))
                return _boundingBox;

            // The 3D position is projected to screen pixels, and the marker is centred there at
            // its current size.
            Point point = transformation.WorldToPhysical2D(Position, axisProjectionType);
            return _marker.Draw(g, point.X, point.Y);
        }

        /// <summary>
        /// Returns or sets color of the marker
        /// </summary>
        public Color Color
        {
            get { return _marker.Color; }
            set { _marker.Color = value; }
        }

        /// <summary>
        /// Gets or sets size of a marker. The value is used for the width and height.
        /// </summary>
        public int Size
        {
            get { return _marker.Size; }
            set { _marker.Size = value; }
        }

        /// <summary>
        /// The clone shares the same Marker, so size or colour changes through either item affect
        /// both.
        /// </summary>
        public MarkerItem Clone()
        {
            return new MarkerItem(_marker, _position, _marker.Color, _marker.Size)
            {
                TextFont = TextFont,
                TextBrush = TextBrush
            };
        }
    }
}

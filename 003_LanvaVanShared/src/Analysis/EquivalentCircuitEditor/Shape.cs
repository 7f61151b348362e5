namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A part of the circuit drawing (element, connection or connection point): its place and
    /// size, its selection and how it moves, connects and draws itself. Shapes are copied to the
    /// clipboard by serialization, so the colour, pen and brush are rebuilt after deserializing.
    /// </summary>
    [Serializable]
    public abstract class Shape
    {
        private Point _location;
        private bool _isSelected;

        [NonSerialized] private Color _color;
        [NonSerialized] protected Pen _pen;
        [NonSerialized] protected Brush _brush;

        protected Shape()
        {
            Color = Colors.Black;
        }

        /// <summary>
        /// Raised whenever the shape has moved, so the drawing can grow to hold it.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ShapeMoved;

        public double Width { get; set; }
        public double Height { get; set; }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnShapeMoved();
            }
        }

        public double X
        {
            get { return _location.X; }
        }

        public double Y
        {
            get { return _location.Y; }
        }

        public virtual Rect Bounds
        {
            get { return new Rect(_location, new Size(Width, Height)); }
        }

        /// <summary>
        /// The colour the shape is drawn in: red while selected, black otherwise.
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                SolidColorBrush brush = new SolidColorBrush(value);
                brush.Freeze();
                _brush = brush;
                _pen = new Pen(brush, 1.0);
                _pen.Freeze();
            }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                Color = value ? Colors.Red : Colors.Black;
            }
        }

        public abstract void OnRender(DrawingContext drawingContext);

        public virtual bool ContainsPoint(Point point)
        {
            return Bounds.Contains(point);
        }

        /// <summary>
        /// Narrows the offset so the shape stays inside the drawing (no negative coordinates).
        /// Overrides narrow it further for the shapes attached to them.
        /// </summary>
        public virtual Vector CanMove(Shape shape, Vector offset)
        {
            Rect bounds = Bounds;
            if (!bounds.IsEmpty)
            {
                if (bounds.X + offset.X < 0)
                    offset.X = -bounds.X;
                if (bounds.Y + offset.Y < 0)
                    offset.Y = -bounds.Y;
            }
            return offset;
        }

        public virtual void Move(Shape shape, Vector offset)
        {
            Location = _location + offset;
        }

        /// <summary>
        /// Returns the own connection point that can be joined to the given one, or null.
        /// </summary>
        public virtual ConnectionPoint CanConnect(ConnectionPoint cp)
        {
            return null;
        }

        /// <summary>
        /// Called before the shape is removed from the drawing, to undo its links.
        /// </summary>
        public virtual void BeforeDelete()
        {
        }

        /// <summary>
        /// The shape at the start (input side) of the circuit this shape belongs to.
        /// </summary>
        public virtual Shape FindRoot()
        {
            return this;
        }

        protected void OnShapeMoved()
        {
            EventHandler handler = ShapeMoved;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Color = _isSelected ? Colors.Red : Colors.Black;
        }
    }
}

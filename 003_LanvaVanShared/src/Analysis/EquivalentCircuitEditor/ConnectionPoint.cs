/*
 * A 10 by 10 pin that belongs to an element or a connection and can be joined to one partner pin
 * of the opposite direction. Joining and unjoining go through the Connected setter, which keeps
 * the fitting model in step. It detaches the element's old model link, lets ConnectionHelper
 * rebuild the connection group's model, updates the drawn ring and then reattaches the element.
 * Selection, movement and root-finding are passed between the pin, its owner and its partner, with
 * guards so the calls do not bounce back forever.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    [Serializable]
    public class ConnectionPoint : Shape
    {	
        private ConnectionPoint _connected;

		public ConnectionPoint(bool isInput)
		{
			this.Width = 10;
			this.Height = 10;
            this.IsInput = isInput;
		}

        public bool IsInput { get; }
        public Element Element { get; set; }
        public Connection Connection { get; set; }
        public ConnectionPoint Connected
        {
            get { return _connected; }
            set
            {
                // RemoveModelConnection runs before the field changes so the element still sees
                // the old partner; RemodelConnection runs after, because it reads Connected to
                // find the group.
                if (_connected != value)//to avoid stackoverflow
                {
                    if (_connected != null && this.Element != null)
                    {
                        this.Element.RemoveModelConnection(this);
                    }
                    _connected = value;
                    if (this.Connection != null)
                    {
                        ConnectionHelper.RemodelConnection(this.Connection);
                    }

                    // Only output pins have a PathGeometry, and only after their first render; the
                    // second arc is stroked only while the pin is joined.
                    PathGeometry pathGeometry = _geometry as PathGeometry;
                    if (pathGeometry != null)
                    {
                        pathGeometry.Figures[1].Segments[0].IsStroked = (value != null);
                    }
                    if (_connected != null && this.Element != null)
                    {
                        this.Element.AddModelConnection(this);
                    }
                }
            }
        }
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                if (base.IsSelected != value)
                {
                    base.IsSelected = value; // Must come before setting the points, otherwise a endless loop

                    // Selecting a pin selects its owner too; the owner's setter calls back here
                    // but finds the value already set.
                    if (this.Element != null)
                    {
                        this.Element.IsSelected = value;
                    }
                    if (this.Connection != null)
                    {
                        this.Connection.IsSelected = value;
                    }
                }
            }
        }
 
        [NonSerialized] private Geometry _geometry;
        /// <summary>
        /// Inputs are drawn as a filled dot of radius 2.5 in the middle of the box; outputs as two
        /// arcs from (8,1) to (8,9) drawn with the pen, the second arc only while joined. The
        /// geometry is kept so Move and the Connected setter can update it without a new render.
        /// </summary>
        public override void OnRender(DrawingContext drawingContext)
        {
            if (this.IsInput)
            {
                _geometry = new EllipseGeometry(new System.Windows.Point(5, 5), 2.5, 2.5);
            }
            else
            {
                PathGeometry geometry = new PathGeometry();
		        geometry.AddGeometry(Geometry.Parse("M 8,1 A 5,5 0 1 0 8,9"));
		        geometry.AddGeometry(Geometry.Parse("M 8,1 A 5,5 0 0 1 8,9"));
                geometry.Figures[1].Segments[0].IsStroked = (this.Connected != null);
                _geometry = geometry;
            }
            _geometry.Transform = new TranslateTransform(this.X, this.Y);
            Brush brush = this.IsInput ? _brush : null;
            Pen pen = this.IsInput ? null : _pen;
	        drawingContext.DrawGeometry(brush, pen, _geometry);
        }		

		/// <summary>
		/// Each linked shape may reduce the offset in turn; the shape that asked is skipped so the
		/// check does not come straight back to it.
		/// </summary>
		public override Vector CanMove(Shape shape, Vector offset)
		{			
			offset = base.CanMove(shape, offset);
			if (this.Element != null && this.Element != shape)
			{
				offset = this.Element.CanMove(this, offset);
			}
			if (this.Connection != null && this.Connection != shape)
			{
				offset = this.Connection.CanMove(this, offset);
			}
			if (this.Connected != null && this.Connected != shape)
			{
				offset = this.Connected.CanMove(this, offset);
			}
			return offset;
		}
		public override void Move(Shape shape, Vector offset)
		{			
			base.Move(shape, offset);

			// _geometry is not serialized and stays null until the first render, so the transform
			// is moved only when it exists.
			if (_geometry != null)
			{
				TranslateTransform transform = _geometry.Transform as TranslateTransform;
				transform.X = this.X;
				transform.Y = this.Y;
			}

			// An owner element is dragged along with its pin only when the pin itself is not
			// selected.
			if (!this.IsSelected && this.Element != null && this.Element != shape)
			{
				this.Element.Move(this, offset);
			}
			if (this.Connection != null && this.Connection != shape)
			{
				this.Connection.Move(this, offset);
			}

			if (this.Connected != null && this.Connected != shape && !this.Connected.IsSelected)
			{
                // The partner gets the gap to this pin's new location rather than the drag offset,
                // so the two pins end on the same spot even if they had drifted apart.
                offset = this.Location - this.Connected.Location;
                this.Connected.Move(this, offset);
			}
		}

        /// <summary>
        /// Joinable only when both pins are free, one is an input and the other an output, their
        /// boxes overlap and ConnectionHelper allows the topology.
        /// </summary>
        public override ConnectionPoint CanConnect(ConnectionPoint cp)
        {
            if (this.Connected == null && cp.Connected == null && cp.IsInput != this.IsInput)
            {
                if (this.Bounds.IntersectsWith(cp.Bounds))
                {
                    if (ConnectionHelper.CanConnect(this, cp))
                    {
                        return this;
                    }
                } 
            }
            return null;
        }

        /// <summary>
        /// The setter does not clear the partner's side, so both ends are cleared here, the partner
        /// first.
        /// </summary>
        public override void BeforeDelete()
        {
            if (this.Connected != null)
            {
                this.Connected.Connected = null;
                this.Connected = null;
            }
        }

        /// <summary>
        /// Walks upstream: an input follows its partner, or else stops at its owner; an output asks
        /// its owner for the root. A pin with no links is its own root.
        /// </summary>
        public override Shape FindRoot()
        {
            if (this.IsInput)
            {
                if (this.Connected != null)
                    return this.Connected.FindRoot();
                if (this.Element != null)
                    return this.Element;
                if (this.Connection != null)
                    return this.Connection;
            }
            else
            {
                if (this.Element != null)
                    return this.Element.FindRoot();
                if (this.Connection != null)
                    return this.Connection.FindRoot();
            }
            return this;
        }
	}
}

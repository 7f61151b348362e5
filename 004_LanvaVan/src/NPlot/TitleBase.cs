using System;
using System.Drawing;

namespace LanvaVan.NPlot
{
	using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Base class for titles used in NPlot.
	/// </summary>
	public abstract class TitleBase : ControlOnNPlot
	{
		#region Constructor

		/// <summary>
		/// Instantiate a title class of this base type.
		/// </summary>
		public TitleBase()
		{
			// Center alignment must match the TopCenter default set below, because the Position
			// setter does nothing when the value is unchanged.
			_drawFormat = new StringFormat();
			_drawFormat.Alignment = StringAlignment.Center;
			_text = string.Empty;
			_visible = false;
			_color = Color.Black;
			// Pixel units keep the title size independent of screen DPI.
			_font = new Font( new FontFamily( "Arial" ), 14, FontStyle.Regular, GraphicsUnit.Pixel);
			_position = PositionTitle.TopCenter;
			_autoScale = false;
			// The brush is built after _color so that both start as black.
			_brush = new SolidBrush( _color );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Is title visibile?
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		/// <summary>
		/// Measures the size of the text string which the arguments are relevent for.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="scale">Required only when AutoScale is being used.</param>
		/// <param name="scaledFont">Font being used, possibly scaled font.</param>
		protected SizeF MeasureStringSize( Graphics g, float scale, out Font scaledFont )
		{
			// When AutoScale is off, scaledFont is the Font instance itself, not a copy.
			if ( AutoScale )
				scaledFont = Utils.ScaleFont( Font, scale );
			else
				scaledFont = Font;

			SizeF size = g.MeasureString( Text, scaledFont );

			// Text must not be null here. An empty title or a single newline still reserves 150
			// wide and double height, so the title area stays stable.
			if ( Text.Equals("\n") || Text == String.Empty )
			{
				size.Width = _minimumTextWidth;  
				size.Height *= 2;
			}

			return size;
		}

		/// <summary>
		/// Text of the title.
		/// </summary>
		public string Text
		{
			get { return _text; } 
			set { _text = value; }
		}

		/// <summary>
		/// Brush used to draw this title.
		/// </summary>
		public Brush Brush
		{ 
			get { return _brush; } 
			// Null is ignored, and the previous brush is kept.
			set { if ( value != null ) _brush = value; } 
		}

		/// <summary>
		/// Color of this title. this setter also changes the brush colour to match.
		/// </summary>
		public Color Color
		{
			get { return _color; }  
			// This replaces any brush set through Brush. Setting Brush does not update Color, so
			// the two can disagree.
			set { Brush = new SolidBrush( value ); _color = value; }
		}

		public Font Font
		{
			get { return _font; } 

			set 
			{
				if ( value == null )
					throw( new ArgumentNullException( "Font", "TitleBase.Font cannot be set to null" ) );
				_font = value;
			}
		}

		/// <summary>
		/// Position of this title in the plot.
		/// </summary>
		public virtual PositionTitle Position
		{
			get { return _position; }

			set 
			{
				// Alignment follows position: left is Near, centre is Center, right is Far. Any
				// other position throws.
				if (_position != value)
				{
					_position = value;
					switch (_position)
					{
						case PositionTitle.TopLeft:
							_drawFormat.Alignment = StringAlignment.Near;
							break;
						case PositionTitle.TopCenter:
							_drawFormat.Alignment = StringAlignment.Center;
							break;
						case PositionTitle.TopRight:
							_drawFormat.Alignment = StringAlignment.Far;
							break;
						default:
							throw( new Exception( "Unknown position for title" ) );
					}
				}
			}
		}

		/// <summary>
		/// Should items (e.g. font) scale up with the plot size.
		/// </summary>
		public bool AutoScale
		{
			get { return _autoScale; }
			set { _autoScale = value; }
		}

		#endregion

		#region Protected Data

		/// <summary>
		/// The format to draw using.
		/// </summary>
		protected StringFormat _drawFormat;

		/// <summary>
		/// Minimum text width.
		/// </summary>
		protected float _minimumTextWidth = 150f;

		#endregion

		#region Private Data

		/// <summary>
		/// Is title visible?
		/// </summary>
		private bool _visible;

		/// <summary>
		/// Text of title.
		/// </summary>
		private string _text;

		/// <summary>
		/// Brush for drawing title.
		/// </summary>
		private Brush _brush;

		/// <summary>
		/// Color for title.
		/// </summary>
		private Color _color;

		/// <summary>
		/// Font for drawing title.
		/// </summary>
		private Font _font;

		/// <summary>
		/// Position of title.
		/// </summary>
		private PositionTitle _position;

		/// <summary>
		/// Auto-scales title fonts square root of graphics area size.
		/// </summary>
		private bool _autoScale;

		#endregion
	}
}

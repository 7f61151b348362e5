using System;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Base of the items (text, arrows, markers, lines) that can be drawn on both the 2D and the
	/// 3D surface. Holds the item text and how it is written, and the box of the last draw.
	/// </summary>
	[Serializable]
	public abstract class Drawable : ControlOnNPlot, IDrawable2D, IDrawable3D
	{
		protected Drawable()
		{
			_text = string.Empty;
			_textFont = new Font(new FontFamily("Arial"), 12, FontStyle.Regular, GraphicsUnit.Pixel);
			_textColor = Color.Black;
			_textBrush = new SolidBrush(_textColor);
			_boundingBox = Rectangle.Empty;
		}

		private string _text;
		private Font _textFont;
		private Color _textColor;
		[NonSerialized]
		private Brush _textBrush;

		/// <summary>
		/// Box of the area drawn by the last Draw call.
		/// </summary>
		protected Rectangle _boundingBox;

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public Font TextFont
		{
			get { return _textFont; }
			set { _textFont = value; }
		}

		/// <summary>
		/// Setting the colour replaces TextBrush with a solid brush of that colour.
		/// </summary>
		public Color TextColor
		{
			get { return _textColor; }
			set
			{
				_textColor = value;
				_textBrush = new SolidBrush(value);
			}
		}

		public Brush TextBrush
		{
			get { return _textBrush ?? (_textBrush = new SolidBrush(_textColor)); }
			set { _textBrush = value; }
		}

		public Rectangle BoundingBox
		{
			get { return _boundingBox; }
		}

		/// <summary>
		/// Raised when a setting of the item changes.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler SettingChanged;

		protected void OnSettingChanged(EventArgs e)
		{
			SettingChanged?.Invoke(this, e);
		}

		public abstract Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis);

		public abstract Rectangle Draw(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue);

		/// <summary>
		/// Items are small, so the fast draw is the full draw.
		/// </summary>
		public virtual Rectangle DrawFast(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			return Draw(g, transformation, axisProjectionType, projectionAlphaValue);
		}
	}

	/// <summary>
	/// Base of what is drawn on the 2D surface only (the plots).
	/// </summary>
	public abstract class Drawable2D : ControlOnNPlot, IDrawable2D
	{
		/// <summary>
		/// Box of the area drawn by the last Draw call.
		/// </summary>
		protected Rectangle _boundingBox = Rectangle.Empty;

		public Rectangle BoundingBox
		{
			get { return _boundingBox; }
		}

		public abstract Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis);
	}
}

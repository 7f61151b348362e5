using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Title of the 2D surface, written across the top of the surface.
	/// </summary>
	public class Title2D : TitleBase
	{
		/// <summary>
		/// Height the title takes at the top (0 when hidden).
		/// </summary>
		public int GetHeight(System.Drawing.Graphics g, float scale)
		{
			if (!Visible || string.IsNullOrEmpty(Text))
				return 0;
			Font font;
			SizeF size = MeasureStringSize(g, scale, out font);
			return (int)System.Math.Ceiling(size.Height);
		}

		/// <summary>
		/// Writes the title in the top band of bounds, aligned as Position says; returns its box.
		/// </summary>
		public Rectangle Draw(System.Drawing.Graphics g, Rectangle bounds, float scale)
		{
			if (!Visible || string.IsNullOrEmpty(Text))
				return Rectangle.Empty;
			Font font;
			SizeF size = MeasureStringSize(g, scale, out font);
			var area = new RectangleF(bounds.X, bounds.Y, bounds.Width, size.Height);
			g.DrawString(Text, font, Brush, area, _drawFormat);

			float width = System.Math.Min(size.Width, bounds.Width);
			float x = bounds.X;
			if (_drawFormat.Alignment == StringAlignment.Center)
				x = bounds.X + (bounds.Width - width) / 2.0f;
			else if (_drawFormat.Alignment == StringAlignment.Far)
				x = bounds.Right - width;
			return new Rectangle((int)x, bounds.Y, (int)System.Math.Ceiling(width), (int)System.Math.Ceiling(size.Height));
		}
	}
}

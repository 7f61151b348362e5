using System.Collections;
using System.Drawing;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// Legend of the 3D surface, in a corner of the plot area, XOffset/YOffset pixels in from
	/// its edges.
	/// </summary>
	public class Legend3D : LegendBase
	{
		public enum Position
		{
			TopLeft = 0,
			TopRight = 1,
			BottomLeft = 2,
			BottomRight = 3
		}

		public Legend3D()
		{
			CornerPosition = Position.TopRight;
		}

		public Position CornerPosition { get; set; }

		public Rectangle Draw(System.Drawing.Graphics g, IEnumerable drawables, Rectangle plotArea)
		{
			if (!Visible)
				return Rectangle.Empty;
			Size size = GetBoundingSize(g, drawables);
			int x = (CornerPosition == Position.TopLeft || CornerPosition == Position.BottomLeft)
				? plotArea.Left + XOffset
				: plotArea.Right - size.Width - XOffset;
			int y = (CornerPosition == Position.TopLeft || CornerPosition == Position.TopRight)
				? plotArea.Top + YOffset
				: plotArea.Bottom - size.Height - YOffset;
			return DrawAt(g, drawables, new Point(x, y));
		}
	}
}

using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Fills for rectangular areas (the plot background). The program's own set derives from this.
	/// </summary>
	public class RectangleBrushes
	{
		/// <summary>
		/// One colour for any rectangle.
		/// </summary>
		public class Solid : IRectangleBrush
		{
			private readonly Brush _brush;

			public Solid(Color c)
			{
				_brush = new SolidBrush(c);
				Colour = c;
			}

			public Brush Get(Rectangle rectangle)
			{
				return _brush;
			}

			public Color Colour { get; }

			public Color Colour2
			{
				get { return Colour; }
			}
		}
	}
}

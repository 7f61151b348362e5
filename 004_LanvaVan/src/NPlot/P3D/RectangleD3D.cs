namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// A box in world coordinates: corner (X, Y, Z) and its extent along each axis.
	/// </summary>
	public struct RectangleD3D
	{
		public RectangleD3D(double x, double y, double z, double width, double height, double depth)
		{
			X = x;
			Y = y;
			Z = z;
			Width = width;
			Height = height;
			Depth = depth;
		}

		public double X { get; set; }

		public double Y { get; set; }

		public double Z { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		public double Depth { get; set; }

		/// <summary>
		/// True when the point lies in the box (ends included).
		/// </summary>
		public bool Contains(PointD3D p)
		{
			return p.X >= X && p.X <= X + Width && p.Y >= Y && p.Y <= Y + Height && p.Z >= Z && p.Z <= Z + Depth;
		}
	}
}

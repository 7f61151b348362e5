using System;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// A point in world (data) coordinates.
	/// </summary>
	[Serializable]
	public struct PointD
	{
		public double X;

		public double Y;

		public PointD(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// The same point in 3D with Z 0.
		/// </summary>
		public PointD3D ToPointD3D()
		{
			return new PointD3D(X, Y, 0.0);
		}

		public override string ToString()
		{
			return X.ToString() + "\t" + Y.ToString();
		}
	}

	/// <summary>
	/// A point in 3D world (data) coordinates.
	/// </summary>
	[Serializable]
	public struct PointD3D
	{
		public double X;

		public double Y;

		public double Z;

		public PointD3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public PointD3D(PointD p)
			: this(p.X, p.Y, 0.0)
		{
		}

		/// <summary>
		/// True when any coordinate is NaN.
		/// </summary>
		public static bool IsNaN(PointD3D p)
		{
			return double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsNaN(p.Z);
		}

		public override string ToString()
		{
			return X.ToString() + "\t" + Y.ToString() + "\t" + Z.ToString();
		}
	}
}

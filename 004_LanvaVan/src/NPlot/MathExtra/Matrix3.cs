using System;

namespace LanvaVan.NPlot.MathExtra
{
	/// <summary>
	/// A 3x3 matrix for turning and scaling the 3D plot. Row i, column j is Mij; a matrix acts on
	/// column vectors, so Multiply(a, b) applied to v is a applied to (b applied to v).
	/// </summary>
	[Serializable]
	public class Matrix3
	{
		public double M11 = 1.0, M12, M13;
		public double M21, M22 = 1.0, M23;
		public double M31, M32, M33 = 1.0;

		/// <summary>
		/// The identity.
		/// </summary>
		public Matrix3()
		{
		}

		public Matrix3(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33)
		{
			M11 = m11; M12 = m12; M13 = m13;
			M21 = m21; M22 = m22; M23 = m23;
			M31 = m31; M32 = m32; M33 = m33;
		}

		public static Matrix3 Identity()
		{
			return new Matrix3();
		}

		public static Matrix3 Multiply(Matrix3 a, Matrix3 b)
		{
			return new Matrix3(
				a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31,
				a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32,
				a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33,
				a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31,
				a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32,
				a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33,
				a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31,
				a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32,
				a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33);
		}

		/// <summary>
		/// Turns by angle (radians) about the X axis.
		/// </summary>
		public static Matrix3 RotationX(double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new Matrix3(1, 0, 0, 0, c, -s, 0, s, c);
		}

		public static Matrix3 RotationY(double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new Matrix3(c, 0, s, 0, 1, 0, -s, 0, c);
		}

		public static Matrix3 RotationZ(double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new Matrix3(c, -s, 0, s, c, 0, 0, 0, 1);
		}

		/// <summary>
		/// Turns about X, then about Y, then about Z.
		/// </summary>
		public static Matrix3 RotationXYZ(double angleX, double angleY, double angleZ)
		{
			return Multiply(RotationZ(angleZ), Multiply(RotationY(angleY), RotationX(angleX)));
		}

		public static Matrix3 ScaleXYZ(double x, double y, double z)
		{
			return new Matrix3(x, 0, 0, 0, y, 0, 0, 0, z);
		}

		/// <summary>
		/// The matrix applied to the vector (x, y, z).
		/// </summary>
		public PointD3D Transform(PointD3D v)
		{
			return new PointD3D(
				M11 * v.X + M12 * v.Y + M13 * v.Z,
				M21 * v.X + M22 * v.Y + M23 * v.Z,
				M31 * v.X + M32 * v.Y + M33 * v.Z);
		}
	}
}

using System;
using System.Collections;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Angle constants and conversions, the reciprocal, hyperbolic and inverse trigonometric
	/// functions, and the search of the data point closest to a position. Angles are in radians.
	/// </summary>
	public static class Trigonometry
	{
		/// <summary>
		/// 2 pi.
		/// </summary>
		public const double PiTimes2 = 2.0 * Math.PI;

		/// <summary>
		/// pi / 2.
		/// </summary>
		public const double PiHalf = Math.PI / 2.0;

		/// <summary>
		/// The angular frequency 2 pi f of the frequency f (Hz).
		/// </summary>
		public static double ToAngularFrequency(double frequency)
		{
			return PiTimes2 * frequency;
		}

		/// <summary>
		/// The phase brought into [0, 2 pi).
		/// </summary>
		public static double NormalizePhase(double phase)
		{
			double result = phase % PiTimes2;
			if (result < 0)
			{
				result += PiTimes2;
			}
			// A tiny negative remainder can round up to 2 pi.
			return result >= PiTimes2 ? 0.0 : result;
		}

		public static double DegreeToRadiant(double degree)
		{
			return degree * Math.PI / 180.0;
		}

		public static double RadiantToDegree(double radiant)
		{
			return radiant * 180.0 / Math.PI;
		}

		/// <summary>
		/// The distance between two points.
		/// </summary>
		public static double Hypot(XYPosition a, XYPosition b)
		{
			double dx = b.X - a.X;
			double dy = b.Y - a.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public static double Sec(double x)
		{
			return 1.0 / Math.Cos(x);
		}

		public static double Cosec(double x)
		{
			return 1.0 / Math.Sin(x);
		}

		public static double Cot(double x)
		{
			return 1.0 / Math.Tan(x);
		}

		public static double Asec(double x)
		{
			return Math.Acos(1.0 / x);
		}

		public static double Acosec(double x)
		{
			return Math.Asin(1.0 / x);
		}

		public static double Acot(double x)
		{
			return Math.Atan(1.0 / x);
		}

		public static double Sinh(double x)
		{
			return Math.Sinh(x);
		}

		public static double Cosh(double x)
		{
			return Math.Cosh(x);
		}

		public static double Tanh(double x)
		{
			return Math.Tanh(x);
		}

		public static double Sech(double x)
		{
			return 1.0 / Math.Cosh(x);
		}

		public static double Cosech(double x)
		{
			return 1.0 / Math.Sinh(x);
		}

		public static double Coth(double x)
		{
			return 1.0 / Math.Tanh(x);
		}

		public static double Asinh(double x)
		{
			return Math.Log(x + Math.Sqrt(x * x + 1.0));
		}

		/// <summary>
		/// Inverse hyperbolic cosine, NaN below 1.
		/// </summary>
		public static double Acosh(double x)
		{
			return Math.Log(x + Math.Sqrt(x * x - 1.0));
		}

		/// <summary>
		/// Inverse hyperbolic tangent, NaN outside [-1, 1].
		/// </summary>
		public static double Atanh(double x)
		{
			return 0.5 * Math.Log((1.0 + x) / (1.0 - x));
		}

		public static double Asech(double x)
		{
			return Acosh(1.0 / x);
		}

		public static double Acosech(double x)
		{
			return Asinh(1.0 / x);
		}

		public static double Acoth(double x)
		{
			return Atanh(1.0 / x);
		}

		/// <summary>
		/// The sample (x[i], y[i]) nearest to position on the plot: distances in X and Y are taken
		/// relative to the range of x and of y, so both axes weigh alike. NaN samples are skipped;
		/// XYPosition.NaN when there is no sample.
		/// </summary>
		public static XYPosition FindClosestCoordinates(IList x, IList y, XYPosition position)
		{
			if (x == null || y == null)
			{
				return XYPosition.NaN;
			}
			int count = Math.Min(x.Count, y.Count);
			double xMin = double.PositiveInfinity, xMax = double.NegativeInfinity;
			double yMin = double.PositiveInfinity, yMax = double.NegativeInfinity;
			for (int i = 0; i < count; i++)
			{
				double xi = Convert.ToDouble(x[i]);
				double yi = Convert.ToDouble(y[i]);
				if (double.IsNaN(xi) || double.IsNaN(yi))
				{
					continue;
				}
				xMin = Math.Min(xMin, xi);
				xMax = Math.Max(xMax, xi);
				yMin = Math.Min(yMin, yi);
				yMax = Math.Max(yMax, yi);
			}
			double xRange = xMax > xMin ? xMax - xMin : 1.0;
			double yRange = yMax > yMin ? yMax - yMin : 1.0;

			int best = -1;
			double bestDistance = double.PositiveInfinity;
			for (int i = 0; i < count; i++)
			{
				double xi = Convert.ToDouble(x[i]);
				double yi = Convert.ToDouble(y[i]);
				if (double.IsNaN(xi) || double.IsNaN(yi))
				{
					continue;
				}
				double dx = (xi - position.X) / xRange;
				double dy = (yi - position.Y) / yRange;
				double distance = dx * dx + dy * dy;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = i;
				}
			}
			return best < 0
				? XYPosition.NaN
				: new XYPosition(best, Convert.ToDouble(x[best]), Convert.ToDouble(y[best]));
		}

		/// <summary>
		/// The sample (x[i], y[i]) whose x is nearest to position.X (the first one on a tie). NaN
		/// samples are skipped; XYPosition.NaN when there is no sample.
		/// </summary>
		public static XYPosition FindCoordinatesClosestToX(IList x, IList y, XYPosition position)
		{
			if (x == null || y == null)
			{
				return XYPosition.NaN;
			}
			int count = Math.Min(x.Count, y.Count);
			int best = -1;
			double bestDistance = double.PositiveInfinity;
			for (int i = 0; i < count; i++)
			{
				double xi = Convert.ToDouble(x[i]);
				if (double.IsNaN(xi) || double.IsNaN(Convert.ToDouble(y[i])))
				{
					continue;
				}
				double distance = Math.Abs(xi - position.X);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = i;
				}
			}
			return best < 0
				? XYPosition.NaN
				: new XYPosition(best, Convert.ToDouble(x[best]), Convert.ToDouble(y[best]));
		}
	}
}

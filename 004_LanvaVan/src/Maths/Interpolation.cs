using System;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Interpolation.
	/// </summary>
	public sealed class Interpolation
	{
		/// <summary>
		/// Linear interpolation for value qx between pointA and pointB.
		/// </summary>
		/// <param name="pointA">XYPosition lower x.</param>
		/// <param name="pointB">XYPosition higher x.</param>
		/// <param name="qx">Requested x value.</param>
		/// <returns>Interpolated y-value.</returns>
		public static double Linear(XYPosition pointA, XYPosition pointB, double qx)
		{
			// Formula is y = a + (b – a) * ((qx – ax) / (bx – ax))			
			double factor = (qx - pointA.X) / (pointB.X - pointA.X);

			// return y
			return Linear(pointA.Y, pointB.Y, factor);
		}

		/// <summary>
		/// Linear interpolation for value qx between A(ax, ay) and B(bx, by)
		/// </summary>
		/// <param name="ax">X-value of A</param>
		/// <param name="ay">Y-value of A</param>
		/// <param name="bx">X-value of B</param>
		/// <param name="by">Y-value of B</param>
		/// <param name="qx">Requested x value.</param>
		/// <returns></returns>
		public static double Linear(double ax, double ay, double bx, double by, double qx)
		{
			// Formula is y = a + (b – a) * ((qx – ax) / (bx – ax))
			double factor = (qx - ax) / (bx - ax);

			// return y
			return Linear(ay, by, factor);
		}

		/// <summary>
		/// Linear interpolation between two known y-values using interpolation factor
		/// </summary>
		/// <param name="a">Y-value A</param>
		/// <param name="b">Y-value B</param>
		/// <param name="rel">Interpolation factor in range (0.0, 1.0) representing a position between a and b.</param>
		/// <returns></returns>
		public static double Linear(double a, double b, double rel)
		{
			// Formula is y = a + (b - a) * rel

			// Calculate and return Y.
			return a * (1.0 - rel) + b * rel;
		}
			
		/// <summary>
		/// Neville polynomial interpolation through all points; mismatched or empty inputs return
		/// NaN.
		/// </summary>
		public static double Polynomial(IList xa, IList ya, double x)
      {
          if (xa.Count != ya.Count || xa.Count == 0 || ya.Count == 0)
          {
              return double.NaN;
          }
          int count = xa.Count;
          double lastCorrection = 0.0;
          
          double distance;
          // Starting at 0 means that when xa[0] is the closest point, index 0 is used as the
          // starting estimate.
          int nearestIndex = 0;
          double[] c = new double[count];
          double[] d = new double[count];
          double minDistance = Math.Abs((double) (x - Convert.ToDouble(xa[0])));

          for (int j = 0; j < count; j++)
          {
              if ((distance = Math.Abs((double) (x - Convert.ToDouble(xa[j])))) < minDistance)
              {
                  nearestIndex = j;
                  minDistance = distance;
              }
              c[j] = d[j] = Convert.ToDouble(ya[j]);
          }
          double y = Convert.ToDouble(ya[nearestIndex--]);

          double ho, hp, w, den;
          for (int k = 0; k < (count - 1); k++)
          {
              for (int m = 0; m < ((count - k) - 1); m++)
              {
                  ho = Convert.ToDouble(xa[m]) - x;
                  hp = Convert.ToDouble(xa[m + k + 1]) - x;
                  w = c[m + 1] - d[m];

                  // Two equal abscissae make the tableau singular, so NaN is returned.
                  if ((den = ho - hp) == 0.0)
                  {
                      return double.NaN;
                  }
                  den = w / den;
                  d[m] = hp * den;
                  c[m] = ho * den;
              }
              double previousY = y;
              // Chooses the upward or downward correction path that stays centred on the nearest
              // point.
              double correction = ((2 * (nearestIndex + 1)) < (count - k)) ? c[nearestIndex + 1] : d[nearestIndex--];
              lastCorrection = correction;
              y = previousY + correction;
          }
          return y;
      }

        /// <summary>
        /// Array overload of the same Neville scheme.
        /// </summary>
        public static double Polynomial(double[] xa, double[] ya, double x)
       {
           if (xa.Length != ya.Length || xa.Length == 0 || ya.Length == 0)
           {
               return double.NaN;
           }
           int count = xa.Length;
           double lastCorrection = 0.0;
           
           double distance;
           int nearestIndex = 0;
           double[] c = new double[count];
           double[] d = new double[count];
           double minDistance = Math.Abs((double) (x - xa[0]));

           for (int j = 0; j < count; j++)
           {
               if ((distance = Math.Abs((double) (x - xa[j]))) < minDistance)
               {
                   nearestIndex = j;
                   minDistance = distance;
               }
               c[j] = d[j] = ya[j];
           }
           double y = ya[nearestIndex--];

           double ho, hp, w, den;
           for (int k = 0; k < (count - 1); k++)
           {
               for (int m = 0; m < ((count - k) - 1); m++)
               {
                   ho = xa[m] - x;
                   hp = xa[m + k + 1] - x;
                   w = c[m + 1] - d[m];

                   if ((den = ho - hp) == 0.0)
                   {
                       return double.NaN;
                   }
                   den = w / den;
                   d[m] = hp * den;
                   c[m] = ho * den;
               }
               double previousY = y;
               double correction = ((2 * (nearestIndex + 1)) < (count - k)) ? c[nearestIndex + 1] : d[nearestIndex--];
               lastCorrection = correction;
               y = previousY + correction;
           }
           return y;
       }
		

		/// <summary>
		/// Cosine interpolation.
		/// </summary>
		public static double Cosine(double ax, double ay, double bx, double by, double qx)
		{
			// Determine relative position in range <0.0, 1.0>
			double x = (qx - ax) / (bx - ax);

			// Calculate y value.
			return Cosine(ay, by, x);
		}

		public static double Cosine(double a, double b, double x)
		{
			double factorRadians = x * System.Math.PI;
			// Weight follows half a cosine: x = 0.5 gives 0.5, with zero slope at both ends.
			double factor = (1.0 - System.Math.Cos(factorRadians)) * 0.5;
			return a * (1.0 - factor) + b * factor;
		}

		/// <summary>
		/// Cubic interpolation.
		/// </summary>
		public static double Cubic(double ax, double ay, double bx, double by, double qx)
		{
			// Determine relative position in range <0.0, 1.0>
			double x = (qx - ax) / (bx - ax);

			// Calculate y value.
			return Cubic(ay, by, x);
		}

		public static double Cubic(double a, double b, double x)
		{
			// Smoothstep weights; calcA + calcB is 1 for any x, e.g. x = 0.5 gives 0.5 each.
			double calcA = 3.0 * Math.Pow(1.0 - (x), 2) - 2.0 * Math.Pow(1.0 - (x), 3);
			double calcB = 3.0 * Math.Pow(x, 2) - 2.0 * Math.Pow(x, 3);

			return a * calcA + b * calcB;
		}
		
		/// <summary>
		/// Linear interception between two linear functions.
		/// </summary>
		/// <param name="f1">Function 1</param>
		/// <param name="f2">Function 2</param>
		/// <returns>Interception point</returns>
		public static XYPosition LinearInterception(Polynomial<double> f1, Polynomial<double> f2)
		{
			// Index -1 and NaN coordinates are returned when the slopes are equal.
			XYPosition result = new XYPosition(-1, double.NaN, double.NaN);

			// Coefficients[0] is the intercept and Coefficients[1] the slope.
			double a1 = f1.Coefficients[0];
			double a2 = f1.Coefficients[1];

			double b1 = f2.Coefficients[0];
			double b2 = f2.Coefficients[1];

			if (a2 - b2 != 0)
			{
				result.X = (b1 - a1) / (a2 - b2);
				result.Y = f1.Value(result.X);
			}

			return result;
		}

		/// <summary>
		/// Linear interception between two linear functions.
		/// </summary>
		/// <param name="linearCoeffsF1">First linear function coefficients</param>
		/// <param name="linearCoeffsF2">Second linear function coefficients</param>
		/// <returns>Interception point</returns>
		public static XYPosition LinearInterception(double[] linearCoeffsF1, double[] linearCoeffsF2)
		{
			XYPosition result = new XYPosition(-1, double.NaN, double.NaN);

			// Arrays are read as {intercept, slope}.
			double a1 = linearCoeffsF1[0];
			double a2 = linearCoeffsF1[1];
			double b1 = linearCoeffsF2[0];
			double b2 = linearCoeffsF2[1];

			if (a2 - b2 != 0)
			{
				result.X = (b1 - a1) / (a2 - b2);
				result.Y = a1 + result.X * a2;
			}

			return result;
		}

		/// <summary>
		/// Interception between two functions.
		/// </summary>
		/// <param name="x">X-Values.</param>
		/// <param name="y">Y-Values.</param>
		/// <param name="searchStartIndex">Start index of search.</param>
		/// <param name="searchEndIndex">End index of search</param>
		/// <param name="function">Function.</param>
		/// <param name="interpolation">Returns linear interpolation if set on true.</param>
		/// <returns>Interception point.</returns>
		public static XYPosition FunctionInterception(IList<double> x, IList<double> y, int searchStartIndex, int searchEndIndex, IFunction<double, double> function, bool interpolation)
		{
			Maths.Sign sign = Maths.Sign.Zero;
			double funcValueOld = double.NaN;
			int step = 1;

			if (searchStartIndex > searchEndIndex)
			{
				step = -1;
			}

			// Walks from start towards end, excluding end itself; start must reach end by stepping
			// one at a time.
			for (int i = searchStartIndex; i != searchEndIndex; i += step)
			{
				double funcValue = function.Value(x[i]);
				Maths.Sign tempSign = Maths.GetSign(funcValue - Convert.ToDouble(y[i]));

				// NaN support in sign
				if (tempSign == Maths.Sign.Zero || tempSign != sign)
				{
					// NaN support in sign
					if (sign != Maths.Sign.NaN && sign != Maths.Sign.Zero)
					{
						// A sign change from a non-zero, non-NaN sign marks a crossing between the
						// previous and current sample.
						if (interpolation)
						{
							// Linear interpolation
							return FindLinearInterpolatedPoint(x[i - step], x[i], y[i - step], y[i], funcValueOld, funcValue);
						}

						// Without interpolation the data point just past the crossing is returned.
						return new XYPosition(i, x[i], y[i]);
					}
				}

				sign = tempSign;
				funcValueOld = funcValue;
			}

			return XYPosition.NaN;
		}

		/// <summary>
		/// Find linearly interpolated interception point between points pa(xA, y1A), pb(xB, y2A), pc(xA, y1B), and pd(xB, y2B).
		/// </summary>
		/// <param name="xA">x-value of point pa</param>
		/// <param name="xB">X-value of point pc</param>
		/// <param name="y1A">y-value of point pa</param>
		/// <param name="y1B">y-value of point pc</param>
		/// <param name="y2A">y-value of point pb</param>
		/// <param name="y2B">y-value of point pd</param>
		/// <returns></returns>
		private static XYPosition FindLinearInterpolatedPoint(double xA, double xB, double y1A, double y1B, double y2A, double y2B)
		{
			// If one curve lies strictly above the other at both ends there is no crossing to
			// interpolate.
			if (y2A > y1A && y2B > y1B || y2A < y1A && y2B < y1B)
			{
				throw new ArgumentOutOfRangeException("No interception between points");
			}

			// Calculate interception factor
			double factor = (y2A - y1A) / (y1B - y1A - (y2B - y2A));

			// Interpolate y value
			double y = Linear(y2A, y2B, factor);
			// Interpolate x value
			double x = Linear(xA, xB, factor);

			return new XYPosition(-1, x, y);
		}
	}
} 

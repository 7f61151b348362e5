using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Numerical integration of sampled signals y(x). The cumulative routines return one value per
	/// sample: the integral from the first sample up to that sample, starting with 0.
	/// </summary>
	public class Integration
	{
		/// <summary>
		/// Cumulative integral by the trapezium rule.
		/// </summary>
		public List<double> IntegrateTrapezium(IList<double> y, IList<double> x)
		{
			CheckInput(y, x);
			var result = new List<double>(y.Count);
			if (y.Count == 0)
			{
				return result;
			}
			double sum = 0.0;
			result.Add(sum);
			for (int i = 1; i < y.Count; i++)
			{
				sum += 0.5 * (y[i] + y[i - 1]) * (x[i] - x[i - 1]);
				result.Add(sum);
			}
			return result;
		}

		/// <summary>
		/// Cumulative integral by the trapezium rule, as array.
		/// </summary>
		public double[] IntegrateFast(double[] y, double[] x)
		{
			return IntegrateTrapezium(y, x).ToArray();
		}

		/// <summary>
		/// Cumulative integral in which each interval is integrated over the parabola through
		/// three neighbouring samples (the interval's two samples and the next one, or the previous
		/// one for the last interval), so it is exact for polynomials up to order 2 and works on
		/// unevenly spaced x. With fewer than three samples it is the trapezium rule.
		/// </summary>
		public List<double> Integrate(IList<double> y, IList<double> x)
		{
			CheckInput(y, x);
			if (y.Count < 3)
			{
				return IntegrateTrapezium(y, x);
			}
			var result = new List<double>(y.Count);
			double sum = 0.0;
			result.Add(sum);
			for (int i = 0; i < y.Count - 1; i++)
			{
				// The three samples of the parabola: i, i + 1 and i + 2, or i - 1, i, i + 1 at the end.
				int k = i + 2 < y.Count ? i : i - 1;
				if (x[k] == x[k + 1] || x[k + 1] == x[k + 2] || x[k] == x[k + 2])
				{
					// No parabola through samples with equal x: trapezium for this interval.
					sum += 0.5 * (y[i] + y[i + 1]) * (x[i + 1] - x[i]);
				}
				else
				{
					sum += IntegrateParabola(x[k], x[k + 1], x[k + 2], y[k], y[k + 1], y[k + 2], x[i], x[i + 1]);
				}
				result.Add(sum);
			}
			return result;
		}

		/// <summary>
		/// The area between the signal and the base line from index left to index right (either
		/// order), by the trapezium rule over |dx| so the direction of the scan does not change its
		/// sign. For a negative peak the sign is turned, so a peak on the expected side of the base
		/// line gives a positive area.
		/// </summary>
		public static double IntegrateWithBaseline(IList<double> y, IList<double> x, Function<double, double> baseLine, int left, int right, Maths.Sign peakType)
		{
			CheckInput(y, x);
			int start = Math.Min(left, right);
			int end = Math.Max(left, right);
			if (start < 0 || end >= y.Count)
			{
				return double.NaN;
			}
			double area = 0.0;
			double previous = y[start] - baseLine.Value(x[start]);
			for (int i = start + 1; i <= end; i++)
			{
				double current = y[i] - baseLine.Value(x[i]);
				area += 0.5 * (current + previous) * Math.Abs(x[i] - x[i - 1]);
				previous = current;
			}
			return peakType == Maths.Sign.Negative ? -area : area;
		}

		/// <summary>
		/// The integral from a to b of the parabola through (x0, y0), (x1, y1), (x2, y2).
		/// </summary>
		private static double IntegrateParabola(double x0, double x1, double x2, double y0, double y1, double y2, double a, double b)
		{
			// Newton form p(x) = y0 + c1 (x - x0) + c2 (x - x0)(x - x1).
			double c1 = (y1 - y0) / (x1 - x0);
			double c2 = ((y2 - y1) / (x2 - x1) - c1) / (x2 - x0);
			Func<double, double> primitive = t =>
			{
				double u = t - x0;
				// (x - x0)(x - x1) = u² - u (x1 - x0)
				return y0 * u + c1 * u * u / 2.0 + c2 * (u * u * u / 3.0 - (x1 - x0) * u * u / 2.0);
			};
			return primitive(b) - primitive(a);
		}

		private static void CheckInput(IList<double> y, IList<double> x)
		{
			if (y == null)
			{
				throw new ArgumentNullException("y");
			}
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}
			if (x.Count != y.Count)
			{
				throw new ArgumentException("x and y must have the same number of points.");
			}
		}
	}
}

using System;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Small numeric helpers: the sign of a value and the factorial.
	/// </summary>
	public static class Maths
	{
		/// <summary>
		/// The sign of a value; NaN for a value that is not a number.
		/// </summary>
		public enum Sign
		{
			Positive,
			Negative,
			Zero,
			NaN
		}

		/// <summary>
		/// Returns the sign of value: Positive above 0, Negative below 0, Zero at 0, NaN for NaN.
		/// </summary>
		public static Sign GetSign(double value)
		{
			if (double.IsNaN(value))
			{
				return Sign.NaN;
			}
			if (value > 0)
			{
				return Sign.Positive;
			}
			if (value < 0)
			{
				return Sign.Negative;
			}
			return Sign.Zero;
		}

		/// <summary>
		/// Returns n! (1 for n = 0); NaN for a negative n. Large n give +Infinity.
		/// </summary>
		public static double Factorial(int n)
		{
			if (n < 0)
			{
				return double.NaN;
			}
			double result = 1.0;
			for (int i = 2; i <= n; i++)
			{
				result *= i;
			}
			return result;
		}
	}
}

using System;
using System.Collections;
using System.Text;

namespace LanvaVan.Maths.Filters
{
	/// <summary>
	/// Container for filter coeffitients.
	/// </summary>
	public class FilterCoefficients
	{
		/// <summary>
		/// Set only when edge coefficients are given, except in the Complex[] constructor, which
		/// stores the value as passed.
		/// </summary>
		private readonly bool _negateBackwardValue;

		/// <summary>
		/// Converts given ilist to filter coefficients.
		/// </summary>
		/// <param name="coefficients"></param>
		public FilterCoefficients(IList coefficients)
		{
			CentralCoefficients = new Complex[coefficients.Count];
			for (Int32 i = 0; i < coefficients.Count; i++)
			{
				CentralCoefficients[i] = Convert.ToDouble(coefficients[i]);
			}
		}

		/// <summary>
		/// Initializes filter coefficients from an array of <see cref="Complex"/> numbers.
		/// </summary>
		/// <param name="coefficients"></param>
		public FilterCoefficients(Complex[] coefficients)
		{
			// The array is kept, not copied, so Normalize also changes the caller's array and any
			// FirFilter built from it.
			CentralCoefficients = coefficients;
		}

		/// <summary>
		/// Initializes filter coefficients from an array of doubles.
		/// </summary>
		/// <param name="coefficients"></param>
		public FilterCoefficients(double[] coefficients)
		{
			CentralCoefficients = new Complex[coefficients.Length];
			for (Int32 i = 0; i < coefficients.Length; i++)
			{
				CentralCoefficients[i] = coefficients[i];
			}
		}

		/// <summary>
		/// Converts given ilists to filter coefficients.
		/// </summary>
		/// <param name="centralCoefficients"></param>
		/// <param name="edgeCoefficients"></param>
		/// <param name="negateBackwardValue"></param>
		public FilterCoefficients(IList centralCoefficients, IList edgeCoefficients, bool negateBackwardValue)
		{
			CentralCoefficients = new Complex[centralCoefficients.Count];
			for (Int32 i = 0; i < centralCoefficients.Count; i++)
			{
				CentralCoefficients[i] = Convert.ToDouble(centralCoefficients[i]);
			}

			// Without edge coefficients, EdgeCoefficients stays null and NegateBackwardValue stays
			// false.
			if (edgeCoefficients != null)
			{
				EdgeCoefficients = new Complex[edgeCoefficients.Count];
				for (Int32 i = 0; i < edgeCoefficients.Count; i++)
				{
					EdgeCoefficients[i] = Convert.ToDouble(edgeCoefficients[i]);
				}
				_negateBackwardValue = negateBackwardValue;
			}
		}

		/// <summary>
		/// Converts the given arrays of double into <see cref="Complex"/> numbers that represent filter coefficients.
		/// </summary>
		/// <param name="centralCoefficients"></param>
		/// <param name="edgeCoefficients"></param>
		/// <param name="negateBackwardValue"></param>
		public FilterCoefficients(double[] centralCoefficients, double[] edgeCoefficients, bool negateBackwardValue)
		{
			CentralCoefficients = new Complex[centralCoefficients.Length];
			for (Int32 i = 0; i < centralCoefficients.Length; i++)
			{
				CentralCoefficients[i] = centralCoefficients[i];
			}

			if (edgeCoefficients != null)
			{
				EdgeCoefficients = new Complex[edgeCoefficients.Length];
				for (Int32 i = 0; i < edgeCoefficients.Length; i++)
				{
					EdgeCoefficients[i] = edgeCoefficients[i];
				}
				_negateBackwardValue = negateBackwardValue;
			}
		}

		/// <summary>
		/// Initializes filter coefficients from two arrays of <see cref="Complex"/> numbers.
		/// </summary>
		/// <param name="centralCoefficients"></param>
		/// <param name="edgeCoefficients"></param>
		/// <param name="negateBackwardValue"></param>
		public FilterCoefficients(Complex[] centralCoefficients, Complex[] edgeCoefficients, bool negateBackwardValue)
		{
			CentralCoefficients = centralCoefficients;
			EdgeCoefficients = edgeCoefficients;
			_negateBackwardValue = negateBackwardValue;
		}

		public Complex[] CentralCoefficients { get; private set; }
		public Complex[] EdgeCoefficients { get; private set; }

		public bool NegateBackwardValue => _negateBackwardValue;

        public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append('[');
			for (Int32 i = 0; i < CentralCoefficients.Length; ++i)
			{
				// Coefficients are separated by a comma and a line break.
				if (i > 0) builder.Append(",\n");
				builder.Append(CentralCoefficients[i]);
			}
			builder.Append(']');
			return builder.ToString();
		}

		/// <summary>
        /// Scales the filter coefficients sothat they add up to one.
		/// </summary>
		public void Normalize()
		{
			// Only the real part of the sum is used and only real parts are scaled. For example,
			// taps 1, 2, 1 sum to 4, so gain 0.25 gives 0.25, 0.5, 0.25.
			double sum = Statistics.Sum(CentralCoefficients).Re;
			if (sum != 1.0)
			{
				double gain = 1.0 / sum;

				for (Int32 i = 0; i < CentralCoefficients.Length; ++i)
				{
					CentralCoefficients[i].Re *= gain;
				}
			}
		}
	}
}

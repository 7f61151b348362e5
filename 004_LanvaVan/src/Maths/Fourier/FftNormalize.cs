using System;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.General;

namespace LanvaVan.Maths.Fourier
{
	/// <summary>
	/// Normalizes an Dft or Fft Result to it's length.
	/// </summary>
	public class FftNormalize : Function<Complex, Complex>
	{
		// Fields
		private readonly double _divider;

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="nrOfComplexFftResults">Number of complex FFT results.</param>
		public FftNormalize(int nrOfComplexFftResults)
		{
			_divider = Convert.ToDouble(nrOfComplexFftResults);
		}

		/// <summary>
		/// Calculate the vector complex normalized function value (ComplexFft in Vector, result Vector)
		/// </summary>
		/// <param name="x">The x value</param>
		/// <returns>The ynew value, normalized to the length of the vector.</returns>
		public override Complex Value(Complex x)
		{
			// Divides by the count given to the constructor. For example, with 8 results 4+8i
			// becomes 0.5+1i.
			return x / _divider;
		}
	}
}

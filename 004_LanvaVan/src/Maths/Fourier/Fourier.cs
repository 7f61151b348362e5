using System.Collections.Generic;
using MathNet.Numerics.IntegralTransforms;

namespace LanvaVan.Maths.Fourier
{
	/// <summary>
	/// Discrete Fourier transform of sampled signals, computed by MathNet.Numerics.
	/// </summary>
	public static class Fourier
	{
		/// <summary>
		/// The forward transform X[k] = sum x[n] exp(-2 pi i k n / N) of the samples, not scaled
		/// and not inverted: one complex value per sample, bin 0 first. Any length is accepted.
		/// </summary>
		public static Complex[] FFT_ForwardNotInverted(IList<double> samples)
		{
			var buffer = new System.Numerics.Complex[samples.Count];
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = new System.Numerics.Complex(samples[i], 0.0);
			}

			if (buffer.Length > 1)
			{
				MathNet.Numerics.IntegralTransforms.Fourier.Forward(buffer, FourierOptions.Matlab);
			}

			var result = new Complex[buffer.Length];
			for (int i = 0; i < buffer.Length; i++)
			{
				result[i] = new Complex(buffer[i].Real, buffer[i].Imaginary);
			}
			return result;
		}
	}
}

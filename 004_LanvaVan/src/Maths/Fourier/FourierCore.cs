using System;
using MathNet.Numerics.IntegralTransforms;

namespace LanvaVan.Maths.Fourier
{
	/// <summary>
	/// In-place Fourier transform of a real signal, computed by MathNet.Numerics.
	/// </summary>
	public static class FourierCore
	{
		/// <summary>
		/// Transforms a real signal of even length N in place. Forward leaves the spectrum packed
		/// as pairs: data[0] = Re X[0], data[1] = Re X[N/2], and for k = 1 .. N/2 - 1
		/// data[2k] = Re X[k], data[2k + 1] = Im X[k], with X[k] = sum x[n] exp(-2 pi i k n / N).
		/// Backward takes a spectrum packed this way and gives back the real signal (scaled by 1/N,
		/// so Forward followed by Backward returns the input).
		/// </summary>
		public static void RFFT(double[] data, FourierDirection direction)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			int n = data.Length;
			if (n == 0)
			{
				return;
			}
			if (n % 2 != 0)
			{
				throw new ArgumentException("The number of samples must be even.", "data");
			}

			var buffer = new System.Numerics.Complex[n];
			if (direction == FourierDirection.Forward)
			{
				for (int i = 0; i < n; i++)
				{
					buffer[i] = new System.Numerics.Complex(data[i], 0.0);
				}
				MathNet.Numerics.IntegralTransforms.Fourier.Forward(buffer, FourierOptions.Matlab);

				data[0] = buffer[0].Real;
				data[1] = buffer[n / 2].Real;
				for (int k = 1; k < n / 2; k++)
				{
					data[2 * k] = buffer[k].Real;
					data[2 * k + 1] = buffer[k].Imaginary;
				}
			}
			else
			{
				// The spectrum of a real signal is conjugate symmetric: X[N - k] = conj(X[k]).
				buffer[0] = new System.Numerics.Complex(data[0], 0.0);
				buffer[n / 2] = new System.Numerics.Complex(data[1], 0.0);
				for (int k = 1; k < n / 2; k++)
				{
					buffer[k] = new System.Numerics.Complex(data[2 * k], data[2 * k + 1]);
					buffer[n - k] = System.Numerics.Complex.Conjugate(buffer[k]);
				}
				MathNet.Numerics.IntegralTransforms.Fourier.Inverse(buffer, FourierOptions.Matlab);

				for (int i = 0; i < n; i++)
				{
					data[i] = buffer[i].Real;
				}
			}
		}
	}
}

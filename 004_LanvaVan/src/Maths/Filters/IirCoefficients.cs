using System;

namespace LanvaVan.Maths.Filters
{
	/// <summary>
	/// Provides iir filter coefficient calculators: second order (biquad) sections from the
	/// bilinear transform, in the layout <see cref="IirFilter"/> takes: the first half
	/// [1, -a1, -a2] feeds back into the state, the second half [b0, b1, b2] forms the output
	/// (a0 normalised to 1). The width of a section is its bandwidth in octaves.
	/// </summary>
	public class IirCoefficients
	{
		/// <summary>
		/// Private constructor: the class offers only static factory methods.
		/// </summary>
		private IirCoefficients()
		{
		}

		/// <summary>
		/// Calculates coefficients for low pass filter.
		/// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoff">Cutoff frequency in Hz.</param>
		/// <param name="width">Bandwidth of the section in octaves.</param>
		public static FilterCoefficients LowPass(double samplingRate, double cutoff, double width)
		{
			double w0 = Trigonometry.PiTimes2 * cutoff / samplingRate;
			double cos = Math.Cos(w0);
			double alpha = Alpha(w0, width);
			return Section((1.0 - cos) / 2.0, 1.0 - cos, (1.0 - cos) / 2.0, 1.0 + alpha, -2.0 * cos, 1.0 - alpha);
		}

		/// <summary>
		/// Calculates coefficients for high pass filter.
		/// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoff">Cutoff frequency in Hz.</param>
		/// <param name="width">Bandwidth of the section in octaves.</param>
		public static FilterCoefficients HighPass(double samplingRate, double cutoff, double width)
		{
			double w0 = Trigonometry.PiTimes2 * cutoff / samplingRate;
			double cos = Math.Cos(w0);
			double alpha = Alpha(w0, width);
			return Section((1.0 + cos) / 2.0, -(1.0 + cos), (1.0 + cos) / 2.0, 1.0 + alpha, -2.0 * cos, 1.0 - alpha);
		}

		/// <summary>
		/// Calculates coefficients for band pass filter (gain 1 at the geometric centre of the
		/// band).
		/// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoffLow">Lower cutoff frequency in Hz.</param>
		/// <param name="cutoffHigh">Upper cutoff frequency in Hz.</param>
		public static FilterCoefficients BandPass(double samplingRate, double cutoffLow, double cutoffHigh)
		{
			double w0 = Trigonometry.PiTimes2 * Math.Sqrt(cutoffLow * cutoffHigh) / samplingRate;
			double cos = Math.Cos(w0);
			double alpha = Alpha(w0, Math.Log(cutoffHigh / cutoffLow, 2.0));
			return Section(alpha, 0.0, -alpha, 1.0 + alpha, -2.0 * cos, 1.0 - alpha);
		}

		/// <summary>
		/// Calculates coefficients for band stop filter (gain 0 at the geometric centre of the
		/// band).
		/// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoffLow">Lower cutoff frequency in Hz.</param>
		/// <param name="cutoffHigh">Upper cutoff frequency in Hz.</param>
		public static FilterCoefficients BandStop(double samplingRate, double cutoffLow, double cutoffHigh)
		{
			double w0 = Trigonometry.PiTimes2 * Math.Sqrt(cutoffLow * cutoffHigh) / samplingRate;
			double cos = Math.Cos(w0);
			double alpha = Alpha(w0, Math.Log(cutoffHigh / cutoffLow, 2.0));
			return Section(1.0, -2.0 * cos, 1.0, 1.0 + alpha, -2.0 * cos, 1.0 - alpha);
		}

		/// <summary>
		/// The damping of a section of the given bandwidth in octaves at angular frequency w0.
		/// </summary>
		private static double Alpha(double w0, double octaves)
		{
			double sin = Math.Sin(w0);
			return sin * Math.Sinh(Math.Log(2.0) / 2.0 * octaves * w0 / sin);
		}

		private static FilterCoefficients Section(double b0, double b1, double b2, double a0, double a1, double a2)
		{
			return new FilterCoefficients(new[] { 1.0, -a1 / a0, -a2 / a0, b0 / a0, b1 / a0, b2 / a0 });
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Filters
{
	/// <summary>
	/// Provides fir filter coefficient calculators.
	/// </summary>
	public class FirCoefficients
	{
		/// <summary>
		/// Private constructor: the class offers only static factory methods.
		/// </summary>
		private FirCoefficients()
		{

		}

        /// <summary>
        /// Calculates coefficients for low pass filter.
        /// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoff">Cutoff frequency in Hz.</param>
        /// <param name="halforder">Filter order / 2, because the filter has the same number of coefficients
        ///  left and right of the central tap.</param>
        public static FilterCoefficients LowPass(double samplingRate, double cutoff,
			Int32 halforder)
        {
            // Cutoff relative to the Nyquist frequency; for example, 100 Hz at 1000 Hz sampling
            // gives 0.2.
            double normalizedCutoff = 2.0 * cutoff / samplingRate;
			// There are 2·halforder + 1 taps, symmetric around index halforder; halforder 0 gives
			// a single tap.
			Complex[] coeff = new Complex[2 * (halforder + 1) - 1];
            // The centre tap is the limit of sin(πn·fc)/(πn) at n = 0, which is fc, so the formula
            // below is not evaluated there.
            coeff[halforder].Re = normalizedCutoff;

			int leftIndex = 0;
			int distance = halforder;
            // leftIndex walks from the left end and distance is how far it lies from the centre; each
            // value is mirrored to index halforder + distance. With halforder 2, indices 0 and 4
            // share distance 2, and indices 1 and 3 share distance 1.
            while (leftIndex < halforder)
            {
				double temp_j = distance * Math.PI;
                coeff[leftIndex].Re = Math.Sin(temp_j * normalizedCutoff) / temp_j;
                coeff[distance + halforder] = coeff[leftIndex];
				leftIndex++;
				distance--;
            }
			
            return new FilterCoefficients(coeff);
        }

        /// <summary>
        /// Calculates coefficients for high pass filter.
        /// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoff">Cutoff frequency in Hz.</param>
        /// <param name="halforder">Filter order / 2, because the filter has the same number of coefficients
        ///  left and right of the central tap.</param>
        public static FilterCoefficients HighPass(double samplingRate, double cutoff, Int32 halforder)
        {
            double normalizedCutoff = 2.0 * cutoff / samplingRate;
			Complex[] coeff = new Complex[2 * (halforder + 1) - 1];
            // The high pass is a unit impulse minus the low pass: 1 - fc at the centre and negated
            // side taps.
            coeff[halforder].Re = 1.0 - normalizedCutoff;

			int leftIndex = 0;
			int distance = halforder;
			while (leftIndex < halforder)
			{
				double temp_j = distance * Math.PI;
				coeff[leftIndex].Re = -Math.Sin(temp_j * normalizedCutoff) / temp_j;
				coeff[distance + halforder] = coeff[leftIndex];
				leftIndex++;
				distance--;
			}

			return new FilterCoefficients(coeff);
        }

        /// <summary>
        /// Calculates coefficients for band pass filter.
        /// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoffLow">Lower cutoff frequency in Hz.</param>
		/// <param name="cutoffHigh">Upper cutoff frequency in Hz.</param>
        /// <param name="halforder">Filter order / 2, because the filter has the same number of coefficients
        ///  left and right of the central tap.</param>
		public static FilterCoefficients BandPass(double samplingRate, double cutoffLow, double cutoffHigh, Int32 halforder)
        {
            double normalizedCutoffLow = 2.0 * cutoffLow / samplingRate;
            double normalizedCutoffHigh = 2.0 * cutoffHigh / samplingRate;
			Complex[] coeff = new Complex[2 * (halforder + 1) - 1];
            // The band pass is the difference of two low passes at the upper and lower cutoffs.
            coeff[halforder].Re = normalizedCutoffHigh - normalizedCutoffLow;

			int leftIndex = 0;
			int distance = halforder;
			while (leftIndex < halforder)
			{
				double temp_j = distance * Math.PI;

				coeff[leftIndex].Re =
					(Math.Sin(temp_j * normalizedCutoffHigh) - Math.Sin(temp_j * normalizedCutoffLow)) / temp_j;

				coeff[distance + halforder] = coeff[leftIndex];
				leftIndex++;
				distance--;
			}

			return new FilterCoefficients(coeff);
        }

        /// <summary>
        /// Calculates coefficients for band stop filter.
        /// </summary>
		/// <param name="samplingRate">Sampling rate in Hz.</param>
		/// <param name="cutoffLow">Lower cutoff frequency in Hz.</param>
		/// <param name="cutoffHigh">Upper cutoff frequency in Hz.</param>
        /// <param name="halforder">Filter order / 2, because the filter has the same number of coefficients
        ///  left and right of the central tap.</param>
		public static FilterCoefficients BandStop(double samplingRate, double cutoffLow, double cutoffHigh, Int32 halforder)
        {
            double normalizedCutoffLow = 2.0 * cutoffLow / samplingRate;
            double normalizedCutoffHigh = 2.0 * cutoffHigh / samplingRate;

			Complex[] coeff = new Complex[2 * (halforder + 1) - 1];
            // The band stop is a unit impulse minus the band pass.
            coeff[halforder].Re = 1.0 - (normalizedCutoffHigh - normalizedCutoffLow);

			int leftIndex = 0;
			int distance = halforder;
			while (leftIndex < halforder)
			{
				double temp_j = distance * Math.PI;

				coeff[leftIndex].Re =
					(Math.Sin(temp_j * normalizedCutoffLow) - Math.Sin(temp_j * normalizedCutoffHigh)) / temp_j;

				coeff[distance + halforder] = coeff[leftIndex];
				leftIndex++;
				distance--;
			}

			return new FilterCoefficients(coeff);
		}
	}

	/// <summary>
	/// Represents fir filter.
	/// </summary>
	public class FirFilter : IOnlineFilter
	{
	    private readonly Complex[] _coefficients;
		private readonly ShiftBuffer _buffer;

		/// <summary>
		/// creates a new fir filter with internal shift buffer of the given lenght. Filter algorithm
		/// is convolution.
		/// </summary>
		public FirFilter(FilterCoefficients coefficients)
		{
			// The coefficient array is shared, not copied, so changing it later changes this
			// filter.
			_coefficients = coefficients.CentralCoefficients;
			// One buffer slot per tap.
			_buffer = new ShiftBuffer(_coefficients.Length);
		}

		/// <summary>
		/// creates a new fir filter with internal shift buffer of the given lenght. Filter algorithm
		/// is convolution.
		/// </summary>
		public FirFilter(Complex[] coefficients)
		{
			_coefficients = coefficients;
			_buffer = new ShiftBuffer(_coefficients.Length);
		}

        /// <summary>
        /// Filters one time sample.
        /// </summary>
        /// <param name="sample">One time sample.</param>
        /// <returns>One time sample of filtered output signal.</returns>
		public Complex ProcessSamples(Complex sample)
		{
			// Samples stay in the buffer between calls, so the array and list overloads continue
			// the same stream. Call Reset before filtering an unrelated signal.
			_buffer.ShiftAddHead(sample);
			return _buffer.MultiplyAccumulate(_coefficients);
		}
        
        /// <summary>
        /// Filters a series of consecutive samples.
        /// </summary>
        /// <param name="samples"></param>
		/// <returns></returns>
		public Complex[] ProcessSamples(Complex[] samples)
		{
			Complex[] filteredSamples = new Complex[samples.Length];
			for (Int32 i = 0; i < samples.Length; ++i)
			{
				filteredSamples[i] = ProcessSamples(samples[i]);
			}
			return filteredSamples;
		}

        /// <summary>
        /// Filters a series of consecutive samples.
        /// </summary>
        /// <param name="samples"></param>
		/// <returns></returns>
		public double[] ProcessSamples(Array samples)
		{
			double[] filteredSamples = new double[samples.Length];
			for (Int32 i = 0; i < samples.Length; ++i)
			{
				// Only the real part of each output is returned.
				filteredSamples[i] = ProcessSamples(Convert.ToDouble(samples.GetValue(i))).Re;
			}
			return filteredSamples;
		}

        /// <summary>
        /// Filters a series of consecutive samples.
        /// </summary>
        /// <param name="samples"></param>
		/// <returns></returns>
		public double[] ProcessSamples(double[] samples)
		{
			double[] filteredSamples = new double[samples.Length];
			for (Int32 i = 0; i < samples.Length; ++i)
			{
				filteredSamples[i] = ProcessSamples(samples[i]).Re;
			}
			return filteredSamples;
		}

        /// <summary>
        /// Filters a series of consecutive samples.
        /// </summary>
        /// <param name="samples"></param>
		/// <returns></returns>
		public List<double> ProcessSamples(IList samples)
		{
			List<double> filteredSamples = new List<Double>();
			foreach (object sample in samples)
			{
				filteredSamples.Add(ProcessSamples(Convert.ToDouble(sample)).Re);
			}
			return filteredSamples;
		}

	    /// <summary>
	    /// Filters a series of consecutive samples.
	    /// </summary>
	    /// <param name="samples"></param>
	    /// <returns></returns>
		public List<double> ProcessSamples(List<double> samples)
		{
			List<double> filteredSamples = new List<Double>(samples.Count);
			foreach (double curSample in samples)
			{
				filteredSamples.Add(ProcessSamples(curSample).Re);
			}
			return filteredSamples;
		}

		/// <summary>
        /// Clears the internal buffer.
		/// </summary>
		public void Reset()
		{
			_buffer.Reset();
		}

	}
}

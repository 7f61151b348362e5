using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace LanvaVan.Maths.Generators
{
	/// <summary>
	/// Create signals
	/// </summary>
	public class SignalGenerator
	{
		#region Remarks to odd harmonics, Multi-sine signals and the peak factor optimized Siebert-Design

		/// <summary>
		/// Generate the (periodic) multi-sine-signals from the odd harmonics of frequency values given
		/// in <see cref="OddHarmonicFreq"/>.
		/// </summary>
		/// <remarks>
		/// The odd harmonics of a signal are:
		///  <list type="1st element, 2n+1, where n is a (small) natural number (=nr of the harmonic)."/>
		/// The present implementation of the multi sine signals uses the following multipliers for
		/// the fundamental frequency: 1, 3, 5, 7, 9, 13, 19, 25, 33, 41, 51, 61, 73, 87, 99.
		/// </remarks>
		public static short[] OddHarmonicFreq = new short[15] {
            1, 3, 5, 7, 9, 13, 19, 25, 33, 41, 51, 61, 73, 87, 99 };


		/// <summary>
		/// A peak factor optimized phase set for a set of 15 sine components.
		/// </summary>
		public static double[] OddHarmonicPhase = new double[15] {
                0.00000000,	   //  (1)
                3.351602,      //  (3)
                3.641223,      //  (5)
                1.819375,      //  (7)
                1.897195,      //  (9)
                4.867836,      //  (13)
                0.08807544,    //  (19)
                4.7799768,     //  (25)
                5.117592,      //  (33)
                4.455017,      //  (41)
                0.2849598,     //  (51)
                2.601444,      //  (61)
                5.419997,      //  (73)
                4.966733,      //  (87)
                2.346997       //  (99)
        };

		/// <summary>
		/// Values 12 to 15 are declared, but GetSignalArray and GetSignalList have no case for them
		/// and throw ArgumentOutOfRangeException.
		/// </summary>
		public enum SignalType : short
		{
			Sine = 0,
			MultiSine5 = 1,
			MultiSine10 = 2,
			MultiSine15 = 3,
			DC = 4,
			Triangle = 5,
			Square = 6,
			SawtoothDescend = 7,
			SawtoothAscend = 8,
			Impulse = 9,
			Cosine = 10,
			Gaussian = 11,
			PolynomialFunction = 12,
			CircleFunction = 13,
			ExponentialFunction = 14,
			CustomMultiSine = 15
		};

		/// <summary>
		/// Factor to translate a sine into a cosine with identical effective value.
		/// </summary>
		public static double EffectiveValueFactor_Sine = Math.Sqrt(0.5);

		/// <summary>
		/// Factor to translate a triangle or sawtooth into a sine with identical effective value.
		/// </summary>
		public static double EffectiveValueFactor_TriangleOrSawTooth = 1.0 / Math.Sqrt(3.0);

		/// <summary>
		/// Factor to translate the multi-sine with a spectrum reduced to the fundamental and 5 odd harmonics into a sine with identical effective value.
		/// </summary>
		public const double EffectiveValueFactor_MultiSine5 = 0.4838210;

		/// <summary>
		/// Factor to translate the multi-sine with a spectrum reduced to the fundamental and 10 odd harmonics into a sine with identical effective value.
		/// </summary>
		public const double EffectiveValueFactor_MultiSine10 = 0.4626636;

		/// <summary>
		/// Factor to translate the multi-sine with a spectrum reduced to the fundamental and 15 odd harmonics into a sine with identical effective value.
		/// </summary>
		public const double EffectiveValueFactor_MultiSine15 = 0.3508250;

		#endregion

		#region Construction
		/// <summary>
		/// return the double[] containing the respective signal
		/// </summary>
		/// <param name="length">The number of samples of the returned signal.</param>
		/// <param name="samplingRate">The number of samples per second.</param>
		/// <param name="frequency">The number of full cycles per second.</param>
		/// <param name="phase">The phase of the signal in radians.</param>
		/// <param name="min">The value of the lowest sample.</param>
		/// <param name="max">The value of the highest sample.</param>
		/// <param name="signalType">The shape of the signal.</param>
		/// <returns>returns the double[]</returns>
		public static double[] GetSignalArray(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max, SignalType signalType)
		{
			double[] returnSignal = null;
			switch (signalType)
			{
				case SignalType.Sine:
					returnSignal = SineArray(length, samplingRate, frequency, phase, min, max);
					break;
				case SignalType.Cosine:
					// A cosine is the sine advanced by a quarter period (π/2), so it reuses
					// SineArray.
					phase = Trigonometry.NormalizePhase(phase + Trigonometry.PiHalf);
					returnSignal = SineArray(length, samplingRate, frequency, phase, min, max);
					break;
				// Multi-sine ignores the phase argument; each component's phase comes from
				// OddHarmonicPhase.
				case SignalType.MultiSine5:
					returnSignal = MultiSineArray(length, samplingRate,
						frequency, min, max, 5);
					break;
				case SignalType.MultiSine10:
					returnSignal = MultiSineArray(length, samplingRate, frequency, min, max, 10);
					break;
				case SignalType.MultiSine15:
					returnSignal = MultiSineArray(length, samplingRate, frequency, min, max, 15);
					break;
				case SignalType.Impulse:
					returnSignal = ImpulseArray(length, samplingRate,
						frequency, phase, min, max);
					break;
				// DC ignores min and fills every sample with max.
				case SignalType.DC:
					returnSignal = new double[length];
					for (Int32 i = 0; i < length; i++)
					{
						returnSignal[i] = max;
					}
					break;
				case SignalType.Triangle:
					// tscan0 is the period length in samples; for example, 1000 Hz sampling at 10
					// Hz gives 100 samples.
					double tscan0 = samplingRate / frequency;
					// The quarter-period shift sets where the ramp starts for phase 0.
					// GetSignalList applies the same shift, so keep both in step.
					phase += Trigonometry.PiHalf;

					// tscanDens starts at the phase expressed as a sample offset inside one period
					// and then advances by one per sample.
					double tscanDens = Trigonometry.NormalizePhase(phase) * tscan0
					                   / Trigonometry.PiTimes2;
					// After samplingRate/2 steps of this increment, the value has grown by exactly
					// |max - min|, so the rise ends at max.
					double increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new double[length];

					for (Int32 i = 0; i < length; ++i)
					{
						// Multiplying by frequency and taking the remainder by samplingRate maps
						// the position in the period onto [0, samplingRate). With 1000 Hz and 10
						// Hz, sample 30 gives 300.
						double ttriangle = tscanDens * frequency % samplingRate;
						// The first half of each period rises from min and the second half falls
						// from max, so the wave is continuous at both turning points.
						if (ttriangle < (samplingRate / 2.0))
						{
							returnSignal[i] = min + (ttriangle * increment);
						}
						else
						{
							returnSignal[i] = max - ((ttriangle % (samplingRate / 2.0)) *
							                         increment);
						}
						tscanDens = tscanDens + 1.0;
					}
					break;

				case SignalType.Square:
					// The first half of each period is min and the second half is max. Phase moves
					// the start as for the triangle, but without the quarter-period shift.
					double tscan = samplingRate / frequency *
					               Trigonometry.NormalizePhase(phase) / Trigonometry.PiTimes2;
					returnSignal = new double[length];
					for (Int32 i = 0; i < length; ++i)
					{
						if ((tscan * frequency % samplingRate) < (samplingRate / 2.0))
						{
							returnSignal[i] = min;
						}
						else
						{
							returnSignal[i] = max;
						}
						tscan = tscan + 1.0;
					}
					break;

				case SignalType.SawtoothAscend:
					double tsawtooth = Trigonometry.NormalizePhase(phase) * samplingRate /
					                   (Trigonometry.PiTimes2 * frequency);
					increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new double[length];
					for (Int32 i = 0; i < length; ++i)
					{
						// Halving keeps t below samplingRate/2, so the value stays below min +
						// |max - min| and restarts at min every period.
						double t = ((tsawtooth * frequency) % samplingRate) / 2.0;
						returnSignal[i] = min + (t * increment);
						tsawtooth = tsawtooth + 1.0;
					}
					break;

				// This mirrors the ascending sawtooth: it starts at max and falls toward min.
				case SignalType.SawtoothDescend:
					tsawtooth = Trigonometry.NormalizePhase(phase) * samplingRate / (Trigonometry.PiTimes2 * frequency);
					increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new double[length];
					for (Int32 i = 0; i < length; i++)
					{
						double t = ((tsawtooth * frequency) % samplingRate) / 2.0;
						returnSignal[i] = max - (t * increment);
						tsawtooth = tsawtooth + 1.0;
					}
					break;

				case SignalType.Gaussian:

					// The peak sits at phase + π, so phase 0 puts the peak in the middle of each
					// period.
					double tscan1 = Trigonometry.NormalizePhase(phase + Math.PI) / Trigonometry.PiTimes2;
					double tscan2 = (samplingRate / frequency);
					returnSignal = new double[length];

					// Third argument of GaussianDistribution1D; it grows with frequency and
					// shrinks with length. For example, 10 Hz and 1000 samples give 0.1.
					double c = frequency * 10 / length;
					double gaussianPeakPos = (samplingRate * tscan1) / frequency;

					for (Int32 i = 0; i < length; i++)
					{
						// Wrapping i by the period length makes the pulse repeat once per period.
						double t = (i % tscan2);
						returnSignal[i] = Statistics.GaussianDistribution1D(t, gaussianPeakPos, c);
					}
					// Normalize peak height to value given in arguments
					double peak = Statistics.Max(returnSignal);
					// The curve is scaled so its highest sample becomes max - min, then shifted by
					// min, so the peak lands at max and values near zero land near min.
					double peakMax = max - min;
					double peakActual = peak - 0D;
					double norm = peakMax / peakActual;

					for (Int32 i = 0; i < length; i++)
					{
						returnSignal[i] = Convert.ToDouble(returnSignal[i]) * norm + min;
					}
					break;

				default:
					throw new ArgumentOutOfRangeException("Unsupported signal type");
			}
			return returnSignal;
		}

		/// <summary>
		/// return the List<double> containing the respective signal
		/// </summary>
		/// <param name="length">The number of samples of the returned signal.</param>
		/// <param name="samplingRate">The number of samples per second.</param>
		/// <param name="frequency">The number of full cycles per second.</param>
		/// <param name="phase">The phase of the signal in radians.</param>
		/// <param name="min">The value of the lowest sample.</param>
		/// <param name="max">The value of the highest sample.</param>
		/// <param name="signalType">The shape of the signal.</param>
		/// <returns>returns the List of doubles</returns>
		public static List<double> GetSignalList(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max, SignalType signalType)
		{
			// Same shapes and formulas as GetSignalArray; a change to one must be mirrored in the
			// other.
			List<double> returnSignal = null;
			switch (signalType)
			{
				case SignalType.Sine:
					returnSignal = SineList(length, samplingRate, frequency, phase, min, max);
					break;
				case SignalType.Cosine:
					phase = Trigonometry.NormalizePhase(phase + Trigonometry.PiHalf);
					returnSignal = SineList(length, samplingRate, frequency, phase, min, max);
					break;
				case SignalType.MultiSine5:
					returnSignal = MultiSineList(length, samplingRate,
						frequency, min, max, 5);
					break;
				case SignalType.MultiSine10:
					returnSignal = MultiSineList(length, samplingRate,
						frequency, min, max, 10);
					break;
				case SignalType.MultiSine15:
					returnSignal = MultiSineList(length, samplingRate,
						frequency, min, max, 15);
					break;
				case SignalType.Impulse:
					returnSignal = ImpulseList(length, samplingRate,
						frequency, phase, min, max);
					break;

				case SignalType.DC:
					returnSignal = new List<double>(length);
					for (Int32 i = 0; i < length; ++i)
					{
						returnSignal.Add(max);
					}
					break;

				case SignalType.Triangle:
					double tscan0 = samplingRate / frequency;
					phase += Trigonometry.PiHalf;

					double tscanDens = tscan0 * Trigonometry.NormalizePhase(phase) /
					                   Trigonometry.PiTimes2;
					double increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new List<double>(length);

					double i2 = 0.0;
					while (i2 < length)
					{
						double ttriangle = tscanDens * frequency % samplingRate;
						if (ttriangle < samplingRate / 2.0)
						{
							returnSignal.Add(min + ttriangle * increment);
						}
						else
						{
							returnSignal.Add(max - ((ttriangle % (samplingRate / 2.0)) *
							                        increment));
						}
						i2 += 1.0;
						tscanDens = tscanDens + 1.0;
					}
					break;

				case SignalType.Square:
					double tscan = samplingRate *
					               Trigonometry.NormalizePhase(phase) / (Trigonometry.PiTimes2 * frequency);
					returnSignal = new List<double>(length);
					// The loop variable starts at the phase offset, so it equals tscan plus the
					// sample index, as in the array version.
					for (double i = 0.0 + tscan; i < length + tscan; i += 1.0)
					{
						if ((i * frequency % samplingRate) < (samplingRate / 2.0))
						{
							returnSignal.Add(min);
						}
						else
						{
							returnSignal.Add(max);
						}
					}
					break;

				case SignalType.SawtoothAscend:
					double tsawtooth = Trigonometry.NormalizePhase(phase) * samplingRate / (Trigonometry.PiTimes2 * frequency);
					increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new List<double>(length);
					for (double i = 0.0 + tsawtooth; i < length + tsawtooth; i += 1.0)
					{
						double t = (i * frequency % samplingRate) / 2.0;
						returnSignal.Add(min + t * increment);
					}
					break;

				case SignalType.SawtoothDescend:
					tsawtooth = Trigonometry.NormalizePhase(phase) * samplingRate / (Trigonometry.PiTimes2 * frequency);
					increment = 2.0 * Math.Abs(max - min) / samplingRate;
					returnSignal = new List<double>(length);
					for (double i = 0.0 + tsawtooth; i < length + tsawtooth; i += 1.0)
					{
						double t = (i * frequency % samplingRate) / 2.0;
						returnSignal.Add(max - t * increment);
					}
					break;

				case SignalType.Gaussian:

					double tscan1 = Trigonometry.NormalizePhase(phase + Math.PI) / Trigonometry.PiTimes2;
					double tscan2 = (samplingRate / frequency);
					returnSignal = new List<double>(length);

					// Generate gaussian signal
					// Make it periodic with the given frequency
					double c = frequency * 10 / length;
					double gaussianPeakPos = (samplingRate * tscan1) / frequency;

					for (Int32 i = 0; i < length; i++)
					{
						double t = (i % tscan2);
						double val = Statistics.GaussianDistribution1D(t, gaussianPeakPos, c);
						returnSignal.Add(val);
					}
					// Normalize peak height to value given in arguments
					double peak = Statistics.Max(returnSignal);
					double peakMax = max - min;
					double peakActual = peak - 0D;
					double norm = peakMax / peakActual;

					for (Int32 i = 0; i < length; i++)
					{
						returnSignal[i] = returnSignal[i] * norm + min;
					}
					break;

				default:
					throw new ArgumentOutOfRangeException("Unsupported signal type");
			}
			return returnSignal;
		}

		/// <summary>
		/// Abscissa of the given length, built by RangeGenerator with linear spacing from firstVal
		/// to lastVal.
		/// </summary>
		public static List<double> GetAbscissaList(Int32 length, double firstVal, double lastVal)
		{
			return new List<double>(RangeGenerator.GetRange(firstVal, lastVal, length,
				RangeGenerator.RangeType.Linear));
		}

		/// <summary>
		/// Return the List<Double> containing the respective signal.
		/// </summary>
		/// <param name="filename">The name (incl. the path) of the input ASCII file.</param>
		/// <param name="skipNrOfLines">The number of lines to skip before starting to read the data.</param>
		/// <param name="nrOfColumns">The number of columns containing data.</param>
		/// <param name="delimiter">The symbol separating two columns of data.</param>
		/// <param name="signals">(output) the list of data lists</param>
		public static void GetSignalListFromAsciiFile(string filename, int skipNrOfLines, int nrOfColumns, char delimiter, out List<List<double>> signals)
		{
			// en-US makes a dot the decimal separator whatever the machine culture is.
			IFormatProvider provider = new CultureInfo("en-US", false);

			GetSignalListFromAsciiFile(filename, skipNrOfLines, nrOfColumns, delimiter, out signals, provider);
		}

		/// <summary>
		/// Return the List<Double> containing the respective signal.
		/// </summary>
		/// <param name="filename">The name (incl. the path) of the input ASCII file.</param>
		/// <param name="skipNrOfLines">The number of lines to skip before starting to read the data.</param>
		/// <param name="nrOfColumns">The number of columns containing data.</param>
		/// <param name="delimiter">The symbol separating two columns of data.</param>
		/// <param name="signals">(output) the list of data lists</param>
		/// <param name="provider">(input) Format of the culture (string represenation of a number )</param>
		public static void GetSignalListFromAsciiFile(string filename, int skipNrOfLines, int nrOfColumns, char delimiter, out List<List<double>> signals, IFormatProvider provider)
		{
			// Holds the delimiter as a string, used below to replace whitespace.
			string empty = delimiter.ToString();
			string inputLine = null;
			Int32 cnt = 0;

			signals = new List<List<double>>();
			for (int i = 0; i < nrOfColumns; i++)
			{
				signals.Add(new List<double>());
			}

			try
			{
				StreamReader reader = System.IO.File.OpenText(filename);
				while (((inputLine = reader.ReadLine()) != null))
				{
					// cnt counts every line read, including empty ones, so exactly the first
					// skipNrOfLines lines are dropped.
					if (cnt++ < skipNrOfLines)
					    continue;

				    inputLine = inputLine.Trim();
				    // With a space delimiter, runs of spaces and tabs are collapsed to one space, so
				    // columns padded with spaces or tabs still split.
				    if (delimiter == (char) 32)
				    {
				        inputLine = inputLine.Replace("\t", empty);
				        while (inputLine.Contains("  "))
				            inputLine = inputLine.Replace("  ", empty);
				    }
				    char[] inputSeps_local1 = {delimiter};
				    string[] oneLine = inputLine.Split(inputSeps_local1);
				    for (int i = 0; i < nrOfColumns; i++)
				    {
				        double resData;
				        // Short rows and unparsable fields become NaN, so all column lists keep
				        // the same length, one entry per data line.
				        if (i >= oneLine.Length)
				        {
				            resData = Double.NaN;
				        }
				        else
				        {
				            try
				            {
				                resData = Convert.ToDouble(oneLine[i], provider);
				            }
				            catch
				            {
				                resData = Double.NaN;
				            }
				        }
				        signals[i].Add(resData);
				    }
				}
				reader.Close();
			}
			catch (Exception E)
			{
				// Any failure, including a missing file, is rethrown with the file name and the
				// original exception as inner exception.
				throw new Exception("File can not be read: " + filename, E);
			}
		}

		/// <summary>
		/// Writes the signal lists of SynchroMess to the specified ASCII file.
		/// </summary>
		/// <param name="filename">The name (incl. the path) of the ASCII file to be written.</param>
		/// <param name="commentLines">The comment lines to be written at the beginning of the file.</param>
		/// <param name="delimiter">The delimiter to be used.</param>
		/// <param name="signals">The list containing the signal lists to be written.</param>
		/// <param name="provider"></param>
		/// <param name="append">True will append the data to the end of the file if it already exists. False will overwrite any existing file content.</param>
		/// <param name="footerLines"></param>
		[Obsolete("use IGenericDataFileWriter instead")]
		public static void WriteSignalListToAsciiFile(string filename,
			IList<string> commentLines, char delimiter, List<IList> signals, IFormatProvider provider,
			bool append, IList<string> footerLines = null)
		{
			string delimit = delimiter.ToString();
			try
			{
				// The true argument selects a UTF-8 encoding with a byte order mark.
				StreamWriter writer = new StreamWriter(filename, append, new UTF8Encoding(true));

				foreach (string line in commentLines)
				{
					writer.WriteLine(line);
				}

				// Comment lines are written even when there are no signals.
				if ((signals != null) && (signals.Count > 0))
				{
					// Rows run to the longest signal. A shorter signal leaves an empty field but
					// still gets its delimiter, so later columns keep their position.
					Int32 maxLength = signals.Max<IList>(s => s.Count);
					for (Int32 i = 0; i < maxLength; i++)
					{
						string curLine = string.Empty;
						for (Int32 k = 0; k < signals.Count; k++)
						{
							if (k > 0) curLine += delimit;
							if (signals[k].Count > i)
							{
							    Object value = signals[k][i];
							    // Doubles and floats are formatted with provider; other values use
							    // their own ToString.
							    if (value is double)
							    {
							        curLine += ((double) value).ToString(provider);
							    }
							    else if (value is float)
							    {
							        curLine += ((float) value).ToString(provider);
							    }
                                else 
							    {
							        curLine += signals[k][i].ToString();
							    }
							}
                        }
						writer.WriteLine(curLine);
					}
				}

                if (footerLines != null)
                {
                    foreach (string line in footerLines)
                    {
						writer.WriteLine(line);
                    }
                }
                
				writer.Close();
			}
			catch (Exception E)
			{
				throw new AggregateException("File can not be written: " + filename, E);
			}
		}

		/// <summary>
		/// Gets the FRA data from a file.
		/// </summary>
		/// <param name="filename">The name of the file to read.</param>
		/// <param name="freqResult">The result frequency list.</param>
		/// <param name="impedanceResult">The result impedance list.</param>
		/// <param name="scanResult">The result scan number list.</param>
		public static void GetFraDataFromFile(string filename, out List<double> freqResult, out List<Complex> impedanceResult, out List<int> scanResult)
		{
			IFormatProvider provider = new CultureInfo("en-US", false);
			GetFraDataFromFile(filename, out freqResult, out impedanceResult, out scanResult, provider);
		}

		/// <summary>
		/// Gets the FRA data from a file.
		/// </summary>
		/// <param name="filename">The name of the file to read.</param>
		/// <param name="freqResult">The result frequency list.</param>
		/// <param name="impedanceResult">The result impedance list.</param>
		/// <param name="scanResult">The result scan number list.</param>
		/// <param name="provider"></param>
		public static void GetFraDataFromFile(string filename, out List<double> freqResult, out List<Complex> impedanceResult, out List<int> scanResult, IFormatProvider provider)
		{
			List<double> fres = new List<double>();
			List<Complex> zres = new List<Complex>();
			List<Int32> scanres = new List<Int32>();

			try
			{
				StreamReader reader = File.OpenText(filename);
				Int32 nrOfSignalLinesToSkip = 0;

                // The version line alone decides how many trailing lines each record has: 6 for
                // version 8, 3 for versions 6 and 7. It is compared after trimming and
                // upper-casing.
                string versionFile = reader.ReadLine().Trim().ToUpperInvariant();
                if (versionFile == "VERSION8.0")
				{
					nrOfSignalLinesToSkip = 6;
				}
				else if (versionFile == "VERSION7.0")
				{
					nrOfSignalLinesToSkip = 3;
				}
				else if (versionFile == "VERSION6.0")
				{
					nrOfSignalLinesToSkip = 3;
				}
				else
				{
					throw new Exception(string.Format("Incompatible version: {0}[{1}]. Only versions 6, 7 and 8 are supported",
						versionFile, filename ));
				}

				// After the version line come the channel count and then the scan count.
				Int32 nrCh = Convert.ToInt32(reader.ReadLine().Trim());
				Int32 nrScans = Convert.ToInt32(reader.ReadLine().Trim());

				for (int i = 0; i < nrScans; i++)
				{
					for (int j = 0; j < nrCh; j++)
					{
						// Each record holds frequency, real part and imaginary part of the
						// impedance, followed by the version-dependent lines that are skipped.
						fres.Add(Convert.ToDouble(reader.ReadLine(), provider));

					    Complex z = default(Complex);
					    z.Re = Convert.ToDouble(reader.ReadLine(), provider);
					    z.Im = Convert.ToDouble(reader.ReadLine(), provider);
						zres.Add(z);
						// Scan numbers are 1-based.
						scanres.Add(i + 1);

						for (int k = 0; k < nrOfSignalLinesToSkip; k++)
						{
							reader.ReadLine();
						}
					}
				}
				reader.Close();
			}
			catch (Exception E)
			{
				throw new Exception("File can not be read: " + filename, E);
			}
			// The out lists are assigned only after the whole file has been read; on any failure
			// the method throws instead.
			freqResult = fres;
			impedanceResult = zres;
			scanResult = scanres;
		}

        #endregion

        #region Signal-generator-functions
        /// <summary>
        /// Creation of the sine-array, being a potential input-signal.
        /// </summary>
        /// <returns>a double-array</returns>
        private static double[] SineArray(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max)
		{
			// Amplitude is half the span and offset is the midpoint. For example, min 0 and max 2
			// give amplitude 1 and offset 1, so samples swing between 0 and 2.
			double amplitude = Math.Abs(max - min) / 2.0;
			double[] returnArray = new double[length];
			// Phase advance per sample is 2π·frequency/samplingRate; for example, 50 Hz at 1000 Hz
			// sampling gives about 0.314 rad.
			double factorTime = (frequency / samplingRate) * Trigonometry.PiTimes2;
			double offset = min + amplitude;
			for (Int32 i=0; i<length; i++ )
			{
				returnArray[i] = offset + (amplitude * Math.Sin(phase +
                    (double)i * factorTime));
			}
			return returnArray;
		}

        /// <summary>
        /// Creation of the sine-list, being a potential input-signal.
        /// </summary>
        /// <returns>a List<double></returns>
        private static List<double> SineList(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max)
		{
			// Same computation as SineArray, returned as a list.
			double amplitude = Math.Abs(max - min) / 2.0;
			List<double> returnList = new List<double>();
			double factorTime = (frequency / samplingRate) *
                Trigonometry.PiTimes2;
			double offset = min + amplitude;
			for (Int32 i = 0; i < length; i++)
			{
				returnList.Add(offset + (amplitude * Math.Sin(phase +
                    (double)i * factorTime)));
			}
			return returnList;
		}

        /// <summary>
        /// Creation of the impulse-array, being a potential input-signal.
        /// </summary>
        /// <returns>a double-array</returns>
        private static double[] ImpulseArray(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max)
		{
			// Samples per period, truncated. For example, 1000/100 gives 10; phase π then gives
			// startMax 5 and impulses at 5, 15, 25.
			Int32 islength = (Int32)(samplingRate / frequency);

			Int32 startMax = (Int32)(islength * phase / Trigonometry.PiTimes2);

			double[] returnList = new double[length];

			for (Int32 i = 0; i < length; i++)
			{
				// The C# remainder of a negative number is zero only for exact multiples, so
				// samples before startMax also get impulses on the same grid.
				returnList[i] = (i - startMax) % islength == 0 ? max : min;
			}
			return returnList;
		}

        /// <summary>
        /// Creation of the impulse-list, being a potential input-signal.
        /// </summary>
        /// <returns>a List<double></returns>
        private static List<double> ImpulseList(Int32 length, double samplingRate,
			double frequency, double phase, double min, double max)
		{
			// Same computation as ImpulseArray, returned as a list.
			Int32 islength = (Int32)(samplingRate / frequency);

			Int32 startMax = (Int32)(islength * phase / Trigonometry.PiTimes2);

			List<double> returnList = new List<double>();

			for (Int32 i = 0; i < length; i++)
			{
				returnList.Add((i - startMax) % islength == 0 ? max : min);
			}
			return returnList;
		}

        /// <summary>
        /// Creation of the multisine-array (amplitudes optimized for
        ///  peak- and RMS-quality), being a potential input-signal.
        /// </summary>
        /// <returns>double[]</returns>
        private static double[] MultiSineArray(Int32 length, double samplingRate,
			double frequency, double min, double max, Int32 nrOfSines)
		{
			// Only 15 entries exist in OddHarmonicFreq and OddHarmonicPhase.
			if (nrOfSines < 1 || nrOfSines > 15)
			{
				throw new ArgumentOutOfRangeException("Illegal values for nrOfSines");
			}

			double amplitude = Math.Abs(max - min) / 2.0;
			double[] returnList = new double[length];

			double factorTime = frequency / samplingRate * Trigonometry.PiTimes2;

			double localMax = 0.0;
			for (Int32 i = 0; i < length; i++)
			{
				double t = 0.0;
				for (Int32 k = 0; k < nrOfSines; k++)
				{
					// Component k uses multiplier OddHarmonicFreq[k] with phase
					// OddHarmonicPhase[k]; the sum is left unscaled here.
					t += Math.Sin(OddHarmonicFreq[k] * i * factorTime + OddHarmonicPhase[k]);
				}
				returnList[i] = t;
				if (Math.Abs(t) > localMax)
				{
					localMax = Math.Abs(t);
				}
			}
			// The largest absolute sum is mapped to amplitude around the midpoint, so for max >=
			// min the signal reaches min or max at least once and never leaves that range.
			double offset = min + amplitude;
			for (Int32 i = 0; i < length; i++)
			{
				returnList[i] = offset + (returnList[i] * (amplitude / localMax));
			}
			return returnList;
		}

        /// <summary>
        /// Creation of the multisine-list (amplitudes optimized for
        /// peak- and RMS-quality), being a potential input-signal.
        /// </summary>
        /// <returns>List<double></returns>
        private static List<double> MultiSineList(Int32 length, double samplingRate,
			double frequency, double min, double max, Int32 nrOfSines)
		{
			// Same computation as MultiSineArray, returned as a list.
			double amplitude = Math.Abs(max - min) / 2.0;
			List<double> returnList = new List<double>(length);

			double factorTime = frequency / samplingRate * Trigonometry.PiTimes2;

			double localMax = 0.0;
			for (Int32 i = 0; i < length; i++)
			{
				double t = 0.0;
				for (Int32 k = 0; k < nrOfSines; k++)
				{
					t += Math.Sin(OddHarmonicFreq[k] * i * factorTime + OddHarmonicPhase[k]);
				}
				returnList.Add(t);
				if (Math.Abs(t) > localMax)
				{
					localMax = Math.Abs(t);
				}
			}
			double offset = min + amplitude;
			for (Int32 i = 0; i < length; i++)
			{
				returnList[i] = offset + (returnList[i] * (amplitude / localMax));
			}
            
			return returnList;
		}

		/// <summary>
        /// Creates the sample number list.
		/// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
		public static List<Int32> CreateIndexArray(Int32 count)
		{
			// Returns the values 0 to count - 1.
			List<Int32> returnList = new List<Int32>(count);
			for (Int32 i = 0; i < count; i++)
			{
				returnList.Add(i);
			}
			return returnList;
		}

		#endregion

		#region Functions for type casting
		/// <summary>
        /// Converts the given IList to List of doubles.
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static List<double> ConvertToListDoubles(IList list)
		{
			// A List<double> input is returned as is, not copied, so changes to the result also
			// change the input.
			if (list is List<Double>) { return (List<Double>)list; }
			if (list is Double[]) { return new List<Double>((Double[])list); }
			// Any other IList<double> is copied.
			if (list is IList<Double>) { return new List<Double>((IList<Double>)list); }

			List<Double> returnList = new List<Double>(list.Count);
			foreach (object item in list)
			{
				returnList.Add(Convert.ToDouble(item));
			}
			return returnList;
		}

		/// <summary>
        /// Converts the given orinary IList to array of doubles.
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static Double[] ConvertToArrayDoubles(IList list)
		{
			// A List<double> is copied by ToArray, but a Double[] input is returned as is.
			if (list is List<Double>) { return ((List<Double>)list).ToArray(); }
			if (list is Double[]) { return (Double[])list; }

			Double[] returnList = new Double[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				returnList[i] = Convert.ToDouble(list[i]);
			}
			return returnList;
		}
		#endregion
	}
}

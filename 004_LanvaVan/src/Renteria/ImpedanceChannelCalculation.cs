/*
 * Converts one channel's raw ADC samples into physical values through a fixed chain of stages: raw
 * ADC data, ADC voltage, BncBiased, BncCoupled (after BiasCorrection), BncVoltage (after
 * AcCouplingCorrection), then Physical. Each stage is computed twice, once on time samples and
 * once on spectrum bins, and every result is stored in Intermediates under its stage name. A
 * min/max/mean summary of the raw data is pushed through the same per-stage conversions to fill
 * one MinMaxRange per stage. Sample copies the snapshot's frequencies and point count and
 * refreshes the corrections, so it has to run before CalculateFFT. Subclasses supply the raw data,
 * its summary and the BncBiased conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Maths;
using LanvaVan.Maths.Fourier;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class ImpedanceChannelCalculation
	{
		/// <summary>
		/// Per-value conversion used by ConvertToXXX; the Value methods of BiasCorrection and
		/// AcCouplingCorrection, and ToPhysical, are passed as this delegate.
		/// </summary>
		internal delegate double ToXXX(double Vin);

		/// <summary>
		/// Keeps each bin's frequency and rescales only its complex value, using an FftNormalize
		/// built from half the given FFT size.
		/// </summary>
		[Serializable]
		public class FFtCorrectionFunction : Function<ComplexFreq, ComplexFreq>
		{
			private readonly FftNormalize _normalize;
			public FFtCorrectionFunction(int fftSize)
			{
				// Integer division: an fftSize of 1024 gives 512, and 1025 also gives 512.
				_normalize = new FftNormalize(fftSize / 2);
			}

			public override ComplexFreq Value(ComplexFreq x)
			{
				return new ComplexFreq(x.Frequency, _normalize.Value(x.Complex));
			}
		}

		/// <summary>
		/// Applies a scalar function to a bin's modulus and keeps its argument and frequency. This
		/// is how the scalar converters (RawAdcToVolt, BiasCorrection, AcCouplingCorrection) are
		/// carried into the spectrum. For example, with f(x)=3x, modulus 2 and argument 0.5 become
		/// modulus 6 and argument 0.5.
		/// </summary>
		[Serializable]
		public class ModulusFunction : Function<ComplexFreq, ComplexFreq>
		{
			public ModulusFunction(IFunction<double, double> f)
			{
				FunctionD = f;
			}

			public IFunction<double, double> FunctionD { get; set; }

			public override ComplexFreq Value(ComplexFreq x)
			{
				var mod = FunctionD.Value(x.Complex.Modulus);
				return new ComplexFreq(x.Frequency, mod, x.Complex.GetArgument());
			}
		}

		/// <summary>
		/// Applies the function to the bin's argument only; the modulus and frequency pass through
		/// unchanged.
		/// </summary>
		[Serializable]
		public class PhaseFunction : Function<ComplexFreq, ComplexFreq>
		{
			public PhaseFunction(IFunction<double, double> f)
			{
				FunctionD = f;
			}

			public IFunction<double, double> FunctionD { get; set; }

			public override ComplexFreq Value(ComplexFreq x)
			{
				var ph = FunctionD.Value(x.Complex.GetArgument());
				return new ComplexFreq(x.Frequency, x.Complex.Modulus, ph);
			}
		}

		/// <summary>
		/// Maps the modulus and the argument with two separate functions, each seeing only its own
		/// part.
		/// </summary>
		[Serializable]
		public class ModulusPhaseFunction : Function<ComplexFreq, ComplexFreq>
		{
			public ModulusPhaseFunction(IFunction<double, double> funcModulus, IFunction<double, double> funcPhase)
			{
				FuncModulus = funcModulus;
				FunctionPhase = funcPhase;
			}

			public IFunction<double, double> FuncModulus { get; set; }
			public IFunction<double, double> FunctionPhase { get; set; }

			public override ComplexFreq Value(ComplexFreq x)
			{
				var mod = FuncModulus.Value(x.Complex.Modulus);
				var ph = FunctionPhase.Value(x.Complex.GetArgument());
				return new ComplexFreq(x.Frequency, mod, ph);
			}
		}

		/// <summary>
		/// Rebuilds the bin from a mapped real part and the original imaginary part, in Cartesian
		/// form rather than polar.
		/// </summary>
		[Serializable]
		public class RealFunction : Function<ComplexFreq, ComplexFreq>
		{
			public RealFunction(IFunction<double, double> f)
			{
				FunctionD = f;
			}

			public IFunction<double, double> FunctionD { get; set; }

			public override ComplexFreq Value(ComplexFreq x)
			{
				var re = FunctionD.Value(x.Complex.Real);
				return new ComplexFreq(x.Frequency, new Complex(re, x.Complex.Imaginary));
			}
		}

		/// <summary>
		/// Counterpart of RealFunction: only the imaginary part is mapped.
		/// </summary>
		[Serializable]
		public class ImaginaryFunction : Function<ComplexFreq, ComplexFreq>
		{
			public ImaginaryFunction(IFunction<double, double> f)
			{
				FunctionD = f;
			}

			public IFunction<double, double> FunctionD { get; set; }

			public override ComplexFreq Value(ComplexFreq x)
			{
				var im = FunctionD.Value(x.Complex.Imaginary);
				return new ComplexFreq(x.Frequency, new Complex(x.Complex.Real, im));
			}
		}

		/// <summary>
		/// Three-number summary of a signal. The setters are internal, so code outside this
		/// assembly can only read the values or copy them through Set.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class MinMaxMean
		{
			private double _minimum;
			private double _maximum;
			private double _mean;

			internal MinMaxMean(MinMaxMean m)
			: this(m.Minimum, m.Maximum, m.Mean)
			{
			}

			internal MinMaxMean(double min, double max, double mean)
			: this()
			{
				Set(min, max, mean);
			}

			internal MinMaxMean()
			{
			}

			public void Set(MinMaxMean m)
			{
				Set(m.Minimum, m.Maximum, m.Mean);
			}

			/// <summary>
			/// Stores the values as given, with no ordering check. Callers that convert values call
			/// CheckAndSwapMinMax afterwards.
			/// </summary>
			public void Set(double min, double max, double mean)
			{
				Maximum = max;
				Minimum = min;
				Mean = mean;
			}

			/// <summary>
			/// Needed after a decreasing conversion. For example, f(x)=-x maps min 1 and max 3 to
			/// -1 and -3, which this swaps back to -3 and -1. Mean is never touched.
			/// </summary>
			internal virtual void CheckAndSwapMinMax()
			{
				if (Minimum > Maximum)
				{
					var tmp = Minimum;
					Minimum = Maximum;
					Maximum = tmp;
				}
			}

			public double Minimum
			{
				get { return _minimum; }
				internal set { _minimum = value; }
			}

			public double Maximum
			{
				get { return _maximum; }
				internal set { _maximum = value; }
			}

			public double Mean
			{
				get { return _mean; }
				internal set { _mean = value; }
			}

			public double Span()
			{
				return Math.Abs(Maximum - Minimum);
			}
			public double MaximumAC(double offset)
			{
				return Maximum - offset;
			}

			public double MinimumAC(double offset)
			{
				return Minimum - offset;
			}

			/// <summary>
			/// Returns the stored bound, not its offset-adjusted value, that lies farther from
			/// offset; a tie returns Minimum. For example, min 1, max 5 and offset 2 give |3| &gt;
			/// |-1|, so 5 is returned.
			/// </summary>
			public double AbsMaximumAC(double offset)
			{
				if (Math.Abs(MaximumAC(offset)) > Math.Abs(MinimumAC(offset)))
					return Maximum;
				return Minimum;
			}

			public override string ToString()
			{
				return $"[{Minimum:F6},{Mean:F6},{Maximum:F6}]({Span():F6})";
			}
		}

		/// <summary>
		/// Adds a Reach holding the full-scale bounds of a stage, alongside the measured minimum,
		/// maximum and mean.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class MinMaxRange : MinMaxMean
		{
			/// <summary>
			/// Range is a class, so this copy shares the same Reach object with m instead of
			/// duplicating it.
			/// </summary>
			internal MinMaxRange(MinMaxRange m)
				: this((MinMaxMean)m)
			{
				Range = m.Range;
			}

			/// <summary>
			/// Chains down to the parameterless constructor, so the result gets a new Reach with
			/// Min and Max at 0 and nothing of any range that m may carry.
			/// </summary>
			internal MinMaxRange(MinMaxMean m)
				: this(m.Minimum, m.Maximum, m.Mean)
			{
			}

			internal MinMaxRange(double min, double max, double mean)
				: this()
			{
				Set(min, max, mean);
			}

			internal MinMaxRange()
			{
				Range = new Reach();
			}

			/// <summary>
			/// Also replaces the Range reference. By contrast, calling the inherited Set with a
			/// plain MinMaxMean leaves the existing Range in place.
			/// </summary>
			public void Set(MinMaxRange m)
			{
				base.Set(m);
				Range = m.Range;
			}

			[Serializable]
			public class Reach
			{
				public double Min { get; set; }
				public double Max { get; set; }

				public double Span()
				{
					return Math.Abs(Max - Min);
				}

				internal virtual void CheckAndSwapMinMax()
				{
					if (Min > Max)
					{
						var tmp = Min;
						Min = Max;
						Max = tmp;
					}
				}

				public override string ToString()
				{
					return $"[{Min:F6},{Max:F6}]({Span():F6})";
				}
			}

			public Reach Range { get; set; }

			/// <summary>
			/// Orders both pairs independently, so a decreasing conversion leaves the measured
			/// values and the full-scale bounds each ascending.
			/// </summary>
			internal override void CheckAndSwapMinMax()
			{
				Range.CheckAndSwapMinMax();
				base.CheckAndSwapMinMax();
			}

			/// <summary>
			/// Makes the same comparison as AbsMaximumAC but returns the matching full-scale bound.
			/// </summary>
			public double AbsMaximumACRange(double offset)
			{
				if (Math.Abs(MaximumAC(offset)) > Math.Abs(MinimumAC(offset)))
					return Range.Max;
				return Range.Min;
			}

			/// <summary>
			/// Ratio of the dominant measured bound to its full-scale bound, clamped to [-1, 1] and
			/// scaled to percent. For example, Maximum 5 against Range.Max 10 gives 50.
			/// </summary>
			public double AbsMaximumACPercentageOfSpan(double offset)
			{
				var ac = AbsMaximumAC(offset);
				var r = AbsMaximumACRange(offset);
				return Math.Min(Math.Max(ac/r, -1), 1) * 100;
			}

			/// <summary>
			/// Measures x against half the full-scale span and clamps to ±100. For example, with
			/// Range -10..10 the half span is 10, so x=5 gives 50 and x=15 gives 100.
			/// </summary>
			public double PercentageOfSpan(double x)
			{
				var p = x / (Range.Span() / 2);
				if (p > 1)
					p = 1;
				else
					if (p < -1)
						p = -1;
				return p * 100;
			}

			public override string ToString()
			{
				// The two percentages are the distances of Maximum and Minimum from Mean, each
				// relative to half the full-scale span.
				return string.Format("{0} Span:{1} %:{2:F6},{3:F6}", base.ToString(), Range, PercentageOfSpan(Math.Abs(Maximum - Mean)), PercentageOfSpan(Math.Abs(Minimum - Mean)));
			}
		}

		/// <summary>
		/// Pairs the position used to compute a bin's frequency with the position read from the FFT
		/// data; both builders here set them equal.
		/// </summary>
		public struct FFTIndex
		{
			public int FFTPosition;
			public int DataPosition;
		}

		private MinMaxMean _adcRawDataMinMaxMean;
		private Function<double, double> _rawAdcToVolt;
		private FFTCalculator _fftCalculator;
		private CalculationPath _calculationPath;

		/// <summary>
		/// The ADC full-scale bounds go into the Range of the ADC voltage summary. CalculateMinMax
		/// updates that summary through the MinMaxMean overload of Set, so these bounds are kept
		/// across calculations.
		/// </summary>
		protected ImpedanceChannelCalculation(CalculationPath calcPath, double adcMin, double adcMax)
		{
			BiasCorrection = new BiasCorrection();
			AcCouplingCorrection = new AcCouplingCorrection();
			FFTCalculator = new FFTCalculator();

			CalculationPath = calcPath;
			AdcVoltageMinMaxMean.Range.Min = adcMin;
			AdcVoltageMinMaxMean.Range.Max = adcMax;
		}

		protected abstract IList<double> GetRawAdcData();

		/// <summary>
		/// The frequencies and point count are copied first because index-to-frequency mapping and
		/// FFT normalisation read them later. Converters and physical calculators that implement
		/// IASnapshot are then told about the new snapshot.
		/// </summary>
		protected void Sample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, ImpedanceChannel channel,
		                      double measuredBncOffset)
		{
			PointsInAveragedData = snapshot.PointsInAverageData;
			BinFrequency = snapshot.BinFrequency;
			FrequencyApplied = snapshot.FrequencyApplied;
			SamplingFrequency = snapshot.SamplingFrequency;

			var iAsnapshot = RawAdcToVolt as IASnapshot;
			if (iAsnapshot != null)
				iAsnapshot.OnSample(ia, snapshot);

			if (BiasCorrection != null)
				BiasCorrection.Sample(ia, channel);
			if (AcCouplingCorrection != null)
				AcCouplingCorrection.Sample(ia, channel, measuredBncOffset);

			foreach (var c in PhysicalCalculators.Values)
				if (c is IASnapshot)
					((IASnapshot)c).OnSample(ia, snapshot);
		}

		public int PointsInAveragedData { get; protected set; }

		/// <summary>
		/// Runs the full signal chain first, then builds the per-stage summaries from the
		/// subclass's raw-data summary. Returns the Physical spectrum.
		/// </summary>
		internal IList<ComplexFreq> CalculateFFT(IList<int> indices)
		{
			var itm = CalculateAllIntermediateSignals(indices);

			var adcRawDataMmm = GetAdcRawDataMinMaxMean();
			CalculateMinMax(adcRawDataMmm);
			return itm;
		}

		/// <summary>
		/// Each stage's summary is derived from the previous stage's. Results are copied into the
		/// fixed readonly objects, so references that callers hold to the public summary properties
		/// keep seeing current values.
		/// </summary>
		private void CalculateMinMax(MinMaxMean rawAdcDataMmm)
		{
			AdcVoltageMinMaxMean.Set(GetAdcVoltageMinMaxMean(rawAdcDataMmm));
			BncBiasedMinMaxRange.Set(GetBncBiasedMinMaxRange(AdcVoltageMinMaxMean));
			BncCoupledMinMaxRange.Set(GetBncCoupledMinMaxRange(BncBiasedMinMaxRange));
			BncVoltageMinMaxRange.Set(GetBncVoltageMinMaxRange(BncCoupledMinMaxRange));
			PhysicalMinMaxRange.Set(GetPhysicalMinMaxRange(BncVoltageMinMaxRange));
		}

		/// <summary>
		/// The time chain and the spectrum chain run side by side, and each spectrum stage is
		/// derived only from the previous spectrum. CalculateCompleteSpectrum chooses between
		/// keeping every bin the index builder returns and filtering down to the requested indices.
		/// </summary>
		private IList<ComplexFreq> CalculateAllIntermediateSignals(IList<int> indices)
		{
			var rawData = GetRawAdcData();
			Intermediates.StoreIntermediate("AdcRawData", rawData);
			IList<ComplexFreq> rawData_fft;
			if (CalculationPath.CalculateCompleteSpectrum)
				rawData_fft = GetRawAdcData_fft(rawData, indices);
			else
				rawData_fft = GetRawAdcData_fft_of_interest(rawData, indices);
			Intermediates.StoreIntermediate("AdcRawData_fft", rawData_fft);

			var adcVoltage = GetAdcVoltage(rawData);
			Intermediates.StoreIntermediate("AdcVoltage", adcVoltage);
			var adcVoltage_fft = GetAdcVoltage_fft(rawData_fft);
			Intermediates.StoreIntermediate("AdcVoltage_fft", adcVoltage_fft);

			var bncBiased = GetBncBiased(adcVoltage);
			Intermediates.StoreIntermediate("BncBiased", bncBiased);
			var bncBiased_fft = GetBncBiased_fft(adcVoltage_fft);
			Intermediates.StoreIntermediate("BncBiased_fft", bncBiased_fft);

			var bncCoupled = GetBncCoupled(bncBiased);
			Intermediates.StoreIntermediate("BncCoupled", bncCoupled);
			var bncCoupled_fft = GetBncCoupled_fft(bncBiased_fft);
			Intermediates.StoreIntermediate("BncCoupled_fft", bncCoupled_fft);

			var bncVoltage = GetBncVoltage(bncCoupled);
			Intermediates.StoreIntermediate("BncVoltage", bncVoltage);
			var bncVoltage_fft = GetBncVoltage_fft(bncCoupled_fft);
			Intermediates.StoreIntermediate("BncVoltage_fft", bncVoltage_fft);

			var phy = GetPhysical(bncVoltage);
			Intermediates.StoreIntermediate("Physical", phy);
			var phy_fft = Physical_fft(bncVoltage_fft);
			Intermediates.StoreIntermediate("Physical_fft", phy_fft);
			return phy_fft;
		}

		/// <summary>
		/// Maps all five numbers, including both Range bounds, into a new MinMaxRange with its own
		/// Reach. It then reorders them in case f is decreasing.
		/// </summary>
		internal static MinMaxRange ConvertToXXX(MinMaxRange mmm, ToXXX f)
		{
			var r = new MinMaxRange
			{
				Minimum = f(mmm.Minimum),
				Maximum = f(mmm.Maximum),
				Mean = f(mmm.Mean),
				Range =
				{
					Max = f(mmm.Range.Max),
					Min = f(mmm.Range.Min)
				}
			};
			r.CheckAndSwapMinMax();
			return r;
		}

		[Category("Min max mean")]
		public MinMaxMean AdcRawDataMinMaxMean
		{
			get { return _adcRawDataMinMaxMean; }
			protected set { _adcRawDataMinMaxMean = value; }
		}

		protected abstract MinMaxMean GetAdcRawDataMinMaxMean();

		protected Function<double, double> RawAdcToVolt
		{
			get { return _rawAdcToVolt; }
			set { _rawAdcToVolt = value; }
		}

		protected IList<double> GetAdcVoltage(IList<double> rawAdcData)
		{
			return RawAdcToVolt.Values(rawAdcData);
		}

		private readonly MinMaxRange _adcVoltageMinMaxMean = new MinMaxRange();

		[Category("Min max mean")]
		public MinMaxRange AdcVoltageMinMaxMean
		{
			get { return _adcVoltageMinMaxMean; }
		}

		/// <summary>
		/// Only the three summary points are converted, not the samples. Range is left default here
		/// because the caller keeps the Range already stored.
		/// </summary>
		private MinMaxMean GetAdcVoltageMinMaxMean(MinMaxMean adcRawDataMinMaxMean)
		{
			var f = RawAdcToVolt;
			var min = f.Value(adcRawDataMinMaxMean.Minimum);
			var max = f.Value(adcRawDataMinMaxMean.Maximum);
			var mean = f.Value(adcRawDataMinMaxMean.Mean);
			var r = new MinMaxMean(min, max, mean);
			r.CheckAndSwapMinMax();
			return r;
		}

		/// <summary>
		/// When SamplingFrequency exceeds twice FrequencyApplied, every bin from 0 to count-1 is
		/// taken and the requested positions are ignored. For example, sampling at 100 kHz with 10
		/// kHz applied takes all bins; otherwise only the requested positions are used.
		/// </summary>
		protected virtual List<FFTIndex> CreateIndicesList(IList<int> fft_positions, int count)
		{
			if (SamplingFrequency > FrequencyApplied*2)
			{
				return CreateIndicesListFull(count);
			}
			return CreateIndicesListIndex(fft_positions);
		}

		protected static List<FFTIndex> CreateIndicesListFull(int count)
		{
			var r = new List<FFTIndex>();
			for (int i = 0; i < count; i++)
			{
				r.Add(new FFTIndex
				{
					DataPosition = i,
					FFTPosition = i
				});
			}
			return r;
		}

		protected static List<FFTIndex> CreateIndicesListIndex(IList<int> fft_positions)
		{
			var r = new List<FFTIndex>();
			foreach (var pos in fft_positions)
			{
				r.Add(new FFTIndex
				{
					DataPosition = pos,
					FFTPosition = pos
				});
			}
			return r;
		}

		/// <summary>
		/// count is the length of the complete FFT, which bounds the full index list.
		/// </summary>
		protected List<ComplexFreq> ToListComplexFreq(IList<Complex> complete_fft, IList<int> fft_positions)
		{
			return ToListComplexFreq(complete_fft, CreateIndicesList(fft_positions, complete_fft.Count));
		}

		protected List<ComplexFreq> ToListComplexFreq(IList<Complex> complete_fft, IList<FFTIndex> indices)
		{
			var r = new List<ComplexFreq>();
			foreach (var ix in indices)
			{
				// The frequency is derived from the FFT position, and the value is taken from the
				// data position.
				var freq = Impedance.IndexToFrequency(ix.FFTPosition, FrequencyApplied, SamplingFrequency, BinFrequency);
				r.Add(new ComplexFreq(freq, complete_fft[ix.DataPosition]));
			}

			return r;
		}

		protected virtual List<ComplexFreq> GetRawAdcData_fft(IList<double> rawAdcData, IList<int> indices)
		{
			var complete_fft = FFTCalculator.Value(rawAdcData);
			return ToListComplexFreq(complete_fft, indices);
		}

		/// <summary>
		/// If the list already has exactly one entry per index, it is returned unfiltered;
		/// otherwise Impedance.FilterResultsOfInterest narrows it to the requested indices.
		/// </summary>
		protected virtual IList<ComplexFreq> GetRawAdcData_fft_of_interest(IList<double> rawAdcData, IList<int> indices)
		{
			var complete = GetRawAdcData_fft(rawAdcData, indices);
			if (complete.Count == indices.Count)
				return complete;

			return Impedance.FilterResultsOfInterest(complete, indices);
		}

		/// <summary>
		/// The scalar ADC-to-volt conversion is applied to each bin's modulus, keeping phase. The
		/// bins are then normalised with half of PointsInAveragedData as the FFT size.
		/// </summary>
		protected virtual IList<ComplexFreq> GetAdcVoltage_fft(IList<ComplexFreq> adcRawData_fft)
		{
			var fAReal = new ModulusFunction(RawAdcToVolt);			
			var r = fAReal.Values(adcRawData_fft);

			//Fourier correction
			var fCorr = new FFtCorrectionFunction(PointsInAveragedData);
			r = fCorr.Values(r);

			return r;
		}

		private readonly MinMaxRange _bncBiasedMinMaxRange = new MinMaxRange();

		[Category("Min max mean")]
		public MinMaxRange BncBiasedMinMaxRange
		{
			get { return _bncBiasedMinMaxRange; }
		}

		protected abstract IList<double> GetBncBiased(IList<double> adcVoltage);

		/// <summary>
		/// BiasCorrection is applied per sample to produce the BncCoupled stage.
		/// </summary>
		private IList<double> GetBncCoupled(IList<double> bncBiased)
		{
			return BiasCorrection.Values(bncBiased);
		}

		protected abstract MinMaxRange GetBncBiasedMinMaxRange(MinMaxRange adcVoltageMinMaxRange);

		private MinMaxRange GetBncCoupledMinMaxRange(MinMaxRange bncBiasedMinMaxRange)
		{
			return ConvertToXXX(bncBiasedMinMaxRange, BiasCorrection.Value);
		}

		private BiasCorrection BiasCorrection { get; }

		private readonly MinMaxRange _bncCoupledMinMaxRange = new MinMaxRange();

		[Category("Min max mean")]
		public MinMaxRange BncCoupledMinMaxRange
		{
			get { return _bncCoupledMinMaxRange; }
		}

		protected abstract IList<ComplexFreq> GetBncBiased_fft(IList<ComplexFreq> adcVoltage_fft);

		/// <summary>
		/// Works on a copy, so the caller's list is left unchanged, and only bin 0 is altered. An
		/// empty spectrum fails at the read of index 0.
		/// </summary>
		private IList<ComplexFreq> GetBncCoupled_fft(IList<ComplexFreq> bncBiased_fft)
		{
			// The first element corresponds to the DC offset, and needs specific spectral
			// correction, due to bias offset.
			var r = new List<ComplexFreq>(bncBiased_fft);
			var fAReal = new ModulusFunction(BiasCorrection);
			var newValue = fAReal.Value(bncBiased_fft[0]);
			r[0] = newValue;
			return r;
		}

		private IList<double> GetBncVoltage(IList<double> bncCoupled)
		{
			return AcCouplingCorrection.Values(bncCoupled);
		}

		private AcCouplingCorrection AcCouplingCorrection { get; }

		private MinMaxRange GetBncVoltageMinMaxRange(MinMaxRange bncCoupledMinMaxRange)
		{
			return ConvertToXXX(bncCoupledMinMaxRange, AcCouplingCorrection.Value);
		}

		private readonly MinMaxRange _bncVoltageMinMaxRange = new MinMaxRange();

		[Category("Min max mean")]
		public MinMaxRange BncVoltageMinMaxRange
		{
			get { return _bncVoltageMinMaxRange; }
		}

		/// <summary>
		/// Same pattern as GetBncCoupled_fft: only bin 0 is converted, here through
		/// AcCouplingCorrection.
		/// </summary>
		private IList<ComplexFreq> GetBncVoltage_fft(IList<ComplexFreq> bncCoupled_fft)
		{
			// The first element corresponds to the DC offset, and needs specific spectral
			// correction, due to coupling offset.
			var r = new List<ComplexFreq>(bncCoupled_fft);
			var fAReal = new ModulusFunction(AcCouplingCorrection);
			var newValue = fAReal.Value(bncCoupled_fft[0]);
			r[0] = newValue;
			return r;
		}

		/// <summary>
		/// Runs every double-to-double calculator in the order the collection returns them, each
		/// output feeding the next. With no calculators the result is a plain copy of the input.
		/// </summary>
		private IList<double> GetPhysical(IList<double> bncVoltage)
		{
			var r = new List<double>(bncVoltage);
			foreach (IFunction<double, double> c in PhysicalCalculators.GetFunctions<double, double>())
				r = c.Values(r);

			return r;
		}

		/// <summary>
		/// Per-value twin of GetPhysical, applying the same calculators in the same order so the
		/// Physical summary matches the Physical samples.
		/// </summary>
		private double ToPhysical(double Vin)
		{
			var r = Vin;
			foreach (IFunction<double, double> c in PhysicalCalculators.GetFunctions<double, double>())
				r = c.Value(r);

			return r;
		}

		private readonly MinMaxRange _physicalMinMaxRange = new MinMaxRange();

		private MinMaxRange GetPhysicalMinMaxRange(MinMaxRange bncVoltageMinMaxRange)
		{
			return ConvertToXXX(bncVoltageMinMaxRange, ToPhysical);
		}

		[Category("Min max mean")]
		public MinMaxRange PhysicalMinMaxRange
		{
			get { return _physicalMinMaxRange; }
		}

		private ImpedanceCalculators _physicalCalculators = new ImpedanceCalculators();

		public ImpedanceCalculators PhysicalCalculators
		{
			get { return _physicalCalculators; }
			private set { _physicalCalculators = value; }
		}

		/// <summary>
		/// Receives the BncVoltage spectrum and chains every ComplexFreq calculator over it in
		/// order; with none, a copy is returned.
		/// </summary>
		private IList<ComplexFreq> Physical_fft(IList<ComplexFreq> fftBncBiased)
		{
			var r = new List<ComplexFreq>(fftBncBiased);
			foreach (IFunction<ComplexFreq, ComplexFreq> c in PhysicalCalculators.GetFunctions<ComplexFreq, ComplexFreq>())
				r = c.Values(r);

			return r;
		}

		protected double BinFrequency { get; set; }

		protected double FrequencyApplied { get; set; }

		protected double SamplingFrequency { get; set; }

		private FFTCalculator FFTCalculator
		{
			get { return _fftCalculator; }
			set { _fftCalculator = value; }
		}

		private readonly Intermediates _intermediates = new Intermediates();

		public Intermediates Intermediates
		{
			get { return _intermediates; }
		}

		public CalculationPath CalculationPath
		{
			get { return _calculationPath; }
			set { _calculationPath = value; }
		}

		/// <summary>
		/// Helper for subclasses building their raw-data summary: Statistics.GetMinMaxMean returns
		/// the mean and fills min and max through out parameters.
		/// </summary>
		protected static MinMaxMean CalcMinMaxMean(IList list)
		{
			double min, max;
			var mean = Statistics.GetMinMaxMean(list, out min, out max);
			return new MinMaxMean(min, max, mean);
		}
	}
}

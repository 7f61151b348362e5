/*
 * Reads raw ADC samples, the full FFT and the FFT bins of interest from streamers that the channel
 * provides, whenever the calculation path asks for them, and otherwise leaves these results to the
 * base calculation. SetFcl opens the streamer for each enabled path in advance. Sample opens any
 * streamer that is still missing, reads the data into lists, updates gain correction and the
 * snapshot-aware calibration calculators, and then calls the base Sample. The overridden getters
 * serve the stored lists while their path is enabled. ReleaseFcl releases and clears every
 * streamer so that later calls can open new ones. FFT bias is applied in two steps: GainCorrection
 * first, then each registered calibration function in turn.
 */
using LanvaVan.Renteria.FIA.IA;
using LanvaVan.Maths;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class ImpedanceChannelCalculationIA : ImpedanceChannelCalculation, IPrepareWithFcl
    {
        /// <summary>
        /// Both calibration calculators are built for the same channel.Channel. GainCorrection is
        /// created here, so it starts out non-null even though Sample still checks it.
        /// </summary>
        internal ImpedanceChannelCalculationIA(ImpedanceChannelIA channel, CalculationPath cp)
            : base(cp, -0.9998779296875, 1)
        {
            ImpedanceChannelIA = channel;
            RawAdcToVolt = new RawAdcToVoltIA();
            GainCorrection = new GainCorrectionIA();
            CalibrationCalculators.Add("Attenuator", new AttenuatorCalibration(channel.Channel));
            CalibrationCalculators.Add("Chebyshev", new ChebyshevCalibration(channel.Channel, 100000000.0));
        }

        #region IPrepareWithFcl Members

        /// <summary>
        /// A streamer is opened only when its path is enabled and it is not already open. Repeated
        /// calls therefore never replace a streamer that is in use.
        /// </summary>
        public void SetFcl(Apk.FunctionCallLayer fcl)
        {
            if (this.CalculationPath.SampleRawAdcData && RawAdcDataStreamer == null)
            {
                this.RawAdcDataStreamer = ImpedanceChannelIA.GetAveragedDataStreamer();
            }
            if (this.CalculationPath.SampleRawAdcData_fft && RawAdcData_fft_Streamer == null)
            {
                this.RawAdcData_fft_Streamer = ImpedanceChannelIA.GetCompleteFFTStreamer();
            }
            if (this.CalculationPath.SampleRawAdcData_fft_of_Interest && RawAdcData_fft_of_interest_Streamer == null)
            {
                this.RawAdcData_fft_of_interest_Streamer = ImpedanceChannelIA.GetInterestFFTStreamer();
            }
        }

        /// <summary>
        /// Each field is set to null whether or not it held a streamer. This returns the object to
        /// the state SetFcl and Sample expect before they open new streamers.
        /// </summary>
        public void ReleaseFcl()
        {
            if (RawAdcDataStreamer != null)
            {
                RawAdcDataStreamer.Release();
            }
            RawAdcDataStreamer = null;

            if (RawAdcData_fft_Streamer != null)
            {
                RawAdcData_fft_Streamer.Release();
            }
            RawAdcData_fft_Streamer = null;

            if (RawAdcData_fft_of_interest_Streamer != null)
            {
                RawAdcData_fft_of_interest_Streamer.Release();
            }
            RawAdcData_fft_of_interest_Streamer = null;
        }

        #endregion

        /// <summary>
        /// The channel from which SetFcl and Sample obtain all three streamers.
        /// </summary>
        private ImpedanceChannelIA _impedanceChannelIA;
        public ImpedanceChannelIA ImpedanceChannelIA
        {
            get { return _impedanceChannelIA; }
            set { _impedanceChannelIA = value; }
        }

        /// <summary>
        /// Opened lazily and cleared by ReleaseFcl. The same applies to the other two streamer
        /// fields.
        /// </summary>
        private IADoubleReadMemoryStream _rawAdcData_fft_of_interest_Streamer;
        public IADoubleReadMemoryStream RawAdcData_fft_of_interest_Streamer
        {
            get { return _rawAdcData_fft_of_interest_Streamer; }
            private set { _rawAdcData_fft_of_interest_Streamer = value; }
        }

        private List<Complex> _rawAdcData_fft_of_interest;
        public List<Complex> RawAdcData_fft_of_interest
        {
            get { return _rawAdcData_fft_of_interest; }
            private set { _rawAdcData_fft_of_interest = value; }
        }

        private IADoubleReadMemoryStream _rawAdcData_fft_Streamer;
        public IADoubleReadMemoryStream RawAdcData_fft_Streamer
        {
            get { return _rawAdcData_fft_Streamer; }
            private set { _rawAdcData_fft_Streamer = value; }
        }

        private List<Complex> _rawAdcData_fft;
        public List<Complex> RawAdcData_fft
        {
            get { return _rawAdcData_fft; }
            private set { _rawAdcData_fft = value; }
        }

        private IASingleFloatReadMemoryStream _rawAdcDataStreamer;
        public IASingleFloatReadMemoryStream RawAdcDataStreamer
        {
            get { return _rawAdcDataStreamer; }
            private set { _rawAdcDataStreamer = value; }
        }

        /// <summary>
        /// Null until Sample first runs. Sample stores an empty list when raw sampling is off.
        /// </summary>
        private List<float> _rawAdcData;
        public List<float> RawAdcData
        {
            get { return _rawAdcData; }
            private set { _rawAdcData = value; }
        }

        private InputCoupling _inputCoupling;
        public InputCoupling Coupling
        {
            get { return _inputCoupling; }
            private set { _inputCoupling = value; }
        }

        private double _dcBiasOffset;
        public double DcBiasOffset
        {
            get { return _dcBiasOffset; }
            private set { _dcBiasOffset = value; }
        }

        /// <summary>
        /// fia is cast with as, so an analyzer that is not an ImpedanceAnalyzerIA reaches the
        /// calibration calculators and base.Sample as null. Every stored list is refreshed before
        /// base.Sample, which runs last.
        /// </summary>
        public void Sample(ImpedanceAnalyzer fia, ImpedanceCalculation snapshot, ImpedanceChannelIA channel, double measuredBncOffset)
        {
            ImpedanceAnalyzerIA iafia = fia as ImpedanceAnalyzerIA;

            if (CalculationPath.SampleRawAdcData)
            {
                if (RawAdcDataStreamer == null)
                {
                    RawAdcDataStreamer = ImpedanceChannelIA.GetAveragedDataStreamer();
                }
                // Reads PointsInAverageData values. Channel1 is then cast to float[] and its
                // values are copied into a new list.
                RawAdcDataStreamer.Read(snapshot.PointsInAverageData);
                RawAdcData = new List<float>(RawAdcDataStreamer.Channel1 as float[]);
            }
            else
            {
                RawAdcData = new List<float>();
            }

            // When this path is off the cached value is cleared, so GetAdcRawDataMinMaxMean
            // recomputes it from RawAdcData.
            if (CalculationPath.SampleRawAdcDataMinMaxMean)
            {
                AdcRawDataMinMaxMean = new MinMaxRange(channel.RawAdcVoltageMinimum, channel.RawAdcVoltageMaximum, channel.RawAdcVoltageMean);
            }
            else
            {
                AdcRawDataMinMaxMean = null;
            }

            if (CalculationPath.SampleRawAdcData_fft)
            {
                if (RawAdcData_fft_Streamer == null)
                {
                    RawAdcData_fft_Streamer = ImpedanceChannelIA.GetCompleteFFTStreamer();
                }

                this.RawAdcData_fft = new List<Complex>();
                // Asks for half the averaged point count, so 1024 averaged points request 512
                // bins. Channel1 holds the real parts and Channel2 the imaginary parts, paired by
                // index.
                RawAdcData_fft_Streamer.Read(snapshot.PointsInAverageData / 2);
                float[] real = RawAdcData_fft_Streamer.Channel1 as float[];
                float[] imaginary = RawAdcData_fft_Streamer.Channel2 as float[];
                for (int i = 0; i < real.Length; i++)
                {
                    RawAdcData_fft.Add(new Complex(System.Convert.ToDouble(real[i]), System.Convert.ToDouble(imaginary[i])));
                }
            }

            if (CalculationPath.SampleRawAdcData_fft_of_Interest)
            {
                // The read count is one more than the number of indices when the first index is
                // not 0. For example, {3, 7, 11} reads 4 values, while {0, 3, 7} reads 3.
                List<int> indices = snapshot.GetIndicesOfInterest();
                int count = indices.Count;
                if (indices[0] != 0) count++;

                this.RawAdcData_fft_of_interest = new List<Complex>();
                if (RawAdcData_fft_of_interest_Streamer == null)
                {
                    RawAdcData_fft_of_interest_Streamer = ImpedanceChannelIA.GetInterestFFTStreamer();
                }

                RawAdcData_fft_of_interest_Streamer.Read(count);
                float[] real = RawAdcData_fft_of_interest_Streamer.Channel1 as float[];
                float[] imaginary = RawAdcData_fft_of_interest_Streamer.Channel2 as float[];
                // The number of values added follows the length of the real array, not count.
                for (int i = 0; i < real.Length; i++)
                {
                    RawAdcData_fft_of_interest.Add(new Complex(System.Convert.ToDouble(real[i]), System.Convert.ToDouble(imaginary[i])));
                }
            }

            // Gain correction and the calibration calculators are updated here, before
            // base.Sample. Anything the base reads from them or from the overridden getters below
            // therefore reflects this sample.
            if (GainCorrection != null)
            {
                GainCorrection.Sample(channel);
            }

            foreach (LanvaVan.Maths.Functions.IFunction calculator in CalibrationCalculators.Values)
            {
                // Only calculators that implement IASnapshot receive the analyzer and snapshot;
                // the others are left unchanged.
                if (calculator is IASnapshot)
                {
                    ((IASnapshot)calculator).OnSample(iafia, snapshot);
                }
            }

            base.Sample(iafia, snapshot, channel, measuredBncOffset);
        }

        /// <summary>
        /// Throws only when Sample has never run. If raw sampling was off, an empty list of doubles
        /// is returned instead.
        /// </summary>
        protected override IList<double> GetRawAdcData()
        {

            if (RawAdcData == null)
            {
                throw new ImpedanceException("AveragedAdcData not sampled");
            }
            return RawAdcData.ConvertAll<double>(ConvertToDouble);
        }

        private double ConvertToDouble(float value)
        {
            return System.Convert.ToDouble(value);
        }

        /// <summary>
        /// A value set by Sample is reused. Otherwise it is computed from RawAdcData and cached
        /// until the next Sample replaces or clears it.
        /// </summary>
        protected override MinMaxMean GetAdcRawDataMinMaxMean()
        {
            if (AdcRawDataMinMaxMean == null)
            {
                AdcRawDataMinMaxMean = CalcMinMaxMean(RawAdcData);
            }
            return AdcRawDataMinMaxMean;
        }


        /// <summary>
        /// While the full-FFT path is on, the streamed spectrum is used and rawAdcData is ignored.
        /// Otherwise the base derives the spectrum from rawAdcData.
        /// </summary>
        protected override List<ComplexFreq> GetRawAdcData_fft(IList<double> rawAdcData, IList<int> indices)
        {
            if (CalculationPath.SampleRawAdcData_fft)
            {
                return ToListComplexFreq(RawAdcData_fft, indices);
            }
            else
            {
                return base.GetRawAdcData_fft(rawAdcData, indices);
            }
        }

        /// <summary>
        /// Same choice as the full FFT, based on the fft-of-interest path and the streamed bins of
        /// interest.
        /// </summary>
        protected override IList<ComplexFreq> GetRawAdcData_fft_of_interest(IList<double> rawAdcData, IList<int> indices)
        {
            if (CalculationPath.SampleRawAdcData_fft_of_Interest)
            {
                return ToListComplexFreq(RawAdcData_fft_of_interest, indices);
            }
            else
            {
                return base.GetRawAdcData_fft_of_interest(rawAdcData, indices);
            }
        }

        /// <summary>
        /// When there is exactly one position per data value, data positions are numbered from 0 in
        /// list order. Any other count is left to the base.
        /// </summary>
        protected override List<FFTIndex> CreateIndicesList(IList<int> fft_positions, int count)
        {
            if (fft_positions.Count == count)
            {
                return CreateIndicesListIndexZeroBase(fft_positions);
            }
            else
            {
                return base.CreateIndicesList(fft_positions, count);
            }
        }

        /// <summary>
        /// For example, positions {5, 9, 13} give the pairs (0,5), (1,9) and (2,13).
        /// </summary>
        protected static List<FFTIndex> CreateIndicesListIndexZeroBase(IList<int> fft_positions)
        {
            List<FFTIndex> fft_indices = new List<FFTIndex>();

            int index = 0;
            foreach (int fft_position in fft_positions)
            {
                fft_indices.Add(new FFTIndex() { DataPosition = index++, FFTPosition = fft_position });
            }
            return fft_indices;
        }

        /// <summary>
        /// The bias is computed by GainCorrection over the whole voltage list.
        /// </summary>
        protected override IList<double> GetBncBiased(IList<double> adcVoltage)
        {
            return GainCorrection.Values(adcVoltage);
        }

        protected override MinMaxRange GetBncBiasedMinMaxRange(MinMaxRange adcVoltageMinMaxRange)
        {
            // For the min/max range, a single factor, GainCorrection.Value, is used instead of the
            // per-sample list.
            return ImpedanceChannelCalculation.ConvertToXXX(adcVoltageMinMaxRange, GainCorrection.Value);
        }

        private GainCorrectionIA _gainCorrection;
        private GainCorrectionIA GainCorrection
        {
            get { return _gainCorrection; }
            set { _gainCorrection = value; }
        }

        /// <summary>
        /// Initialised here so that the constructor can add calculators to it.
        /// </summary>
        private ImpedanceCalculators _calibrationCalculators = new ImpedanceCalculators();

        public ImpedanceCalculators CalibrationCalculators
        {
            get { return _calibrationCalculators; }
            private set { _calibrationCalculators = value; }
        }

        /// <summary>
        /// Gain correction is applied first through ModulusFunction. Then each calibration function
        /// that maps spectra to spectra is applied in the order GetFunctions yields them, each one
        /// taking the previous output.
        /// </summary>
        protected override System.Collections.Generic.IList<ComplexFreq> GetBncBiased_fft(System.Collections.Generic.IList<ComplexFreq> adcVoltage_fft)
        {
            IList<ComplexFreq> biased_fft = new ImpedanceChannelCalculation.ModulusFunction(GainCorrection).Values(adcVoltage_fft);
            foreach (LanvaVan.Maths.Functions.IFunction<System.Collections.Generic.IList<ComplexFreq>, System.Collections.Generic.IList<ComplexFreq>> function in CalibrationCalculators.GetFunctions<IList<ComplexFreq>, IList<ComplexFreq>>())
            {
                biased_fft = function.Value(biased_fft);
            }
            return biased_fft;
        }
    }

}

/*
 * Simulates an impedance analyzer module without hardware. HImpedanceAnalyzerSimulator supplies
 * the HImpedanceAnalyzer base with a simulator embedded object, simulator settings and a simulator
 * value descriptor, and it narrows the requested wave type by frequency. ImpedanceChannelSimulator
 * builds a synthetic ADC record in CreateRawData. It sums sine components for the noise lines and
 * the applied frequencies, each scaled and phase-shifted by the input connection's admittance, and
 * adds an offset and white noise. It then reorders, adds and averages the samples, applies gain,
 * bias and device behaviours, and clips at 1.0 into RawAdcValues. RawAdcToVoltSimulator returns
 * each value unchanged.
 */
using System;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Renteria.FIA;
using LanvaVan.Renteria.FIA.IA;
using WaveType = LanvaVan.Renteria.Fra2.WaveType;
using System.ComponentModel;
using LanvaVan.Maths.Functions;
using System.Collections.Generic;

namespace LanvaVan.Renteria.FIA.Simulator
{
    /// <summary>
    /// Analyzer module used for simulation. Its base-class hooks return simulator objects, a fixed
    /// Fra module role and no module-specific settings.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HImpedanceAnalyzerSimulator : HImpedanceAnalyzer
    {
        // ------------------------------------------------------------------------
        public HImpedanceAnalyzerSimulator(int index)
            : base(index)
        {
        }

        // ------------------------------------------------------------------------
        public HImpedanceAnalyzerSimulator()
            : this(0)
        {
        }

        // ------------------------------------------------------------------------
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // The embedded object is the simulator counterpart, created on the given function call
            // layer.
            return new ImpedanceAnalyzerSimulator(fcl);
        }

        // ------------------------------------------------------------------------
        public override FIASettings GetFIASettings()
        {
            // A new settings object is returned on every call, so callers never share an instance.
            return new FIASettingsSimulator();
        }

        // ------------------------------------------------------------------------
        #region sine / multisine related

        // ------------------------------------------------------------------------
        public override WaveType GetWaveType(double frequency, WaveType wavetype)
        {
            // Caps the wave type by frequency. Above about 3472.2 Hz every type becomes a single
            // sine, and above about 315.7 Hz MultiSine15 is reduced to MultiSine5. For example,
            // 1000 Hz with MultiSine15 gives MultiSine5, 5000 Hz with MultiSine5 gives Sine, and
            // 200 Hz keeps whatever was requested.
            double frequencyLimitSine = 3472.222222222222;
            double frequencyLimitMsin15 = 315.65656565656565;
            WaveType wtReturn = wavetype;
            // Both comparisons are strict, so a frequency exactly on a limit keeps the
            // lower-frequency behaviour.
            if (frequency > frequencyLimitSine)
                wtReturn = WaveType.Sine;
            else if (frequency > frequencyLimitMsin15 && wavetype == WaveType.MultiSine15)
                wtReturn = WaveType.MultiSine5;

            return wtReturn;
        }

        // ------------------------------------------------------------------------
        public override IList<double> GetFrequenciesOfInterest(double frequency, WaveType wavetype)
        {
            // Uses the static frequency list of Fra2 and no instance state, so the result depends
            // only on frequency and wave type.
            return LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic(frequency, wavetype);
        }
        #endregion

        // ------------------------------------------------------------------------
        public override object GetModuleSpecificFIASettings(double frequency)
        {
            // The simulator has no module-specific settings, so callers get null for every
            // frequency.
            return null;
        }

        // ------------------------------------------------------------------------
        #region Interface implementors

        // ------------------------------------------------------------------------
        protected override FIAGetSetValueDescriptor GetFIAGetSetValueDescriptor()
        {
            return new IASimulatorGetSetValueDescriptor(this);
        }

        // ------------------------------------------------------------------------
        public class IASimulatorGetSetValueDescriptor : FIAGetSetValueDescriptor
        {
            // --------------------------------------------------------------------
            internal IASimulatorGetSetValueDescriptor(HImpedanceAnalyzerSimulator ia)
                : base(ia)
            {
            }

            // --------------------------------------------------------------------
            private HImpedanceAnalyzerSimulator HImpedanceAnalyzerSimulator
            {
                // Null when the descriptor's target is not a HImpedanceAnalyzerSimulator.
                get { return Target as HImpedanceAnalyzerSimulator; }
            }

            // --------------------------------------------------------------------
            public override GetSetValues GetSetValues()
            {
                // Starts from the base values and appends three write-only entries with IDs 0, 1
                // and 2, which must stay in step with GetValueID below. Their defaults are Off,
                // 0.0 and 1000.0.
                GetSetValues res = base.GetSetValues();

                // GetSetValue for write direct 
                GetSetValue gsv;
                gsv = new GetSetValueOnOff(this.HImpedanceAnalyzerSimulator, 0, "Dsg", OnOff.Off);
                gsv.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
                res.Add(gsv);

                gsv = new GetSetValueDouble(this.HImpedanceAnalyzerSimulator, 1, "Amplitude", 0.0);
                gsv.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
                res.Add(gsv);

                gsv = new GetSetValueDouble(this.HImpedanceAnalyzerSimulator, 2, "Frequency", 1000.0);
                gsv.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
                res.Add(gsv);

                return res;
            }

            // --------------------------------------------------------------------
            public override int GetValueID(string name)
            {
                // Maps only the three simulator names. Any other name, including one the base
                // descriptor may know, returns -1 because the base is not consulted.
                switch (name)
                {
                    case "Dsg":
                        return 0;
                    case "Amplitude":
                        return 1;
                    case "Frequency":
                        return 2;
                    default:
                        return -1;
                }
            }
        }

        #endregion
        // ------------------------------------------------------------------------
        protected override void OnInitialize()
        {
        }

        // ------------------------------------------------------------------------
        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.Fra;
        }

        // ------------------------------------------------------------------------
        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.IASimulator; }
        }

        // ------------------------------------------------------------------------

        public override string ToString()
        {
            return "HImpedanceAnalyzerSimulator";
        }
    }

    #region FIASettings
    // ------------------------------------------------------------------------
    [Serializable]
    public class FIASettingsSimulator : FIASettingsIA
    {
        // ------------------------------------------------------------------------
        public FIASettingsSimulator()
            : base()
        {

        }
    }
    #endregion

    #region ImpedanceChannelSimulator

    /// <summary>
    /// Simulated input channel. Its properties describe the signal source (connection, noise lines,
    /// offset, white noise) and the front end (gain, DC bias), and CreateRawData turns them into
    /// RawAdcValues.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImpedanceChannelSimulator : ImpedanceChannel
    {
        /// <summary>
        /// A sine that is added to every record at Frequency, with peak Amplitude before admittance
        /// scaling.
        /// </summary>
        [Serializable]
        public class NoiseFrequency
        {
            public double Frequency { get; set; }
            public double Amplitude { get; set; }
        }

        /// <summary>
        /// One sine component ready for sampling: peak amplitude after admittance scaling, phase in
        /// radians taken from the admittance argument, and period in seconds.
        /// </summary>
        private class SimulatedFrequency
        {
            public double Amplitude { get; set; }
            public double Phase { get; set; }
            public double Tperiod { get; set; }
        }

        /// <summary>
        /// When this is null or not Valid, no sine components are generated. When it is non-null it
        /// still scales the DC offset.
        /// </summary>
        public ImpedanceAnalyzerConnection InConnection { get; set; }
        /// <summary>
        /// Enumerated whenever InConnection is valid, so it must be non-null in that case.
        /// </summary>
        public List<NoiseFrequency> NoiseFrequencies { get; set; }
        public double OffsetAmplitude { get; set; }
        public double WhiteNoiseAmplitude { get; set; }
        public double DCBiasOffset { get; set; }
        public double Gain { get; set; }
        /// <summary>
        /// CreateRawData sets this to true when any sample is clipped, and nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool Overload_Occured { get; set; }

        // ------------------------------------------------------------------------
        #region Gain Collection in anologie to FRA
        public void GainReset()
        {

        }

        public double GainLastOverload
        {
            get { return _gainLastOverload; }
            set
            {
                _gainLastOverload = value;
            }
        }
        double _gainLastOverload = 100;

        public double GainLastUnderload
        {
            get { return _gainLastUnderload; }
            set
            {
                _gainLastUnderload = value;
            }
        }
        double _gainLastUnderload = 0.2;

        double GainRound(double gain)
        {
            // Clamps to the range GainMinimum to GainMaximum, that is 0.2 to 100.
            return Math.Max(Math.Min(GainMaximum, gain), GainMinimum);
        }

        /// <summary>
        /// Calculation of next suggested gain factor
        /// </summary>
        /// <param name="expectedBncVoltage">The voltage which is expected for the next
        /// channel</param>
        /// <param name="preferedResolution">The prefered gain for the next measurement</param>
        /// <returns>rounded double value of the gain</returns>
        public double GainPredict(double expectedBncVoltage, double preferedResolution)
        {
            expectedBncVoltage = Math.Max(1e-7, expectedBncVoltage);   // condition for NaN because other wise expected is to high

            // The gain is 1% of the preferred resolution divided by the expected voltage, then
            // clamped. With resolution 10: 0.5 V gives 0.1/0.5 = 0.2, 0.001 V gives 100, and 2 V
            // gives 0.05, which is raised to 0.2. A zero expectation hits the 1e-7 floor and ends
            // at 100.
            return GainRound((0.01 * preferedResolution) / expectedBncVoltage);
        }

        public double GainMaximum
        {
            get { return 100.0; }
        }

        public double GainMinimum
        {
            get { return 0.2; }
        }
        #endregion

        /// <summary>
        /// The core behind the simulator: This creates the raw Adc values that would
        /// be created by the hardware
        /// </summary>
        public void CreateRawData(ImpedanceAnalyzerSimulator analyzer, Dictionary<double, double> AppliedFrequenciesAmplitude, List<IFunction<double, double>> DeviceBehaviors)
        {

            // create and initialize raw data
            double PointsPerPeriod = System.Convert.ToDouble(analyzer.PointInRawData) / System.Convert.ToDouble(analyzer.CyclesInRawData);
            // The number of generated samples covers CyclesOfAppliedFrequency periods, rounded up.
            // For example, 1024 raw points over 4 cycles give 256 points per period, and 8 applied
            // cycles give 2048 samples. The later stages read up to PointInRawData entries from
            // this list.
            int CountsOfAppliedFrequency = ((int)Math.Ceiling(PointsPerPeriod * analyzer.CyclesOfAppliedFrequency));
            // Sample interval in seconds: one period of analyzer.Frequency split into
            // PointsPerPeriod steps. At 1000 Hz with 256 points this is about 3.906 microseconds.
            double T = 1.0 / analyzer.Frequency / System.Convert.ToDouble(PointsPerPeriod);

            List<SimulatedFrequency> AppliedFrequencies = new List<SimulatedFrequency>();

            if(InConnection!=null && InConnection.Valid)
            {
                NoiseFrequencies.ForEach(nf =>
                {
                    // The admittance at the noise frequency scales the amplitude by its modulus
                    // and shifts the phase by its argument.
                    Complex Z = InConnection.GetZAdmittance(nf.Frequency);
                    AppliedFrequencies.Add(new SimulatedFrequency()
                    {
                        Amplitude = nf.Amplitude * Z.Modulus,
                        Phase = Z.GetArgument(),
                        Tperiod = 1.0 / nf.Frequency
                    });
                });

                // Keys are frequencies in Hz and values are their amplitudes. Each entry gets the
                // same admittance scaling as the noise lines.
                foreach(KeyValuePair<double, double> kv in AppliedFrequenciesAmplitude)
                {
                    Complex Z = InConnection.GetZAdmittance(kv.Key);
                    AppliedFrequencies.Add(new SimulatedFrequency()
                    {
                        Amplitude = kv.Value * Z.Modulus,
                        Phase = Z.GetArgument(),
                        Tperiod = 1.0 / kv.Key
                    });
                }
                
            }

            // add offset
            double Offset = OffsetAmplitude;
            // This applies whenever a connection exists, even one that is not Valid, unlike the
            // sine components above.
            if(InConnection != null)
            {
                Complex Zdc = InConnection.GetZAdmittance(0.0);
                // The DC offset is scaled by the connection's admittance at zero frequency.
                Offset = Zdc.Modulus * OffsetAmplitude;
            }
           
            // AC coupling removes the offset entirely, overriding the scaling above.
            if(analyzer.Coupling == InputCoupling.AC_Coupled) {
                Offset = 0.0;
            }

            DateTime now = DateTime.Now;
            // Seeded from the clock, truncated to int, so each call produces different noise.
            Random random = new Random((int)now.Ticks);

            List<double> RawValues = new List<double>(CountsOfAppliedFrequency);

            // Each sample starts at the offset, adds every sine component at its time, and then
            // adds uniform noise between -WhiteNoiseAmplitude/2 and +WhiteNoiseAmplitude/2.
            for(int iIndex = 0; iIndex < CountsOfAppliedFrequency; iIndex++)
            {
                double Time = T * iIndex;
                double Amplitude = Offset;

                AppliedFrequencies.ForEach(af =>
                    {
                        // X is the fraction of the component's period elapsed at Time, in the
                        // range [0, 1), so the sine argument stays within one cycle of Phase.
                        double X = (Time%af.Tperiod)/af.Tperiod;
                        Amplitude += af.Amplitude*Math.Sin(af.Phase + X*2.0*Math.PI);
                    });

                // add white noise
                Amplitude += (random.NextDouble() - 0.5) * WhiteNoiseAmplitude;

                RawValues.Add(Amplitude); // When simulating under/overruns needed, the linear amplitudes have to be replaced here bei formulas as linear generation isn't possible here
            }

            // simulate "backwards sampling"
            if(analyzer.SamplingStep > 1)
            {
                // Samples are rearranged in blocks of PointsPerPartialPeriod times SamplingStep.
                // Within a block, index i reads from partial period ((step - i%step) % step) at
                // position i%PointsPerPartialPeriod. With step 2 and 4 points per partial period,
                // index 1 reads source 5, index 2 reads 2 and index 3 reads 7.
                int PointsPerPartialPeriod = (int)System.Convert.ToDouble(analyzer.PointInRawData) / analyzer.CyclesInRawData;
                int sampleWidth = PointsPerPartialPeriod * analyzer.SamplingStep;
                List<double> SourceValues = new List<double>(RawValues);
                for(int index = 0; index < analyzer.PointInRawData; index++)
                {
                    int blockIndex = index / sampleWidth;
                    int blockOffsetIndex = ((analyzer.SamplingStep - (index % analyzer.SamplingStep)) % analyzer.SamplingStep) * PointsPerPartialPeriod;

                    // Values are read from an unmodified copy, so no sample is read after being
                    // rearranged.
                    RawValues[index] = SourceValues[blockIndex * sampleWidth + blockOffsetIndex + index % PointsPerPartialPeriod];
                }
            }

            // simulate adding
            for(int iIndex = 0, iTarget = 0; iIndex < analyzer.PointInRawData; iIndex += analyzer.AddsPerPoint, iTarget++)
            {
                // Compacts the list in place: each run of AddsPerPoint consecutive values is
                // replaced by its mean at slot iTarget. Because iTarget never exceeds iIndex, no
                // value is overwritten before it is read. With AddsPerPoint 4, values 0-3 go to
                // slot 0 and values 4-7 to slot 1.
                double sum = 0.0;
                for(int iAdd = 0; iAdd < analyzer.AddsPerPoint; iAdd++)
                    sum += RawValues[iIndex + iAdd];

                RawValues[iTarget] = sum / analyzer.AddsPerPoint;
            }

            // simulate averaging
            for(int iOverlay = 1; iOverlay < analyzer.Overlays; iOverlay++)
            {
                // Overlay k starts at slot k*PointsInAveragedData. Each overlay is summed into the
                // first segment, and the loop below divides by Overlays. With 3 overlays of 100
                // points, point 5 becomes (v5 + v105 + v205) / 3.
                for(int iPoint = 0; iPoint < analyzer.PointsInAveragedData; iPoint++)
                    RawValues[iPoint] += RawValues[iOverlay * analyzer.PointsInAveragedData + iPoint];
            }

            for(int iPoint = 0; iPoint < analyzer.PointsInAveragedData; iPoint++)
                RawValues[iPoint] /= analyzer.Overlays;

            // simulate gain and offset and add abberations
            RawAdcValues = new List<double>(analyzer.PointsInAveragedData);
            for(int iPoint = 0; iPoint < analyzer.PointsInAveragedData; iPoint++)
            {
                double value = RawValues[iPoint];

                // Gain is applied first, then bias, then each device behaviour in list order, each
                // step taking the previous result.
                value *= Gain;
                value += DCBiasOffset;

                DeviceBehaviors.ForEach(func =>
                    {
                        value = func.Value(value);
                    });

                // Only the upper bound is clipped, so values below -1.0 pass through unchanged.
                if(value > 1.0)
                {
                    Overload_Occured = true;
                    RawAdcValues.Add(1.0);
                    continue;
                }

                RawAdcValues.Add(value);
            }
        }

        /// <summary>
        /// Replaced on every CreateRawData call with PointsInAveragedData values.
        /// </summary>
        public List<double> RawAdcValues { get; set; }
    }
    #endregion

    // ------------------------------------------------------------------------
    #region RawAdcToVolt mechanism
    public class RawAdcToVoltSimulator : Function<double, double>
    {
        /// <summary>
        /// Only code in this assembly can construct it.
        /// </summary>
        internal RawAdcToVoltSimulator() { }

        public override double Value(double x)
        {
            // Identity mapping: the simulated ADC value is returned as is.
            return x;
        }
    }
    #endregion
}

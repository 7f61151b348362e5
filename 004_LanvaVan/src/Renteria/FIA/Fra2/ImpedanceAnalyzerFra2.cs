using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using EcoFIA = LanvaVan.Renteria.FIA;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Renteria.FIA.Fra2
{
    /// <summary>
    /// Interface towards the "simple" modules <i>without</i> a Dual Phase Synchronous Trafo (DPST).
    /// This interface supports the Impedance Analyzer Fra2 hardware.
    /// </summary>
    public class ImpedanceAnalyzerFra2 : LanvaVan.Renteria.Fra2, ImpedanceAnalyzer
    {
        private bool _isAborted;
        private ImpedanceChannel _impedanceChannelX;
        private ImpedanceChannel _impedanceChannelY;
        private FraModuleProperties _fraModuleProperties;

        [NonSerialized]
        private ValueEventHandler<FIASettings> _FIASettingsApplied;
        [NonSerialized]
        private ValueEventHandler<ImpedanceCalculation> _impedanceSnapshotCalculated;
        [NonSerialized]
        private ValueEventHandler<FIAElapsedTime> _timeElapsed;
        [NonSerialized]
        private ValueEventHandler<LanvaVan.Renteria.FIASampler.FIAInputSelectionProperty> _channelsRenamed;

        [NonSerialized]
        private HEI.Monitor<double> _frequency;
        [NonSerialized]
        private HEI.Monitor<double> _amplitude;
        [NonSerialized]
        private HEI.Monitor<bool> _dsg;
        [NonSerialized]
        private HEI.Monitor<WaveType> _wavetype;
        [NonSerialized]
        private HEI.Monitor<LanvaVan.Renteria.InputSelection> _inputselectionex;
        private List<IFunction<double, double>> _dsgAmplitudeFunctions = new List<IFunction<double, double>>();


        /// <summary>
        /// Constructs Physical Impedance analyser for FRA2 modules
        /// </summary>
        /// <param name="fraModuleProperties"></param>
        /// <param name="fcl"></param>
        public ImpedanceAnalyzerFra2(
            FraModuleProperties fraModuleProperties,
            Apk.FunctionCallLayer fcl) : base(fcl)
        {
            this.FraModuleProperties = fraModuleProperties;

            this.ChannelX = new ImpedanceChannelFra2(this, 1);
            this.ChannelY = new ImpedanceChannelFra2(this, 2);
            InitializeMonitors();
        }

        [System.ComponentModel.Category(" F.I.A. - output ")]
        [Description("Lowpass filter (switch on f<1 Hz)")]
        public bool LineFrequencyFilter
        { 
            get { return this.FiftyHzFilter; }
            set { this.FiftyHzFilter = value; }
        }

        /// <summary>
        /// Indicates whether the measurement busy flag is set
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        public RunningState RunningState
        {
            get
            {
                // Busy takes priority, so Aborted is reported only once the hardware is no longer
                // measuring. Start clears the flag.
                if (this.IsMeasuringBusy)
                {
                    return RunningState.Running;
                }
                else if (IsAborted)
                {
                    return RunningState.Aborted;
                }
                return RunningState.Finished;
            }
        }

        private bool IsAborted 
        { 
            get { return _isAborted; } 
            set { _isAborted = value; } 
        }
        
        /// <summary>
        /// Real part of impedance (eg. X-channel, bnc)
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        public ImpedanceChannel ChannelX
        {
            get { return _impedanceChannelX; }
            private set { _impedanceChannelX = value; }
        }

        /// <summary>
        /// Imaginary part of impedacne (eg. Y-channel, bnc)
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        public ImpedanceChannel ChannelY
        {
            get { return _impedanceChannelY; }
            set { _impedanceChannelY = value; }
        }

        /// <summary>
        /// Clears Adc overload flag 
        /// </summary>
        public void Overload_Reset()
        {
            AdcResetOverload();
        }

        /// <summary>
        /// Starts measurement
        /// </summary>
        public void Start()
        {
            IsAborted = false;
            StartAcquisition();
        }

        /// <summary>
        /// Requests abort of the measurement (interrupt)
        /// </summary>
        public void Abort()
        {
            // The flag is set after the interrupt call, so a throwing interrupt leaves IsAborted
            // false.
            InterruptMeasurement();
            IsAborted = true;
        }

        /// <summary>
        /// Clears measurement busy flag
        /// </summary>
        public void Finished()
        {
            MeasurementFinished();
        }

        private FraModuleProperties FraModuleProperties
        {
            get { return _fraModuleProperties; }
            set { _fraModuleProperties = value; }
        }

        /// <summary>
        /// Construct an object setup for calculating an ImpedanceSnapshot
        /// </summary>
        /// <returns></returns>
        public ImpedanceCalculation CreateImpedanceSnapshotCalculator()
        {
            return new ImpedanceCalculationFra2(this.FraModuleProperties);
        }

        public ImpedanceOffsetMeasurement CreateImpedanceOffsetMeasurement(Instrument instrument)
        {
            return new ImpedanceOffsetMeasurementFra2(instrument, 0, this._fcl);
        }

        /// <summary>
        /// Returns the DSG amplitude value of a wavetype expressed in either RMS or TOP value
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="wavetype"></param>
        /// <param name="rms"></param>
        /// <returns></returns>
        public double DetermineDsgAmplitudeTop(double amplitude, WaveType wavetype, bool rms)
        {
            // When rms is false the amplitude is returned unchanged. When rms is true, any
            // wavetype other than Sine, MultiSine5 or MultiSine15 throws.
            double top = amplitude;
            if (rms)
            {
                switch (wavetype)
                {
                    case WaveType.Sine:
                        top = amplitude / SignalGenerator.EffectiveValueFactor_Sine;
                        break;
                    case WaveType.MultiSine5:
                        // The amplitude is divided by the effective-value factor of each wave, so
                        // a smaller factor gives a larger peak. Example: 1 V RMS of MultiSine15
                        // gives 1 / 0.350825, about 2.85 V peak.
                        top = amplitude / 0.483821;
                        break;
                    case WaveType.MultiSine15:
                        top = amplitude / 0.350825;
                        break;
                    default:
                        throw new Exception("Unsupported wavetype in RMS/TOP conversion");
                }
            }
            return top;
        }

        /// <summary>
        /// index into Sine table (cycles on the sine wave)
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        [Description("The number of cycles of Falias frequency using the current settings")]
        public int CyclesInRawData
        {
            // The raw data holds NrOfPeriods averaged buffers, each spanning CyclesInAveragedData
            // cycles.
            get { return Convert.ToInt32(this.NrOfPeriods) * CyclesInAveragedData; }
        }

        /// <summary>
        /// duration of the acquisition of the signal
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        [Description("Duration of the acquisition of the signal")]
        public double AcquisitionTime
        {
            get { return ConversionSpeed.SampleTime; }
        }

        /// <summary>
        /// Applies idenftified settings
        /// </summary>
        /// <param name="settings"></param>
        public void ApplyFIASettings(FIASettings settings)
        {
            this.IntegrationTime = settings.IntegrationTime;
            this.MinIntegrationCycles = settings.IntegrationCycles;
            this.dTBasis = settings.dTBasis;
            OnFIASettingsApplied(settings);
        }

        /// <summary>
        /// Applies module specific settings.
        /// </summary>
        public void ApplyModuleSpecificFIASettings(object settings)
        {
            // The settings object must be a boxed double frequency, or the cast throws.
            double frqApplied = (double)settings;

            // Above 50 kHz the high-frequency path is used with the low-pass filter at 80 kHz.
            // Exactly 50000 Hz still takes the working path.
            if (frqApplied>50000)
            {   // High Frequency Path starting at 50 kHz
                this.HighFreqPath = true;
                // almost no filter
                this.SetLowFilterFrequency(80000d);
            }
            else
            {
                // Working Path
                this.HighFreqPath = false;

                // The filter is set at 128 times the signal frequency, with a floor of 5 Hz.
                // Example: 0.01 Hz gives 1.28, which is raised to 5 Hz, and 100 Hz gives 12.8 kHz.
                double lowfilterfreq = frqApplied * 128;    // found in a pdf...
                // dont alow frequencies below 5 Hz
                if (lowfilterfreq < 5)
                {
                    lowfilterfreq = 5;
                }
                this.SetLowFilterFrequency(lowfilterfreq);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="FraModuleConfigurator"/> has finished applying FIA Settings.
        /// </summary>
        public event ValueEventHandler<FIASettings> FIASettingsApplied
        {
            add { _FIASettingsApplied += value; }
            remove { _FIASettingsApplied -= value; }
        }

        private void OnFIASettingsApplied(FIASettings settings)
        {
            if (_FIASettingsApplied != null)
                _FIASettingsApplied(this, new ValueEventArgs<FIASettings>(settings));
        }

        /// <summary>
        /// Occurs when <see cref="ImpedanceSnapshot"/> has finished its calculation.
        /// </summary>
        public event ValueEventHandler<ImpedanceCalculation> ImpedanceSnapshotCalculated
        {
            add { _impedanceSnapshotCalculated += value; }
            remove { _impedanceSnapshotCalculated -= value; }
        }

        /// <summary>
        /// Public send event ImpedanceSnapshotCalculated
        /// </summary>
        public void OnImpedanceSnapshotCalculated(ImpedanceCalculation isc)
        {
            if (_impedanceSnapshotCalculated != null)
                _impedanceSnapshotCalculated(this, new ValueEventArgs<ImpedanceCalculation>(isc));
        }

        /// <summary>
        /// Occurs when elapsed and estimated time are reported.
        /// </summary>
        public event ValueEventHandler<FIAElapsedTime> TimeElapsed
        {
            add { _timeElapsed += value; }
            remove { _timeElapsed -= value; }
        }

        /// <summary>
        /// Public send event TimeElapsed
        /// </summary>
        public void OnTimeElapsed(FIAElapsedTime.TimeType type, double elapsed, double estimated)
        {
            if (_timeElapsed != null)
                _timeElapsed(this, new ValueEventArgs<FIAElapsedTime>(new FIAElapsedTime { Type = type, Elapsed = elapsed, Estimated = estimated }));
        }

        /// <summary>
        /// Occurs when the channels are renamed
        /// </summary>
        public event ValueEventHandler<LanvaVan.Renteria.FIASampler.FIAInputSelectionProperty> ChannelsRenamed
        {
            add { _channelsRenamed += value; }
            remove { _channelsRenamed -= value; }
        }

        /// <summary>
        /// Public send event ChannelsRenamed
        /// </summary>
        public void OnChannelsRenamed(LanvaVan.Renteria.FIASampler.FIAInputSelectionProperty properties)
        {
            if (_channelsRenamed != null)
                _channelsRenamed(this, new ValueEventArgs<LanvaVan.Renteria.FIASampler.FIAInputSelectionProperty>(properties));
        }


        #region Monitoring settings

        private void InitializeMonitors()
        {
            // initialize monitors with current value of the impedance analyzer properties
            _frequency = new HEI.Monitor<double>(base.Frequency);
            _amplitude = new HEI.Monitor<double>(base.Amplitude);
            _dsg = new HEI.Monitor<bool>(base.Dsg);
            _wavetype = new HEI.Monitor<WaveType>(base.WaveShape);
            _inputselectionex = new HEI.Monitor<LanvaVan.Renteria.InputSelection>(base.InputSelectionEx);
        }

        /// <summary>
        /// Event for changes of the Frequency property.
        /// </summary>
        public event ValueChangeEventHandler<double> FrequencyChanged
        {
            add { _frequency.ValueChanged += value; }
            remove { _frequency.ValueChanged -= value; }
        }

        /// <summary>
        /// Event for changes of the Amplitude property.
        /// </summary>
        public event ValueChangeEventHandler<double> AmplitudeChanged
        {
            add { _amplitude.ValueChanged += value; }
            remove { _amplitude.ValueChanged -= value; }
        }

        /// <summary>
        /// Event for changes of the Dsg property.
        /// </summary>
        public event ValueChangeEventHandler<bool> DsgChanged
        {
            add { _dsg.ValueChanged += value; }
            remove { _dsg.ValueChanged -= value; }
        }

        /// <summary>
        /// Event for changes of the WaveType property.
        /// </summary>
        public event ValueChangeEventHandler<WaveType> WaveTypeChanged
        {
            add { _wavetype.ValueChanged += value; }
            remove { _wavetype.ValueChanged -= value; }
        }

        /// <summary>
        /// Event for changes of the InputSelectionEx property.
        /// </summary>
        public event ValueChangeEventHandler<LanvaVan.Renteria.InputSelection> InputSelectionExChanged
        {
            add { _inputselectionex.ValueChanged += value; }
            remove { _inputselectionex.ValueChanged -= value; }
        }

        #endregion Monitoring settings

        /// <summary>
        /// Frequency of the DSG signal.
        /// </summary>
        public override double Frequency
        {
            get
            {
                // Each get pushes the hardware value into the monitor, so reading the property can
                // raise FrequencyChanged when the hardware changed on its own.
                return _frequency.SetValue(base.Frequency);
            }
            set
            {
                base.Frequency = value;
                _frequency.SetValue(value);
            }
        }

        /// <summary>
        /// List of Functions used to correct channel when channel is type Amplitude (input of DSG)
        /// </summary>
        /// 
        public List<IFunction<double, double>> DsgAmplitudeFunctions 
        {
            get { return _dsgAmplitudeFunctions; }
            set { _dsgAmplitudeFunctions = value; }
        }

        /// <summary>
        /// Amplitude of the DSG signal.
        /// </summary>
        public override double Amplitude
        {
            // The read path applies Reverse in reverse list order. A round trip returns
            // the set value only when the chained functions allow that.
            get
            {
                // get the value from hardware
                double amplitudeValueFromHardware = base.Amplitude;

                // map actual value via functions onto physical value
                for (int i = DsgAmplitudeFunctions.Count - 1; i >= 0; i--)
                {
                    amplitudeValueFromHardware = DsgAmplitudeFunctions[i].Reverse(amplitudeValueFromHardware);
                }

                // return physical value
                return _amplitude.SetValue(amplitudeValueFromHardware);
            }
            set
            {
                double amplitudeValueToHardware = value;

                // map physical value via functions onto dsg-input value
                foreach (var function in DsgAmplitudeFunctions)
                {
                    // The functions turn the physical amplitude into the DSG input value. The
                    // monitor keeps the physical value and not the hardware value.
                    amplitudeValueToHardware = function.Value(amplitudeValueToHardware);
                }

                // set value to hardware
                base.Amplitude = amplitudeValueToHardware;
                
                _amplitude.SetValue(value);
            }
        }

        public int CustomFrequencyMultiplier1
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public int CustomFrequencyMultiplier2
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public double AmplitudePredict
        {
            set {  }
        }

        public double AmplitudeCompute(double mv, double dT)
        { 
            return 0.0;
        }

        public void AmplitudeSetup(double Kp, double Ki, double Kd, double PVupper, double PVlower)
        { 
        }

        public void AmplitudeReset()
        { 
        }

        /// <summary>
        /// Dynamic Signal Generator; source of measurement signal.
        /// </summary>
        public override bool Dsg
        {
            get
            {
                return _dsg.SetValue(base.Dsg);
            }
            set
            {
                base.Dsg = value;
                _dsg.SetValue(value);
            }
        }

        /// <summary>
        /// DSG wavetype (eg. sine or MultiSine5)
        /// </summary>
        public WaveType WaveType
        {
            get
            {
                return _wavetype.SetValue(base.WaveShape);
            }
            set
            {
                base.WaveShape = value;
                // The monitor stores the value read back from the hardware, not the requested
                // value, so it holds whatever the hardware accepted.
                _wavetype.SetValue(base.WaveShape);
            }
        }

        /// <summary>
        /// Hardware-switch on the FIA-Board for ADC input selection X,Y(BNC), DSG1, DSG2, ...
        /// </summary>
        public override LanvaVan.Renteria.InputSelection InputSelectionEx
        {
            get
            {
                return _inputselectionex.SetValue(base.InputSelectionEx);
            }
            set
            {
                base.InputSelectionEx = value;
                _inputselectionex.SetValue(value);
            }
        }

        /// <summary>
        /// frequency of the adc (also called pacer-frequency, conversion speed, 
        /// </summary>
        public double AdcSamplingFrequency
        {
            get { return GetSamplingFrequency(); }
            set
            {
                throw new NotSupportedException("Fra2_setSamplingFrequency");
            }
        }
        /// <summary>
        /// frequency used to modify the waveform (to correlate the signal with a dft)
        /// </summary>
        public double CorrelationFrequency
        {
            get { return AdcSamplingFrequency; }
        }

        /// <summary>
        /// index into Sine table (number of values per cycle of applied frequency) 
        /// </summary>
        [System.ComponentModel.Category(" F.I.A. - output ")]
        [Description("Number of points in averaged(=fft) data (fft size)")]
        public int PointsInAveragedData
        {
            get { return Convert.ToInt32(this.PointsPerPeriod); }
            // This setter only converts the value. It throws for values outside the UInt16 range
            // and otherwise stores nothing.
            private set { Convert.ToUInt16(value); }
        }

        /// <summary>
        /// Calls the adc-data routine which fills the adc rawdata (and resets overload1).
        /// After the call to AdcReadData, the rawdata can be accessed through the adcrawdata property.
        /// </summary>
        /// <returns>table index of lastconversion</returns>
        public int ReadRawdata(List<double> channel1, List<double> channel2)
        {
            List<Int32> channel1int = new List<Int32>();
            List<Int32> channel2int = new List<Int32>();

            // PointsInAveragedData is passed as the starting table index. The returned index comes
            // from the hardware read.
            int currentadcindex = PointsInAveragedData;
            currentadcindex = ReadRawdata(channel1int, channel2int, currentadcindex);

            List<double> dchannel1 = channel1int.ConvertAll<double>(new Converter<int, double>(ConvertToDouble));
            List<double> dchannel2 = channel2int.ConvertAll<double>(new Converter<int, double>(ConvertToDouble));

            // Gain correction is sampled from each channel's own current settings, so X and Y may
            // use different gains.
            GainCorrectionFra2 gaincorrX = new GainCorrectionFra2();
            gaincorrX.Sample(this.ChannelX as ImpedanceChannelFra2);
            channel1.AddRange(gaincorrX.Values(dchannel1));

            GainCorrectionFra2 gaincorrY = new GainCorrectionFra2();
            gaincorrY.Sample(this.ChannelY as ImpedanceChannelFra2);
            channel2.AddRange(gaincorrY.Values(dchannel2));

            return currentadcindex;
        }

        /// <summary>
        /// Calls the adc-data routine which fills the adc rawdata (and resets overload1).
        /// After the call to AdcReadData, the rawdata can be accessed through the adcrawdata property.
        /// </summary>
        /// <returns>table index of lastconversion</returns>
        public int ReadVoltageData(List<double> channel1, List<double> channel2)
        {
            List<double> channel1double = new List<double>();
            List<double> channel2double = new List<double>();

            int dataPointsRead = ReadRawdata(channel1double, channel2double);

            // ReadRawdata has already applied gain correction, so the volt conversion works on
            // gain-corrected values.
            RawAdcToVoltFra2 Convf2v = new RawAdcToVoltFra2();
            Convf2v.OnSample(this, null);

            channel1.AddRange(Convf2v.Values(channel1double));
            channel2.AddRange(Convf2v.Values(channel2double));

            return dataPointsRead;
        }

        /// <summary>
        /// Converts a single value with type int to type double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private double ConvertToDouble(int value)
        {
            return Convert.ToDouble(value);
        }


        /// <summary>
        /// Time between each point in the raw adc data
        /// </summary>
        [Description("Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling.")]
        public double dTBasis
        {
            get;
            private set;
        }
    }
}

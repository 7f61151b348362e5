/*
 * Drives a sine-wave impedance measurement on top of EDSGS. The shared SinusCalculator holds
 * frequency, amplitude and time step, and every change to frequency or amplitude regenerates the
 * DAC samples and hands them with Tstep to ApplySignalCalculator. Amplitudes pass through the
 * DsgAmplitudeFunctions chain, forward from cell to generator on write and backward on read.
 * Timing and averaging values are computed on demand from the calculator and the base loop counts.
 * Start runs the base Execute, and CreateImpedanceSnapshotCalculator supplies the matching
 * ImpedanceCalculationDSGS, whose Sample reads this analyzer's DAC values and ADC buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Utils;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.FIA;
using static LanvaVan.Renteria.Fra2;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.DSGS;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class ImpedanceAnalyzerDSGS : EDSGS, ImpedanceAnalyzer
    {
        /// <summary>
        /// Both channels are set once in the constructor to ImpedanceChannelDSGS and their setters
        /// are private, so the casts in ChannelXTyped and ChannelYTyped succeed.
        /// </summary>
        private ImpedanceChannel _channelX;
        private ImpedanceChannel _channelY;

        /// <summary>
        /// Ordered conversions between cell and generator amplitude; the order matters because the
        /// forward pass applies them first to last and the reverse pass undoes them last to first.
        /// </summary>
        private List<IFunction<double, double>> _dsgAmplitudeFunctions = new List<IFunction<double, double>>();

        public ImpedanceAnalyzerDSGS(FunctionCallLayer fcl)
            : base(fcl)
        {
            // Starts with a default calculator; ApplyFIASettings later replaces the whole object
            // rather than changing its fields.
            SinusCalculator = new SinusCalculator();

            ChannelX = new ImpedanceChannelDSGS();
            ChannelY = new ImpedanceChannelDSGS();

         }

        internal SinusCalculator SinusCalculator {get;set;}

        public ImpedanceChannelDSGS ChannelXTyped
        {
            get{ return (ImpedanceChannelDSGS)ChannelX;}
        }

        public ImpedanceChannelDSGS ChannelYTyped
        {
            get{ return (ImpedanceChannelDSGS)ChannelY;}
        }

        public List<IFunction<double,double>> DsgAmplitudeFunctions
        {
            get {return _dsgAmplitudeFunctions; }
            set {_dsgAmplitudeFunctions = value; }
        }

        /// <summary>
        /// Feeds each function the previous result in list order, e.g. with [f, g] the result is
        /// g(f(x)); an empty list returns the input.
        /// </summary>
        private double Amplitude_CellToDSG(double cellAmplitude)
        {
            double amplitude = cellAmplitude;
            foreach(IFunction<double,double> function in DsgAmplitudeFunctions)
            {
                amplitude = function.Value(amplitude);
            }
            return amplitude;
        }

        /// <summary>
        /// Applies each Reverse in reversed list order, so it inverts Amplitude_CellToDSG. With an
        /// empty list both directions return the input unchanged.
        /// </summary>
        private double Amplitude_DSGToCell(double cellAmplitude)
        {
            double amplitude = cellAmplitude;
            for(int i = DsgAmplitudeFunctions.Count - 1; i >= 0; i--)
            {
                amplitude = DsgAmplitudeFunctions[i].Reverse(amplitude);
            }
            return amplitude;
        }

        #region Amplitude

        public double Amplitude
        {
            // Reads back the stored generator amplitude and converts it to the cell side, so a get
            // after a set returns the set value when each Reverse inverts its Value.
            get { return Amplitude_DSGToCell(SinusCalculator.Amplitude); }
            set
            {
                // Stores the generator-side amplitude, then regenerates and applies the DAC
                // samples so the output follows the new value at once.
                SinusCalculator.Amplitude = Amplitude_CellToDSG(value);
                ApplyInternalSignalCalculator();
            }
        }
        #endregion

        #region CustomFrequencyMultiplier1

        public int CustomFrequencyMultiplier1
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region CustomFrequencyMultiplier2

        public int CustomFrequencyMultiplier2
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Frequency

        public double Frequency
        {
            get { return SinusCalculator.Frequency; }
            set
            {
                // Frequency goes into the calculator unconverted, but it still regenerates and
                // applies the DAC samples.
                SinusCalculator.Frequency = value;
                ApplyInternalSignalCalculator();
            }
        }
        #endregion

        #region AcquisitionCycles

        public int AcquisitionCycles
        {
            // LoopCycles and StabCycles come from the base class, e.g. 10 and 2 give 8 acquired
            // cycles.
            get { return LoopCycles - StabCycles; }
        }
        #endregion

        #region AcquisitionTime

        public double AcquisitionTime
        {
            // Period times acquired cycles: Frequency 50 with 8 cycles gives 0.02 * 8 = 0.16; a
            // Frequency of 0 gives an infinite double instead of an exception.
            get { return (1.0 / this.Frequency) * AcquisitionCycles; }
        }
        #endregion

        #region ModulationTime

        public double ModulationTime
        {
            // Same as AcquisitionTime but over all LoopCycles, so with the numbers above 10 / 50 =
            // 0.2.
            get { return (1.0 / this.Frequency) * LoopCycles; }
        }
        #endregion

        #region ChannelX
        [System.ComponentModel.CategoryAttribute(" F.I.A. - output ")]
        public ImpedanceChannel ChannelX
        {
            get { return _channelX; }
            private set { _channelX = value; }
        }
        #endregion

        #region ChannelY
        [System.ComponentModel.CategoryAttribute(" F.I.A. - output ")]
        public ImpedanceChannel ChannelY
        {
            get { return _channelY; }
            private set { _channelY = value; }
        }
        #endregion

        #region WaveType

        public WaveType WaveType
        {
            get
            {
                return WaveType.Sine;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Coupling

        public InputCoupling Coupling
        {
            get
            {
                return InputCoupling.DC_Coupled;
            }
            set
            {
            }
        }
        #endregion

        #region LineFrequencyFilter

        public bool LineFrequencyFilter
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Dsg

        public bool Dsg
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region RunningState

        public RunningState RunningState
        {
            get { throw new NotSupportedException(); }
        }
        #endregion

        #region IsMeasuringBusy

        public bool IsMeasuringBusy
        {
            get { throw new NotSupportedException(); }
        }
        #endregion

        #region InputSelectionEx

        public InputSelection InputSelectionEx
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region CyclesInRawData

        public int CyclesInRawData
        {
            // Raw data spans every acquired cycle times the waves in one calculator cycle, e.g. 8
            // * 4 = 32.
            get { return AcquisitionCycles * SinusCalculator.NrOfWavesPerCycle; }
        }
        #endregion

        #region CyclesInAveragedData

        public int CyclesInAveragedData
        {
            get { return SinusCalculator.NrOfWavesPerCycle; }
        }
        #endregion

        #region PointsInAveragedData

        /// <summary>
        /// One averaged block is one calculator cycle: NrOfWavesPerCycle waves sampled in Npts
        /// points.
        /// </summary>
        public int PointsInAveragedData
        {
            get { return SinusCalculator.Npts; }
        }
        #endregion

        #region ApplyFIASettings


        public void ApplyFIASettings(FIASettings settings)
        {
            // Throws InvalidCastException for any settings type other than FIASettingsDSGS.
            ApplyFIASettings((FIASettingsDSGS)settings);
        }
        public void ApplyFIASettings(FIASettingsDSGS settings)
        {
            // The calculator must be in place before Amplitude is set, because the setter writes
            // into SinusCalculator and regenerates DAC samples from it.
            SinusCalculator = settings.SinusCalculator;
            // settings.Amplitude is treated as a cell-side value and replaces whatever amplitude
            // the incoming calculator carried.
            Amplitude = settings.Amplitude;
            ApplyInternalSignalCalculator();
        }

        private void ApplyInternalSignalCalculator()
        {
            // Rebuilt from the current calculator state on every call, so it has to run after any
            // change to frequency, amplitude or the calculator itself.
            List<short> dac = SinusCalculator.GetDacValues();
            ApplySignalCalculator(dac, SinusCalculator.Tstep);
        }

        #endregion

        #region ApplyModuleSpecificFIASettings

        public void ApplyModuleSpecificFIASettings(object settings)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region dTBasis
        public double dTBasis
        {
            // Scales Tstep by 1e-6, making it the reciprocal of CorrelationFrequency, e.g. Tstep
            // 20 gives 2.0e-5 here and 50000 there.
            get { return SinusCalculator.Tstep * 1.0e-6; }
        }
        #endregion

        #region FrequencyChanged

        public event ValueChangeEventHandler<double> FrequencyChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region AmplitudeChanged

        public event ValueChangeEventHandler<double> AmplitudeChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region DsgChanged

        public event ValueChangeEventHandler<bool> DsgChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region WaveTypeChanged

        public event ValueChangeEventHandler<WaveType> WaveTypeChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region InputSelectionExChanged

        public event ValueChangeEventHandler<InputSelection> InputSelectionExChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region FIASettingsApplied

        public event ValueEventHandler<FIASettings> FIASettingsApplied
        {
            add { }
            remove { }
        }
        #endregion

        #region ImpedanceSnapshotCalculated

        public event ValueEventHandler<ImpedanceCalculation> ImpedanceSnapshotCalculated
        {
            add { }
            remove { }
        }
        #endregion

        #region OnImpedanceSnapshotCalculated

        public void OnImpedanceSnapshotCalculated(ImpedanceCalculation isc)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region TimeElapsed

        public event ValueEventHandler<FIAElapsedTime> TimeElapsed
        {
            add { }
            remove { }
        }
        #endregion

        #region OnTimeElapsed

        public void OnTimeElapsed(FIAElapsedTime.TimeType type, double elapsed, double estimated)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ChannelsRenamed

        public event ValueEventHandler<FIASampler.FIAInputSelectionProperty> ChannelsRenamed
        {
            add { }
            remove { }
        }
        #endregion

        #region OnChannelsRenamed

        public void OnChannelsRenamed(FIASampler.FIAInputSelectionProperty properties)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Overload_Reset

        public void Overload_Reset()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Start

        public void Start()
        {
            // Delegates the run to the base Execute; set frequency, amplitude or settings first,
            // because those setters are what push the DAC samples.
            this.Execute();
        }
        #endregion

        #region Abort

        public void Abort()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Finished

        public void Finished()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Initialize

        public void Initialize()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region DetermineDsgAmplitudeTop

        public double DetermineDsgAmplitudeTop(double amplitude, WaveType wavetype, bool rms)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region CreateImpedanceSnapshotCalculator

        public ImpedanceCalculation CreateImpedanceSnapshotCalculator()
        {
            // Its X channel is computed from this analyzer's DAC values and its Y channel from the
            // ADC buffer.
            return new ImpedanceCalculationDSGS();
        }
        #endregion

        #region CreateImpedanceOffsetMeasurement

        public ImpedanceOffsetMeasurement CreateImpedanceOffsetMeasurement(Instrument instrument)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region BinFrequency

        public double BinFrequency(double fBasis)
        {
            // e.g. fBasis 100 with 4 waves per calculator cycle gives 25; zero waves gives an
            // infinite or NaN double rather than an exception.
            return (fBasis / Convert.ToDouble(CyclesInAveragedData));
        }
        #endregion

        #region AdcSamplingFrequency

        public double AdcSamplingFrequency
        {
            get {throw new NotSupportedException();}
        }
        #endregion

        #region CorrelationFrequency

        public double CorrelationFrequency
        {
            get
            {
                // Sample rate implied by the time step: Tstep 20 gives 1.0e6 / 20 = 50000, and
                // Tstep 0 yields infinity.
                return 1.0e6 / SinusCalculator.Tstep;
            }
        }
        #endregion

        #region MaxAppliedFrequency

        public double MaxAppliedFrequency(double baseFrequency, WaveType waveType)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}

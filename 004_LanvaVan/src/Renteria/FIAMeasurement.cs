/*
 * Runs a single-frequency impedance measurement as a sequencer command. It repeats acquisition
 * passes while it tunes channel gains, DC offset compensation, current range and excitation
 * amplitude. Settings and results live in CommandParameters13 under the ParameterNames keys, and
 * most properties are thin wrappers over those entries. OnPrepare must run before OnStart, because
 * it obtains the analyzer, offset measurement and sampler that OnStart and OnComplete use. The
 * Predicted* values and validity flags stay on the object, so each pass reads what the previous
 * pass wrote and a later run starts from earlier estimates. Serialization hooks fill in defaults
 * and upgrade older parameter sets, and static helpers choose integration cycle counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using static LanvaVan.Maths.Statistics;
using System.Threading;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Options;
using System.Runtime.Serialization;
using LanvaVan.Renteria.FIA.IA;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Serializable command. The hardware handles and the intermediate FFT lists are marked
    /// NonSerialized, so after deserialization they are null until OnPrepare and PrepareMeasurement
    /// assign them. The sampler, history, settings and auto-properties are saved with the object.
    /// Field initializers and constructors do not run during this kind of deserialization. That is
    /// why History and PredictedNoises are re-created on demand and why OnDeserializing supplies
    /// the control defaults.
    /// </summary>
    [Serializable()]
    public class FIAMeasurement : ExecCommandBase, IPrepareWithFcl, IOptionSupport, IResultInfoSupport
    {
        /// <summary>
        /// Contains the parameters names
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Keys used to store and look up entries in CommandParameters13. OnDeserialized finds
            /// saved parameters by these same strings, so changing a value here makes previously
            /// saved commands lose the matching entry or gain a duplicate. The Raw*, ChannelXDC and
            /// ChannelYDC keys are present in the collection only while the FIASampler setter has
            /// added them.
            /// </summary>
            public const string DsgFrequency = "DsgFrequency";
            public const string DsgAmplitude = "DsgAmplitude";
            public const string DsgWaveShape = "DsgWaveShape";
            public const string AmplitudeUnit = "AmplitudeUnit";
            public const string AmplitudeRms = "AmplitudeRms";
            public const string AutomaticAmplitudeCompensation = "AutomaticAmplitudeCompensation";
            public const string MeasurementCount = "MeasurementCount";
            public const string SteadyStateMaximumTime = "SteadyStateMaximumTime";
            public const string SteadyStateMinimumCycles = "SteadyStateMinimumCycles";
            public const string SteadyStateFraction = "SteadyStateFraction";
            public const string PredictedMeasuredValue = "PredictedMeasuredValue";
            public const string PredictedZ = "PredictedZ";
            public const string PredictedCurrent = "PredictedCurrent";
            public const string PredictedBncNoiseX = "PredictedBncNoiseX";
            public const string PredictedBncVoltageX = "PredictedBncVoltageX";
            public const string PredictedBncOffsetX = "PredictedBncOffsetX";
            public const string PredictedBiasedOffsetX = "PredictedBiasedOffsetX";
            public const string PredictedBncAmplitudeX = "PredictedBncAmplitudeX";
            public const string PredictedBncNoiseY = "PredictedBncNoiseY";
            public const string PredictedBncVoltageY = "PredictedBncVoltageY";
            public const string PredictedBncOffsetY = "PredictedBncOffsetY";
            public const string PredictedBiasedOffsetY = "PredictedBiasedOffsetY";
            public const string PredictedBncAmplitudeY = "PredictedBncAmplitudeY";
            public const string GainX = "GainX";
            public const string GainY = "GainY";
            public const string AutomaticGainingX = "AutomaticGainingX";
            public const string AutomaticGainingY = "AutomaticGainingY";
            public const string AutomaticOffsetCompensationX = "AutomaticOffsetCompensationX";
            public const string AutomaticOffsetCompensationY = "AutomaticOffsetCompensationY";
            public const string RawTime = "RawTime";
            public const string RawADCResolutionX = "RawADCResolutionX";
            public const string RawADCResolutionY = "RawADCResolutionY";
            public const string RawChannelX = "RawChannelX";
            public const string RawChannelY = "RawChannelY";
            public const string RawFrequencies = "RawFrequencies";
            public const string RawFFTX = "RawFFTX";
            public const string RawFFTY = "RawFFTY";
            public const string CurrentRangeError = "CurrentRangeError";
            public const string Time = "Time";
            public const string Frequency = "Frequency";
            public const string Transfer = "Transfer";
            public const string H_Real = "H_Real";
            public const string H_Imaginary = "H_Imaginary";
            public const string H_Argument = "H_Argument";
            public const string H_Modulus = "H_Modulus";
            public const string H_Phase = "H_Phase";
            public const string ChannelXDC = "ChannelXDC";
            public const string ChannelYDC = "ChannelYDC";
            /// <summary>
            /// The Smpl_ constants hold values without the prefix. The collection key is therefore,
            /// for example, IntegrationTime, while the constant and its wrapping property are
            /// called Smpl_IntegrationTime. Code that looks an entry up by a literal string must
            /// use the value, not the constant name.
            /// </summary>
            public const string Smpl_IntegrationTime = "IntegrationTime";
            public const string Smpl_IntegrationCycles = "IntegrationCycles";
            public const string Smpl_PointsInAveragedData = "PointsInAveragedData";
            public const string Smpl_CyclesInAveragedData = "CyclesInAveragedData";
            public const string Smpl_AddsPerPoint = "AddsPerPoint";
            public const string Smpl_LineFrequencyLowerThreshold = "LineFrequencyLowerThreshold";
            public const string Smpl_LineFrequencyUpperThreshold = "LineFrequencyUpperThreshold";
            /// <summary>
            /// The Control_ keys name per-pass diagnostic lists. OnStart replaces each one with an
            /// empty list when a run starts and appends one value per loop pass, so entry n of
            /// every list describes pass n.
            /// </summary>
            public const string Control_Index = "Control_Index";
            public const string Control_CurrentRange = "Control_CurrentRange";
            public const string Control_CurrentRangeError = "Control_CurrentRangeError";
            public const string Control_AmplitudeMV = "Control_AmplitudeMV";
            public const string Control_AmplitudePV = "Control_AmplitudePV";
            public const string Control_AmplitudeMVY = "Control_AmplitudeMVY";
            public const string Control_OverloadX = "Control_OverloadX";
            public const string Control_ResolutionX = "Control_ResolutionX";
            public const string Control_OffsetX = "Control_OffsetX";
            public const string Control_VoltageX = "Control_VoltageX";
            public const string Control_NoiseX = "Control_NoiseX";
            public const string Control_OverloadY = "Control_OverloadY";
            public const string Control_OffsetY = "Control_OffsetY";
            public const string Control_VoltageY = "Control_VoltageY";
            public const string Control_NoiseY = "Control_NoiseY";
            public const string Control_ResolutionY = "Control_ResolutionY";
        }

        /// <summary>
        /// Runtime handles. _fcl comes from the constructor or SetFcl. The analyzer, sampler and
        /// offset measurement are set in OnPrepare. The snapshot calculator is created in
        /// PrepareMeasurement and set back to null at the end of OnStart.
        /// </summary>
        [NonSerialized]
        ImpedanceAnalyzer _ia;
        [NonSerialized]
        FunctionCallLayer _fcl;
        [NonSerialized]
        HEISampler _sampler;
        [NonSerialized]
        ImpedanceCalculation _impedanceSnapshotCalculator;
        [NonSerialized]
        ImpedanceOffsetMeasurement _impedanceOffsetMeasurement;
        /// <summary>
        /// Serialized, unlike the hardware handles. Assign it through the FIASampler property so
        /// that the dynamic signal parameters stay in step with its sampling flags.
        /// </summary>
        FIASampler _FIASampler;

        /// <summary>
        /// This initializer runs only for newly constructed objects. After deserialization the
        /// field may be null, which the History getter handles.
        /// </summary>
        List<FIAHistoryElement> _history = new List<FIAHistoryElement>();

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Other; }
        }

        /// <summary>
        /// Assigned in OnPrepare by casting the Fra module's embedded object.
        /// RenameChannelParameters checks it for null because relabeling can happen before any
        /// prepare.
        /// </summary>
        protected ImpedanceAnalyzer ImpedanceAnalyzer
        {
            get { return _ia; }
            set { _ia = value; }
        }
        FunctionCallLayer FCL
        {
            get { return _fcl; }
            set { _fcl = value; }
        }
        HEISampler Sampler
        {
            get { return _sampler; }
            set { _sampler = value; }
        }
        ImpedanceCalculation ImpedanceSnapshotCalculator
        {
            get { return _impedanceSnapshotCalculator; }
            set { _impedanceSnapshotCalculator = value; }
        }
        ImpedanceOffsetMeasurement ImpedanceOffsetMeasurement
        {
            get { return _impedanceOffsetMeasurement; }
            set { _impedanceOffsetMeasurement = value; }
        }

        /// <summary>
        /// Assigned by PrepareMeasurement on each run from the module's own settings object.
        /// OnStart reads AcquisitionTime and dTBasis from it, so those values are meaningful only
        /// after PrepareMeasurement.
        /// </summary>
        [Editor(typeof(QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIASettings FIASettings { get; set; }

        /// <summary>
        /// Preview of the sampling settings a FRA2 module would get. Each read builds a fresh
        /// settings object, uses DsgFrequency as the maximum frequency and treats the signal as
        /// periodic against 50 Hz. Nothing is stored.
        /// </summary>
        [Editor(typeof(QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIASettings FIASettingsIndicationFRA2
        {
            get
            {
                return FIASettingsCalculate(new FIASettingsFra2(), DsgFrequency, true, 50);
            }
        }

        /// <summary>
        /// Same preview for the IA settings type. Like the other indication properties it passes a
        /// fixed 50 Hz, whereas PrepareMeasurement picks 50 or 60 from the instrument's
        /// LineFrequency.
        /// </summary>
        [Editor(typeof(QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIASettings FIASettingsIndicationFRA32M
        {
            get
            {
                return FIASettingsCalculate(new FIASettingsIA(), DsgFrequency, true, 50);
            }
        }

        [Editor(typeof(QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIASettings FIASettingsIndicationFRASimulator
        {
            get
            {
                return FIASettingsCalculate(new FIA.Simulator.FIASettingsSimulator(), DsgFrequency, true, 50);
            }
        }

        /// <summary>
        /// Fills a module-specific settings object from the Smpl_ parameters and returns the object
        /// that CalculateSettings hands back; callers must use that returned object, not the
        /// argument. maximumfrequency sets how many applied cycles fit into one averaged block.
        /// periodic together with periodicFrequency lets the cycle count align with the beat
        /// against the line frequency. Example with the IntegrationTime method, DsgFrequency 128,
        /// maximumfrequency 128, CyclesInAveragedData 128 and IntegrationTime 1.0 s:
        /// cyclesInAverage = 128 and integration cycles = floor(1.0 × 128) = 128. 128 Hz lies
        /// outside the default 30–70 Hz window around 50 Hz, so no periodic adjustment follows.
        /// </summary>
        internal FIASettings FIASettingsCalculate(FIASettings settings, double maximumfrequency, bool periodic, double periodicFrequency)
        {
            if (Smpl_CalculationMethod == CalculationMethod.IntegrationTime)
            {
                int cyclesInAverage = DetermineCyclesInAverage(DsgFrequency, maximumfrequency, Smpl_CyclesInAveragedData);
                int integrationCycles = DetermineCyclesOfAppliedFrequency(DsgFrequency, cyclesInAverage, Smpl_IntegrationCycles, Smpl_IntegrationTime);

                // The periodic adjustment applies only when the applied frequency lies between
                // periodicFrequency − LowerThreshold and periodicFrequency + UpperThreshold, both
                // ends inclusive. Inside that window the cycle count is replaced so that
                // acquisition spans whole periods of the beat between the applied and the line
                // frequency. Example: 48.5 Hz against 50 Hz with 1.0 s gives a 0.667 s beat, 32
                // cycles and about 1.03 % error.
                if (periodic && DsgFrequency >= periodicFrequency - Smpl_LineFrequencyLowerThreshold && DsgFrequency <= periodicFrequency + Smpl_LineFrequencyUpperThreshold)
                {
                    // DetermineAquisitionTimePeriodic throws DivideByZeroException when the
                    // applied frequency equals periodicFrequency. The empty catch then keeps the
                    // non-periodic cycle count and leaves PeriodicErrorAccumelation unset.
                    try
                    {
                        double error = 0;
                        integrationCycles = DetermineCyclesOfAppliedFrequencyPeriodic(DsgFrequency, periodicFrequency, cyclesInAverage, Smpl_IntegrationCycles, Smpl_IntegrationTime, out error);
                        settings.PeriodicErrorAccumelation = error;
                    }
                    catch (DivideByZeroException)
                    {

                    }
                }

                // The user's IntegrationTime and IntegrationCycles are written back after the
                // calculation. The settings therefore record the requested values, not the derived
                // cycle count that was passed in.
                settings = settings.CalculateSettings(DsgFrequency, integrationCycles, cyclesInAverage, Smpl_PointsInAveragedData);
                settings.IntegrationTime = Smpl_IntegrationTime;
                settings.IntegrationCycles = Smpl_IntegrationCycles;
            }
            else
            {
                // With CalculationMethod.None the user's cycle, averaging and point counts, plus
                // AddsPerPoint, go through unchanged. IntegrationTime is recorded as 0 because no
                // time limit was involved.
                settings = settings.CalculateSettings(DsgFrequency, Smpl_IntegrationCycles, Smpl_CyclesInAveragedData, Smpl_PointsInAveragedData, Smpl_AddsPerPoint);
                settings.IntegrationTime = 0;
                settings.IntegrationCycles = Smpl_IntegrationCycles;
            }

            return settings;
        }

        /// <summary>
        /// Per-pass records of one run. PrepareMeasurement clears the list and OnStart appends one
        /// element per loop pass. Its count drives MeasurementCount and the pass limit.
        /// </summary>
        [Editor(typeof(GenericListEditor<FIAHistoryElement>), typeof(System.Drawing.Design.UITypeEditor))]
        public List<FIAHistoryElement> History
        {
            get
            {
                // Re-creates the list when deserialization left the field null, so the getter
                // never returns null.
                if (_history == null)
                {
                    _history = new List<FIAHistoryElement>();
                }
                return _history;
            }
            set
            {
                _history = value;
            }
        }

        /// <summary>
        /// The input selection is stored on FIASampler, not on this object. The setter relabels the
        /// channel parameters only when the value actually changes, and PrepareMeasurement later
        /// pushes the value to the analyzer.
        /// </summary>
        public InputSelection InputSelectionEx
        {
            get
            {
                return FIASampler.InputSelection;
            }
            set
            {
                if (FIASampler.InputSelection != value)
                {
                    FIASampler.InputSelection = value;
                    RenameChannelParameters(value);
                }
            }
        }

        /// <summary>
        /// Pass-through to FIABandwidthSelector, so the selector must already be assigned.
        /// </summary>
        public Bandwidth LowestBandwidth
        {
            get { return FIABandwidthSelector.LowestBandwidth; }
            set { FIABandwidthSelector.LowestBandwidth = value; }
        }

        #region Settings
        /// <summary>
        /// Plain property, not stored in CommandParameters13. The constructor sets IntegrationTime;
        /// any other value sends FIASettingsCalculate down its direct-settings branch.
        /// </summary>
        public CalculationMethod Smpl_CalculationMethod { get; set; }

        #region CommandParameters

        /// <summary>
        /// Applied frequency in Hz. Like every wrapper in this region, it reads and writes the
        /// collection entry under its key, so that entry must exist. A value of zero or less makes
        /// GetEstimatedDuration return only the base duration.
        /// </summary>
        public double DsgFrequency
        {
            get
            {
                return CommandParameters13[ParameterNames.DsgFrequency].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.DsgFrequency].Value = value;
            }
        }

        /// <summary>
        /// Requested amplitude. DetermineDsgAmplitudeTop combines it with the wave type and
        /// AmplitudeRms to produce dsgamplitudetop, the target that amplitude control compares
        /// measurements against.
        /// </summary>
        public double DsgAmplitude
        {
            get
            {
                return CommandParameters13[ParameterNames.DsgAmplitude].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.DsgAmplitude].Value = value;
            }
        }

        /// <summary>
        /// Cast directly from the stored object, so the entry must hold a Fra2.WaveType. Other code
        /// passes it through hia.GetWaveType, which decides the wave actually applied at a
        /// frequency.
        /// </summary>
        public Fra2.WaveType DsgWaveShape
        {
            get
            {
                return (Fra2.WaveType)CommandParameters13[ParameterNames.DsgWaveShape].Value;
            }
            set
            {
                CommandParameters13[ParameterNames.DsgWaveShape].Value = value;
            }
        }

        /// <summary>
        /// Overwritten by RenameChannelParameters from the input selection's DsgAmplitudeUnit, so a
        /// value set here lasts only until the next relabel.
        /// </summary>
        public string AmplitudeUnit
        {
            get
            {
                return CommandParameters13[ParameterNames.AmplitudeUnit].ValueAsString;
            }
            set
            {
                CommandParameters13[ParameterNames.AmplitudeUnit].Value = value;
            }
        }

        /// <summary>
        /// Defaults to true in the constructor. OnDeserialized adds the entry with false for saved
        /// commands that lack it.
        /// </summary>
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool AmplitudeRms
        {
            get
            {
                return CommandParameters13[ParameterNames.AmplitudeRms].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.AmplitudeRms].Value = value;
            }
        }

        /// <summary>
        /// Plain property, set to true in the constructor. In OnStart it gates all amplitude
        /// compensation, together with the maximum applied frequency exceeding
        /// AmplitudeControlFrequency.
        /// </summary>
        [Category("Control")]
        public bool AutomaticAmplitudeCompensation { get; set; }

        /// <summary>
        /// Written after every pass as History.Count, so it ends up as the number of passes run,
        /// which is at most MaximumRemeasurements.
        /// </summary>
        public int MeasurementCount
        {
            get
            {
                return CommandParameters13[ParameterNames.MeasurementCount].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.MeasurementCount].Value = value;
            }
        }

        public int MeasurementBestcase { get; set; }

        /// <summary>
        /// Upper bound in seconds on acquisition. FIASettingsCalculate uses it to derive the cycle
        /// count, and the best-case duration estimate uses it as one term.
        /// </summary>
        public double Smpl_IntegrationTime
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_IntegrationTime].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_IntegrationTime].Value = value;
            }
        }

        /// <summary>
        /// Minimum number of cycles of the applied frequency. Both cycle helpers raise any smaller
        /// result to this value.
        /// </summary>
        public int Smpl_IntegrationCycles
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_IntegrationCycles].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_IntegrationCycles].Value = value;
            }
        }

        /// <summary>
        /// Number of applied cycles in one averaged block at the highest applied frequency.
        /// DetermineCyclesInAverage scales it down when the maximum frequency exceeds DsgFrequency.
        /// </summary>
        public int Smpl_CyclesInAveragedData
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_CyclesInAveragedData].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_CyclesInAveragedData].Value = value;
            }
        }

        public int Smpl_PointsInAveragedData
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_PointsInAveragedData].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_PointsInAveragedData].Value = value;
            }
        }

        /// <summary>
        /// Used only by the CalculationMethod.None branch of FIASettingsCalculate.
        /// </summary>
        public int Smpl_AddsPerPoint
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_AddsPerPoint].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_AddsPerPoint].Value = value;
            }
        }

        /// <summary>
        /// Width in Hz of the window below the line frequency in which periodic cycle alignment is
        /// attempted; the upper threshold sets the width above it. The defaults of 20 give 30–70 Hz
        /// at 50 Hz and 40–80 Hz at 60 Hz.
        /// </summary>
        public double Smpl_LineFrequencyLowerThreshold
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_LineFrequencyLowerThreshold].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_LineFrequencyLowerThreshold].Value = value;
            }
        }

        public double Smpl_LineFrequencyUpperThreshold
        {
            get
            {
                return CommandParameters13[ParameterNames.Smpl_LineFrequencyUpperThreshold].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.Smpl_LineFrequencyUpperThreshold].Value = value;
            }
        }

        /// <summary>
        /// The steady-state parameters feed DetermineSteadyStateTime. It uses
        /// SteadyStateMinimumCycles periods capped at SteadyStateMaximumTime, or
        /// SteadyStateFraction divided by the frequency if that is longer.
        /// </summary>
        public double SteadyStateMaximumTime
        {
            get
            {
                return CommandParameters13[ParameterNames.SteadyStateMaximumTime].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.SteadyStateMaximumTime].Value = value;
            }
        }

        public int SteadyStateMinimumCycles
        {
            get
            {
                return CommandParameters13[ParameterNames.SteadyStateMinimumCycles].ValueAsInt;
            }
            set
            {
                CommandParameters13[ParameterNames.SteadyStateMinimumCycles].Value = value;
            }
        }

        public double SteadyStateFraction
        {
            get
            {
                return CommandParameters13[ParameterNames.SteadyStateFraction].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.SteadyStateFraction].Value = value;
            }
        }

        /// <summary>
        /// The Predicted* entries are InOut parameters. Each pass writes them from its measured
        /// snapshot and the next pass reads them to choose current range, amplitude and gains. They
        /// persist between runs and across serialization, so a new run starts from the previous
        /// estimates.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedMeasuredValue
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedMeasuredValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedMeasuredValue].Value = value;
            }
        }

        /// <summary>
        /// Measured transfer values from the last pass, one per calculated frequency. Element 0
        /// feeds current-range prediction, and every element feeds the amplitude rescaling on a
        /// range switch.
        /// </summary>
        [Category("Control intermediates")]
        public List<Complex> PredictedZ
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedZ].Value as List<Complex>;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedZ].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedCurrent
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedCurrent].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedCurrent].Value = value;
            }
        }

        /// <summary>
        /// Estimated noise on channel X: the largest AC excursion minus the predicted voltage and
        /// offset, floored at zero. Example: an excursion of 1.2 with voltage 0.8 and offset 0.1
        /// gives 0.3.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedBncNoiseX
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncNoiseX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncNoiseX].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedBncNoiseY
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncNoiseY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncNoiseY].Value = value;
            }
        }

        /// <summary>
        /// Modulus of the biased X spectrum at the bin of interest. OnStart scales it by the
        /// amplitude change ratio before it predicts gains.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedBncVoltageX
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncVoltageX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncVoltageX].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedBncVoltageY
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncVoltageY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncVoltageY].Value = value;
            }
        }

        /// <summary>
        /// Absolute mean of the biased X range. It is one of the three terms summed for gain
        /// prediction, together with voltage and noise.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedBncOffsetX
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncOffsetX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncOffsetX].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedBncOffsetY
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncOffsetY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncOffsetY].Value = value;
            }
        }

        /// <summary>
        /// Modulus of the BNC voltage spectrum at the bin of interest, passed to the full
        /// current-range prediction.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedBncAmplitudeX
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncAmplitudeX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncAmplitudeX].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedBncAmplitudeY
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBncAmplitudeY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBncAmplitudeY].Value = value;
            }
        }

        /// <summary>
        /// Manual gain, used only when AutomaticGainingX is false. The gain actually applied on
        /// each pass is recorded in the history element instead.
        /// </summary>
        [Category("Control")]
        public double GainX
        {
            get
            {
                return CommandParameters13[ParameterNames.GainX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.GainX].Value = value;
            }
        }

        [Category("Control")]
        public double GainY
        {
            get
            {
                return CommandParameters13[ParameterNames.GainY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.GainY].Value = value;
            }
        }

        /// <summary>
        /// Stored as a boolean. The constructor first adds the entry with an AutomaticGainingMethod
        /// value and then overwrites it through this setter. OnDeserialized converts enum values
        /// found in older saves, and the getter reads ValueAsBoolean.
        /// </summary>
        [Category("Control")]
        public bool AutomaticGainingX
        {
            get
            {
                return CommandParameters13[ParameterNames.AutomaticGainingX].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.AutomaticGainingX].Value = value;
            }
        }

        /// <summary>
        /// When true, a pass whose X resolution stays below MinimumResolutionX while the gain can
        /// still rise triggers another pass at a higher gain.
        /// </summary>
        [Category("Control")]
        public bool AutomaticGainingXInteractive { get; set; }

        /// <summary>
        /// Resolution percentage below which X counts as underused. It also sets the gain target
        /// (100 + MinimumResolutionX) / 2, which is 66 for the default of 32.
        /// </summary>
        [Category("Control")]
        public double MinimumResolutionX { get; set; }

        [Category("Control")]
        public bool AutomaticGainingY
        {
            get
            {
                return CommandParameters13[ParameterNames.AutomaticGainingY].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.AutomaticGainingY].Value = value;
            }
        }

        [Category("Control")]
        public bool AutomaticGainingYInteractive { get; set; }

        [Category("Control")]
        public double MinimumResolutionY { get; set; }

        /// <summary>
        /// Mean of the X BNC voltage range from the last pass. Under DC coupling with offset
        /// compensation, its negative becomes the channel's DCBiasOffset on the next pass.
        /// </summary>
        [Category("Control intermediates")]
        public double PredictedBiasedOffsetX
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBiasedOffsetX].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBiasedOffsetX].Value = value;
            }
        }

        [Category("Control intermediates")]
        public double PredictedBiasedOffsetY
        {
            get
            {
                return CommandParameters13[ParameterNames.PredictedBiasedOffsetY].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.PredictedBiasedOffsetY].Value = value;
            }
        }

        /// <summary>
        /// Enables DC bias compensation on X. It takes effect only under DC coupling, which
        /// PrepareMeasurement selects for frequencies of 25 Hz or less.
        /// </summary>
        [Category("Control")]
        public bool AutomaticOffsetCompensationX
        {
            get
            {
                return CommandParameters13[ParameterNames.AutomaticOffsetCompensationX].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.AutomaticOffsetCompensationX].Value = value;
            }
        }

        [Category("Control")]
        public bool AutomaticOffsetCompensationY
        {
            get
            {
                return CommandParameters13[ParameterNames.AutomaticOffsetCompensationY].ValueAsBoolean;
            }
            set
            {
                CommandParameters13[ParameterNames.AutomaticOffsetCompensationY].Value = value;
            }
        }

        /// <summary>
        /// Chooses the instrument bandwidth from a frequency in PrepareMeasurement and holds
        /// LowestBandwidth.
        /// </summary>
        [Editor(typeof(QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIABandwidthSelector FIABandwidthSelector { get; set; }

        [Editor(typeof(FIASamplerEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FIASampler FIASampler
        {
            get { return _FIASampler; }
            set
            {
                // Replacing the sampler rebuilds the dynamic signal parameters to match its
                // sampling flags. Matching entries owned by this command are taken out of the
                // collection. Each signal the new sampler requests then either reuses the removed
                // entry of the same name, keeping its object and value, or gets a new empty one. A
                // null sampler leaves none of these signals.
                List<string> SignalParameters = new List<string>()
                {
                    ParameterNames.RawTime, 
                    ParameterNames.RawADCResolutionX, 
                    ParameterNames.RawADCResolutionY, 
                    ParameterNames.RawChannelX, 
                    ParameterNames.RawChannelY,
                    ParameterNames.ChannelXDC,
                    ParameterNames.ChannelYDC,
                    ParameterNames.RawFrequencies, 
                    ParameterNames.RawFFTX, 
                    ParameterNames.RawFFTY 
                };

                // Removals are collected first and applied afterwards because the collection must
                // not change while it is being enumerated.
                CommandParameters13 tobedeleted = new CommandParameters13();
                foreach (var param in this.CommandParameters13)
                {
                    // Only entries parented to this command, flagged Dynamic and named in
                    // SignalParameters are removed, so fixed outputs such as Time or Frequency
                    // survive.
                    if (param.Parent.Equals(this) && (param.ParameterType & ParameterType.Dynamic) == ParameterType.Dynamic && SignalParameters.Contains(param.Name))
                    {
                        tobedeleted.Add(param);
                    }
                }

                foreach (var param in tobedeleted)
                {
                    this.CommandParameters13.Remove(param);
                }

                _FIASampler = value;

                if (FIASampler != null)
                {
                    // The dynamic parameters
                    CommandParameters13 dynamicP = new CommandParameters13();
                    // RawTime is shared by both channels and is added once if either time-domain
                    // flag is set.
                    if (FIASampler.SampleTimeDomainX || FIASampler.SampleTimeDomainY)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawTime))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawTime]);
                        }
                        else
                        {
                            // New entries are Out signals flagged Dynamic, which is what lets the
                            // next sampler change find and remove them again.
                            dynamicP.Add(new CommandParameter(ParameterNames.RawTime, ParameterNames.RawTime, new ParameterObject(new List<double>()), IParameterDirection.Out, "s", ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleTimeDomainX)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawChannelX))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawChannelX]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawChannelX, ParameterNames.RawChannelX, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleTimeDomainX)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawADCResolutionX))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawADCResolutionX]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawADCResolutionX, ParameterNames.RawADCResolutionX, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleTimeDomainY)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawChannelY))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawChannelY]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawChannelY, ParameterNames.RawChannelY, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleTimeDomainY)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawADCResolutionY))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawADCResolutionY]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawADCResolutionY, ParameterNames.RawADCResolutionY, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    // RawFrequencies is likewise shared by both frequency-domain channels.
                    if (FIASampler.SampleFrequencyDomainX || FIASampler.SampleFrequencyDomainY)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawFrequencies))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawFrequencies]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawFrequencies, ParameterNames.RawFrequencies, new ParameterObject(new List<double>()), IParameterDirection.Out, "Hz", ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleFrequencyDomainX)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawFFTX))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawFFTX]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawFFTX, ParameterNames.RawFFTX, new ParameterObject(new List<Maths.Complex>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    if (FIASampler.SampleFrequencyDomainY)
                    {
                        if (tobedeleted.Contains(ParameterNames.RawFFTY))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.RawFFTY]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.RawFFTY, ParameterNames.RawFFTY, new ParameterObject(new List<Maths.Complex>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    // SampleDC adds both DC channels together; there is no separate DC switch per
                    // channel.
                    if (FIASampler.SampleDC)
                    {
                        if (tobedeleted.Contains(ParameterNames.ChannelXDC))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.ChannelXDC]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.ChannelXDC, ParameterNames.ChannelXDC, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }

                        if (tobedeleted.Contains(ParameterNames.ChannelYDC))
                        {
                            dynamicP.Add(tobedeleted[ParameterNames.ChannelYDC]);
                        }
                        else
                        {
                            dynamicP.Add(new CommandParameter(ParameterNames.ChannelYDC, ParameterNames.ChannelYDC, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Dynamic | ParameterType.Signal));
                        }
                    }

                    // Parents are set before the entries join the collection, so the ownership
                    // check above recognizes them on the next change.
                    dynamicP.SetParent(this);
                    CommandParameters13.AddRange(dynamicP);
                }

                // Relabels even when no signals were added, because the H_* texts and
                // AmplitudeUnit also depend on the input selection. This reads FIASampler through
                // InputSelectionEx.
                RenameChannelParameters(InputSelectionEx);
            }
        }

        /// <summary>
        /// Gets or sets the raw time
        /// </summary>
        public List<double> RawTime
        {
            get
            {
                // Like the other Raw* accessors, this reads an entry that exists only while the
                // sampler flag that created it is set. ClearTimeData and the result storage in
                // OnStart therefore check the same flags before they touch these lists.
                return CommandParameters13[ParameterNames.RawTime].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawTime].Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the raw ADC resolution
        /// </summary>
        public List<double> RawADCResolutionX
        {
            get
            {
                return CommandParameters13[ParameterNames.RawADCResolutionX].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawADCResolutionX].Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw ADC resolution
        /// </summary>
        public List<double> RawADCResolutionY
        {
            get
            {
                return CommandParameters13[ParameterNames.RawADCResolutionY].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawADCResolutionY].Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw channels
        /// </summary>
        public List<double> RawChannelX
        {
            get
            {
                return CommandParameters13[ParameterNames.RawChannelX].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawChannelX].Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the raw channels
        /// </summary>
        public List<double> RawChannelY
        {
            get
            {
                return CommandParameters13[ParameterNames.RawChannelY].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawChannelY].Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw frequencies
        /// </summary>
        public List<double> RawFrequencies
        {
            get
            {
                return CommandParameters13[ParameterNames.RawFrequencies].Value as List<double>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawFrequencies].Value = value;
            }
        }

        /// <summary>
        /// The RawIntermediate* lists are handed to the snapshot calculator in PrepareMeasurement,
        /// and the calculator fills them on each pass. OnStart reads them and empties them at the
        /// end of every pass. They exist only after PrepareMeasurement.
        /// </summary>
        private List<double> RawIntermediateChannelX
        {
            get { return _rawIntermediateChannelX; }
            set { _rawIntermediateChannelX = value; }
        }
        private List<ComplexFreq> RawIntermediateBiasedFFTX
        {
            get { return _rawIntermediateBiasedFFTX; }
            set { _rawIntermediateBiasedFFTX = value; }
        }
        private List<ComplexFreq> RawIntermediateBncVoltageFFTX
        {
            get { return _rawIntermediateBncVoltageFFTX; }
            set { _rawIntermediateBncVoltageFFTX = value; }
        }

        private List<ComplexFreq> RawIntermediateFFTX
        {
            get { return _rawIntermediateFFTX; }
            set { _rawIntermediateFFTX = value; }
        }
        /// <summary>
        /// Gets or sets the raw FFT
        /// </summary>
        public List<Complex> RawFFTX
        {
            get
            {
                return CommandParameters13[ParameterNames.RawFFTX].Value as List<Complex>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawFFTX].Value = value;
            }
        }

        private List<double> RawIntermediateChannelY
        {
            get { return _rawIntermediateChannelY; }
            set { _rawIntermediateChannelY = value; }
        }

        private List<ComplexFreq> RawIntermediateBiasedFFTY
        {
            get { return _rawIntermediateBiasedFFTY; }
            set { _rawIntermediateBiasedFFTY = value; }
        }
        private List<ComplexFreq> RawIntermediateBncVoltageFFTY
        {
            get { return _rawIntermediateBncVoltageFFTY; }
            set { _rawIntermediateBncVoltageFFTY = value; }
        }


        private List<ComplexFreq> RawIntermediateFFTY
        {
            get { return _rawIntermediateFFTY; }
            set { _rawIntermediateFFTY = value; }
        }
        /// <summary>
        /// Gets or sets the raw FFT
        /// </summary>
        public List<Complex> RawFFTY
        {
            get
            {
                return CommandParameters13[ParameterNames.RawFFTY].Value as List<Complex>;
            }
            set
            {
                CommandParameters13[ParameterNames.RawFFTY].Value = value;
            }
        }

        /// <summary>
        /// Backing fields for the intermediate lists. They are NonSerialized, so they are null
        /// after deserialization until the next PrepareMeasurement.
        /// </summary>
        [NonSerialized]
        List<double> _rawIntermediateChannelX;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateBiasedFFTX;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateBncVoltageFFTX;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateFFTX;
        [NonSerialized]
        List<double> _rawIntermediateChannelY;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateBiasedFFTY;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateBncVoltageFFTY;
        [NonSerialized]
        List<ComplexFreq> _rawIntermediateFFTY;

        /// <summary>
        /// Current-range error of the stored result, with unit %. A value of 1.0 or more adds an
        /// error entry to ResultInfo at the end of OnStart.
        /// </summary>
        public double CurrentRangeError
        {
            get
            {
                return CommandParameters13[ParameterNames.CurrentRangeError].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.CurrentRangeError].Value = value;
            }
        }

        /// <summary>
        /// The fixed outputs Time, Frequency, Transfer and the H_* lists are refilled only when a
        /// pass's data is stored. Time, the H_* lists and the DC lists get one entry per transfer
        /// value.
        /// </summary>
        public List<double> Time
        {
            get { return CommandParameters13[ParameterNames.Time].Value as List<double>; }
            set { CommandParameters13[ParameterNames.Time].Value = value; }
        }

        public List<double> Frequency
        {
            get { return CommandParameters13[ParameterNames.Frequency].Value as List<double>; }
            set { CommandParameters13[ParameterNames.Frequency].Value = value; }
        }

        public List<Complex> Transfer
        {
            get { return CommandParameters13[ParameterNames.Transfer].Value as List<Complex>; }
            set { CommandParameters13[ParameterNames.Transfer].Value = value; }
        }

        public List<double> H_Real
        {
            get { return CommandParameters13[ParameterNames.H_Real].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Real].Value = value; }
        }

        public List<double> H_Imaginary
        {
            get { return CommandParameters13[ParameterNames.H_Imaginary].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Imaginary].Value = value; }
        }

        public List<double> H_Modulus
        {
            get { return CommandParameters13[ParameterNames.H_Modulus].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Modulus].Value = value; }
        }

        public List<double> H_Argument
        {
            get { return CommandParameters13[ParameterNames.H_Argument].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Argument].Value = value; }
        }

        public List<double> H_Phase
        {
            get { return CommandParameters13[ParameterNames.H_Phase].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Phase].Value = value; }
        }

        public List<double> ChannelXDC
        {
            get { return CommandParameters13[ParameterNames.ChannelXDC].Value as List<double>; }
            set { CommandParameters13[ParameterNames.ChannelXDC].Value = value; }
        }

        public List<double> ChannelYDC
        {
            get { return CommandParameters13[ParameterNames.ChannelYDC].Value as List<double>; }
            set { CommandParameters13[ParameterNames.ChannelYDC].Value = value; }
        }

        /// <summary>
        /// The control settings below are plain serialized properties, not collection entries.
        /// OnDeserializing assigns their defaults before saved fields are restored.
        /// </summary>
        [Category("Control")]
        public bool AmplitudeControlInteractive { get; set; }

        /// <summary>
        /// Percentage used in two places. A change in the amplitude ratio beyond it resets both
        /// gains, and a measured value further than this from the target asks for an amplitude
        /// remeasure. Example: 5 with a target of 0.01 accepts values from 0.0095 to 0.0105.
        /// </summary>
        [Category("Control")]
        public double AmplitudeThresholdPercent { get; set; }

        /// <summary>
        /// Threshold in Hz, compared with the maximum applied frequency. Above it, amplitude
        /// compensation and the CBA ULB/AC_SP_SEL switching apply. Default 1 kHz.
        /// </summary>
        [Category("Control")]
        public double AmplitudeControlFrequency { get; set; }

        /// <summary>
        /// Resolution percentage at or above which a pass on X counts as overloaded. With the
        /// default of 100, the channel must reach its full span.
        /// </summary>
        [Category("Control")]
        public double OverloadLevelX { get; set; }

        [Category("Control")]
        public double OverloadLevelY { get; set; }

        /// <summary>
        /// Absolute offset above which a DC-coupled, compensated channel asks for another pass with
        /// corrected bias.
        /// </summary>
        [Category("Control")]
        public double OffsetXThresholdAbsolute { get; set; }

        [Category("Control")]
        public double OffsetYThresholdAbsolute { get; set; }

        /// <summary>
        /// Upper bound on passes per run. The loop continues only while History.Count, checked
        /// before the add, is below MaximumRemeasurements − 1, so the default of 25 allows at most
        /// 25 history entries.
        /// </summary>
        [Category("Control")]
        public int MaximumRemeasurements { get; set; }

        /// <summary>
        /// Each validity flag states whether the matching Predicted* value came from a usable pass.
        /// They are set from the resolution and overload checks in OnStart.
        /// </summary>
        [Category("Control")]
        public bool PredictedMeasuredValueValid { get; set; }

        [Category("Control")]
        public bool PredictedZValid { get; set; }

        [Category("Control")]
        public bool PredictedCurrentValid { get; set; }

        /// <summary>
        /// True when the last X resolution was below OverloadLevelX. The Z, current, X and Y
        /// validity flags must all hold before the full current-range prediction is used.
        /// </summary>
        [Category("Control")]
        public bool PredictedMeasuredXValid { get; set; }
        [Category("Control")]
        public bool PredictedMeasuredYValid { get; set; }
        /// <summary>
        /// A predicted overload means the resolution reached the overload level and neither a gain
        /// change nor an offset change is expected to help. On Y it makes current-range prediction
        /// step to another range.
        /// </summary>
        [Category("Control")]
        public bool PredictedOverloadX { get; set; }
        [Category("Control")]
        public bool PredictedOverloadY { get; set; }

        /// <summary>
        /// A full overload means the predicted voltage reached the channel's AC range, or the range
        /// collapsed to a single value. The next pass then starts at minimum gain.
        /// </summary>
        [Category("Control")]
        public bool PredictedFullOverloadX { get; set; }
        [Category("Control")]
        public bool PredictedFullOverloadY { get; set; }

        /// <summary>
        /// Noise estimate per current range, used by current-range prediction. It is cleared when
        /// the line filter or the bandwidth changes, or when PredictedNoisesReset is set.
        /// </summary>
        [Category("Control")]
        public Dictionary<LanvaVan.Utils.CurrentRange, double> PredictedNoises { get; set; }

        [Category("Control")]
        public bool PredictedNoisesReset { get; set; }

        /// <summary>
        /// Hysteresis state. After a switch to a higher-numbered current range with a valid
        /// current, the next pass without Y overload records that range and half the current as a
        /// threshold for later predictions.
        /// </summary>
        [Category("Control")]
        public bool PredictedHysteresisValid { get; set; }

        [Category("Control")]
        public bool PredictedHysteresisMeasuring { get; set; }

        [Category("Control")]
        public LanvaVan.Utils.CurrentRange PredictedHysteresisCurrentRange { get; set; }

        [Category("Control")]
        public double PredictedHysteresisCurrentThreshold { get; set; }

        [Category("Control")]
        public bool PredictedHysteresisReset { get; set; }

        /// <summary>
        /// False on a new object. The first PrepareMeasurement seeds the amplitude and the
        /// predicted BNC voltages and forces a steady-state wait.
        /// </summary>
        [Category("Control")]
        public bool InitialGainsValid { get; set; }

        /// <summary>
        /// Becomes true once an amplitude estimate has been made. Until then amplitude remeasures
        /// are allowed even when AmplitudeControlInteractive is false.
        /// </summary>
        [Category("Control")]
        public bool InitialAmplitudeValid { get; set; }

        /// <summary>
        /// Factor applied to dsgamplitudetop to give the amplitude programmed into the analyzer. It
        /// is reset to 1 when there is nothing to correct.
        /// </summary>
        [Category("Control")]
        public double PredictedAmplitudeGain { get; set; }
        #endregion

        #endregion

        /// <summary>
        /// Gaining mode of older saved commands. OnDeserialized maps Full to automatic and
        /// interactive, Prediction to automatic only, and anything else to manual.
        /// </summary>
        public enum AutomaticGainingMethod
        {
            Full,
            Prediction,
            Off,
        }

        /// <summary>
        /// IntegrationTime derives cycle counts from a time limit; None passes the Smpl_ counts
        /// through unchanged.
        /// </summary>
        public enum CalculationMethod
        {
            None,
            IntegrationTime,
        }

        #region Constructor
        /// <summary>
        /// Without a call layer the sampler is created with null; SetFcl supplies the call layer
        /// later.
        /// </summary>
        public FIAMeasurement() : this(null) { }

        public FIAMeasurement(FunctionCallLayer fcl)
            : base()
        {
            // Parameters are registered before FIASampler is assigned, because its setter relabels
            // AmplitudeUnit and the H_* entries and needs them to exist.
            this.LocalizedText = this.Name = "FIAMeasurement";
            this.ViewDataID = typeof(FIAMeasurement).Name;
            this.IsGlobalOption = true;

            this.Smpl_CalculationMethod = CalculationMethod.IntegrationTime;

            // DSG
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.DsgFrequency, ParameterNames.DsgFrequency, new ParameterObject(100.0)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.DsgAmplitude, ParameterNames.DsgAmplitude, new ParameterObject(0.1)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.DsgWaveShape, ParameterNames.DsgWaveShape, new ParameterObject<Fra2.WaveType>(Fra2.WaveType.Sine)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeUnit, ParameterNames.AmplitudeUnit, new ParameterObject(string.Empty)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeRms, ParameterNames.AmplitudeRms, new ParameterObject(true)));

            // Smpl
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.SteadyStateMaximumTime, ParameterNames.SteadyStateMaximumTime, new ParameterObject(1.0)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.SteadyStateMinimumCycles, ParameterNames.SteadyStateMinimumCycles, new ParameterObject(10)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.SteadyStateFraction, ParameterNames.SteadyStateFraction, new ParameterObject(0.0)));            

            // Controlintermediates
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedZ, ParameterNames.PredictedZ, new ParameterObject(new List<Maths.Complex>()), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedMeasuredValue, ParameterNames.PredictedMeasuredValue, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedCurrent, ParameterNames.PredictedCurrent, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncNoiseX, ParameterNames.PredictedBncNoiseX, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncNoiseY, ParameterNames.PredictedBncNoiseY, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncVoltageX, ParameterNames.PredictedBncVoltageX, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncVoltageY, ParameterNames.PredictedBncVoltageY, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncOffsetX, ParameterNames.PredictedBncOffsetX, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncOffsetY, ParameterNames.PredictedBncOffsetY, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBiasedOffsetX, ParameterNames.PredictedBiasedOffsetX, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncAmplitudeX, ParameterNames.PredictedBncAmplitudeX, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncAmplitudeY, ParameterNames.PredictedBncAmplitudeY, new ParameterObject(0.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBiasedOffsetY, ParameterNames.PredictedBiasedOffsetY, new ParameterObject(0.0), IParameterDirection.InOut));

            // Control
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.GainX, ParameterNames.GainX, new ParameterObject(1.0), IParameterDirection.InOut));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.GainY, ParameterNames.GainY, new ParameterObject(1.0), IParameterDirection.InOut));
            // AutomaticGainingX and Y start as enum values here. Their setters, called further
            // below, turn them into booleans.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticGainingX, ParameterNames.AutomaticGainingX, new ParameterObject(AutomaticGainingMethod.Full), IParameterDirection.In));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticGainingY, ParameterNames.AutomaticGainingY, new ParameterObject(AutomaticGainingMethod.Full), IParameterDirection.In));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticOffsetCompensationX, ParameterNames.AutomaticOffsetCompensationX, new ParameterObject(true), IParameterDirection.In));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticOffsetCompensationY, ParameterNames.AutomaticOffsetCompensationY, new ParameterObject(true), IParameterDirection.In));

            // Results
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.CurrentRangeError, ParameterNames.CurrentRangeError, new ParameterObject(0.0), IParameterDirection.Out, "%", ParameterType.Result));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Time, ParameterNames.Time, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Frequency, ParameterNames.Frequency, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Transfer, ParameterNames.Transfer, new ParameterObject(new List<Complex>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.H_Real, ParameterNames.H_Real, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.H_Imaginary, ParameterNames.H_Imaginary, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.H_Modulus, ParameterNames.H_Modulus, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.H_Argument, ParameterNames.H_Argument, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.H_Phase, ParameterNames.H_Phase, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));

            // Sampler settings
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_IntegrationTime, "Smpl_IntegrationTime", new ParameterObject(1.0)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_IntegrationCycles, "Smpl_IntegrationCycles", new ParameterObject(1)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_CyclesInAveragedData, "Smpl_CyclesInAveragedData", new ParameterObject(128)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_PointsInAveragedData, "Smpl_PointsInAveragedData", new ParameterObject(4096)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_AddsPerPoint, "Smpl_AddsPerPoint", new ParameterObject(1)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_LineFrequencyLowerThreshold, "Smpl_LineFrequencyLowerThreshold", new ParameterObject(20.0)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_LineFrequencyUpperThreshold, "Smpl_LineFrequencyUpperThreshold", new ParameterObject(20.0)));

            // Automatic settings
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticAmplitudeCompensation, ParameterNames.AutomaticAmplitudeCompensation, new ParameterObject(true), IParameterDirection.In, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.MeasurementCount, ParameterNames.MeasurementCount, new ParameterObject(0), IParameterDirection.Out, string.Empty, ParameterType.None));

            // FIA plot output                        
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_Index, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_CurrentRange, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_CurrentRangeError, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudeMV, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudeMVY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudePV, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OffsetX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_VoltageX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_NoiseX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OverloadX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_ResolutionX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OffsetY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_VoltageY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_NoiseY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OverloadY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_ResolutionY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            // Marks this command as parent of every entry added so far. The dynamic entries added
            // by the FIASampler setter get their parent inside that setter.
            this.CommandParameters13.SetParent(this);

            this.FCL = fcl;
            // Creating the sampler also adds its dynamic signal parameters and sets the channel
            // labels.
            this.FIASampler = new FIASampler(FCL);
            this.FIABandwidthSelector = new FIABandwidthSelector();

            this.AutomaticAmplitudeCompensation = true;
            this.AmplitudeControlInteractive = false;
            this.AmplitudeThresholdPercent = 5;
            this.AmplitudeControlFrequency = 1e3;

            this.AutomaticGainingX = true;
            this.AutomaticGainingXInteractive = true;
            this.MinimumResolutionX = 32;
            this.AutomaticGainingY = true;
            this.AutomaticGainingYInteractive = true;
            this.MinimumResolutionY = 32;
            this.OverloadLevelX = 100;
            this.OverloadLevelY = 100;
            this.OffsetXThresholdAbsolute = 0.1;
            this.OffsetYThresholdAbsolute = 0.1;
            // These defaults match the ones OnDeserializing applies to objects loaded from saves.
            this.MaximumRemeasurements = 25;

            // Created here for new objects; OnDeserialized re-creates it when loading leaves it
            // null.
            this.PredictedNoises = new Dictionary<LanvaVan.Utils.CurrentRange, double>();
        }
        #endregion

        /// <summary>
        /// Reports the best case, a single pass, so runs that remeasure take longer than estimated.
        /// </summary>
        public override double GetEstimatedDuration()
        {
            return GetEstimatedBestCaseDuration();
        }

        #region Duration estimation
        private double GetEstimatedBestCaseDuration()
        {            
            // Adds two seconds for prepare and sample, the acquisition time and the steady-state
            // wait. Example: DsgFrequency 100, IntegrationTime 1.0, IntegrationCycles 1 and
            // default steady-state settings. Acquisition is max(1.0, 0.01) = 1.0 s, steady state
            // is max(min(10/100, 1.0), 0/100) = 0.1 s, so the total is base + 3.1 s.
            double duration = base.GetEstimatedDuration();

            // !(f > 0) also rejects NaN, so the divisions below never see a zero, negative or NaN
            // frequency.
            if (!(this.DsgFrequency > 0))
            {
                return duration;
            }
            // Accounting for command delays
            int commandDelaysCount = 2; // Prepare and sample
            duration += commandDelaysCount;
            // Accounting for acquisition time
            double acquisitionTime = Math.Max(this.Smpl_IntegrationTime, this.Smpl_IntegrationCycles * (1.0 / this.DsgFrequency));
            duration += acquisitionTime;

            // Accounting for steady state time
            double steadyStateTime = DetermineSteadyStateTime();
            duration += steadyStateTime;

            return duration;
        }       


        #endregion

        /// <summary>
        /// Acquires the hardware objects a run needs. It finds the instrument of this call layer,
        /// adds a reference to its Fra module's embedded object and uses that as the analyzer. It
        /// then creates the offset measurement and a single-segment sampler. OnComplete releases
        /// the sampler connection and the analyzer, so the two methods are paired.
        /// </summary>
        protected override void OnPrepare(object[] args)
        {
            base.OnPrepare(args);

            Instrument instrument = TheRenteria.FindInstance(FCL).GetInstrument();
            HRenteriaModuleBase ia = instrument.FindModuleWithRole(ModuleRole.Fra);
            ia.CreateOrAddRefEmbObject(FCL);
            ImpedanceAnalyzer = ia.EObjectBase as ImpedanceAnalyzer;
            ImpedanceOffsetMeasurement = ImpedanceAnalyzer.CreateImpedanceOffsetMeasurement(instrument);

            Sampler = HEISampler.CreateSingleSegmentSampler(instrument, false, false, true);
            Sampler.CreateOrAddRefEmbObject(FCL);

            // A fresh ResultInfo list per run. OnStart appends to it, so OnStart depends on
            // OnPrepare having run.
            this.ResultInfo = new List<Utils.Sequencer.ResultInfo>();
        }

        /// <summary>
        /// Clears only the Raw* and DC lists whose dynamic parameters exist, using the same flags
        /// the FIASampler setter used to create them. RawTime and RawFrequencies may be cleared
        /// twice, which has no further effect.
        /// </summary>
        private void ClearTimeData()
        {
            if (FIASampler.SampleTimeDomainX)
            {
                this.RawTime.Clear();
                this.RawADCResolutionX.Clear();
                this.RawChannelX.Clear();
            }
            if (FIASampler.SampleTimeDomainY)
            {
                this.RawTime.Clear();
                this.RawADCResolutionY.Clear();
                this.RawChannelY.Clear();
            }
            if (FIASampler.SampleFrequencyDomainX)
            {
                this.RawFrequencies.Clear();
                this.RawFFTX.Clear();
            }
            if (FIASampler.SampleFrequencyDomainY)
            {
                this.RawFrequencies.Clear();
                this.RawFFTY.Clear();
            }
            if (FIASampler.SampleDC)
            {
                this.ChannelXDC.Clear();
                this.ChannelYDC.Clear();
            }
        }

        /// <summary>
        /// Empties all outputs in place. The list objects stay the same, so anyone holding them
        /// sees the cleared contents.
        /// </summary>
        private void ClearData()
        {
            this.ClearTimeData();
            this.Time.Clear();
            this.Frequency.Clear();
            this.Transfer.Clear();
            this.H_Argument.Clear();
            this.H_Real.Clear();
            this.H_Imaginary.Clear();
            this.H_Modulus.Clear();
            this.H_Phase.Clear();
        }

        /// <summary>
        /// Prepares the measurement, returns true if the gains must be reset
        /// </summary>
        /// <returns></returns>
        private bool PrepareMeasurement()
        {
            // Configures the analyzer and the snapshot calculator for one run. It returns true
            // when the first pass must wait for steady state: the analyzer was last set to a
            // different frequency, or gains were never seeded. It also rebuilds the amplitude
            // calculators, resets history and outputs, and recomputes FIASettings.
            TheRenteria renteria = TheRenteria.FindInstance(FCL);

            HEI hei = renteria.GetMainElectrochemicalInterface();

            HImpedanceAnalyzer hia = TheRenteria.GetInstrument(hei).FindModuleWithRole(ModuleRole.Fra) as HImpedanceAnalyzer;

            // The frequencies are compared by exact equality, so any change in DsgFrequency,
            // however small, forces a steady-state wait.
            bool resetGains;

            // Reset guess if frequencies are not equal
            resetGains = !ImpedanceAnalyzer.Frequency.Equals(DsgFrequency);

            // The CURRENT amplitude calculator of the Internal and ECI10M inputs is removed. In
            // galvanostatic mode it is re-added with 1 over the present current range's
            // multiplier, so it reflects the range in use at prepare time.
            FIASampler.FIAInputSelectionProperty inputProps = null;
            inputProps = FIASampler.FIAInputSelectionProperties[InputSelection.Internal];
            if (inputProps.DsgAmplitudeCalculators.ContainsKey("CURRENT"))
            {
                inputProps.DsgAmplitudeCalculators.Remove("CURRENT");
            }
            if (hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic)
            {
                inputProps.DsgAmplitudeCalculators.Add("CURRENT", new FunctionFactor(1 / CurrentRangeConverter.ConvertToMultiplierApplied(hei.CurrentRange), false));
            }

            inputProps = FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M];
            if (inputProps.DsgAmplitudeCalculators.ContainsKey("CURRENT"))
            {
                inputProps.DsgAmplitudeCalculators.Remove("CURRENT");
            }
            if (hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic)
            {
                inputProps.DsgAmplitudeCalculators.Add("CURRENT", new FunctionFactor(1 / CurrentRangeConverter.ConvertToMultiplierApplied(hei.CurrentRange), false));
            }
            // ECI10M also gets a fixed PGSTAT factor of 5. It is added once and kept across runs.
            if (!inputProps.DsgAmplitudeCalculators.ContainsKey("PGSTAT"))
            {
                inputProps.DsgAmplitudeCalculators.Add("PGSTAT", new FunctionFactor(5, false));
            }

            // History and outputs from earlier runs are discarded before the first pass.
            this.History.Clear();
            ClearData();

            // A new snapshot calculator per run. It receives the selected input's channel and
            // transfer calculators under their keys.
            ImpedanceSnapshotCalculator = ImpedanceAnalyzer.CreateImpedanceSnapshotCalculator();
            ImpedanceSnapshotCalculator.SetFcl(FCL);
            // The amplitude functions are rebuilt in the selection's order. OnStart applies their
            // Reverse from last to first to map the hardware amplitude limit back into requested
            // units.
            ImpedanceAnalyzer.DsgAmplitudeFunctions.Clear();
            foreach (var value in FIASampler.FIAInputSelectionProperties[InputSelectionEx].DsgAmplitudeCalculators)
            {
                ImpedanceAnalyzer.DsgAmplitudeFunctions.Add(value.Value as IFunction<double, double>);
            }

            foreach (var value in FIASampler.FIAInputSelectionProperties[InputSelectionEx].ChannelXCalculators)
            {
                ImpedanceSnapshotCalculator.ChannelX.PhysicalCalculators.Add(value.Key, value.Value);
            }

            foreach (var value in FIASampler.FIAInputSelectionProperties[InputSelectionEx].ChannelYCalculators)
            {
                ImpedanceSnapshotCalculator.ChannelY.PhysicalCalculators.Add(value.Key, value.Value);
            }

            foreach (var value in FIASampler.FIAInputSelectionProperties[InputSelectionEx].TransferCalculators)
            {
                ImpedanceSnapshotCalculator.ComplexTransferCalculators.Add(value.Key, value.Value);
            }

            // Lets the analyzer relabel its channels for the active input.
            ImpedanceAnalyzer.OnChannelsRenamed(FIASampler.FIAInputSelectionProperties[InputSelectionEx]);

            // By default only min/max/mean and the FFT at the frequencies of interest are
            // computed. Raw data and complete spectra are switched on below only for channels the
            // sampler asks to record.
            ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcDataMinMaxMean = true;
            ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData = false;
            ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData_fft = false;
            ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData_fft_of_Interest = true;
            ImpedanceSnapshotCalculator.ChannelX.CalculationPath.CalculateCompleteSpectrum = false;
            ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcDataMinMaxMean = true;
            ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData = false;
            ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData_fft = false;
            ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData_fft_of_Interest = true;
            ImpedanceSnapshotCalculator.ChannelY.CalculationPath.CalculateCompleteSpectrum = false;
            ImpedanceSnapshotCalculator.CalculateCompleteSpectrum = false;

            // All intermediate lists are allocated every run. The FFT lists are registered
            // unconditionally because OnStart reads the biased and BNC voltage spectra on every
            // pass; raw physical samples are registered only for time-domain recording.
            RawIntermediateChannelX = new List<double>();
            if (FIASampler.SampleTimeDomainX)
            {
                ImpedanceSnapshotCalculator.ChannelX.Intermediates.Add(RawIntermediateChannelX, "Physical");
                ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData = true;
            }
            RawIntermediateFFTX = new List<ComplexFreq>();
            RawIntermediateBncVoltageFFTX = new List<ComplexFreq>();
            RawIntermediateBiasedFFTX = new List<ComplexFreq>();
            ImpedanceSnapshotCalculator.ChannelX.Intermediates.Add(RawIntermediateFFTX, "Physical_fft");
            ImpedanceSnapshotCalculator.ChannelX.Intermediates.Add(RawIntermediateBncVoltageFFTX, "BncVoltage_fft");
            ImpedanceSnapshotCalculator.ChannelX.Intermediates.Add(RawIntermediateBiasedFFTX, "BncBiased_fft");
            if (FIASampler.SampleFrequencyDomainX)
            {
                ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData = true;
                ImpedanceSnapshotCalculator.ChannelX.CalculationPath.SampleRawAdcData_fft = true;
                ImpedanceSnapshotCalculator.ChannelX.CalculationPath.CalculateCompleteSpectrum = true;
            }
            RawIntermediateChannelY = new List<double>();
            if (FIASampler.SampleTimeDomainY)
            {
                ImpedanceSnapshotCalculator.ChannelY.Intermediates.Add(RawIntermediateChannelY, "Physical");
                ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData = true;
            }
            RawIntermediateFFTY = new List<ComplexFreq>();
            RawIntermediateBncVoltageFFTY = new List<ComplexFreq>();
            RawIntermediateBiasedFFTY = new List<ComplexFreq>();
            ImpedanceSnapshotCalculator.ChannelY.Intermediates.Add(RawIntermediateFFTY, "Physical_fft");
            ImpedanceSnapshotCalculator.ChannelY.Intermediates.Add(RawIntermediateBncVoltageFFTY, "BncVoltage_fft");
            ImpedanceSnapshotCalculator.ChannelY.Intermediates.Add(RawIntermediateBiasedFFTY, "BncBiased_fft");            
            if (FIASampler.SampleFrequencyDomainY)
            {                
                ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData = true;
                ImpedanceSnapshotCalculator.ChannelY.CalculationPath.SampleRawAdcData_fft = true;
                ImpedanceSnapshotCalculator.ChannelY.CalculationPath.CalculateCompleteSpectrum = true;
            }

            // Setting the input
            ImpedanceAnalyzer.InputSelectionEx = InputSelectionEx;

            // Setting the input coupling to DC for frequencies <= 25 Hz
            ImpedanceAnalyzer.Coupling = DsgFrequency <= 25 ? InputCoupling.DC_Coupled : InputCoupling.AC_Coupled;
            // The analyzer frequency set here is what the next run compares with DsgFrequency to
            // decide resetGains.
            ImpedanceAnalyzer.Frequency = DsgFrequency;

            ImpedanceAnalyzer.WaveType = hia.GetWaveType(DsgFrequency, DsgWaveShape);

            // Highest frequency the chosen wave applies. It drives the line filter, bandwidth
            // selection, CBA switching and amplitude control in place of DsgFrequency.
            double frequencyMaximum = ImpedanceAnalyzer.MaxAppliedFrequency(DsgFrequency, hia.GetWaveType(DsgFrequency, DsgWaveShape));

            // Target amplitude at the hardware, derived from DsgAmplitude, the wave type and the
            // RMS flag.
            double dsgamplitudetop = ImpedanceAnalyzer.DetermineDsgAmplitudeTop(this.DsgAmplitude, hia.GetWaveType(DsgFrequency, DsgWaveShape), this.AmplitudeRms);

            // First prepare of this object: the target amplitude is programmed directly, X is
            // seeded with it and Y with 5.0, and a steady-state wait is forced.
            if (!InitialGainsValid)
            {
                InitialGainsValid = true;
                // Set the gains to a value that makes sense
                ImpedanceAnalyzer.Amplitude = dsgamplitudetop;
                PredictedAmplitudeGain = 1.0;
                PredictedBncVoltageX = dsgamplitudetop;
                PredictedBncVoltageY = 5.0;
                resetGains = true;
            }
            // apply filters
            bool lineFrequencyFilter = frequencyMaximum <= 1.0;
            // The line filter is on when the maximum applied frequency is 1 Hz or less. Toggling
            // it invalidates the stored noises and hysteresis.
            if (ImpedanceAnalyzer.LineFrequencyFilter != lineFrequencyFilter)
            {
                ImpedanceAnalyzer.LineFrequencyFilter = lineFrequencyFilter;
                PredictedNoises.Clear();
                PredictedHysteresisValid = false;
                PredictedHysteresisMeasuring = false;
            }

            // Reset bandwidth settings
            if (InputSelectionEx == InputSelection.Internal || InputSelectionEx == InputSelection.ECI10M)
            {
                // Bandwidth is managed only for the Internal and ECI10M inputs. When the main
                // module is a CBA and the maximum frequency exceeds AmplitudeControlFrequency, ULB
                // and AC_SP_SEL are set and the bandwidth is chosen for 40 Hz instead of the real
                // frequency.
                HCba cba = hei.MainModule as HCba;
                double predictedBandwidthSelectionFrequency = frequencyMaximum;
                if (cba != null)
                {
                    if (frequencyMaximum > AmplitudeControlFrequency)
                    {
                        cba.ULB = cba.AC_SP_SEL = true;
                        predictedBandwidthSelectionFrequency = 40;
                    }
                    else
                    {
                        cba.ULB = cba.AC_SP_SEL = false;
                    }
                }

                // A bandwidth change restarts the amplitude at the target with gain 1. It also
                // invalidates the measured value, the noise estimates and the hysteresis, all of
                // which were obtained under the old bandwidth.
                Bandwidth dr = FIABandwidthSelector.DetermineBandWidth(predictedBandwidthSelectionFrequency, hei);
                if (hei.Bandwidth != dr)
                {
                    ImpedanceAnalyzer.Amplitude = dsgamplitudetop;
                    hei.Bandwidth = dr;
                    PredictedAmplitudeGain = 1.0;

                    PredictedMeasuredValueValid = false;
                    PredictedNoises.Clear();
                    PredictedHysteresisValid = false;
                    PredictedHysteresisMeasuring = false;
                }
            }


            // Configure the sampling process
            FIASettings = FIASettingsCalculate(hia.GetFIASettings(), frequencyMaximum, ImpedanceAnalyzer.WaveType == Fra2.WaveType.Sine, renteria.LineFrequency == 0 ? 50 : 60);

            // Module-specific settings are applied before the general FIASettings.
            ImpedanceAnalyzer.ApplyModuleSpecificFIASettings(hia.GetModuleSpecificFIASettings(frequencyMaximum));
            ImpedanceAnalyzer.ApplyFIASettings(FIASettings);

            // These reset flags let a caller discard accumulated noise or hysteresis estimates at
            // the next prepare. The flags themselves are not cleared here, so the reset repeats on
            // every run while they are set.
            if (PredictedNoisesReset)
            {
                PredictedNoises.Clear();
            }
            if (PredictedHysteresisReset)
            {
                PredictedHysteresisValid = false;
                PredictedHysteresisMeasuring = false;
            }

            return resetGains;
        }

        private void MeasureSteadyState()
        {
            // Waits DetermineSteadyStateTime seconds in slices, reporting progress after each
            // slice and stopping early when the command finishes. The slice is max(100, seconds /
            // 10) used as milliseconds, which is 100 ms for any steady-state time under 1000 s.
            // The last slice is shortened to the remaining time.
            DateTime begin = DateTime.Now;
            double steadystatetime = DetermineSteadyStateTime();
            int steadyStateSleepTime = Math.Max(100, (int)(steadystatetime / 10));
            double timePassed = (DateTime.Now - begin).TotalSeconds;
            while ((timePassed < steadystatetime) && !CommandStateHelper.IsFinished(CommandState))
            {
                ImpedanceAnalyzer.OnTimeElapsed(FIAElapsedTime.TimeType.SteadyState, timePassed, steadystatetime);
                Thread.Sleep(Math.Min(steadyStateSleepTime, (int)Math.Abs((steadystatetime - timePassed) * 1000)));
                timePassed = (DateTime.Now - begin).TotalSeconds;
            }
            // A None report tells listeners that the wait is over.
            ImpedanceAnalyzer.OnTimeElapsed(FIAElapsedTime.TimeType.None, 0, 0);
        }

        private void MeasureMeasurement()
        {
            // Runs one acquisition. It prepares and samples the sampler, clears the overload
            // flags, starts the analyzer and polls IsMeasuringBusy, reporting progress and
            // aborting if the command finishes. Polling uses the same max(100, seconds / 10)
            // millisecond slice as the steady-state wait.
            DateTime start = DateTime.Now;
            double acquisitiontime = ImpedanceAnalyzer.AcquisitionTime;
            int acqSleepTime = Math.Max(100, (int)(acquisitiontime / 10));
            double TimePassed = (DateTime.Now - start).TotalSeconds;

            // If the command has already finished, the acquisition is skipped entirely: the
            // analyzer is not started and Finished is not called.
            if (CommandStateHelper.IsFinished(this.CommandState))
                return;

            this.Sampler.PrepareAndSample();

            ImpedanceAnalyzer.Overload_Reset();
            this.ImpedanceAnalyzer.Start();
            while (ImpedanceAnalyzer.IsMeasuringBusy)
            {
                ImpedanceAnalyzer.OnTimeElapsed(FIAElapsedTime.TimeType.Acquisition, TimePassed, acquisitiontime);
                if (CommandStateHelper.IsFinished(this.CommandState))
                {
                    // After Abort the loop breaks, and Finished still runs below.
                    ImpedanceAnalyzer.Abort();
                    break;
                }
                System.Threading.Thread.Sleep(Math.Min(acqSleepTime, (int)Math.Abs((acquisitiontime - TimePassed) * 1000)));

                TimePassed = (DateTime.Now - start).TotalSeconds;
            }
            ImpedanceAnalyzer.OnTimeElapsed(FIAElapsedTime.TimeType.None, 0, 0);

            ImpedanceAnalyzer.Finished();
        }

        protected override void OnStart(object[] args)
        {
            // Main loop of a run. Each pass: (1) predicts and applies current range, amplitude,
            // gains and DC bias; (2) measures; (3) derives new Predicted* values from the
            // snapshot; (4) sets the remeasure flags; (5) stores the data if the pass qualifies;
            // and (6) appends diagnostics. Passes continue while a remeasure is requested, the
            // pass limit allows it and the command is still running.
            base.OnStart(args);

            HEI hei = TheRenteria.FindInstance(FCL).GetMainElectrochemicalInterface();
            HImpedanceAnalyzer hia = TheRenteria.GetInstrument(hei).FindModuleWithRole(ModuleRole.Fra) as HImpedanceAnalyzer;
            HCba hcba = hei.MainModule as HCba;
            HFra2 hfra2 = hia as HFra2;
            HIA hia32m = hia as HIA;

            // Current-range predictor built from the automatic current ranging option for the main
            // interface, if one is configured.
            FIAAutomaticCurrentRanging cr = new FIAAutomaticCurrentRanging(hei, HOptionAutomaticCurrentRanging.Find(this.Options, hei));

            // The Control_ lists are replaced rather than cleared, so lists handed out by a
            // previous run keep their data. index numbers the passes from 1.
            int index = 1;
            CommandParameters13[ParameterNames.Control_Index].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_CurrentRange].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_CurrentRangeError].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_AmplitudeMVY].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_AmplitudeMV].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_AmplitudePV].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_OverloadX].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_ResolutionX].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_OffsetX].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_VoltageX].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_NoiseX].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_OverloadY].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_ResolutionY].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_OffsetY].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_VoltageY].Value = new List<double>();
            CommandParameters13[ParameterNames.Control_NoiseY].Value = new List<double>();

            // Gains start from their reset state on every run, before PrepareMeasurement
            // configures the analyzer.
            ImpedanceAnalyzer.ChannelX.GainReset();
            ImpedanceAnalyzer.ChannelY.GainReset();

            bool resetGains = PrepareMeasurement();

            // errorMinimum becomes true once a stored result carries a current-range estimate.
            // After that, a later remeasured pass replaces the stored data only when it offers a
            // lower range error.
            bool measuremore = true;
            bool errorMinimum = false;
            while (measuremore)
            {
                FIAHistoryElement fhe = new FIAHistoryElement();

                // History Measurement
                double frequencyMaximum = ImpedanceAnalyzer.MaxAppliedFrequency(DsgFrequency, hia.GetWaveType(DsgFrequency, DsgWaveShape));
                // The frequencies of interest depend on frequency and wave shape, and they feed
                // both current-range predictions of the pass.
                List<double> FrequenciesOfInterest = new List<double>(hia.GetFrequenciesOfInterest(DsgFrequency, DsgWaveShape));

                double dsgamplitudetop = ImpedanceAnalyzer.DetermineDsgAmplitudeTop(this.DsgAmplitude, hia.GetWaveType(DsgFrequency, DsgWaveShape), this.AmplitudeRms);
                // Amplitude programmed before this pass; the compensation steps below scale
                // relative to it.
                double previousAmplitude = ImpedanceAnalyzer.Amplitude;

                fhe.InitialCurrentRange = hei.CurrentRange;

                // Before measuring, a range is picked in priority order. First, step on a
                // predicted Y overload. Second, use the full prediction from impedance, current
                // and noise when all estimates are valid. Third, make a frequency-only guess on a
                // pass flagged resetGains. Otherwise the range stays and its error is 0.
                if (InputSelectionEx == InputSelection.Internal || InputSelectionEx == InputSelection.ECI10M)
                {
                    double currentRangeError = 0;
                    CurrentRange nextCurrentRange = fhe.InitialCurrentRange;
                    if (PredictedOverloadY)
                    {
                        nextCurrentRange = cr.PredictCurrentRangeOnOverload(fhe.InitialCurrentRange, ref currentRangeError);
                    }
                    else if (PredictedZValid && PredictedCurrentValid && PredictedMeasuredXValid && PredictedMeasuredYValid)
                    {
                        nextCurrentRange = cr.PredictCurrentRange(FrequenciesOfInterest, PredictedZ[0], PredictedCurrent, PredictedNoises, this.FIASettings.AcquisitionTime, PredictedBncAmplitudeX, PredictedBncAmplitudeY, PredictedHysteresisValid, PredictedHysteresisCurrentRange, PredictedHysteresisCurrentThreshold, fhe.InitialCurrentRange, ref currentRangeError);
                    }
                    else if (resetGains)
                    {
                        nextCurrentRange = cr.PredictCurrentRangeOnFrequency(FrequenciesOfInterest, fhe.InitialCurrentRange, ref currentRangeError);
                    }

                    fhe.InitialCurrentRangeError = currentRangeError;

                    // The range changes only when an automatic current ranging option is
                    // configured and the predicted range differs from the present one.
                    if (this.Options != null && this.Options.Find<HOptionAutomaticCurrentRanging>().Count > 0 && nextCurrentRange != fhe.InitialCurrentRange)
                    {
                        CurrentRange ocr = fhe.InitialCurrentRange;
                        double proposedAmplitudeMinimum = previousAmplitude;
                        double proposedAmplitudeMaximum = previousAmplitude;
                        double Zwe = cr.CalculateShunt(ocr);
                        double Zwe_new = cr.CalculateShunt(nextCurrentRange);
                        // For each predicted Z, the amplitude is rescaled by |Z + new shunt| / |Z
                        // + old shunt|, keeping the smallest and largest results. Example: Z = 100
                        // + 0j, shunts 1000 and 100, previous amplitude 0.01. The result is 0.01 ×
                        // 200 / 1100 ≈ 0.0018, so the minimum is 0.0018 and the maximum 0.01.
                        if (AutomaticAmplitudeCompensation && frequencyMaximum > AmplitudeControlFrequency)
                        {
                            PredictedZ.ForEach(delegate(Complex Z) {
                                double PeakToPeakCurrentAmplitude_Old = Math.Sqrt(Math.Pow(Z.Real + Zwe, 2) + Math.Pow(Z.Imaginary, 2));
                                double PeakToPeakCurrentAmplitude_New = Math.Sqrt(Math.Pow(Z.Real + Zwe_new, 2) + Math.Pow(Z.Imaginary, 2));
                                double PeakToPeakVoltageAmplitude_New = previousAmplitude * (PeakToPeakCurrentAmplitude_New / PeakToPeakCurrentAmplitude_Old);
                                proposedAmplitudeMinimum = Math.Min(proposedAmplitudeMinimum, PeakToPeakVoltageAmplitude_New);
                                proposedAmplitudeMaximum = Math.Max(proposedAmplitudeMaximum, PeakToPeakVoltageAmplitude_New);
                            });
                        }

                        // When the new shunt is smaller, the amplitude is lowered before the range
                        // switch; when it is equal or larger, the amplitude is raised after the
                        // switch. Either way the switch happens with the smaller of the two
                        // amplitudes applied. Both steps require a CBA main module and active
                        // compensation.
                        if (hcba != null && Zwe_new < Zwe && AutomaticAmplitudeCompensation && frequencyMaximum > AmplitudeControlFrequency)
                        {
                            ImpedanceAnalyzer.Amplitude = previousAmplitude = proposedAmplitudeMinimum;
                        }
                        hei.CurrentRange = fhe.InitialCurrentRange = nextCurrentRange;

                        if (hcba != null && Zwe_new >= Zwe && AutomaticAmplitudeCompensation && frequencyMaximum > AmplitudeControlFrequency)
                        {
                            ImpedanceAnalyzer.Amplitude = previousAmplitude = proposedAmplitudeMaximum;
                        }
                        // The gain restarts at 1. It then becomes the kept amplitude divided by
                        // the target, capped by the hardware limit mapped back through the
                        // amplitude functions. Example: target 0.01, previous amplitude 0.02,
                        // limit 5 with no functions gives 2.
                        PredictedAmplitudeGain = 1.0;
                        // max amplitude change calculation
                        if (dsgamplitudetop > 0)
                        {
                            // The limit is 1.4 above 10 MHz and 5 otherwise, before the
                            // back-mapping through the amplitude functions.
                            double maximum = frequencyMaximum > 10e6 ? 1.4f : 5f;
                            for (int i = ImpedanceAnalyzer.DsgAmplitudeFunctions.Count - 1; i >= 0; i--) maximum = ImpedanceAnalyzer.DsgAmplitudeFunctions[i].Reverse(maximum);
                            PredictedAmplitudeGain = Math.Min(previousAmplitude, maximum) / dsgamplitudetop;
                        }

                        // The Y predictions are multiplied by the old range multiplier over the
                        // new one, so they describe the signal expected on the new range. The Y
                        // gain and the hysteresis restart.
                        double range_new_multiplier = CurrentRangeConverter.ConvertToMultiplier(ocr) / CurrentRangeConverter.ConvertToMultiplier(fhe.InitialCurrentRange);
                        PredictedBncVoltageY *= range_new_multiplier;
                        PredictedBiasedOffsetY *= range_new_multiplier;
                        ImpedanceAnalyzer.ChannelY.GainReset();
                        PredictedHysteresisValid = false;
                        PredictedHysteresisMeasuring = false;

                        // Moving to a higher-numbered range with a valid current starts a
                        // hysteresis measurement, which the next pass without Y overload
                        // completes.
                        if ((int)ocr < (int)fhe.InitialCurrentRange && PredictedCurrentValid)
                        {
                            PredictedHysteresisMeasuring = true;
                        }


                    }
                }
                // Amplitude control. With a valid measured value the amplitude is corrected
                // proportionally, new = target × previous / measured, then limited and turned into
                // a gain. Example: target 0.01, previous 0.01 and measured 0.008 give 0.0125 and
                // gain 1.25.
                if ((InputSelectionEx == InputSelection.Internal || InputSelectionEx == InputSelection.ECI10M) && AutomaticAmplitudeCompensation && frequencyMaximum > AmplitudeControlFrequency)
                {
                    // set the amplitude and controll max, min parameters                                    
                    if (PredictedMeasuredValueValid)
                    {
                        double PeakToPeakVoltageAmplitude_New = dsgamplitudetop * previousAmplitude / PredictedMeasuredValue;

                        if (dsgamplitudetop > 0)
                        {
                            double maximum = frequencyMaximum > 10e6 ? 1.4f : 5f;
                            for (int i = ImpedanceAnalyzer.DsgAmplitudeFunctions.Count - 1; i >= 0; i--) maximum = ImpedanceAnalyzer.DsgAmplitudeFunctions[i].Reverse(maximum);
                            PredictedAmplitudeGain = Math.Min(PeakToPeakVoltageAmplitude_New, maximum) / dsgamplitudetop;
                        }

                        InitialAmplitudeValid = true;
                    }
                }
                else
                {
                    // Without amplitude control the target is applied unchanged and the amplitude
                    // counts as settled.
                    InitialAmplitudeValid = true;
                    PredictedAmplitudeGain = 1.0;
                }

                this.ImpedanceAnalyzer.Amplitude = dsgamplitudetop * PredictedAmplitudeGain;

                // Ratio of the new amplitude to the previous one. It is replaced by 1 when the
                // previous amplitude is 1e-6 or less, so a near-zero start does not inflate the
                // predictions.
                double previousVoltageMagnitude = ImpedanceAnalyzer.Amplitude / previousAmplitude;
                if (previousAmplitude > 1e-6)
                {
                    previousVoltageMagnitude = this.ImpedanceAnalyzer.Amplitude / previousAmplitude;
                }
                else
                {
                    previousVoltageMagnitude = 1;
                }
                // The predicted BNC voltages follow the amplitude change. A change beyond
                // AmplitudeThresholdPercent also resets both gains. Example: with 5 %, a ratio of
                // 1.25 resets the gains and a ratio of 1.03 does not.
                if (previousVoltageMagnitude != 1)
                {
                    PredictedBncVoltageX *= previousVoltageMagnitude;
                    PredictedBncVoltageY *= previousVoltageMagnitude;
                    if (Math.Abs(1 - previousVoltageMagnitude) > Math.Abs((this.AmplitudeThresholdPercent) / 100))
                    {
                        ImpedanceAnalyzer.ChannelX.GainReset();
                        ImpedanceAnalyzer.ChannelY.GainReset();
                    }
                }

                // Gain choice per channel: minimum gain after a full overload; otherwise, when
                // gaining is automatic, GainPredict on offset + voltage + noise with a target
                // midway between MinimumResolution and 100; otherwise the manual gain.
                double mEMResolution = (100 + this.MinimumResolutionX) / 2;
                if (this.AutomaticGainingX && PredictedFullOverloadX)
                {
                    ImpedanceAnalyzer.ChannelX.Gain = ImpedanceAnalyzer.ChannelX.GainMinimum;
                }
                else if (AutomaticGainingX)
                {
                    ImpedanceAnalyzer.ChannelX.Gain = ImpedanceAnalyzer.ChannelX.GainPredict(PredictedBncOffsetX + PredictedBncVoltageX + PredictedBncNoiseX, mEMResolution);
                }
                else
                {
                    ImpedanceAnalyzer.ChannelX.Gain = GainX;
                }

                double mEMResolutionY = (100 + this.MinimumResolutionY) / 2;
                if (this.AutomaticGainingY && PredictedFullOverloadY)
                {
                    ImpedanceAnalyzer.ChannelY.Gain = ImpedanceAnalyzer.ChannelY.GainMinimum;
                }
                else if (AutomaticGainingY)
                {
                    ImpedanceAnalyzer.ChannelY.Gain = ImpedanceAnalyzer.ChannelY.GainPredict(PredictedBncOffsetY + PredictedBncVoltageY + PredictedBncNoiseY, mEMResolutionY);
                }
                else
                {
                    ImpedanceAnalyzer.ChannelY.Gain = GainY;
                }

                // The DC bias cancels the previous pass's mean only under DC coupling with
                // compensation enabled; otherwise the bias is 0.
                ImpedanceAnalyzer.ChannelX.DCBiasOffset = (ImpedanceAnalyzer.Coupling == InputCoupling.DC_Coupled) && AutomaticOffsetCompensationX ? -PredictedBiasedOffsetX : 0;
                ImpedanceAnalyzer.ChannelY.DCBiasOffset = (ImpedanceAnalyzer.Coupling == InputCoupling.DC_Coupled) && AutomaticOffsetCompensationY ? -PredictedBiasedOffsetY : 0;

                // Records the settings and predictions this pass starts with in the history
                // element. The remeasure decisions later in the pass compare against them.
                fhe.xInitialGain = ImpedanceAnalyzer.ChannelX.Gain;
                fhe.yInitialGain = ImpedanceAnalyzer.ChannelY.Gain;

                fhe.xInitialDCBias = ImpedanceAnalyzer.ChannelX.DCBiasOffset;
                fhe.yInitialDCBias = ImpedanceAnalyzer.ChannelY.DCBiasOffset;

                fhe.xInitialPredictedBncNoise = PredictedBncNoiseX;
                fhe.yInitialPredictedBncNoise = PredictedBncNoiseY;

                fhe.xInitialPredictedBncVoltage = PredictedBncVoltageX;
                fhe.yInitialPredictedBncVoltage = PredictedBncVoltageY;

                fhe.xInitialPredictedBncOffset = PredictedBncOffsetX;
                fhe.yInitialPredictedBncOffset = PredictedBncOffsetY;

                fhe.xInitialPredictedBiasedOffset = PredictedBiasedOffsetX;
                fhe.yInitialPredictedBiasedOffset = PredictedBiasedOffsetY;

                fhe.xInitialPredictedBncAmplitude = PredictedBncAmplitudeX;
                fhe.yInitialPredictedBncAmplitude = PredictedBncAmplitudeY;

                fhe.InitialBandwidth = hei.Bandwidth;
                fhe.InitialPredictedMeasuredValue = PredictedMeasuredValue;
                fhe.InitialPredictedTransfer = new List<Complex>(PredictedZ);
                fhe.InitialPredictedCurrent = PredictedCurrent;
                fhe.xInitialPredictedFullOverload = PredictedFullOverloadX;
                fhe.yInitialPredictedFullOverload = PredictedFullOverloadY;
                fhe.xInitialPredictedOverload = PredictedOverloadX;
                fhe.yInitialPredictedOverload = PredictedOverloadY;

                // Only a pass flagged resetGains waits for steady state, which is the first pass
                // after a frequency change or after seeding. Later passes measure straight away.
                if(resetGains)
                {
                    MeasureSteadyState();
                }
                resetGains = false;
                MeasureMeasurement();

                // Overload flags as set by the analyzer during this acquisition.
                fhe.xOverload = this.ImpedanceAnalyzer.ChannelX.Overload_Occured;
                fhe.yOverload = this.ImpedanceAnalyzer.ChannelY.Overload_Occured;

                // Acquire the offset
                ImpedanceOffsetMeasurement.Sample();

                // The offset means from the separate offset measurement are passed into the
                // snapshot calculation.
                ImpedanceSnapshotCalculator.Sample(ImpedanceAnalyzer, ImpedanceOffsetMeasurement.SampledMeanX, ImpedanceOffsetMeasurement.SampledMeanY);
                List<double> measuredFreq = new List<double>();
                List<Complex> measuredZ = new List<Complex>();

                foreach (var value in ImpedanceSnapshotCalculator.Calculate())
                {
                    measuredFreq.Add(value.Frequency);
                    // NaN transfer values are stored as Infinity.
                    if (Complex.IsNaN(value.Complex))
                    {
                        measuredZ.Add(Complex.Infinity);
                    }
                    else
                    {
                        measuredZ.Add(value.Complex);
                    }
                }

                // Lets the analyzer publish the snapshot before its ranges are copied below.
                this.ImpedanceAnalyzer.OnImpedanceSnapshotCalculated(ImpedanceSnapshotCalculator);

                fhe.xPhysical = ImpedanceSnapshotCalculator.ChannelX.PhysicalMinMaxRange.Clone();
                fhe.xBnc = ImpedanceSnapshotCalculator.ChannelX.BncVoltageMinMaxRange.Clone();
                fhe.xBncCoupled = ImpedanceSnapshotCalculator.ChannelX.BncCoupledMinMaxRange.Clone();
                fhe.xBncBiased = ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.Clone();
                fhe.xAdc = ImpedanceSnapshotCalculator.ChannelX.AdcVoltageMinMaxMean.Clone();

                fhe.yPhysical = ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Clone();
                fhe.yBnc = ImpedanceSnapshotCalculator.ChannelY.BncVoltageMinMaxRange.Clone();
                fhe.yBncCoupled = ImpedanceSnapshotCalculator.ChannelY.BncCoupledMinMaxRange.Clone();
                fhe.yBncBiased = ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.Clone();
                fhe.yAdc = ImpedanceSnapshotCalculator.ChannelY.AdcVoltageMinMaxMean.Clone();

                fhe.xSampledMean = ImpedanceOffsetMeasurement.SampledMeanX;
                fhe.ySampledMean = ImpedanceOffsetMeasurement.SampledMeanY;

                fhe.AmplitudePV = this.ImpedanceAnalyzer.Amplitude;

                // Copies Transfer as it stands before this pass's data may be stored, so it holds
                // the last stored result.
                fhe.PredictedTransfer = new List<Complex>(Transfer);

                // Index 0 is inserted at the front when missing, so indices[1] is the first
                // frequency of interest.
                List<int> indices = ImpedanceSnapshotCalculator.GetIndicesOfInterest();
                if (indices[0] != 0)
                {
                    indices.Insert(0, 0);
                }

                int index_of_interest = 1;
                // If the intermediate FFT list length differs from the index list, the list is
                // treated as the full spectrum and the bin number indices[1] is used; otherwise
                // the position is 1. Example: with indices [0, 37], a 2-element list gives
                // position 1 and a 4096-element list gives position 37.
                if ((!ImpedanceSnapshotCalculator.CalculateCompleteSpectrum) && (RawIntermediateFFTX.Count != indices.Count))
                {
                    index_of_interest = indices[1];
                }


                double PredictedBncVoltageX_estimate;
                double PredictedBncAbsMaximumACX_estimate;

                // X estimates for the next pass. Voltage is the biased spectrum's modulus at the
                // bin of interest, offset is the absolute biased mean, and noise is what remains
                // of the largest AC excursion, floored at 0.
                PredictedBncVoltageX_estimate = RawIntermediateBiasedFFTX[index_of_interest].Complex.Modulus;
                PredictedBncAbsMaximumACX_estimate = Math.Abs(ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.AbsMaximumAC(0));

                PredictedBncOffsetX = Math.Abs(ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.Mean);
                PredictedBncVoltageX = PredictedBncVoltageX_estimate;
                PredictedBncNoiseX = Math.Max(0, PredictedBncAbsMaximumACX_estimate - (PredictedBncVoltageX + PredictedBncOffsetX));


                // Resolution is the largest AC excursion as a percentage of span. On FRA2 it is
                // set to 100 whenever the hardware signalled an overload.
                fhe.xResolution = Math.Abs(ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.AbsMaximumACPercentageOfSpan(0));
                if (hfra2 != null && fhe.xOverload == true)
                {
                    fhe.xResolution = 100;
                }

                fhe.xPredictedtedBncNoise = PredictedBncNoiseX;
                fhe.xPredictedtedBncVoltage = PredictedBncVoltageX;
                fhe.xPredictedtedBncOffset = PredictedBncOffsetX;

                // Full overload on X: the predicted voltage is at or above the AC range, or the
                // minimum equals the maximum, meaning the record is flat.
                PredictedFullOverloadX = false;
                if (PredictedBncVoltageX >= Math.Abs(ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.AbsMaximumACRange(0)))
                {
                    PredictedFullOverloadX = true;
                }
                if (ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.Minimum == ImpedanceSnapshotCalculator.ChannelX.BncBiasedMinMaxRange.Maximum)
                {
                    PredictedFullOverloadX = true;
                }
                // X counts as valid below the overload level. The FRA2 saturation check further
                // below may revise this.
                PredictedMeasuredXValid = fhe.xResolution < this.OverloadLevelX;

                double PredictedBncVoltageY_estimate;
                double PredictedBncAbsMaximumACY_estimate;

                // Y gets the same estimates as X.
                PredictedBncVoltageY_estimate = RawIntermediateBiasedFFTY[index_of_interest].Complex.Modulus;
                PredictedBncAbsMaximumACY_estimate = Math.Abs(ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.AbsMaximumAC(0));

                PredictedBncOffsetY = Math.Abs(ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.Mean);
                PredictedBncVoltageY = PredictedBncVoltageY_estimate;
                PredictedBncNoiseY = Math.Max(0, PredictedBncAbsMaximumACY_estimate - (PredictedBncVoltageY + PredictedBncOffsetY));

                fhe.yResolution = Math.Abs(ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.AbsMaximumACPercentageOfSpan(0));
                if (hfra2 != null && fhe.yOverload == true)
                {
                    fhe.yResolution = 100;
                }

                fhe.yPredictedtedBncNoise = PredictedBncNoiseY;
                fhe.yPredictedtedBncVoltage = PredictedBncVoltageY;
                fhe.yPredictedtedBncOffset = PredictedBncOffsetY;

                PredictedFullOverloadY = false;
                if (PredictedBncVoltageY >= Math.Abs(ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.AbsMaximumACRange(0)))
                {
                    PredictedFullOverloadY = true;
                }
                if (ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.Minimum == ImpedanceSnapshotCalculator.ChannelY.BncBiasedMinMaxRange.Maximum)
                {
                    PredictedFullOverloadY = true;
                }
                PredictedMeasuredYValid = fhe.yResolution < this.OverloadLevelY;

                // The MV amplitudes come from the physical-unit spectrum at the bin of interest.
                // The measured value for amplitude control is Y in galvanostatic mode and X
                // otherwise, with the matching validity.
                fhe.xAmplitudeMV = RawIntermediateFFTX[index_of_interest].Complex.Modulus;
                fhe.yAmplitudeMV = RawIntermediateFFTY[index_of_interest].Complex.Modulus;
                PredictedBiasedOffsetX = fhe.xPredictedtedBiasedOffset = ImpedanceSnapshotCalculator.ChannelX.BncVoltageMinMaxRange.Mean;
                PredictedBiasedOffsetY = fhe.yPredictedtedBiasedOffset = ImpedanceSnapshotCalculator.ChannelY.BncVoltageMinMaxRange.Mean;
                PredictedMeasuredValue = hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic ? fhe.yAmplitudeMV : fhe.xAmplitudeMV;
                PredictedMeasuredValueValid = hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic ? PredictedMeasuredYValid : PredictedMeasuredXValid;
                PredictedZ = new List<Complex>(measuredZ);
                PredictedZValid = true;
                // The predicted current is |mean of Y| plus the Y amplitude, and it is valid
                // exactly when Y is.
                fhe.PredictedCurrent = PredictedCurrent = Math.Abs(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Mean) + fhe.yAmplitudeMV;
                PredictedCurrentValid = PredictedMeasuredYValid;
                fhe.xPredictedtedBncAmplitude = PredictedBncAmplitudeX = RawIntermediateBncVoltageFFTX[index_of_interest].Complex.Modulus;
                fhe.yPredictedtedBncAmplitude = PredictedBncAmplitudeY = RawIntermediateBncVoltageFFTY[index_of_interest].Complex.Modulus;

                // Noise per current range. Under Y overload it is the largest absolute Y value
                // minus the predicted current. For an IA module without overload it is the AC
                // excursion minus the current, floored at 0. Other modules keep the earlier value.
                if (fhe.yResolution >= OverloadLevelY)
                {
                    double OverloadForBncNoiseY = Math.Max(Math.Abs(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Maximum), Math.Abs(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Minimum));
                    OverloadForBncNoiseY -= PredictedCurrent;
                    PredictedNoises[fhe.InitialCurrentRange] = OverloadForBncNoiseY;
                }
                else if (hia32m != null)
                {
                    double NoiseAboutY = Math.Abs(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.AbsMaximumAC(0));
                    double NoiseBncY = Math.Max(0, NoiseAboutY - PredictedCurrent);
                    PredictedNoises[fhe.InitialCurrentRange] = NoiseBncY;
                }

                // A predicted overload on X needs the resolution at the overload level plus one of
                // two conditions. Either (on FRA2) the bias is already at an end of the usable
                // offset range and the needed offset lies beyond it, or a gain at or above this
                // one was earlier recorded as giving too little resolution, leaving no gain that
                // fits.
                PredictedOverloadX = false;
                if (fhe.xResolution >= OverloadLevelX)
                {
                    if (hfra2 != null && hfra2.Fra2 != null)
                    {
                        // Usable upper bias limit: DCOffset_Maximum moved slightly toward the
                        // minimum by scaling the span with a fixed factor below 1.
                        double DCOffsetMaximum = (hfra2.Fra2.DCOffset_Maximum - hfra2.Fra2.DCOffset_Minimum) * 0.999755859375 + hfra2.Fra2.DCOffset_Minimum;
                        double DCOffsetMinimum = hfra2.Fra2.DCOffset_Minimum;
                        if (
                            (ImpedanceAnalyzer.ChannelX.DCBiasOffset >= DCOffsetMaximum && -PredictedBiasedOffsetX >= DCOffsetMaximum) ||
                            (ImpedanceAnalyzer.ChannelX.DCBiasOffset <= DCOffsetMinimum && -PredictedBiasedOffsetX <= DCOffsetMinimum)
                            )
                        {
                            PredictedOverloadX = true;
                        }
                    }
                    if (ImpedanceAnalyzer.ChannelX.GainLastUnderload.CompareTo(fhe.xInitialGain) >= 0)
                    {
                        PredictedOverloadX = true;
                    }
                }

                PredictedOverloadY = false;
                if (fhe.yResolution >= OverloadLevelY)
                {
                    if (hfra2 != null && hfra2.Fra2 != null)
                    {
                        double DCOffsetMaximum = (hfra2.Fra2.DCOffset_Maximum - hfra2.Fra2.DCOffset_Minimum) * 0.999755859375 + hfra2.Fra2.DCOffset_Minimum;
                        double DCOffsetMinimum = hfra2.Fra2.DCOffset_Minimum;
                        if (
                            (ImpedanceAnalyzer.ChannelY.DCBiasOffset >= DCOffsetMaximum && -PredictedBiasedOffsetY >= DCOffsetMaximum) ||
                            (ImpedanceAnalyzer.ChannelY.DCBiasOffset <= DCOffsetMinimum && -PredictedBiasedOffsetY <= DCOffsetMinimum)
                            )
                        {
                            PredictedOverloadY = true;
                        }
                    }
                    if (ImpedanceAnalyzer.ChannelY.GainLastUnderload.CompareTo(fhe.yInitialGain) >= 0)
                    {
                        PredictedOverloadY = true;
                    }
                }

                // Completes the hysteresis measurement: it records the range on which the current
                // was validly measured and half that current as the threshold.
                if (PredictedHysteresisMeasuring && PredictedCurrentValid && !PredictedOverloadY)
                {
                    PredictedHysteresisCurrentRange = fhe.InitialCurrentRange;
                    PredictedHysteresisCurrentThreshold = PredictedCurrent;
                    PredictedHysteresisCurrentThreshold /= 2;
                    PredictedHysteresisValid = true;
                    PredictedHysteresisMeasuring = false;
                }

                // An offset remeasure is requested for a DC-coupled, compensated channel whose
                // absolute offset exceeds its threshold.
                fhe.RemeasureOffsetX = false;
                if (AutomaticOffsetCompensationX && ImpedanceAnalyzer.Coupling == InputCoupling.DC_Coupled)
                {
                    fhe.RemeasureOffsetX = Math.Abs(PredictedBncOffsetX) > OffsetXThresholdAbsolute;
                }

                // If the FRA2 bias is saturated, another offset pass cannot help, so the request
                // is dropped and validity follows the overload prediction.
                if (hfra2 != null && hfra2.Fra2 != null)
                {
                    double DCOffsetMaximum = (hfra2.Fra2.DCOffset_Maximum - hfra2.Fra2.DCOffset_Minimum) * 0.999755859375 + hfra2.Fra2.DCOffset_Minimum;
                    double DCOffsetMinimum = hfra2.Fra2.DCOffset_Minimum;
                    if (
                        (ImpedanceAnalyzer.ChannelX.DCBiasOffset >= DCOffsetMaximum && -PredictedBiasedOffsetX >= DCOffsetMaximum) ||
                        (ImpedanceAnalyzer.ChannelX.DCBiasOffset <= DCOffsetMinimum && -PredictedBiasedOffsetX <= DCOffsetMinimum)
                        )
                    {
                        fhe.RemeasureOffsetX = false;
                        PredictedMeasuredXValid = !PredictedOverloadX;
                        PredictedMeasuredValueValid = hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic ? PredictedMeasuredYValid : PredictedMeasuredXValid;
                    }
                }

                fhe.RemeasureOffsetY = false;
                if (AutomaticOffsetCompensationY && ImpedanceAnalyzer.Coupling == InputCoupling.DC_Coupled)
                {
                    fhe.RemeasureOffsetY = Math.Abs(PredictedBncOffsetY) > OffsetYThresholdAbsolute;
                }

                if (hfra2 != null && hfra2.Fra2 != null)
                {
                    double DCOffsetMaximum = (hfra2.Fra2.DCOffset_Maximum - hfra2.Fra2.DCOffset_Minimum) * 0.999755859375 + hfra2.Fra2.DCOffset_Minimum;
                    double DCOffsetMinimum = hfra2.Fra2.DCOffset_Minimum;
                    if (
                        (ImpedanceAnalyzer.ChannelY.DCBiasOffset >= DCOffsetMaximum && -PredictedBiasedOffsetY >= DCOffsetMaximum) ||
                        (ImpedanceAnalyzer.ChannelY.DCBiasOffset <= DCOffsetMinimum && -PredictedBiasedOffsetY <= DCOffsetMinimum)
                        )
                    {
                        fhe.RemeasureOffsetY = false;
                        PredictedMeasuredYValid = !PredictedOverloadY;
                        PredictedCurrentValid = PredictedMeasuredYValid;
                        PredictedMeasuredValueValid = hei.Mode == LanvaVan.Renteria.Mode.Galvanostatic ? PredictedMeasuredYValid : PredictedMeasuredXValid;
                    }
                }

                // An amplitude remeasure is requested when compensating above
                // AmplitudeControlFrequency, in interactive mode or before the amplitude has
                // settled, and the measured value is off target by more than the threshold.
                // Example: target 0.01 with 5 % and measured 0.0094 deviates by 0.0006 > 0.0005.
                fhe.RemeasureAmplitude = false;
                if (AutomaticAmplitudeCompensation && frequencyMaximum > AmplitudeControlFrequency)
                {
                    if (AmplitudeControlInteractive || !InitialAmplitudeValid)
                    {
                        if (Math.Abs(PredictedMeasuredValue - dsgamplitudetop) > dsgamplitudetop * ((this.AmplitudeThresholdPercent) / 100))
                        {
                            fhe.RemeasureAmplitude = true;
                        }

                        // max amplitude change calculation
                        double maximum = frequencyMaximum > 10e6 ? 1.4f : 5f;
                        for (int i = ImpedanceAnalyzer.DsgAmplitudeFunctions.Count - 1; i >= 0; i--) maximum = ImpedanceAnalyzer.DsgAmplitudeFunctions[i].Reverse(maximum);

                        // When the amplitude is already at its limit and the measured value is
                        // still too low, another pass is requested only if the measured value was
                        // invalid.
                        if (ImpedanceAnalyzer.Amplitude >= maximum && PredictedMeasuredValue < dsgamplitudetop - dsgamplitudetop * ((this.AmplitudeThresholdPercent) / 100))
                        {
                            fhe.RemeasureAmplitude = !PredictedMeasuredValueValid;
                        }
                    }
                }

                // Resolution remeasure on X. An overload asks for a lower gain and records
                // GainLastOverload unless an offset pass is pending, but not when the gain is
                // already at minimum. With interactive gaining, low resolution asks for a higher
                // gain as long as the gain is below maximum.
                fhe.RemeasureResolutionX = false;
                if (AutomaticGainingX)
                {
                    if ((fhe.xResolution >= OverloadLevelX))
                    {
                        fhe.RemeasureResolutionX = true;
                        if (!fhe.RemeasureOffsetX)
                        {
                            ImpedanceAnalyzer.ChannelX.GainLastOverload = fhe.xInitialGain;
                        }
                        if (fhe.xInitialGain <= ImpedanceAnalyzer.ChannelX.GainMinimum)
                        {
                            fhe.RemeasureResolutionX = false;
                        }
                    }
                    if (this.AutomaticGainingXInteractive && fhe.xResolution < this.MinimumResolutionX && fhe.xInitialGain < ImpedanceAnalyzer.ChannelX.GainMaximum)
                    {
                        fhe.RemeasureResolutionX = true;
                        if (!fhe.RemeasureOffsetX)
                        {
                            // On FRA2 without a full overload, low resolution is not pursued when
                            // this gain or a higher one already gave too little resolution. The
                            // present gain is then recorded as the last underload.
                            if (hfra2 != null && fhe.xInitialPredictedFullOverload == false)
                            {
                                if (ImpedanceAnalyzer.ChannelX.GainLastUnderload.CompareTo(fhe.xInitialGain) >= 0)
                                {
                                    fhe.RemeasureResolutionX = false;
                                }
                            }
                            ImpedanceAnalyzer.ChannelX.GainLastUnderload = fhe.xInitialGain;
                        }
                    }
                }

                // Y applies the same rules as X.
                fhe.RemeasureResolutionY = false;
                if (AutomaticGainingY)
                {                    
                    if ((fhe.yResolution >= OverloadLevelY) )
                    {
                        fhe.RemeasureResolutionY = true;
                        if (!fhe.RemeasureOffsetY)
                        {
                            ImpedanceAnalyzer.ChannelY.GainLastOverload = fhe.yInitialGain;
                        }
                        if (fhe.yInitialGain <= ImpedanceAnalyzer.ChannelY.GainMinimum)
                        {
                            fhe.RemeasureResolutionY = false;
                        }
                    }
                    if (AutomaticGainingYInteractive && fhe.yResolution < MinimumResolutionY && fhe.yInitialGain < ImpedanceAnalyzer.ChannelY.GainMaximum)
                    {
                        fhe.RemeasureResolutionY = true;
                        if (!fhe.RemeasureOffsetY)
                        {
                            if (hfra2 != null && fhe.yInitialPredictedFullOverload == false)
                            {
                                if (ImpedanceAnalyzer.ChannelY.GainLastUnderload.CompareTo(fhe.yInitialGain) >= 0)
                                {
                                    fhe.RemeasureResolutionY = false;
                                }
                            }
                            ImpedanceAnalyzer.ChannelY.GainLastUnderload = fhe.yInitialGain;
                        }
                    }
                 }

                // After measuring, the range is predicted again from the new estimates. newCR
                // records whether a prediction was made, and currentRangeError starts at 1, so a
                // pass without a prediction carries that value.
                bool newCR = false;
                if (InputSelectionEx == InputSelection.Internal || InputSelectionEx == InputSelection.ECI10M)
                {
                    double currentRangeError = 1;
                    CurrentRange nextCurrentRange = fhe.InitialCurrentRange;
                    if (PredictedOverloadY)
                    {
                        nextCurrentRange = cr.PredictCurrentRangeOnOverload(fhe.InitialCurrentRange, ref currentRangeError);
                        newCR = true;
                    }
                    else if (PredictedZValid && PredictedCurrentValid && PredictedMeasuredXValid && PredictedMeasuredYValid)
                    {
                        nextCurrentRange = cr.PredictCurrentRange(FrequenciesOfInterest, PredictedZ[0], PredictedCurrent, PredictedNoises, this.FIASettings.AcquisitionTime, PredictedBncAmplitudeX, PredictedBncAmplitudeY, PredictedHysteresisValid, PredictedHysteresisCurrentRange, PredictedHysteresisCurrentThreshold, fhe.InitialCurrentRange, ref currentRangeError);
                        newCR = true;
                    }

                    fhe.CurrentRangeError = currentRangeError;
                    fhe.CurrentRange = nextCurrentRange;

                    // A different predicted range asks for another pass only when automatic
                    // current ranging is configured.
                    if (this.Options != null && this.Options.Find<HOptionAutomaticCurrentRanging>().Count > 0 && fhe.InitialCurrentRange != fhe.CurrentRange)
                    {
                        fhe.RemeasureCurrentRange = true;
                    }
                }

                bool remeasured = fhe.RemeasureOffsetX || fhe.RemeasureOffsetY || fhe.RemeasureResolutionX || fhe.RemeasureResolutionY || fhe.RemeasureCurrentRange || fhe.RemeasureAmplitude;

                // The loop continues while a remeasure is requested and History, before this
                // element is added, holds fewer than MaximumRemeasurements − 1 entries.
                measuremore = ((History.Count < (this.MaximumRemeasurements - 1)) && remeasured);

                History.Add(fhe);
                MeasurementCount = History.Count;
                // This pass's data is stored when it needs no remeasure, when no stored result has
                // a range estimate yet, or when its range error beats the stored one. Example:
                // pass 1 with error 0.4 is stored; pass 2 with error 0.6 is skipped; pass 3,
                // needing no remeasure, is stored regardless.
                if (!remeasured || (!errorMinimum == true || (errorMinimum == false && newCR == true) || (errorMinimum == true && newCR == true && fhe.CurrentRangeError < CurrentRangeError)))
                {
                    // The stored error and errorMinimum change only when the pass produced a range
                    // estimate or ends the loop.
                    if (newCR == true || !remeasured)
                    {
                        this.CurrentRangeError = fhe.CurrentRangeError;
                        // only enable if it's estimated better than current value for ranging
                        // this applies if overload has happened.
                        errorMinimum = true;
                    }
                    this.MeasurementBestcase = MeasurementBestcase;

                    // Store the data
                    ClearData();

                    this.Frequency.AddRange(measuredFreq);
                    this.Transfer.AddRange(measuredZ);



                    // RawFrequencies comes from X when X is recorded in the frequency domain, and
                    // from Y otherwise.
                    if (this.FIASampler.SampleFrequencyDomainX)
                    {
                        RawIntermediateFFTX.ForEach(cf => RawFrequencies.Add(cf.Frequency));
                    }
                    else if (this.FIASampler.SampleFrequencyDomainY)
                    {
                        RawIntermediateFFTY.ForEach(cf => RawFrequencies.Add(cf.Frequency));
                    }

                    if (this.FIASampler.SampleFrequencyDomainX)
                    {
                        RawIntermediateFFTX.ForEach(cf => RawFFTX.Add(cf.Complex));
                    }
                    if (this.FIASampler.SampleFrequencyDomainY)
                    {
                        RawIntermediateFFTY.ForEach(cf => RawFFTY.Add(cf.Complex));
                    }

                    if (this.FIASampler.SampleTimeDomainX)
                    {
                        for (int intermediateIndex = 0; intermediateIndex < RawIntermediateChannelX.Count; ++intermediateIndex)
                        {
                            // Raw channel samples are stored with the mean removed, and each one
                            // is also expressed as a percentage of the span.
                            RawChannelX.Add((RawIntermediateChannelX[intermediateIndex] - ImpedanceSnapshotCalculator.ChannelX.PhysicalMinMaxRange.Mean));
                            RawADCResolutionX.Add(ImpedanceSnapshotCalculator.ChannelX.PhysicalMinMaxRange.PercentageOfSpan(RawChannelX[intermediateIndex]));
                        }
                    }
                    if (this.FIASampler.SampleTimeDomainY)
                    {
                        for (int intermediateIndex = 0; intermediateIndex < RawIntermediateChannelY.Count; ++intermediateIndex)
                        {
                            RawChannelY.Add((RawIntermediateChannelY[intermediateIndex] - ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Mean));
                            RawADCResolutionY.Add(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.PercentageOfSpan(RawChannelY[intermediateIndex]));
                        }
                    }
                    // RawTime is n × dTBasis for n = 0, 1, 2…, as many entries as there are X
                    // samples, or Y samples when only Y is recorded. RawTime.Count supplies n as
                    // the list grows.
                    if (this.FIASampler.SampleTimeDomainX)
                    {
                        double dTBasis = this.FIASettings.dTBasis;
                        foreach (var value in RawIntermediateChannelX)
                        {
                            RawTime.Add(dTBasis * Convert.ToDouble(RawTime.Count));
                        }
                    }
                    else if (this.FIASampler.SampleTimeDomainY)
                    {
                        double dTBasis = this.FIASettings.dTBasis;
                        foreach (var value in RawIntermediateChannelY)
                        {
                            RawTime.Add(dTBasis * Convert.ToDouble(RawTime.Count));
                        }
                    }

                    // One time stamp from the sampler per stored pass, repeated for each transfer
                    // value; the DC means are repeated the same way.
                    double t = Sampler.HTimeProperty.CalcProperty.Value;
                    foreach (Complex c in Transfer)
                    {
                        if (this.FIASampler.SampleDC)
                        {
                            ChannelXDC.Add(ImpedanceSnapshotCalculator.ChannelX.PhysicalMinMaxRange.Mean);
                            ChannelYDC.Add(ImpedanceSnapshotCalculator.ChannelY.PhysicalMinMaxRange.Mean);
                        }
                        Time.Add(t);
                        H_Real.Add(c.Real);
                        H_Imaginary.Add(c.Imaginary);
                        H_Phase.Add(c.Phase);
                        H_Modulus.Add(c.Modulus);
                        H_Argument.Add(c.GetArgument());
                    }
                }

                (CommandParameters13[ParameterNames.Control_Index].Value as List<double>).Add(index++);
                (CommandParameters13[ParameterNames.Control_CurrentRange].Value as List<double>).Add(Convert.ToDouble(fhe.CurrentRange));
                (CommandParameters13[ParameterNames.Control_CurrentRangeError].Value as List<double>).Add(fhe.CurrentRangeError);
                (CommandParameters13[ParameterNames.Control_AmplitudeMVY].Value as List<double>).Add(fhe.yAmplitudeMV);
                (CommandParameters13[ParameterNames.Control_AmplitudeMV].Value as List<double>).Add(fhe.xAmplitudeMV);
                (CommandParameters13[ParameterNames.Control_AmplitudePV].Value as List<double>).Add(fhe.AmplitudePV);
                (CommandParameters13[ParameterNames.Control_OverloadX].Value as List<double>).Add(Convert.ToDouble(fhe.xOverload));
                (CommandParameters13[ParameterNames.Control_ResolutionX].Value as List<double>).Add(Convert.ToDouble(fhe.xResolution));
                (CommandParameters13[ParameterNames.Control_OffsetX].Value as List<double>).Add(fhe.xPredictedtedBncOffset);
                (CommandParameters13[ParameterNames.Control_VoltageX].Value as List<double>).Add(fhe.xPredictedtedBncVoltage);
                (CommandParameters13[ParameterNames.Control_NoiseX].Value as List<double>).Add(fhe.xPredictedtedBncNoise);
                (CommandParameters13[ParameterNames.Control_OverloadY].Value as List<double>).Add(Convert.ToDouble(fhe.yOverload));
                (CommandParameters13[ParameterNames.Control_ResolutionY].Value as List<double>).Add(Convert.ToDouble(fhe.yResolution));
                (CommandParameters13[ParameterNames.Control_OffsetY].Value as List<double>).Add(fhe.yPredictedtedBncOffset);
                (CommandParameters13[ParameterNames.Control_VoltageY].Value as List<double>).Add(fhe.yPredictedtedBncVoltage);
                (CommandParameters13[ParameterNames.Control_NoiseY].Value as List<double>).Add(fhe.yPredictedtedBncNoise);
               
                // The intermediate lists are the objects registered with the snapshot calculator,
                // so they are cleared in place rather than replaced, giving the next pass empty
                // lists. The Control_ lists above received one entry on this pass whether or not
                // its data was stored.
                RawIntermediateChannelX.Clear();
                RawIntermediateChannelY.Clear();
                RawIntermediateFFTX.Clear();
                RawIntermediateFFTY.Clear();
                RawIntermediateBncVoltageFFTX.Clear();
                RawIntermediateBiasedFFTX.Clear();
                RawIntermediateBncVoltageFFTY.Clear();
                RawIntermediateBiasedFFTY.Clear();

                // A pause holds the loop here. Once the command is in any state other than
                // Running, the loop ends after the current pass.
                while ((CommandState == CommandState.Paused) && !CommandStateHelper.IsFinished(CommandState))
                {
                    System.Threading.Thread.Sleep(10);
                }

                if (this.CommandState != CommandState.Running)
                {
                    break;
                }
            }

            // Result checks after the loop. A range error of 1.0 or more is reported as an error.
            // A run of several passes in which every pass was repeated only for amplitude gets a
            // warning.
            var DsgFrequencyText = string.Format(new SIFormat(), "{0:#3$Hz} - ", DsgFrequency);
            if (CurrentRangeError >= 1.0)
            {
                ResultInfo.Add(new LanvaVan.Utils.Sequencer.ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, string.Format("{0}{1}", DsgFrequencyText, Properties.Resource.ImpedanceErrorTooHigh), this));
            }
            if (History.Count > 1)
            {
                if (History.FindAll(e => e.RemeasureOffsetX == false && e.RemeasureOffsetY == false && e.RemeasureResolutionX == false && e.RemeasureResolutionY == false && e.RemeasureCurrentRange == false && e.RemeasureAmplitude == true).Count == History.Count)
                {
                    ResultInfo.Add(new LanvaVan.Utils.Sequencer.ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Warning, string.Format("{0}{1}", DsgFrequencyText, Properties.Resource.ImpedanceWarningAmplitude), this));
                }
            }

            // The snapshot calculator is released here, so PrepareMeasurement creates a new one on
            // the next run.
            ImpedanceSnapshotCalculator.ReleaseFcl();
            ImpedanceSnapshotCalculator = null;
        }

        /// <summary>
        /// Releases the sampler connection and the analyzer reference taken in OnPrepare, then
        /// completes the base command.
        /// </summary>
        protected override void OnComplete(object[] args)
        {
            Sampler.ReleaseConnection();
            ImpedanceAnalyzer.Release();
            base.OnComplete(args);
        }

        /// <summary>
        /// Clears the outputs in place before the base reset.
        /// </summary>
        protected override void OnReset()
        {
            ClearData();
            base.OnReset();
        }

        /// <summary>
        /// Passes the call layer on to the sampler as well, so both resolve the same instrument.
        /// </summary>
        public void SetFcl(FunctionCallLayer fcl)
        {
            FCL = fcl;
            FIASampler.SetFcl(FCL);
        }

        /// <summary>
        /// Sets labels and units of the output parameters from the input selection's properties.
        /// The dynamic Raw* and DC entries are relabeled only if present; the H_* entries are
        /// written unconditionally, so they must exist. The analyzer is notified only after
        /// OnPrepare has assigned it.
        /// </summary>
        public void RenameChannelParameters(InputSelection inputselection)
        {
            FIASampler.FIAInputSelectionProperty inputProps = FIASampler.FIAInputSelectionProperties[inputselection];
            // AmplitudeUnit follows the input selection.
            this.AmplitudeUnit = inputProps.DsgAmplitudeUnit;
            if (CommandParameters13.Contains(ParameterNames.RawTime))
            {
                CommandParameters13[ParameterNames.RawTime].Text = Properties.Resource.ImpedanceTime;
                CommandParameters13[ParameterNames.RawTime].Unit = Properties.Resource.ImpedanceTimeUnit;
            }
            if (CommandParameters13.Contains(ParameterNames.RawChannelX))
            {
                CommandParameters13[ParameterNames.RawChannelX].Text = string.Format("{0} {1}", inputProps.ChannelXText, Properties.Resource.ac);
                CommandParameters13[ParameterNames.RawChannelX].Unit = inputProps.ChannelXUnit;
            }
            if (CommandParameters13.Contains(ParameterNames.RawADCResolutionX))
            {
                CommandParameters13[ParameterNames.RawADCResolutionX].Text = string.Format("{0} {1}", inputProps.ChannelXText, Properties.Resource.Resolution);
                CommandParameters13[ParameterNames.RawADCResolutionX].Unit = "%";
            }
            if (CommandParameters13.Contains(ParameterNames.RawFrequencies))
            {
                CommandParameters13[ParameterNames.RawFrequencies].Text = Properties.Resource.ImpedanceFrequency;
                CommandParameters13[ParameterNames.RawFrequencies].Unit = Properties.Resource.ImpedanceFrequencyUnit;
            }
            if (CommandParameters13.Contains(ParameterNames.RawFFTX))
            {
                CommandParameters13[ParameterNames.RawFFTX].Text = string.Format("{0} {1}", inputProps.ChannelXText, Properties.Resource.FrequencyDomain);
            }
            if(CommandParameters13.Contains(ParameterNames.ChannelXDC))
            {
                CommandParameters13[ParameterNames.ChannelXDC].Text = string.Format("{0} {1}", inputProps.ChannelXText, Properties.Resource.dc);
                CommandParameters13[ParameterNames.ChannelXDC].Unit = inputProps.ChannelXUnit;
            }
            if (CommandParameters13.Contains(ParameterNames.RawChannelY))
            {
                CommandParameters13[ParameterNames.RawChannelY].Text = string.Format("{0} {1}", inputProps.ChannelYText, Properties.Resource.ac);
                CommandParameters13[ParameterNames.RawChannelY].Unit = inputProps.ChannelYUnit;
            }
            if (CommandParameters13.Contains(ParameterNames.RawADCResolutionY))
            {
                CommandParameters13[ParameterNames.RawADCResolutionY].Text = string.Format("{0} {1}", inputProps.ChannelYText, Properties.Resource.Resolution);
                CommandParameters13[ParameterNames.RawADCResolutionY].Unit = "%";
            }
            if (CommandParameters13.Contains(ParameterNames.RawFFTY))
            {
                CommandParameters13[ParameterNames.RawFFTY].Text = string.Format("{0} {1}", inputProps.ChannelYText, Properties.Resource.FrequencyDomain);
            }
            if (CommandParameters13.Contains(ParameterNames.ChannelYDC))
            {
                CommandParameters13[ParameterNames.ChannelYDC].Text = string.Format("{0} {1}", inputProps.ChannelYText, Properties.Resource.dc);
                CommandParameters13[ParameterNames.ChannelYDC].Unit = inputProps.ChannelYUnit;
            }
            CommandParameters13[ParameterNames.H_Modulus].Text = inputProps.TransferText;
            CommandParameters13[ParameterNames.H_Modulus].Unit = inputProps.TransferUnit;
            CommandParameters13[ParameterNames.H_Phase].Text = inputProps.PhaseText;
            CommandParameters13[ParameterNames.H_Phase].Unit = Symbols.Degrees;
            CommandParameters13[ParameterNames.H_Real].Text = inputProps.RealText;
            CommandParameters13[ParameterNames.H_Real].Unit = inputProps.TransferUnit;
            CommandParameters13[ParameterNames.H_Imaginary].Text = inputProps.ImaginaryText;
            CommandParameters13[ParameterNames.H_Imaginary].Unit = inputProps.TransferUnit;

            if (ImpedanceAnalyzer != null)
            {
                ImpedanceAnalyzer.OnChannelsRenamed(inputProps);
            }
        }

        /// <summary>
        /// Steady-state wait in seconds: SteadyStateMinimumCycles periods capped at
        /// SteadyStateMaximumTime, or SteadyStateFraction / DsgFrequency if that is longer.
        /// Example: 1 Hz with 10 cycles, a 1.0 s maximum and fraction 0 gives max(min(10, 1), 0) =
        /// 1 s; at 100 Hz the result is 0.1 s.
        /// </summary>
        private double DetermineSteadyStateTime()
        {
            double steadyStateTimeByFrequency = this.SteadyStateFraction / DsgFrequency;
            double timeByMaximum = this.SteadyStateMaximumTime;
            return Math.Max(Math.Min(this.SteadyStateMinimumCycles / DsgFrequency, timeByMaximum), steadyStateTimeByFrequency);
        }



        /// <summary>
        /// Runs before saved fields are restored, so these defaults remain only for fields missing
        /// from the stream, such as control properties absent from older saves. The prediction
        /// validity flags default to false.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            MaximumRemeasurements = 25;
            PredictedAmplitudeGain = 1;
            AmplitudeControlInteractive = false;
            AmplitudeControlFrequency = 1e3;
            AmplitudeThresholdPercent = 5;
            OffsetXThresholdAbsolute = 0.1;
            OffsetYThresholdAbsolute = 0.1;
            OverloadLevelX = 100;
            OverloadLevelY = 100;
            AutomaticGainingXInteractive = true;
            MinimumResolutionX = 32;
            AutomaticGainingYInteractive = true;
            MinimumResolutionY = 32;
            PredictedHysteresisValid = false;
            PredictedHysteresisMeasuring = false;
            PredictedCurrentValid = false;
            PredictedMeasuredValueValid = false;
            PredictedMeasuredXValid = false;
            PredictedMeasuredYValid = false;
            PredictedZValid = false;
            PredictedOverloadX = false;
            PredictedOverloadY = false;
            PredictedFullOverloadX = false;
            PredictedFullOverloadY = false;
        }

        /// <summary>
        /// Upgrades parameter sets from older saves. It adds entries that did not exist, converts
        /// enum gaining settings, moves or drops obsolete entries and renames misspelled keys. It
        /// also re-parents each ensured entry to this command, which the FIASampler ownership check
        /// relies on.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Results
            if (!CommandParameters13.Contains("CurrentRangeError"))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.CurrentRangeError, ParameterNames.CurrentRangeError, new ParameterObject(0.0), IParameterDirection.Out, "%", ParameterType.Result));
            }
            CommandParameters13[ParameterNames.CurrentRangeError].Parent = this;
            if (!CommandParameters13.Contains("Time"))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Time, ParameterNames.Time, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.Signal));
            }
            CommandParameters13[ParameterNames.Time].Parent = this;

            // Control
            if (!CommandParameters13.Contains(ParameterNames.AmplitudeRms))
            {
                // Commands saved without AmplitudeRms get false, whereas new commands default to
                // true.
                this.CommandParameters13.Add(new CommandParameter(this, ParameterNames.AmplitudeRms, ParameterNames.AmplitudeRms, new ParameterObject(false), IParameterDirection.In, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.AmplitudeRms].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.AmplitudeUnit))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeUnit, ParameterNames.AmplitudeUnit, new ParameterObject(string.Empty)));
            }
            CommandParameters13[ParameterNames.AmplitudeUnit].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.AutomaticAmplitudeCompensation))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticAmplitudeCompensation, ParameterNames.AutomaticAmplitudeCompensation, new ParameterObject(true), IParameterDirection.In, string.Empty, ParameterType.None));                
            }
            CommandParameters13[ParameterNames.AutomaticAmplitudeCompensation].Parent = this;

            if (!CommandParameters13.Contains(ParameterNames.MeasurementCount))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.MeasurementCount, ParameterNames.MeasurementCount, new ParameterObject(0), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.MeasurementCount].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.AutomaticOffsetCompensationX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticOffsetCompensationX, ParameterNames.AutomaticOffsetCompensationX, new ParameterObject(true), IParameterDirection.In));
            }
            CommandParameters13[ParameterNames.AutomaticOffsetCompensationX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.AutomaticOffsetCompensationY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticOffsetCompensationY, ParameterNames.AutomaticOffsetCompensationY, new ParameterObject(true), IParameterDirection.In));
            }
            CommandParameters13[ParameterNames.AutomaticOffsetCompensationY].Parent = this;
            // Enum values from older saves are converted into the boolean plus the matching
            // Interactive property.
            if (CommandParameters13.Contains(ParameterNames.AutomaticGainingX) && CommandParameters13[ParameterNames.AutomaticGainingX].Value is AutomaticGainingMethod)
            {
                switch ((AutomaticGainingMethod)CommandParameters13[ParameterNames.AutomaticGainingX].Value)
                {
                    case AutomaticGainingMethod.Full:
                        CommandParameters13[ParameterNames.AutomaticGainingX].Value = true;
                        AutomaticGainingXInteractive = true;
                        break;
                    case AutomaticGainingMethod.Prediction:
                        CommandParameters13[ParameterNames.AutomaticGainingX].Value = true;
                        AutomaticGainingXInteractive = false;
                        break;
                    default:
                        CommandParameters13[ParameterNames.AutomaticGainingX].Value = false;
                        AutomaticGainingXInteractive = false;
                        break;
                }
            }
            if (CommandParameters13.Contains(ParameterNames.AutomaticGainingY) && CommandParameters13[ParameterNames.AutomaticGainingY].Value is AutomaticGainingMethod)
            {
                switch ((AutomaticGainingMethod)CommandParameters13[ParameterNames.AutomaticGainingY].Value)
                {
                    case AutomaticGainingMethod.Full:
                        CommandParameters13[ParameterNames.AutomaticGainingY].Value = true;
                        AutomaticGainingYInteractive = true;
                        break;
                    case AutomaticGainingMethod.Prediction:
                        CommandParameters13[ParameterNames.AutomaticGainingY].Value = true;
                        AutomaticGainingYInteractive = false;
                        break;
                    default:
                        CommandParameters13[ParameterNames.AutomaticGainingY].Value = false;
                        AutomaticGainingYInteractive = false;
                        break;
                }
            }
            // Entries still missing after the conversion are added as automatic.
            if (!CommandParameters13.Contains(ParameterNames.AutomaticGainingX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticGainingX, ParameterNames.AutomaticGainingX, new ParameterObject(true), IParameterDirection.In));
            }
            CommandParameters13[ParameterNames.AutomaticGainingX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.AutomaticGainingY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.AutomaticGainingY, ParameterNames.AutomaticGainingY, new ParameterObject(true), IParameterDirection.In));
            }
            CommandParameters13[ParameterNames.AutomaticGainingY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.GainX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.GainX, ParameterNames.GainX, new ParameterObject(1.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.GainX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.GainY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.GainY, ParameterNames.GainY, new ParameterObject(1.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.GainY].Parent = this;
            // An old MinimumResolutionGainX entry owned by this command moves into
            // MinimumResolutionX and is removed, unless its PropertyName is ResolutionX.
            if (CommandParameters13.Contains("MinimumResolutionGainX") && this.Equals(CommandParameters13["MinimumResolutionGainX"].Parent) && CommandParameters13["MinimumResolutionGainX"].PropertyName != "ResolutionX")
            {
                MinimumResolutionX = CommandParameters13["MinimumResolutionGainX"].ValueAsDouble;
                this.CommandParameters13.Remove(CommandParameters13["MinimumResolutionGainX"]);
            }
            if (CommandParameters13.Contains("MinimumResolutionGainY") && this.Equals(CommandParameters13["MinimumResolutionGainY"].Parent) && CommandParameters13["MinimumResolutionGainY"].PropertyName != "ResolutionY")
            {
                MinimumResolutionY = CommandParameters13["MinimumResolutionGainY"].ValueAsDouble;
                this.CommandParameters13.Remove(CommandParameters13["MinimumResolutionGainY"]);
            }


            // Sample settings
            if(!CommandParameters13.Contains(ParameterNames.Smpl_LineFrequencyLowerThreshold))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_LineFrequencyLowerThreshold, "Smpl_LineFrequencyLowerThreshold", new ParameterObject(20.0)));
            }
            CommandParameters13[ParameterNames.Smpl_LineFrequencyLowerThreshold].Parent = this;
            if(!CommandParameters13.Contains(ParameterNames.Smpl_LineFrequencyUpperThreshold))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Smpl_LineFrequencyUpperThreshold, "Smpl_LineFrequencyUpperThreshold", new ParameterObject(20.0)));
            }
            CommandParameters13[ParameterNames.Smpl_LineFrequencyUpperThreshold].Parent = this;

            // Control intermediates
            if (CommandParameters13.Contains("ChannelXResolution") && this.Equals(CommandParameters13["ChannelXResolution"].Parent))
            {
                // Obsolete entries are removed only when this command owns them.
                CommandParameters13.Remove(CommandParameters13["ChannelXResolution"]);
            }
            if (CommandParameters13.Contains("ChannelYResolution") && this.Equals(CommandParameters13["ChannelYResolution"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["ChannelYResolution"]);
            }
            if (CommandParameters13.Contains("PID_AmplitudeMV") && this.Equals(CommandParameters13["PID_AmplitudeMV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_AmplitudeMV"]);
            }
            if (CommandParameters13.Contains("PID_AmplitudePV") && this.Equals(CommandParameters13["PID_AmplitudePV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_AmplitudePV"]);
            }
            if (CommandParameters13.Contains("PID_ResolutionXMV") && this.Equals(CommandParameters13["PID_ResolutionXMV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_ResolutionXMV"]);
            }
            if (CommandParameters13.Contains("PID_ResolutionXPV") && this.Equals(CommandParameters13["PID_ResolutionXPV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_ResolutionXPV"]);
            }
            if (CommandParameters13.Contains("PID_ResolutionYMV") && this.Equals(CommandParameters13["PID_ResolutionYMV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_ResolutionYMV"]);
            }
            if (CommandParameters13.Contains("PID_ResolutionYPV") && this.Equals(CommandParameters13["PID_ResolutionYPV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_ResolutionYPV"]);
            }
            if (CommandParameters13.Contains("PID_OffsetXMV") && this.Equals(CommandParameters13["PID_OffsetXMV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_OffsetXMV"]);
            }
            if (CommandParameters13.Contains("PID_OffsetXPV") && this.Equals(CommandParameters13["PID_OffsetXPV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_OffsetXPV"]);
            }
            if (CommandParameters13.Contains("PID_OffsetYMV") && this.Equals(CommandParameters13["PID_OffsetYMV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_OffsetYMV"]);
            }
            if (CommandParameters13.Contains("PID_OffsetYPV") && this.Equals(CommandParameters13["PID_OffsetYPV"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_OffsetYPV"]);
            }
            if (CommandParameters13.Contains("PID_Index") && this.Equals(CommandParameters13["PID_Index"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PID_Index"]);
            }
            if (CommandParameters13.Contains("PredictedtedBncVoltageX") && this.Equals(CommandParameters13["PredictedtedBncVoltageX"].Parent))
            {
                // Misspelled keys are renamed in place, so the saved values reappear under the
                // current key.
                CommandParameters13["PredictedtedBncVoltageX"].Name = CommandParameters13["PredictedtedBncVoltageX"].PropertyName = ParameterNames.PredictedBncVoltageX;
            }
            if (CommandParameters13.Contains("PredictedtedBncVoltageY") && this.Equals(CommandParameters13["PredictedtedBncVoltageY"].Parent))
            {
                CommandParameters13["PredictedtedBncVoltageY"].Name = CommandParameters13["PredictedtedBncVoltageY"].PropertyName = ParameterNames.PredictedBncVoltageY;
            }
            if (CommandParameters13.Contains("PredictedtedBncOffsetX") && this.Equals(CommandParameters13["PredictedtedBncOffsetX"].Parent))
            {
                CommandParameters13["PredictedtedBncOffsetX"].Name = CommandParameters13["PredictedtedBncOffsetX"].PropertyName = ParameterNames.PredictedBncOffsetX;
            }
            if (CommandParameters13.Contains("PredictedtedBncOffsetY") && this.Equals(CommandParameters13["PredictedtedBncOffsetY"].Parent))
            {
                CommandParameters13["PredictedtedBncOffsetY"].Name = CommandParameters13["PredictedtedBncOffsetY"].PropertyName = ParameterNames.PredictedBncOffsetY;
            }
            if (CommandParameters13.Contains("PredictedR") && this.Equals(CommandParameters13["PredictedR"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PredictedR"]);
            }
            if (CommandParameters13.Contains("PredictedCurrentRange") && this.Equals(CommandParameters13["PredictedCurrentRange"].Parent))
            {
                CommandParameters13.Remove(CommandParameters13["PredictedCurrentRange"]);
            }
            if (!CommandParameters13.Contains(ParameterNames.PredictedCurrent))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedCurrent, ParameterNames.PredictedCurrent, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedCurrent].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedZ))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedZ, ParameterNames.PredictedZ, new ParameterObject(new List<Maths.Complex>()), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedZ].Parent = this;

            // Older versions
            if (CommandParameters13[ParameterNames.PredictedZ].Value is Complex)
            {
                // A PredictedZ saved as a single Complex is replaced by an empty list, so its
                // value is dropped.
                CommandParameters13.Remove(CommandParameters13[ParameterNames.PredictedZ]);
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedZ, ParameterNames.PredictedZ, new ParameterObject(new List<Maths.Complex>()), IParameterDirection.InOut));
            }

            CommandParameters13[ParameterNames.PredictedZ].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedMeasuredValue))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedMeasuredValue, ParameterNames.PredictedMeasuredValue, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedMeasuredValue].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBncNoiseX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncNoiseX, ParameterNames.PredictedBncNoiseX, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBncNoiseX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBncNoiseY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncNoiseY, ParameterNames.PredictedBncNoiseY, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBncNoiseY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBiasedOffsetX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBiasedOffsetX, ParameterNames.PredictedBiasedOffsetX, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBiasedOffsetX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBiasedOffsetY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBiasedOffsetY, ParameterNames.PredictedBiasedOffsetY, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBiasedOffsetY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBncAmplitudeX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncAmplitudeX, ParameterNames.PredictedBncAmplitudeX, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBncAmplitudeX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.PredictedBncAmplitudeY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.PredictedBncAmplitudeY, ParameterNames.PredictedBncAmplitudeY, new ParameterObject(0.0), IParameterDirection.InOut));
            }
            CommandParameters13[ParameterNames.PredictedBncAmplitudeY].Parent = this;

            // FIA channel chart output
            if (!CommandParameters13.Contains(ParameterNames.Control_Index))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_Index, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_Index].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_CurrentRange))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_CurrentRange, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_CurrentRange].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_CurrentRangeError))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_CurrentRangeError, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_CurrentRangeError].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_AmplitudeMVY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudeMVY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_AmplitudeMVY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_AmplitudeMV))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudeMV, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_AmplitudeMV].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_AmplitudePV))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_AmplitudePV, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_AmplitudePV].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_NoiseX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_NoiseX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_NoiseX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_OffsetX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OffsetX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_OffsetX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_VoltageX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_VoltageX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_VoltageX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_OverloadX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OverloadX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_OverloadX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_ResolutionX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_ResolutionX, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_ResolutionX].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_NoiseY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_NoiseY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_NoiseY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_OffsetY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OffsetY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_OffsetY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_VoltageY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_VoltageY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_VoltageY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_OverloadY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_OverloadY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_OverloadY].Parent = this;
            if (!CommandParameters13.Contains(ParameterNames.Control_ResolutionY))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.Control_ResolutionY, string.Empty, new ParameterObject(new List<double>()), IParameterDirection.Out, string.Empty, ParameterType.None));
            }
            CommandParameters13[ParameterNames.Control_ResolutionY].Parent = this;

            // FIASampler - InputSelection - AmplitudeFFT
            if (this.FIASampler.FIAInputSelectionProperties.ContainsKey(InputSelection.ECI10M))
            {
                // The amplitude-FFT calculators are removed from the ECI10M input.
                FIASampler.FIAInputSelectionProperty inputProps = this.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M];
                if (inputProps.ChannelXCalculators.ContainsKey("POTENTIALAMPLITUDEFFT"))
                {
                    inputProps.ChannelXCalculators.Remove("POTENTIALAMPLITUDEFFT");
                }
                if (inputProps.ChannelYCalculators.ContainsKey("CURRENTAMPLITUDEFFT"))
                {
                    inputProps.ChannelYCalculators.Remove("CURRENTAMPLITUDEFFT");
                }
            }
            // The input selection is normalized to the main module: a CBA gets ECI10M instead of
            // Internal, and other modules get Internal instead of ECI10M. FCL is null after
            // deserialization, hence the fallback to the default instance. The sampler is set
            // directly, so no relabel happens here.
            if (((TheRenteria.FindInstance(FCL) ?? TheRenteria.DefaultInstance).GetMainElectrochemicalInterface()).MainModule is HCba)
            {
                if (FIASampler.InputSelection == InputSelection.Internal)
                {
                    FIASampler.InputSelection = Renteria.InputSelection.ECI10M;
                }
            }
            else
            {
                if (FIASampler.InputSelection == InputSelection.ECI10M)
                {
                    FIASampler.InputSelection = Renteria.InputSelection.Internal;
                }
            }

            // Field initializers do not run on deserialization, so the dictionary is re-created
            // here when missing.
            if (PredictedNoises == null)
            {
                PredictedNoises = new Dictionary<LanvaVan.Utils.CurrentRange, double>();
            }
        }

        [Editor(typeof(FIAOptionsTypeEditorHelper), typeof(System.Drawing.Design.UITypeEditor))]
        public HOption Options { get; set; }

        public HOption PreScanOptions { get; set; }

        public HOption PostScanOptions { get; set; }

        /// <summary>
        /// Pre-scan and post-scan options are not supported; their setters throw
        /// NotSupportedException.
        /// </summary>
        public bool IsPreScanOptionSupported
        {
            get { return false; }
        }

        public bool IsPostScanOptionSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Delegates the assignment to HOption.SetOption with this command as the target.
        /// </summary>
        public void SetOption(HOption option)
        {
            HOption.SetOption(option, this);
        }

        public void SetPreScanOption(HOption option)
        {
            throw new NotSupportedException();
        }

        public void SetPostScanOption(HOption option)
        {
            throw new NotSupportedException();
        }

        public bool IsGlobalOption { get; set; }

        /// <summary>
        /// Returns a simulator built around this command.
        /// </summary>
        public override Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
        {
            return new Simulation.SimFIAMeasurement(this);
        }

        /// <summary>
        /// Longest whole number of beat periods 1 / |periodic − applied| that does not exceed
        /// maximumAcquisitionTime, but at least one period even if that is longer. Example: 48.5 Hz
        /// against 50 Hz with 1.0 s gives a period of 0.667 s; two periods would be 1.33 s, so the
        /// result is 0.667 s.
        /// </summary>
        public static double DetermineAquisitionTimePeriodic(double frequencyApplied, double frequencyPeriodic, double maximumAcquisitionTime)
        {
            double dFrequency = Math.Abs(frequencyPeriodic - frequencyApplied);
            // Equal frequencies have no beat, so the method throws DivideByZeroException, which
            // FIASettingsCalculate catches.
            if (dFrequency <= double.Epsilon)
            {
                throw new DivideByZeroException(string.Format("DetermineAquisitionTimePeriodic({0}, {1}, ...)", frequencyApplied, frequencyPeriodic));
            }
            int bigCycles = 1;
            while (Convert.ToDouble(bigCycles + 1) * (1.0 / dFrequency) <= maximumAcquisitionTime)
            {
                ++bigCycles;
            }
            return Convert.ToDouble(bigCycles) * (1.0 / dFrequency);
        }

        /// <summary>
        /// Rounds the beat duration to whole applied cycles and raises the count to the minimum.
        /// error reports, in percent, how far those cycles miss the beat duration. Example: dT
        /// 0.667 s at 48.5 Hz gives 32.33, rounded to 32, which span 0.6598 s, an error of about
        /// 1.03 %.
        /// </summary>
        public static int DetermineCyclesOfAppliedFrequencyPeriodic(double frequencyApplied, double frequencyPeriodic, int cyclesInAveragedData, int minimumCyclesOfAppliedFrequency, double maximumAcquisitionTime, out double error)
        {
            double dT = DetermineAquisitionTimePeriodic(frequencyApplied, frequencyPeriodic, maximumAcquisitionTime);

            int cycles = Convert.ToInt32(Math.Round((dT) / (1 / frequencyApplied)));
            if (cycles < minimumCyclesOfAppliedFrequency)
            {
                cycles = minimumCyclesOfAppliedFrequency;
            }
            error = Math.Abs(dT - cycles * (1.0 / frequencyApplied)) / Math.Abs(dT) * 100;
            return cycles;
        }

        /// <summary>
        /// Whole applied cycles that fit in maximumAcquisitionTime, rounded down to a multiple of
        /// cyclesInAveragedData once above it, then raised to the minimum. Example: 256 Hz, 1.25 s
        /// and a block of 128 give 320 cycles, reduced to 2 × 128 = 256.
        /// </summary>
        public static int DetermineCyclesOfAppliedFrequency(double frequencyApplied, int cyclesInAveragedData, int minimumCyclesOfAppliedFrequency, double maximumAcquisitionTime)
        {
            int cycles = Convert.ToInt32(Math.Floor((maximumAcquisitionTime) / (1 / frequencyApplied)));
            if (cycles > cyclesInAveragedData)
            {
                cycles = Math.Max(1, cycles / cyclesInAveragedData) * cyclesInAveragedData;
            }

            if (cycles < minimumCyclesOfAppliedFrequency)
            {
                cycles = minimumCyclesOfAppliedFrequency;
            }

            return cycles;
        }

        /// <summary>
        /// Cycles of the lowest frequency per averaged block: the block count divided by
        /// max/lowest, floored, and at least 1. Example: 100 and 300 Hz with 128 give floor(42.67)
        /// = 42.
        /// </summary>
        public static int DetermineCyclesInAverage(double lowestFrequencyApplied, double maximumFrequencyApplied, int cyclesInAveragedData)
        {
            double dCyclesInAveragedData = Convert.ToDouble(cyclesInAveragedData);
            return Math.Max(1, Convert.ToInt32(Math.Floor(dCyclesInAveragedData / (maximumFrequencyApplied / lowestFrequencyApplied))));
        }

        /// <summary>
        /// Replaced in OnPrepare on each run and appended to at the end of OnStart.
        /// </summary>
        public List<Utils.Sequencer.ResultInfo> ResultInfo { get; private set; }
    }
}

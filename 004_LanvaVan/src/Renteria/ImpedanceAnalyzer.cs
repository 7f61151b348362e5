/*
 * Contract for a frequency impedance analyzer. The amplitude, frequency, wave type, DSG and custom
 * frequency multiplier settings shape the output, while the coupling and line frequency filter
 * settings apply to the inputs. Two ImpedanceChannel inputs, X and Y, are read, and Start, Abort
 * and Finished drive a measurement whose RunningState and busy flag can be queried. Events report
 * setting changes, applied FIASettings, impedance snapshots, elapsed time and renamed channels.
 * The last three events are paired with On methods that take their data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Renteria
{
    public interface ImpedanceAnalyzer
    {
        /// <summary>
        /// As an example, a signal of 2 V peak to peak has an amplitude of 1 V.
        /// </summary>
        [Category(" F.I.A. - output "), Description("The amplitude, Vpp/2")]
        double Amplitude { get; set; }

        [Category(" F.I.A. - output "), Description("Multiply factor for wave type custom-frequency")]
        int CustomFrequencyMultiplier1 { get; set; }
        [Category(" F.I.A. - output "), Description("Multiply factor for wave type custom-frequency")]
        int CustomFrequencyMultiplier2 { get; set; }

        List<IFunction<double, double>> DsgAmplitudeFunctions { get; }

        [Category(" F.I.A. - output "), Description("The frequency to apply")]
        double Frequency { get; set; }

        [Category(" F.I.A. - output "), Description("The acquisition time required with current settings")]
        double AcquisitionTime { get; }

        Fra2.WaveType WaveType { get; set; }

        event ValueChangeEventHandler<double> FrequencyChanged;
        event ValueChangeEventHandler<double> AmplitudeChanged;
        event ValueChangeEventHandler<bool> DsgChanged;
        event ValueChangeEventHandler<Fra2.WaveType> WaveTypeChanged;

        InputCoupling Coupling { get; set; }
        bool LineFrequencyFilter { get; set; }
        bool Dsg { get; set; }

        RunningState RunningState { get; }
        bool IsMeasuringBusy { get; }

        /// <summary>
        /// Uses InputSelection, which adds ECI10M to internal and external, and has its own change
        /// event.
        /// </summary>
        InputSelection InputSelectionEx { get; set; }
        event ValueChangeEventHandler<InputSelection> InputSelectionExChanged;

        int CyclesInRawData { get; }
        int CyclesInAveragedData { get; }

        [Category(" F.I.A. - output "), Description("Number of points in averaged(=fft) data (fft size)")]
        int PointsInAveragedData { get; }

        ImpedanceChannel ChannelX { get; }
        ImpedanceChannel ChannelY { get; }

        /// <summary>
        /// With undersampling, consecutive raw points are dt plus N whole periods apart. For
        /// example, dt = 1 µs, a period of 1 ms and N = 1 give a spacing of 1.001 ms.
        /// </summary>
        [Category(" F.I.A. - output "), Description("Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling.")]
        double dTBasis { get; }

        event ValueEventHandler<FIASettings> FIASettingsApplied;
        event ValueEventHandler<ImpedanceCalculation> ImpedanceSnapshotCalculated;
        void OnImpedanceSnapshotCalculated(ImpedanceCalculation isc);
        event ValueEventHandler<FIAElapsedTime> TimeElapsed;
        void OnTimeElapsed(FIAElapsedTime.TimeType type, double elapsed, double estimated);
        event ValueEventHandler<FIASampler.FIAInputSelectionProperty> ChannelsRenamed;
        void OnChannelsRenamed(FIASampler.FIAInputSelectionProperty properties);

        void Overload_Reset();

        void Start();
        void Abort();
        void Finished();
        void Initialize();
        int Release();
        double DetermineDsgAmplitudeTop(double amplitude, Fra2.WaveType wavetype, bool rms);
        ImpedanceCalculation CreateImpedanceSnapshotCalculator();
        ImpedanceOffsetMeasurement CreateImpedanceOffsetMeasurement(Instrument instrument);

        double BinFrequency(double fBasis);

        double AdcSamplingFrequency { get; }
         double CorrelationFrequency { get; }
        double MaxAppliedFrequency(double baseFrequency, Fra2.WaveType waveType);

        void ApplyFIASettings(FIASettings settings);

        /// <summary>
        /// The settings are untyped, so each implementation decides which type it accepts.
        /// </summary>
        void ApplyModuleSpecificFIASettings(object settings);
    }
}

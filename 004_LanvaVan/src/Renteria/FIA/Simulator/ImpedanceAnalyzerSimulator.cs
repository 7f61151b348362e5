/*
 * Stands in for the impedance analyzer without hardware. It keeps the signal settings and raises a
 * change event whenever one of them takes a new value. ApplyFIASettings copies sampling and
 * averaging sizes from an FIASettingsIA object into read-only properties and then raises
 * FIASettingsApplied. Start lists the frequencies of interest for the current frequency and wave
 * type, gives each the set amplitude, and asks both simulated channels to build raw data through
 * per-channel scaling functions. Factory methods hand out simulator calculation and
 * offset-measurement objects, and the FCL is used in Start to find the main electrochemical
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using LanvaVan.Utils;
using LanvaVan.Maths.Generators;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Simulator
{
   public class ImpedanceAnalyzerSimulator : EObjectBase, ImpedanceAnalyzer, IPrepareWithFcl
   {
      private double   _frequency;
      private double   _amplitude;
      private LanvaVan.Renteria.Fra2.WaveType _waveType;

      private bool             _dsg;
      
      private InputSelection _InputSelectionEx;

      [ field: NonSerialized() ]
      private ValueChangeEventHandler<double> _FrequencyChanged;
      private ValueChangeEventHandler<double> _AmplitudeChanged;
      private ValueChangeEventHandler<bool> _DsgChanged;
      private ValueChangeEventHandler<LanvaVan.Renteria.Fra2.WaveType> _WaveTypeChanged;
      private ValueChangeEventHandler<InputSelection> _InputSelectionExChanged;
      [ field: NonSerialized() ]
      private ValueEventHandler<FIASettings> _FIASettingsApplied;
      [ field: NonSerialized() ]
      private ValueEventHandler<ImpedanceCalculation> _impedanceSnapshotCalculated;
      [ field: NonSerialized() ]
      private ValueEventHandler<FIAElapsedTime> _timeElapsed;
      [ field: NonSerialized() ]
      private ValueEventHandler<FIASampler.FIAInputSelectionProperty> _channelsRenamed;

      /// <summary>
      /// The list starts empty rather than null, and the property setter replaces it by reference.
      /// </summary>
      private List<IFunction<double,double>> _dsgAmplitudeFunctions = new List<IFunction<double,double>>();

      /// <summary>
      /// Both channels are created here and the channel properties have no setter, so they are
      /// always simulator channels, which the casts in Overload_Reset and Start rely on.
      /// </summary>
      public ImpedanceAnalyzerSimulator( Renteria.Apk.FunctionCallLayer fcl )
      {
         this.FCL      = fcl;
         this.ChannelX = new ImpedanceChannelSimulator();
         this.ChannelY = new ImpedanceChannelSimulator();
      }

      protected override void OnFinalRelease( bool disposing )
      {
      }

      private Apk.FunctionCallLayer FCL
      {
         get;
         set;
      }

      #region ImpedanceAnalyzer members

      public double Frequency
      {
         get
         {
            return this._frequency;
         }
         set
         {
            // The new value is stored before the event fires, so handlers that read Frequency see
            // it. The event fires only on a real change, though NaN always counts as changed
            // because NaN never equals itself.
            double old_value = this._frequency;
            this._frequency = value;
            if ( old_value != this._frequency )
               OnFrequencyChanged( old_value, this._frequency );
         }
      }

      public double Amplitude
      {
         get
         {
            return this._amplitude;
         }
         set
         {
            // As with Frequency, the event fires only when the stored value differs from the old
            // one.
            double old_value = this._amplitude;
            this._amplitude = value;
            if ( old_value != this._amplitude )
               OnAmplitudeChanged( old_value, this._amplitude );
         }
      }

      public int CustomFrequencyMultiplier1
      {
         get;
         set;
      }

      public int CustomFrequencyMultiplier2
      {
         get;
         set;
      }

      public LanvaVan.Renteria.Fra2.WaveType WaveType
      {
         get
         {
            return this._waveType;
         }
         set
         {
            // Wave type, the DSG flag and input selection follow the same store-then-notify,
            // change-only rule.
            LanvaVan.Renteria.Fra2.WaveType old_value = this._waveType;
            this._waveType = value;
            if ( old_value != this._waveType )
               OnWaveTypeChanged( old_value, this._waveType );
         }
      }

      public bool Dsg
      {
         get
         {
            return this._dsg;
         }
         set
         {
            bool old_value = this._dsg;
            this._dsg = value;
            if ( old_value != this._dsg )
               OnDsgChanged( old_value, this._dsg );
         }
      }

      public InputSelection InputSelectionEx
      {
         get
         {
            return this._InputSelectionEx;
         }
         set
         {
            InputSelection old_value = this._InputSelectionEx;
            this._InputSelectionEx = value;
            if ( old_value != this._InputSelectionEx )
               OnInputSelectionExChanged( old_value, this._InputSelectionEx );
         }
      }

      /// <summary>
      /// The simulator offset measurement reads this value, and only DC coupling makes it report
      /// channel offsets.
      /// </summary>
      public InputCoupling Coupling
      {
         get;
         set;
      }

      public bool LineFrequencyFilter
      {
         get;
         set;
      }

      public List<IFunction<double, double>> DsgAmplitudeFunctions
      {
         get
         {
            return _dsgAmplitudeFunctions;
         }
         set
         {
            _dsgAmplitudeFunctions = value;
         }
      }

      public ImpedanceChannel ChannelX { get; }
      public ImpedanceChannel ChannelY { get; }

      public double AcquisitionTime
      {
         // Example: 4096 raw points at 1,000,000 Hz give 0.004096 s. Before ApplyFIASettings both
         // values are zero and the result is NaN.
         get { return this.PointInRawData / this.AdcSamplingFrequency; }
      }

      public double AdcSamplingFrequency
      {
         get;
         private set;
      }

      public double CorrelationFrequency
      {
         get;
         private set;
      }

      public double CyclesOfAppliedFrequency
      {
         get;
         private set;
      }

      public int CyclesInRawData
      {
         get;
         private set;
      }

      public int PointInRawData
      {
         get;
         private set;
      }

      public int CyclesInAveragedData
      {
         get;
         private set;
      }

      public int PointsInAveragedData
      {
         get;
         private set;
      }

      public int AddsPerPoint
      {
         get;
         private set;
      }

      public int Overlays
      {
         get;
         private set;
      }

      public int InterLeavePoints
      {
         get;
         private set;
      }

      public int SamplingStep
      {
         get;
         private set;
      }

      /// <summary>
      /// Determines te status of the instrument.
      /// </summary>
      public RunningState RunningState
      {
         get;
         private set;
      }

      public bool IsMeasuringBusy
      { get { return false; } }

      [ System.ComponentModel.Description( "Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling." )
      ]
      public double dTBasis { get; private set; }

      /// <summary>
      /// Calcuates the resolution of the "mutlisine" out_parameter_set for a complete signal, given in Hz.
      /// </summary>
      /// <param name="fBasis">Lowest Frequency in Hz.</param>
      [ System.ComponentModel.Category( " F.I.A. - output " ) ]
      public double BinFrequency( double fBasis )
      {
         // Example: a 10 Hz basis with 4 cycles in averaged data gives 2.5 Hz. With zero cycles,
         // as before settings are applied, the result is positive infinity.
         return fBasis / Convert.ToDouble( this.CyclesInAveragedData );
      }

      public double MaxAppliedFrequency( double baseFrequency, LanvaVan.Renteria.Fra2.WaveType waveType )
      {
         // The last list entry is taken as the result, so this relies on the list ending with its
         // highest frequency and on it not being empty.
         IList<double> flist = LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic( baseFrequency, waveType );
         return flist[ flist.Count - 1 ];
      }

      #region Events

      /// <summary>
      /// Handlers are kept in private delegate fields through explicit add and remove accessors, so
      /// each On method can check for subscribers before raising.
      /// </summary>
      public event ValueChangeEventHandler<double> FrequencyChanged
      {
         add
         {
            _FrequencyChanged += value;
         }
         remove
         {
            _FrequencyChanged -= value;
         }
      }
      private void OnFrequencyChanged( double old, double value )
      {
         // A null delegate means no subscribers, and the raise is skipped.
         if ( _FrequencyChanged != null )
         {
            _FrequencyChanged( this, new ValueChangeEventArgs<double>( old, value ) );
         }
      }
      public event ValueChangeEventHandler<double> AmplitudeChanged
      {
         add
         {
            _AmplitudeChanged += value;
         }
         remove
         {
            _AmplitudeChanged -= value;
         }
      }
      private void OnAmplitudeChanged( double old, double value )
      {
         if ( _AmplitudeChanged != null )
         {
            _AmplitudeChanged( this, new ValueChangeEventArgs<double>( old, value ) );
         }
      }
      public event ValueChangeEventHandler<bool> DsgChanged
      {
         add
         {
            _DsgChanged += value;
         }
         remove
         {
            _DsgChanged -= value;
         }
      }
      private void OnDsgChanged( bool old, bool value )
      {
         if ( _DsgChanged != null )
         {
            _DsgChanged( this, new ValueChangeEventArgs<bool>( old, value ) );
         }
      }
      public event ValueChangeEventHandler<LanvaVan.Renteria.Fra2.WaveType> WaveTypeChanged
      {
         add
         {
            _WaveTypeChanged += value;
         }
         remove
         {
            _WaveTypeChanged -= value;
         }
      }
      private void OnWaveTypeChanged( LanvaVan.Renteria.Fra2.WaveType old, LanvaVan.Renteria.Fra2.WaveType value )
      {
         if ( _WaveTypeChanged != null )
         {
            _WaveTypeChanged( this, new ValueChangeEventArgs<LanvaVan.Renteria.Fra2.WaveType>( old, value ) );
         }
      }

      public event ValueChangeEventHandler<InputSelection> InputSelectionExChanged
      {
         add
         {
            _InputSelectionExChanged += value;
         }
         remove
         {
            _InputSelectionExChanged -= value;
         }
      }
      private void OnInputSelectionExChanged( InputSelection old, InputSelection value )
      {
         if ( _InputSelectionExChanged != null )
         {
            _InputSelectionExChanged( this, new ValueChangeEventArgs<InputSelection>( old, value ) );
         }
      }

      public event ValueEventHandler<FIASettings> FIASettingsApplied
      {
         add
         {
            _FIASettingsApplied += value;
         }
         remove
         {
            _FIASettingsApplied -= value;
         }
      }
      private void OnFIASettingsApplied( FIASettings settings )
      {
         if ( _FIASettingsApplied != null )
         {
            _FIASettingsApplied( this, new ValueEventArgs<FIASettings>( settings ) );
         }
      }

      public event ValueEventHandler<ImpedanceCalculation> ImpedanceSnapshotCalculated
      {
         add
         {
            _impedanceSnapshotCalculated += value;
         }
         remove
         {
            _impedanceSnapshotCalculated -= value;
         }
      }
      public void OnImpedanceSnapshotCalculated( ImpedanceCalculation isc )
      {
         if ( _impedanceSnapshotCalculated != null )
         {
            _impedanceSnapshotCalculated( this, new ValueEventArgs<ImpedanceCalculation>( isc ) );
         }
      }

      public event ValueEventHandler<FIAElapsedTime> TimeElapsed
      {
         add
         {
            _timeElapsed += value;
         }
         remove
         {
            _timeElapsed -= value;
         }
      }
      public void OnTimeElapsed( FIAElapsedTime.TimeType type, double elapsed, double estimated )
      {
         if ( _timeElapsed != null )
         {
            // The three arguments are packed into a new FIAElapsedTime on each raise.
            _timeElapsed( this, new ValueEventArgs<FIAElapsedTime>( new FIAElapsedTime() { Type = type, Elapsed = elapsed, Estimated = estimated } ) );
         }
      }
      public event ValueEventHandler<FIASampler.FIAInputSelectionProperty> ChannelsRenamed
      {
         add
         {
            _channelsRenamed += value;
         }
         remove
         {
            _channelsRenamed -= value;
         }
      }
      public void OnChannelsRenamed( FIASampler.FIAInputSelectionProperty properties )
      {
         if ( _channelsRenamed != null )
         {
            _channelsRenamed( this, new ValueEventArgs<FIASampler.FIAInputSelectionProperty>( properties ) );
         }
      }
      #endregion

      /// <summary>
      /// Clears the overload flag on both simulated channels and resets nothing else about them.
      /// </summary>
      public void Overload_Reset()
      {
         ( this.ChannelX as ImpedanceChannelSimulator ).Overload_Occured = false;
         ( this.ChannelY as ImpedanceChannelSimulator ).Overload_Occured = false;
      }

      /// <summary>
      /// Makes a measurement. The results are sent to the class that implements this interface. 
      /// </summary>
      public void Start()
      {
         // ChannelX is the measured current in dipolar mode, ChannelY the applied E
         Dictionary<double, double> input_params_channelX = new Dictionary<double, double>();
         // Every frequency of interest gets the same amplitude. Dictionary.Add throws
         // ArgumentException if the list repeats a frequency.
         foreach ( double fs in LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic( this.Frequency, this.WaveType ) )
         {
            input_params_channelX.Add( fs, this.Amplitude );
         }

         List<IFunction<double, double>> channelX_functions = new List<IFunction<double, double>>();
         // Only Internal input selection negates channel X; with any other selection its function
         // list stays empty.
         if ( this.InputSelectionEx == InputSelection.Internal )
         {
            // diplar mode, applied DC-current is inverse of applied voltage
            channelX_functions.Add( new FunctionFactor( -1.0 ) );
         }
         ( this.ChannelX as ImpedanceChannelSimulator ).CreateRawData( this, input_params_channelX, channelX_functions );

         // Channel Y gets the same dictionary object as channel X, not a copy, so both channels
         // are built from identical frequencies and amplitudes.
         Dictionary<double, double> input_params_channelY = input_params_channelX;
         List<IFunction<double, double>> channelY_functions = new List<IFunction<double, double>>();
         // For Internal or ECI10M input, channel Y is scaled by the inverse of the current-range
         // multiplier of the main electrochemical interface, so a multiplier of 0.001 gives a
         // factor of 1000. Other selections leave channel Y unscaled.
         if ( this.InputSelectionEx == InputSelection.Internal || this.InputSelectionEx == InputSelection.ECI10M )
         {
            // The FCL from the constructor or from the latest SetFcl decides which instrument
            // instance is queried here.
            HEI pstatOutput = TheRenteria.FindInstance( this.FCL ).GetMainElectrochemicalInterface();
            channelY_functions.Add( new FunctionFactor( Convert.ToDouble( 1.0 / LanvaVan.Utils.CurrentRangeConverter.ConvertToMultiplier( pstatOutput.CurrentRange ) ) ) );
         }
         ( this.ChannelY as ImpedanceChannelSimulator ).CreateRawData( this, input_params_channelY, channelY_functions );
      }

      /// <summary>
      /// Preemtively terminates the current measurement that might be going on.
      /// </summary>
      public void Abort()
      {
      }

      /// <summary>
      /// Implementation of the ImpedanceAnalyzer.
      /// </summary>
      public void Finished()
      {
      }

      /// <summary>
      /// Prepares the EIS-settings to be set.
      /// </summary>
      public void Initialize()
      {
      }

      public double DetermineDsgAmplitudeTop( double amplitude, LanvaVan.Renteria.Fra2.WaveType wavetype, bool rms )
      {
         // Without rms, the amplitude is returned unchanged for any wave type. With rms, it is
         // divided by a factor for the wave type, and any wave type other than the three listed
         // throws.
         double amplitude_top = amplitude;

         if ( rms )
         {
            // Sine uses the signal generator's effective-value factor, and the two multisine types
            // use fixed factors.
            switch ( wavetype )
            {
               case LanvaVan.Renteria.Fra2.WaveType.Sine:
                  amplitude_top /= SignalGenerator.EffectiveValueFactor_Sine;
                  break;

               case LanvaVan.Renteria.Fra2.WaveType.MultiSine5:
                  // Example: an RMS amplitude of 0.1 gives a top amplitude of 0.1 / 0.483821,
                  // about 0.2067.
                  amplitude_top /= 0.483821;
                  break;

               case LanvaVan.Renteria.Fra2.WaveType.MultiSine15:
                  amplitude_top /= 0.350825;
                  break;

               default:
                  throw new Exception( "Unsupported wavetype in RMS/TOP conversion" );
            }
         }
         return amplitude_top;
      }

      /// <summary>
      /// Creates a calculator.
      /// </summary>
      /// <returns>New measurement.</returns>
      public ImpedanceCalculation CreateImpedanceSnapshotCalculator()
      {
         // Each call returns a new calculator instance.
         return new ImpedanceCalculationSimulator();
      }

      /// <summary>
      /// Creates a snapshot of the offset measured
      /// </summary>
      /// <returns>Snapshot measurement</returns>
      public ImpedanceOffsetMeasurement CreateImpedanceOffsetMeasurement( Instrument instrument )
      {
         // The instrument argument is not used; the measurement reads this analyzer's coupling and
         // channel offsets when it samples.
         return new ImpedanceOffsetMeasurementSimulator( this );
      }

      #region IRemotableDeviceAndApplicationSettings member

      private void ApplyFIASettingsSimulator( LanvaVan.Renteria.FIA.IA.FIASettingsIA s )
      {
         this.AdcSamplingFrequency   = s.AdcSamplingFrequency;
         // CorrelationFrequency is taken from the settings' SamplingFrequency.
         this.CorrelationFrequency   = s.SamplingFrequency;
         this.CyclesOfAppliedFrequency = s.CyclesOfAppliedFrequency;
         this.PointInRawData         = s.PointsInRawData;
         this.CyclesInRawData        = s.CyclesInRawData;
         this.PointsInAveragedData   = s.PointsInAveragedData;
         this.CyclesInAveragedData   = s.CyclesInAveragedData;
         this.AddsPerPoint           = s.AddsPerPoint;
         this.Overlays               = s.Overlays;
         this.InterLeavePoints       = s.InterleavePoints;
         this.SamplingStep           = s.SamplingStep;
      }

      public void ApplyFIASettings( FIASettings settings )
      {
         // Settings must be FIASettingsIA: any other type becomes null through the as cast, and
         // the copy then throws NullReferenceException before the event is raised. The values are
         // copied before FIASettingsApplied fires, so handlers see them.
         ApplyFIASettingsSimulator( settings as LanvaVan.Renteria.FIA.IA.FIASettingsIA );

         OnFIASettingsApplied( settings );
      }

      public void ApplyModuleSpecificFIASettings( object settings )
      {
      }

      public void SetFcl( Apk.FunctionCallLayer fcl )
      {
         // Replaces the function call layer that Start uses to find the main electrochemical
         // interface.
         this.FCL = fcl;
      }

      #endregion

      #endregion


   }
}

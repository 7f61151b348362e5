/*
 * Adapts the IA hardware module to the ImpedanceAnalyzer interface. Frequency, Amplitude, Dsg,
 * WaveType and InputSelectionEx each pass their value to a monitor on every get and set, and the
 * matching Changed events attach handlers directly to those monitors. ChannelX wraps hardware
 * channel 2 and ChannelY wraps channel 1. ApplyFIASettings copies a settings object onto the
 * hardware properties and then raises FIASettingsApplied. The public On methods raise the
 * snapshot, elapsed-time and channel-rename events when there are subscribers.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.FIA.IA
{
  public class ImpedanceAnalyzerIA : LanvaVan.Renteria.IA, ImpedanceAnalyzer
  {
    /// <summary>
    /// Monitors are excluded from serialization; InitializeMonitors creates them in the
    /// constructor, and every Changed event accessor below dereferences them.
    /// </summary>
    [NonSerialized]
    private HEI.Monitor<double> _frequency;
    [NonSerialized]
    private HEI.Monitor<double> _amplitude;
    [NonSerialized]
    private HEI.Monitor<bool> _dsg;
    [NonSerialized]
    private HEI.Monitor<LanvaVan.Renteria.Fra2.WaveType> _wavetype;
    [NonSerialized]
    private HEI.Monitor<InputSelection> _inputselectionex;

    /// <summary>
    /// Declared with the general channel type, but the constructor assigns ImpedanceChannelIA
    /// instances, which ImpedanceCalculationIA casts back.
    /// </summary>
    private ImpedanceChannel _channelX,
      _channelY;

    /// <summary>
    /// Event handler fields are excluded from serialization, so subscribers are not stored with the
    /// object.
    /// </summary>
    [NonSerialized]
    private LanvaVan.Utils.ValueEventHandler<FIASettings> _FIASettingsApplied = null;
    [NonSerialized]
    private LanvaVan.Utils.ValueEventHandler<ImpedanceCalculation> _impedanceSnapshotCalculated = null;
    [NonSerialized]
    private LanvaVan.Utils.ValueEventHandler<FIAElapsedTime> _timeElapsed = null;
    [NonSerialized]
    private LanvaVan.Utils.ValueEventHandler<FIASampler.FIAInputSelectionProperty> _channelsRenamed = null;

    public ImpedanceAnalyzerIA(int moduleIndex, FunctionCallLayer fcl)
      : base(moduleIndex, fcl)
    {
      // ChannelX is bound to channel number 2 and ChannelY to channel number 1, so code that works
      // with channel numbers must not assume X is 1.
      this.ChannelX = new ImpedanceChannelIA(this, 2);
      this.ChannelY = new ImpedanceChannelIA(this, 1);

      // Has to run in the constructor, before any caller subscribes to the Changed events that add
      // handlers to these monitors.
      this.InitializeMonitors();
    }

    public ImpedanceAnalyzerIA(FunctionCallLayer fcl)
      : this(0, fcl)
    {
    }

    /// <summary>
    /// Set from the settings' SamplingFrequency in ApplyFIASettingsIA.
    /// </summary>
    public double CorrelationFrequency { get; private set; }

    private void InitializeMonitors()
    {
      _frequency = new HEI.Monitor<double>(0.0);
      _amplitude = new HEI.Monitor<double>(0.0);
      _dsg = new HEI.Monitor<bool>(false);
      _wavetype = new HEI.Monitor<LanvaVan.Renteria.Fra2.WaveType>(LanvaVan.Renteria.Fra2.WaveType.Sine);
      _inputselectionex = new HEI.Monitor<InputSelection>(InputSelection.Internal);
    }

    public event LanvaVan.Utils.ValueChangeEventHandler<double> FrequencyChanged
    {
      add { _frequency.ValueChanged += value; }
      remove { _frequency.ValueChanged -= value; }
    }

    public event LanvaVan.Utils.ValueChangeEventHandler<double> AmplitudeChanged
    {
      add { _amplitude.ValueChanged += value; }
      remove { _amplitude.ValueChanged -= value; }
    }

    public event LanvaVan.Utils.ValueChangeEventHandler<bool> DsgChanged
    {
      add { _dsg.ValueChanged += value; }
      remove { _dsg.ValueChanged -= value; }
    }

    public event LanvaVan.Utils.ValueChangeEventHandler<LanvaVan.Renteria.Fra2.WaveType> WaveTypeChanged
    {
      add { _wavetype.ValueChanged += value; }
      remove { _wavetype.ValueChanged -= value; }
    }

    public event LanvaVan.Utils.ValueChangeEventHandler<InputSelection> InputSelectionExChanged
    {
        add {  _inputselectionex.ValueChanged += value;}
        remove {  _inputselectionex.ValueChanged -= value;}
    }
    
    /// <summary>
    /// Reads also pass the current hardware frequency to the monitor, so the monitor is updated by
    /// reads as well as writes.
    /// </summary>
    public override double Frequency { get { return _frequency.SetValue(base.Frequency);} set { base.Frequency = value; _frequency.SetValue(value);} }

    /// <summary>
    /// Functions that map amplitudes between caller and hardware; an empty list leaves amplitudes
    /// unchanged in both directions.
    /// </summary>
    private System.Collections.Generic.List<LanvaVan.Maths.Functions.IFunction<double, double>> _dsgAmplitudeFunctions = new System.Collections.Generic.List<LanvaVan.Maths.Functions.IFunction<double, double>>();

    public System.Collections.Generic.List<LanvaVan.Maths.Functions.IFunction<double, double>> DsgAmplitudeFunctions { get { return _dsgAmplitudeFunctions;} set {_dsgAmplitudeFunctions = value;} }

    /// <summary>
    /// The value seen by callers is the hardware amplitude mapped through DsgAmplitudeFunctions;
    /// the setter applies each function forward in list order and the getter applies Reverse in the
    /// opposite order.
    /// </summary>
    public override double Amplitude
    {
      get
      {
        double amplitude = base.Amplitude;
        // Example: with one function whose Value doubles and whose Reverse halves, a hardware
        // amplitude of 2.0 reads as 1.0.
        for (int i = DsgAmplitudeFunctions.Count - 1; i >= 0; i--)
        {
          amplitude = DsgAmplitudeFunctions[i].Reverse(amplitude);
        }
        return _amplitude.SetValue(amplitude);
      }
      set
      {
        double amplitude = value;
        foreach (LanvaVan.Maths.Functions.IFunction<double, double> f in DsgAmplitudeFunctions)
        {
          amplitude = f.Value(amplitude);
        }
        base.Amplitude = amplitude;
        // The monitor receives the caller's value, not the mapped hardware value, which matches
        // what the getter reports.
        _amplitude.SetValue(value);
      }
    }

    /// <summary>
    /// Dsg and WaveType follow the same pattern as Frequency: both get and set pass the value
    /// through their monitor.
    /// </summary>
    public override bool Dsg { get { return _dsg.SetValue(base.Dsg); } set { base.Dsg = value; _dsg.SetValue(value); } }

    public override LanvaVan.Renteria.Fra2.WaveType WaveType { get { return _wavetype.SetValue(base.WaveType); } set { base.WaveType = value; _wavetype.SetValue(value); } }

    [CategoryAttribute(" F.I.A. - output ")]
    public ImpedanceChannel ChannelX { get { return _channelX; } private set { _channelX = value; } }

    [CategoryAttribute(" F.I.A. - output ")]
    public ImpedanceChannel ChannelY { get { return _channelY; } private set { _channelY = value; } }

    public ImpedanceCalculation CreateImpedanceSnapshotCalculator()
    {
      return new ImpedanceCalculationIA(this);
    }

    [CategoryAttribute(" F.I.A. - output ")]
    public double BinFrequency(double fBasis)
    {
      // Example: an fBasis of 1000 with 4 cycles in averaged data gives 250.
      return fBasis / System.Convert.ToDouble(CyclesInAveragedData);
    }


    public static System.Collections.Generic.IList<double> FrequenciesOfInterestStatic(double baseFrequency, LanvaVan.Renteria.Fra2.WaveType waveType)
    {
      return LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic(baseFrequency, waveType);
    }
    public System.Collections.Generic.IList<double> FrequenciesOfInterest(double baseFrequency, LanvaVan.Renteria.Fra2.WaveType waveType)
    {
      return FrequenciesOfInterestStatic(baseFrequency, waveType);
    }

    public double MaxAppliedFrequency(double baseFrequency, LanvaVan.Renteria.Fra2.WaveType waveType)
    {
      System.Collections.Generic.IList<double> freqList = this.FrequenciesOfInterest(baseFrequency, waveType);
      // Takes the last entry of the list, so an empty list would make the index -1 and throw.
      return freqList[freqList.Count - 1];
    }

    [CategoryAttribute(" F.I.A. - output ")]
    public InputSelection InputSelectionEx
    {
      get 
      {
        // Both hardware channels must share one selection; mixed selections cannot be expressed as
        // a single InputSelection, so they throw.
        if (this.InputSelectionChannel1 != this.InputSelectionChannel2)
        {
          throw new System.InvalidOperationException("IA.get_InputSelection, this.InputSelectionChannel1 != this.InputSelectionChannel2");
        }
        switch (this.InputSelectionChannel1)
        {
          case LanvaVan.Renteria.IA.IAInputSelection.PGStat:
            return _inputselectionex.SetValue(InputSelection.Internal);
          case LanvaVan.Renteria.IA.IAInputSelection.EXT:
            return _inputselectionex.SetValue(InputSelection.External);
          case LanvaVan.Renteria.IA.IAInputSelection.CBA:
            return _inputselectionex.SetValue(InputSelection.ECI10M);
          default :
            throw new System.ArgumentException(string.Format("IA.get_InputSelection. Invalid InputSelection {0}",this.InputSelectionChannel1));
        }
      }
      set 
      {
        // Any value other than External and ECI10M, Internal included, maps to PGStat. Both
        // channels are set together, so the getter's equality check holds afterwards.
        LanvaVan.Renteria.IA.IAInputSelection ia = LanvaVan.Renteria.IA.IAInputSelection.PGStat;
        if (value == InputSelection.External)
        {
          ia = LanvaVan.Renteria.IA.IAInputSelection.EXT;
        }
        if (value == InputSelection.ECI10M)
        {
          ia = LanvaVan.Renteria.IA.IAInputSelection.CBA;
        }
        this.InputSelectionChannel1 = this.InputSelectionChannel2 = ia;
        _inputselectionex.SetValue(value);
      }
    }

    public ImpedanceOffsetMeasurement CreateImpedanceOffsetMeasurement(Instrument instrument)
    {
      return new ImpedanceOffsetMeasurementIA(this);
    }

    [Category(" F.I.A. - output ")]
    [DescriptionAttribute("Get or Set the adc sampling frequency.")]
    public override double AdcSamplingFrequency
    {
      get { return base.AdcSamplingFrequency; }
      set { base.AdcSamplingFrequency = value;}
    }
    [CategoryAttribute(" F.I.A. - output ")]
    [Description("The number of cycles of Falias frequency using the current settings")]
    public int CyclesInRawData
    {
      // Example: 3 cycles per point and 4 cycles in averaged data give 12 cycles in raw data.
      get { return this.CyclesPerPoint*this.CyclesInAveragedData;}
      private set 
      { 
        this.CyclesPerPoint = value / this.CyclesInAveragedData;
      }
    }

    [Category(" F.I.A. - output ")]
    [Description("Number of cycles in averaged(=fft) data")]
    public override int CyclesInAveragedData
    { get { return base.CyclesInAveragedData; } set { base.CyclesInAveragedData = value; } }

    /// <summary>
    /// Starts at 4096 and is replaced by the settings' value in ApplyFIASettingsIA.
    /// </summary>
    private int _pointsInAveragedData = 4096;
    [Category(" F.I.A. - output ")]
    [Description("Number of points in averaged(=fft) data (fft size)")]
    public int PointsInAveragedData
    { get { return _pointsInAveragedData; } private set { _pointsInAveragedData = value; } }

    [Description("Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling.")]
    public double dTBasis { get; private set; }

    [CategoryAttribute(" F.I.A. - output ")]
    [Description("Duration of the acquisition of the signal")]
    public double AcquisitionTime 
    {
      get 
      {
        int samples = this.NumberOfSamples;
        double adcfreq = this.AdcSamplingFrequency;
        // Example: 4096 samples at a sampling frequency of 1,000,000 give 0.004096.
        return ((double)samples) / adcfreq;
      }
    }
    private void ApplyFIASettingsIA(FIASettingsIA c)
    {
      // The frequency is written first, and the mode then follows from the same value: below
      // 1,000,000 it is Fixed, otherwise Variable.
      this.AdcSamplingFrequency = c.AdcSamplingFrequency;

      if (c.AdcSamplingFrequency < 1000000)
      {
        this.ADCFrequencyMode = LanvaVan.Renteria.IA.ADCSamplingFrequencyModes.Fixed;
      }
      else
      {
        this.ADCFrequencyMode = LanvaVan.Renteria.IA.ADCSamplingFrequencyModes.Variable;
      }

      // Raw-data points go to NumberOfSamples and the settings' Overlays go to CyclesPerPoint, so
      // afterwards CyclesInRawData equals Overlays times CyclesInAveragedData.
      this.NumberOfSamples = c.PointsInRawData;

      this.CyclesInAveragedData = c.CyclesInAveragedData;

      this.CorrelationFrequency = c.SamplingFrequency;
      this.PointsInAveragedData = c.PointsInAveragedData;
      this.AddsPerPoint = c.AddsPerPoint;
      this.CyclesPerPoint = c.Overlays;
      this.InterLeavePoints = c.InterleavePoints;
      this.dTBasis = c.dTBasis;
    }

    public void ApplyFIASettings(FIASettings settings)
    {
      // The as cast yields null for settings of another type, and the first member access in
      // ApplyFIASettingsIA then throws NullReferenceException. Subscribers are notified only after
      // every property has been written.
      this.ApplyFIASettingsIA(settings as FIASettingsIA);
      this.OnFIASettingsApplied(settings);
    }

    public void ApplyModuleSpecificFIASettings(object settings)
    {
    }


    /// <summary>
    /// Declared with new, so it hides the base method: which version runs depends on the static
    /// type of the reference used to call it.
    /// </summary>
    new public double DetermineDsgAmplitudeTop(double amplitude, LanvaVan.Renteria.Fra2.WaveType wavetype, bool rms)
    {
      double result = amplitude;
      // Without rms, the amplitude is returned as given. With rms, it is divided by a factor
      // chosen per wave type, and any other wave type throws. Example: an rms value of 1.0 for
      // MultiSine5 gives 1 / 0.483821 ≈ 2.0669.
      if (rms)
      {
        switch (wavetype)
        {
          case LanvaVan.Renteria.Fra2.WaveType.Sine:
            result /= LanvaVan.Maths.Generators.SignalGenerator.EffectiveValueFactor_Sine;
            break;
          case LanvaVan.Renteria.Fra2.WaveType.MultiSine5:
            result /= 0.483821;
            break;
          case LanvaVan.Renteria.Fra2.WaveType.MultiSine15:
            result /= 0.350825;
            break;
          default :
            throw new Exception("Unsupported wavetype in RMS/TOP conversion");
        }
      }
      return result;
    }

    public event LanvaVan.Utils.ValueEventHandler<FIASettings> FIASettingsApplied
    {
      add { _FIASettingsApplied += value; }
      remove { _FIASettingsApplied -= value; }
    }

    /// <summary>
    /// Raises FIASettingsApplied with the settings object as passed in; nothing happens when there
    /// are no subscribers.
    /// </summary>
    private void OnFIASettingsApplied(FIASettings settings)
    {
      if (_FIASettingsApplied != null)
      {
        _FIASettingsApplied.Invoke(this, new Utils.ValueEventArgs<FIASettings>(settings));
      }
    }

    public event LanvaVan.Utils.ValueEventHandler<ImpedanceCalculation> ImpedanceSnapshotCalculated
    {
      add { _impedanceSnapshotCalculated += value; }
      remove { _impedanceSnapshotCalculated -= value; }
    }

    /// <summary>
    /// Raises ImpedanceSnapshotCalculated with the given calculation when anyone has subscribed.
    /// </summary>
    public void OnImpedanceSnapshotCalculated(ImpedanceCalculation isc)
    {
      if (_impedanceSnapshotCalculated != null)
      {
        _impedanceSnapshotCalculated.Invoke(this, new Utils.ValueEventArgs<ImpedanceCalculation>(isc));
      }
    }

    public event LanvaVan.Utils.ValueEventHandler<FIAElapsedTime> TimeElapsed
    {
      add { _timeElapsed += value; }
      remove { _timeElapsed -= value; }
    }

    /// <summary>
    /// Wraps the type, elapsed time and estimated time in a new FIAElapsedTime for each raise, when
    /// anyone has subscribed.
    /// </summary>
    public void OnTimeElapsed(FIAElapsedTime.TimeType type, double elapsed, double estimated)
    {
      if (_timeElapsed != null)
      {
        _timeElapsed.Invoke(this,
          new Utils.ValueEventArgs<FIAElapsedTime>(
            new FIAElapsedTime() { Type = type, Elapsed = elapsed, Estimated = estimated }));
      }
    }

    public event LanvaVan.Utils.ValueEventHandler<FIASampler.FIAInputSelectionProperty> ChannelsRenamed
    {
      add { _channelsRenamed += value; }
      remove { _channelsRenamed -= value; }
    }

    /// <summary>
    /// Raises ChannelsRenamed with the given input selection properties when anyone has subscribed.
    /// </summary>
    public void OnChannelsRenamed(FIASampler.FIAInputSelectionProperty properties)
    {
      if (_channelsRenamed != null)
      {
        _channelsRenamed.Invoke(this,
          new Utils.ValueEventArgs<FIASampler.FIAInputSelectionProperty>(properties));
      }
    }
  }
}

/*
 * Strategy classes that each choose one way to read a channel of an Adc164. Each Sample call takes
 * the converter and a channel and forwards to the matching Adc164 method, which does either one
 * conversion or an averaged one, with a fixed gain or with no gain argument. Averaging samplers
 * carry an Adc164SamplerMean that holds a loop count and microseconds per loop. RoundAdMeanTime
 * derives such a pair from a requested total time. The standard-deviation sampler keeps the mean
 * and SD words and gains from its last call so they can be read afterwards.
 */
using System;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
  // Sampling tasks.

  public abstract class Adc164Sampler
  {
    public abstract Adc164Sample Sample(Adc164 adc, byte channel);

    /// <summary>
    /// The internal constructor means only classes in this assembly can add new sampling
    /// strategies.
    /// </summary>
    internal Adc164Sampler() { }
  }

  /// <summary>
  /// The ExpandableObjectConverter makes a property grid show Loops and MicrosecondsPerLoop as
  /// child rows of this value.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Adc164SamplerMean
  {
    // Attributes.

    [Description("The total number of loops.")]
    [Category("Timing")]
    public int Loops { get; set; }

    [Description("The number of microseconds per loop.")]
    [Category("Timing")]
    public UInt16 MicrosecondsPerLoop { get; set; }

    // Constructors.

    internal Adc164SamplerMean(int loops, UInt16 µsPerLoop)
    {
      this.Loops = loops;
      this.MicrosecondsPerLoop = µsPerLoop;
    }

    /// <summary>
    /// The default is one loop of 20000 µs, which is the same default the sampler constructors
    /// below use.
    /// </summary>
    internal Adc164SamplerMean() : this(1, 20000) { }

    public override string ToString()
    {
      // The text shows microseconds per loop, then the loop count; for example, the default gives
      // "20000*1 µs.".
      return String.Format("{0}*{1} µs.", this.MicrosecondsPerLoop, this.Loops);
    }

    public static Adc164SamplerMean RoundAdMeanTime(int admeanTimeInµs, int maxLoops, LineFrequency lineFrequency)
    {
      // Each loop is capped at one line period, so a request longer than that is split into
      // several whole periods.
      int perLine = TheRenteria.LinePeriodTimeInMicroseconds(lineFrequency);

      int loops = 1;

      if (admeanTimeInµs > perLine)
      {
        // The division is between two ints, so the remainder is dropped before Floor runs. For
        // example, with a period of 20000, a request of 50000 gives 2 loops, which covers only
        // 40000 µs.
        loops = Convert.ToInt32(Math.Floor((double)(admeanTimeInµs / perLine)));
        admeanTimeInµs = perLine;
      }
      else if (admeanTimeInµs < 0)
      {
        // A negative request becomes 0 µs with a single loop.
        admeanTimeInµs = 0;
      }

      // This cap runs after the split, so the total time can end up shorter than requested.
      if (loops > maxLoops) loops = maxLoops;

      // Convert.ToUInt16 throws OverflowException if the time per loop is above 65535.
      return new Adc164SamplerMean(loops, Convert.ToUInt16(admeanTimeInµs));
    }
  }

  public abstract class Adc164SamplerFixed : Adc164Sampler
  {
    private ADCGain _gain;

    // Constructor.

    internal Adc164SamplerFixed(ADCGain gain)
    {
      this._gain = gain;
    }

    // Attribute.

    [Description("The gain that will be used for the the adconversion(s).")]
    [Category("Setting")]
    public ADCGain Gain
    {
      get { return this._gain; }
      set { this._gain = value; }
    }
  }

  public class Adc164SamplerOneFixed : Adc164SamplerFixed
  {
    // Constructors.

    public Adc164SamplerOneFixed() : this(ADCGain.Gain_1) { }
    public Adc164SamplerOneFixed(ADCGain gain) : base(gain) { }

    // Interface.

    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      return adc.SampleOneFixed(channel, this.Gain);
    }
  }

  public class Adc164SamplerMeanFixed : Adc164SamplerFixed
  {
    // Attributes.

    [Description("The total (mean-)time to average the adconversions.")]
    [Category("Timing")]
    public Adc164SamplerMean Adc164SamplerMean { get; private set; }

    // Constructors.

    public Adc164SamplerMeanFixed() : this(ADCGain.Gain_1) { }
    public Adc164SamplerMeanFixed(ADCGain gain) : this(gain, 20000) { }
    public Adc164SamplerMeanFixed(ADCGain gain, UInt16 µsPerLoop) : this(gain, 1, µsPerLoop) { }
    public Adc164SamplerMeanFixed(ADCGain gain, int loops, UInt16 µsPerLoop) : base(gain)
    {
      this.Adc164SamplerMean = new Adc164SamplerMean(loops, µsPerLoop);
    }

    // Interface.

    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      return adc.SampleMeanFixed(channel, Gain, Adc164SamplerMean.Loops, Adc164SamplerMean.MicrosecondsPerLoop);
    }
  }

  public class Adc164SamplerOneGain : Adc164Sampler
  {
    // Interface.

    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      return adc.SampleOneGain(channel);
    }
  }

  public class Adc164SamplerMeanGain : Adc164Sampler
  {
    // Attributes.

    [Description("The total (mean-)time to average the adconversions.")]
    [Category("Timing")]
    public Adc164SamplerMean Adc164SamplerMean { get; private set; }

    // Constructors.

    public Adc164SamplerMeanGain(int loops, UInt16 µsPerLoop)
    {
      this.Adc164SamplerMean = new Adc164SamplerMean(loops, µsPerLoop);
    }

    public Adc164SamplerMeanGain(UInt16 µsPerLoop) : this(1, µsPerLoop) { }
    /// <summary>
    /// The MeanGainSwitching subclass inherits this default of one 20000 µs loop.
    /// </summary>
    public Adc164SamplerMeanGain() : this(20000) { }

    // Interface.

    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      return adc.SampleMeanGain(channel, this.Adc164SamplerMean.Loops, this.Adc164SamplerMean.MicrosecondsPerLoop);
    }
  }

  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Adc164SamplerMeanGainSwitching : Adc164SamplerMeanGain
  {
    // Interface.

    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      return adc.SampleMeanGainSwitching(channel, this.Adc164SamplerMean.Loops, this.Adc164SamplerMean.MicrosecondsPerLoop);
    }
  }

  public class Adc164SamplerSampleSD : Adc164Sampler
  {
    private readonly int _loops;
    private readonly UInt16 _µsPerLoop;

    /// <summary>
    /// These fields are written only by the out parameters of Sample(Adc164, byte). They keep their
    /// previous values until the next call.
    /// </summary>
    private UInt16 _sampleMeanADWord;
    private UInt16 _sampleSDADWord;
    private ADCGain _sampleMeanGain;
    private ADCGain _sampleSDGain;

    // Constructor.

    public Adc164SamplerSampleSD(int loops, UInt16 µsPerLoop)
    {
      this._loops = loops;
      this._µsPerLoop = µsPerLoop;
    }

    // Interface.

    public UInt16 SampleMeanADWord
    {
      get { return this._sampleMeanADWord; }
    }
    public UInt16 SampleSDADWord
    {
      get { return this._sampleSDADWord; }
    }
    public ADCGain SampleMeanGain
    {
      get { return this._sampleMeanGain; }
    }
    public ADCGain SampleSDGain
    {
      get { return this._sampleSDGain; }
    }
    public override Adc164Sample Sample(Adc164 adc, byte channel)
    {
      // The out arguments write straight into the fields, so the public getters return this call's
      // mean, SD and gains.
      return adc.SampleSD(channel, this._loops, this._µsPerLoop,
        out this._sampleMeanADWord, out this._sampleMeanGain, 
        out this._sampleSDADWord, out this._sampleSDGain);
    }

    internal Adc164Sample Sample(HRawPropertyAdc164 mean)
    {
      // This reuses an existing mean reading instead of measuring it again, so it needs a module
      // that is present and connected.
      if (mean.HAdc164 == null || !mean.HAdc164.IsConnected) throw new ArgumentException("ADC164 of given raw property not connected.");
      // Convert.ToByte throws if the channel of the raw property is outside 0–255.
      return mean.HAdc164.Adc164.SampleSD(Convert.ToByte(mean.Channel), this._loops, this._µsPerLoop,
        mean.AsAdc164Sample.AdWord, mean.AsAdc164Sample.Gain);
    }
  }
}

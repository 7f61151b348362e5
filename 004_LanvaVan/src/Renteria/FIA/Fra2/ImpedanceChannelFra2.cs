/*
 * Presents one of the two channels of a Fra2 module as an impedance channel. Channel number 1
 * selects the channel-1 gain, DC offset and overload properties; any other number selects the
 * channel-2 ones. Gain exposes the module's gain setting as a number through two static conversion
 * helpers. GainPredict picks a power-of-two gain from an expected voltage and a preferred
 * resolution, then steps it down below the last recorded overload level. GainLastOverload and
 * GainLastUnderload act as the limits for this stepping, and GainReset widens them.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.FIA.Fra2
{
  [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
  public class ImpedanceChannelFra2 : LanvaVan.Renteria.ImpedanceChannel
  {
    private LanvaVan.Renteria.Fra2 _fra2;
    private int _channel;

    public ImpedanceChannelFra2(LanvaVan.Renteria.Fra2 fra2, int channel)
    {
      this.Fra2 = fra2;
      this.Channel = channel;
    }

    public LanvaVan.Renteria.Fra2 Fra2
    {
      get { return _fra2; }
      private set {_fra2 = value;}
    }

    public LanvaVan.Renteria.Fra2.Gain GainFra2 
    {
      get 
      {
        if (this.Channel == 1)
        {
          return this.Fra2.GainChannel1;
        }
        else
        {
          return this.Fra2.GainChannel2;
        }
      }
      set
      {
        if (this.Channel == 1)
        {
          this.Fra2.GainChannel1 = value;
        }
        else
        {
          this.Fra2.GainChannel2 = value;
        }
      }
    }

    internal int Channel
    {
      get { return _channel; }
      set { _channel = value; }
    }
    
    

    public double DCBiasOffset
    {
      get 
      {
        if (this.Channel == 1)
        {
          return this.Fra2.DCOffsetChannel1;
        }
        else
        {
          return this.Fra2.DCOffsetChannel2;
        }
      }
      set 
      {
        if (this.Channel == 1)
        {
          this.Fra2.DCOffsetChannel1 = value;
        }
        else
        {
          this.Fra2.DCOffsetChannel2 = value;
        }
      }
    }

    /// <summary>
    /// Reads and writes convert between the numeric gain and the module's gain setting, so any
    /// number set is stored as a gain setting.
    /// </summary>
    public double Gain
    {
      get { return LanvaVan.Renteria.Fra2.FraGain2GainValue(this.GainFra2); }
      set { this.GainFra2 = LanvaVan.Renteria.Fra2.ValueToFraGain(value); }
    }

    
    public bool Overload_Occured
    {
        get 
        {
          if (this.Channel == 1)
          {
            return this.Fra2.IsAdcOverloadChannel1;
          }
          else
          {
            return this.Fra2.IsAdcOverloadChannel2;
          }
        }
    }

    /// <summary>
    /// Rounds down to the nearest power of two from 1 to 128, capping at 128; anything below 1,
    /// including zero and negatives, gives 0.5. Example: 5 becomes 4 and 200 becomes 128.
    /// </summary>
    private double GainConvert(double gain)
    {
      if (gain >= 128)
      {
        return 128;
      }
      if (gain >= 64)
      {
        return 64;
      }
      if (gain >= 32)
      {
        return 32;
      }
      if (gain >= 16)
      {
        return 16;
      }
      if (gain >= 8)
      {
        return 8;
      }
      if (gain >= 4)
      {
        return 4;
      }
      if (gain >= 2)
      {
        return 2;
      }
      if (gain >= 1)
      {
        return 1;
      }
      return 0.5;
    }

    /// <summary>
    /// With GainMaximum 128 and GainMinimum 0.5, this sets the limits to 256 and 0.25. No
    /// GainConvert result reaches either limit, so GainRound no longer clamps anything.
    /// </summary>
    public void GainReset()
    {
      //conservative (scherpe) range is larger then needed
      this.GainLastOverload = this.GainMaximum * 2;
      this.GainLastUnderload = this.GainMinimum / 2;
    }

    /// <summary>
    /// Both limits start infinite, so until GainReset runs or the limits are assigned, the stepping
    /// loop in GainPredict never runs.
    /// </summary>
    private double _gainLastOverload = Double.PositiveInfinity;
    public double GainLastOverload 
    {
      get {return _gainLastOverload;}
      set {_gainLastOverload = value;}
    }

    private double _gainLastUnderload = Double.NegativeInfinity;
    public double GainLastUnderload 
    { 
      get {return _gainLastUnderload;}
      set {_gainLastUnderload = value;}
    }

    /// <summary>
    /// Clamps the power-of-two rounding of gain into the range from GainLastUnderload to
    /// GainLastOverload; because Max is applied last, the lower limit wins if the two cross.
    /// </summary>
    private double GainRound(double gain)
    {
      return System.Math.Max(System.Math.Min(this.GainLastOverload, this.GainConvert(gain)), this.GainLastUnderload);
    }

    public double GainPredict(double expectedBncVoltage, double preferedResolution)
    {
      //3.9 ... instead of 4095.75 per scale used to prevent infinity
      expectedBncVoltage = System.Math.Max(3.9e-07, expectedBncVoltage);
      // Example: a resolution of 1 and an expected voltage of 0.01 give 0.05 / 0.01 = 5, which
      // rounds to a gain of 4.
      double newGain = GainConvert(0.05 * preferedResolution / expectedBncVoltage);
      // Halves the gain while it is at or above the last overload level, stopping if the limits
      // are equal or the minimum is reached. Example: with GainLastOverload 16 and a start of 32,
      // GainDown first gives 16, still at the limit, then 8, where the loop stops.
      while (newGain >= this.GainLastOverload && this.GainLastOverload != this.GainLastUnderload && newGain > this.GainMinimum)
      {
        newGain = this.GainDown(newGain);
      }
      // When both limits are equal, the loop above is skipped. Instead, the gain is halved once,
      // rounded, and stored as the new underload limit as well as returned.
      if (this.GainLastOverload == this.GainLastUnderload)
      {
        newGain = this.GainLastUnderload = this.GainConvert(newGain / 2.0);
      }
      return newGain;
    }


    private double GainDown(double gain)
    {
      return GainRound(gain / 2);
    }

    public double GainMaximum 
    { 
      get {return 128.0;}
    }

    public double GainMinimum 
    { 
      get {return 0.5;}
    }
  }
}

/*
 * Delay option expressed as wait get-set values. The Delay setter replaces the whole list with at
 * most one millisecond wait and one microsecond wait, and the getter sums all waits back into
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Renteria.IO;
using LanvaVan.Utils.Sequencer;


namespace LanvaVan.Renteria.Options
{
  [Serializable]
  public class HOptionGetSetValuesDelay : HOptionGetSetValues
  {
    public override string ToString()
    {
      return "Delay";
    }

    /// <summary>Delay (s)</summary>
    [DisplayName("Delay (s)")]
    [Description("The delay in seconds.")]
    public double Delay
    {
      get
      {
        IEnumerable<double> milliSeconds = this.GetSetValues.OfType<WaitMilliSeconds>().
          Select(wait => (wait.MillisecondsToWait) / 1000d);

        IEnumerable<double> microSeconds = this.GetSetValues.OfType<WaitMicroSeconds>().
          Select(wait => (wait.MicrosecondsToWait) / 1000000d);

        return milliSeconds.Sum() + microSeconds.Sum();
      }
      // Example: 0.0025 s gives milli = floor(2.5) = 2 and micro = round(2500 - 2000) = 500, so
      // the list becomes a 2 ms wait and a 500 µs wait. A value of 0 leaves the list empty, and a
      // negative value overflows in Convert.ToUInt32.
      set
      {
        GetSetValues.Clear();
        uint milli = Convert.ToUInt32(Math.Floor(value * 1000));
        ushort micro = Convert.ToUInt16(Math.Round(value * 1000000 - milli * 1000));
        if (milli > 0)
          GetSetValues.Add(new WaitMilliSeconds((uint)milli));
        if (micro > 0)
          GetSetValues.Add(new WaitMicroSeconds((ushort)micro));
      }
    }
  }
}

/*
 * Builds a sine-shaped series with SignalGenerator and sounds it through Beeper, one short beep
 * per sample, with each sample value used as the tone.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Maths.Generators;


namespace LanvaVan.Shared
{
  public class BeeperShared
  {
    public static void Alarm()
    {
      double[] array = SignalGenerator.GetSignalArray(100, 200.0, 7.0, 0.0, 500.0, 1000.0, SignalGenerator.SignalType.Sine);
      foreach (double d in array)
      {
        // Each sample is rounded to an int by Convert.ToInt32 and passed as the tone, with 8 as
        // the second argument for every beep.
        Beeper.Beep(Convert.ToInt32(d), 8);
      }
    }
    public static void Alarm2()
    {
      double[] array = SignalGenerator.GetSignalArray(10, 200.0, 70.0, 0.0, 80.0, 100.0, SignalGenerator.SignalType.Sine);
      foreach (double d in array)
      {
        Beeper.Beep(Convert.ToInt32(d), 8);
      }
    }
  }
}

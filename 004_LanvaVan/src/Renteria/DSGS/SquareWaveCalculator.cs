/*
 * Produces one square-wave cycle as just two levels, high then low, so each level stands for half
 * the period, and builds one such calculator per requested frequency.
 */
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.DSGS
{
  /// <summary>
  /// Squarewave - class that generates a 'cycle' of a squarewave calc, no reset of count needed.
  /// </summary>
  class SquareWaveCalculator : SignalCalculator
  {
    public override int TperiodToTstep(int tp) { return tp / 2; }
    public override int TstepToTperiod(int tpulse) { return tpulse * 2; }

    public override List<double> GetSignal()
    {
      List<double> stepslst = new List<double>();
      // Levels sit symmetrically around DC: Amplitude 1 and DC 0 give +0.5 and -0.5, so Amplitude
      // is the peak-to-peak swing.
      double upstep = DC + Amplitude / 2;
      double downstep = DC - Amplitude / 2;
      stepslst.Add(upstep);
      stepslst.Add(downstep);
      return stepslst;
    }

    public override SignalTestSetSettings GetTestSetSettings()
    {
      return null;
    }

    public override List<SignalCalculator> CreateTestSet(List<double> frequencies, SignalTestSetSettings testSetSettings)
    {
      var scl = new List<SignalCalculator>();
      frequencies.ForEach(f =>
      {
        // Each frequency yields one calculator with Amplitude 1 and the default DC.
        scl.Add(new SquareWaveCalculator() { Amplitude = 1, Frequency = f });
      });
      return scl;
    }

    public override string ToString()
    {
      return string.Format("Sqw f={0}, A={1}", Frequency, Amplitude);
    }
  }
}

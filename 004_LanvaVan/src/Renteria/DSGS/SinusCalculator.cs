/*
 * Generates one buffer of sine samples whose length is a power of two, stored as Npts with N =
 * log2(Npts). FromN2Sample fixes N, the frequency and how many waves the buffer covers. GetSignal
 * then samples the sine every Tstep microseconds. CreateTestSet builds one calculator per
 * frequency from the GetTestSetSettings defaults.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.DSGS
{
  /// <summary>
  /// Sinusvoltage calc: makes a new list of sampled values, 'zooms in' on the first sinewave
  /// Samples the signal LOGARITHMICLY (not equidistantly) based on the frequency.
  /// </summary>
  public class SinusCalculator : SignalCalculator
  {
    private class SinusTestSetSettings:SignalTestSetSettings
    {
      public int N { get; set; }
    }

    public SinusCalculator()
    {
      N = 6;    //64 points
    }

    public static SinusCalculator FromN2Sample(double rqFreq, int tStepMin_us,int NToSample)
    {
      int Fmultiplier = 0;
      int Nlog2Max;
      // Steps the multiplier up until the rounded ratio of period to step has a floor(log2) of at
      // least NToSample; Convert.ToInt32 rounds halves to even before the log is taken.
      do
      {
        double d = Math.Log(Convert.ToInt32(FrequencyToTperiod(rqFreq,++Fmultiplier)/(double)tStepMin_us),2);
        Nlog2Max = Convert.ToInt32(Math.Floor(d));
      } while (NToSample > Nlog2Max);

      // For N 10 and 18 µs this is 1024*18 = 18432; over a period of 5000 that gives ceil(3.69) =
      // 4 waves in the buffer.
      double PntsToSampleTotalTime_us = N2Points(NToSample) * tStepMin_us;    
      double tperiodFreq1 = FrequencyToTperiod(rqFreq, 1);
      int nrOfCPointsInWave = Convert.ToInt32(Math.Ceiling(PntsToSampleTotalTime_us / tperiodFreq1));
      var sci = new SinusCalculator()
      {   
        N = NToSample,
        NrOfWavesPerCycle = nrOfCPointsInWave,
        Frequency = rqFreq
      };
      return sci;
    }


    public override double Frequency
    { 
      get { return base.Frequency;}
      set 
      {
        base.Frequency = value;
      }
    }

    /// <summary>
    /// N=p=Nrpoints calculator, N=log2(p), p=2^N
    /// </summary>
    public int N
    {
      // Rounding makes this a round trip for powers of two: 64 points gives N 6 and N 6 gives 64,
      // while other counts snap to the nearest exponent.
      get { return Points2ToN(Npts); }
      set { Npts = N2Points(value); }
    }

    public static int Points2ToN(int pnts) { return Convert.ToInt32(Math.Round(Math.Log(pnts, 2))); }
    public static int N2Points(int n) { return Convert.ToInt32(Math.Round(Math.Pow(2,n))); }

    public override int TperiodToTstep(int tp) 
    {
      // Integer division drops the remainder: 1000 over 64 points gives 15, and 15*64 = 960.
      return tp / Npts;
    }

    public override int TstepToTperiod(int tpulse) 
    {
      return tpulse * Npts;
    }

    private static int Two2Power(int n)
    {
      return 1 << n;
    }

    public override List<double> GetSignal() 
    {
      List<double> valuesList = new List<double>();
      int numberOfPoints = Npts; //or Two2Power(N)
      double      deltaTinSec = (double) Tstep/(1000 * 1000);   //tsamp seconds, convert microseconds to seconds
      double radiansPerSecond = 2 * Math.PI * Frequency;
      double t = 0;
      for(int i = 0; i < numberOfPoints; i++)
      {
        // Time advances before the first sample, so samples fall at Tstep through Npts*Tstep
        // rather than starting at zero.
        t += deltaTinSec;
        double voltage = Math.Sin(radiansPerSecond*t) * Amplitude + DC;
        valuesList.Add(voltage);
      }
      return valuesList;
    }

    public override string ToString()
    {
      return string.Format("f={0}, p={1}(2^{2}), #C={3}, p/C={4}, Ts={5}", Frequency, Npts, N, NrOfWavesPerCycle, Npts/NrOfWavesPerCycle, Tstep);
    }

    public override SignalTestSetSettings GetTestSetSettings()
    {
      return new SinusTestSetSettings() {N = 10, TIntervalMin=18};
    }

    public override List<SignalCalculator> CreateTestSet(List<double> frequencies, SignalTestSetSettings testSetSettings)
    {
      // Needs the SinusTestSetSettings made by GetTestSetSettings; any other settings type leaves
      // sinusSet null and the lambda throws.
      var sinusSet = (testSetSettings as SinusTestSetSettings);
      var scl = new List<SignalCalculator>();
      frequencies.ForEach(f =>
      {
        var sc = SinusCalculator.FromN2Sample(f, sinusSet.TIntervalMin, sinusSet.N);
        sc.Amplitude = 0.95;
        scl.Add(sc);
      });
      return scl;
    }
  }
}

/*
 * Applies a frequency-dependent compensation to a list of complex spectrum points, using a
 * calculator bound to an electrochemical interface. SetFcl can rebind that calculator to the main
 * interface found for a call layer. OnSample then records the bin, sampling and applied
 * frequencies, along with that interface's current range. Value maps each point through the
 * calculator using the stored current range, so OnSample has to run before Value for the range to
 * match the sampled state.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.FIA.Fra2
{
  [Serializable]
  class CfCalibrationFra2 : Function<IList<ComplexFreq>, IList<ComplexFreq>>, IASnapshot, IPrepareWithFcl
  {
    private CfCalibrationCalculator _cfCalibrationCalculator;
    private double _binFrequency;
    private CurrentRange _cr;


    public CfCalibrationFra2(HEI ei)
    {
      CfCalibrationCalculator = new CfCalibrationCalculator(ei);
    }

    private CfCalibrationCalculator CfCalibrationCalculator
    {
      get { return _cfCalibrationCalculator; }
      set { _cfCalibrationCalculator = value; }
    }

    public double BinFrequency
    { get { return _binFrequency; } private set { _binFrequency = value; } }

    public double SamplingFrequency { get; private set; }

    public double AppliedFrequency { get; private set; }

    public CurrentRange CurrentRange
    { get {return _cr;} private set {_cr = value;}}

    public override IList<ComplexFreq> Value(IList<ComplexFreq> x)
    {
      List<ComplexFreq> rslts = new List<ComplexFreq>();
      foreach (ComplexFreq complexFreq in x)
      {
        rslts.Add(this.Value(complexFreq));
      }
      return rslts;
    }

    private ComplexFreq Value(ComplexFreq x)
    {
      // Points at zero frequency are copied unchanged; only nonzero frequencies go through the
      // compensation.
      if (x.Frequency == 0d)
      {
        return new ComplexFreq(x.Frequency,x.Complex); 
      }
      else
      {
        return new ComplexFreq(x.Frequency,this.CfCalibrationCalculator.CalcC1C2Compensation(x.Complex,x.Frequency,this.CurrentRange));
      }
    }

    public void OnSample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot)
    {
      this.BinFrequency = snapshot.BinFrequency;
      this.SamplingFrequency = snapshot.SamplingFrequency;
      this.AppliedFrequency = snapshot.FrequencyApplied;
      // The range is read from whatever interface the calculator holds at this moment. A later
      // SetFcl only affects it at the next OnSample.
      this.CurrentRange = this.CfCalibrationCalculator.HEI.CurrentRange;
    }

    public void SetFcl(FunctionCallLayer fcl)
    {
      TheRenteria myRenteria = TheRenteria.FindInstance(fcl);
      // If no instance is found, the calculator keeps the interface it was given in the
      // constructor.
      if (myRenteria != null)
      {
        CfCalibrationCalculator.HEI = myRenteria.GetMainElectrochemicalInterface();
      }
    }
  }
}

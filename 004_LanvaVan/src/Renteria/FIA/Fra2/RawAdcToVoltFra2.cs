/*
 * Scales raw ADC sums by a factor that OnSample derives from the Fra2 analyzer's additions per
 * point and number of periods. Until OnSample runs, the factor is 0, so Value returns 0.
 */
using System;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Fra2
{
  class RawAdcToVoltFra2 : Function<double, double>, IASnapshot
  {
    private int _additionsPerPoint;
    private int _nrofPeriods;
    private double _multiplicationFactor;

    public int AdditionsPerPoint
    {
      get { return _additionsPerPoint; }
      set { _additionsPerPoint = value; }
    }

    public int NrOfPeriods
    {
      get { return _nrofPeriods; }
      set { _nrofPeriods = value; }
    }

    public override double Value(double x)
    {
      return x * this._multiplicationFactor;
    }

    public void OnSample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot)
    {
      // The cast throws InvalidCastException when the analyzer is not an ImpedanceAnalyzerFra2.
      ImpedanceAnalyzerFra2 ia2 = (ImpedanceAnalyzerFra2)ia;

      this.AdditionsPerPoint = ia2.AddsPerPoint;
      this.NrOfPeriods = ia2.NrOfPeriods;

      //MultiplicationFactor = 5 = correspondicing with MUX-board.(35:5, this is a cut-off-filter) 
      //NrofAdditions must be scaled to 4096 = Magic value
      //Multiply with -1 because inverting aplification 
      this._multiplicationFactor =
        5.0 /
        (4096.0 * Convert.ToDouble(this.AdditionsPerPoint) * Convert.ToDouble(this.NrOfPeriods));

      // Example: 4 additions and 2 periods give 5 / (4096 * 4 * 2) = 5 / 32768, negated here, so a
      // raw value of 32768 becomes -5.0.
      this._multiplicationFactor *= -1;
    }
  }
}

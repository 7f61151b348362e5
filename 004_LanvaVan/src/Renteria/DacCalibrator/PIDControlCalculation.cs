/*
 * A PID calculation that keeps a running sum and the last difference of its inputs and weighs them
 * with IGain and DGain, next to PGain times the input, on each DoCalculation.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using System;
  using LanvaVan.Utils;

  internal class PIDControlCalculation : IProcessControllerCalculation
  {
#pragma warning disable 169
    private double _integral;
#pragma warning restore 169

#pragma warning disable 169
    private double _differential;
#pragma warning restore 169

#pragma warning disable 169
    private double _inputOnXMinus1;
#pragma warning restore 169

    private double _input;

#pragma warning disable 169
    private int    _index;
#pragma warning restore 169

    public double PGain { get;  set; } = 1;

    public double SamplingFrequency { get; set; } = 1000;

    #region Implementation of IProcessControllerCalculation

    public double Input
    {
      get { return _input; }
      set { _input = value; }
    }

    public double Output { get; set; }

    public double IGain { get; set; }

    public double DGain { get; set; }

    private void CalculateConstants()
    {
      double Ts = 1 / (double)SamplingFrequency;
    }

    private double CalculateOutput()
    {
      double output = PGain * Input + IGain * _integral + DGain * _differential;
      _integral += Input;
      _differential = Input - _inputOnXMinus1;
      _inputOnXMinus1 = Input;
      // Counts completed calculations and labels the DebugLog output.
      _index++;
      return output;
    }

    public void DoCalculation()
    {
      CalculateConstants();
      Output = CalculateOutput();
    }

    private void DebugLog()
    {
      EcoTrace.TraceVerbose(String.Format("Calc output[{0}]={1}", _index, Output));
    }

    #endregion
  }
}

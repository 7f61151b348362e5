/*
 * A discrete PID in incremental form: each DoCalculation adds K1*e[n] + K2*e[n-1] + K3*e[n-2] to
 * the previous output, then shifts the stored errors and output for the next call.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using LanvaVan.Utils;

  internal class PIDControlCalculation_V0 : IProcessControllerCalculation
  {
    private double _K1;
    private double _K2;
    private double _K3;
    private double _outputOnXMinus1;
    private double _errorOnXMinus1;
    private double _errorOnXMinus2;

    private double _input;

    /*
     *           Ts^2 / 2 +    Ts             +  1
    Su = Kp +  (-------------------------------------) Ki + Kd
                 (Ts^2 + 2Ts - 2Ts +1) z^-1
                 
                 
                 1/Ts + 1/z^1(Ts/2 + 1/Ts) + 1/z^2(1/Ts)
     */
    public double PGain { get;  set; } = 1;

    public double SamplingFrequency { get; set; } = 1;

    #region Implementation of IProcessControllerCalculation

    public double Input
    {
      get { return _input; }
      set { _input = value; }
    }

    private double _output;
    public double Output
    {
      get { return _output; }
      set { _output = value; }
    }

    public double IGain { get; set; }

    public double DGain { get; set; }

    private void CalculateConstants()
    {
      // Constants are recomputed on every call, so gain or SamplingFrequency changes apply at the
      // next step. With Ts 1, PGain 1 and other gains 0, K1 = 1 and K2 = -1, so Output changes by
      // e[n]-e[n-1] and, from zero state, equals the error.
      double Ts = 1 / (double)SamplingFrequency;
      _K1 = PGain + Ts * IGain / 2 + DGain / Ts;
      _K2 = -PGain - 2 * DGain / Ts + Ts * IGain / 2;
      _K3 = DGain / Ts;
    }

    public void DoCalculation()
    {
      CalculateConstants();
      Output = _outputOnXMinus1 + _K1 * Input + _K2 * _errorOnXMinus1 + _K3 * _errorOnXMinus2;
      _errorOnXMinus2 = _errorOnXMinus1;
      _errorOnXMinus1 = Input;
      _outputOnXMinus1 = Output;
    }

    #endregion
  }
}

/*
 * Two loop-back processes for exercising controllers: each stores the value written to
 * ProcessInput and reports it back as ProcessVariable, so the controlled variable always equals
 * the last input. The Dac3 variant also drives that value as a voltage on channel 3 of the Dac164
 * it is given. Writing ProcessVariable throws.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using System;
  using LanvaVan.Utils;

  public class LoopBackProcess : IControllableProcess
  {
    private double _processInput;

    #region Implementation of IProcess

    public double ProcessVariable
    {
      get { return ProcessInput; }
      set { throw new Exception("The method or operation is not implemented."); }
    }

    public double ProcessInput
    {
      get { return _processInput; }
      set { _processInput = value; }
    }

    #endregion
  }

  public class LoopBackProcessDac3 : IControllableProcess
  {
    private readonly Dac164 _dac164;
    private readonly int _dacchannel = 3;
    private double _processInput;

    public LoopBackProcessDac3(Dac164 dac164)
    {
      _dac164 = dac164;
    }

    #region Implementation of IProcess

    public double ProcessVariable
    {
      get { return ProcessInput; }
      set { throw new Exception("The method or operation is not implemented."); }
    }

    public double ProcessInput
    {
      get { return _processInput; }
      set
      {
        // Stored before the DAC write, so the read-back value is updated even if the channel write
        // throws.
        _processInput = value;
        _dac164.Channel(_dacchannel).Voltage = _processInput;
      }
    }

    #endregion
  }
}

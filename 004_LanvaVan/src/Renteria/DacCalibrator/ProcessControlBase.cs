/*
 * The base for controllers: each DoControlStep reads the error, feeds it to the calculation a
 * subclass installs in ProcessCalculation, and applies the output to the process.
 * ProcessCalculation must be set before DoControlStep or SamplingFrequency is used.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using System;
  using LanvaVan.Utils;

  public abstract class ProcessControlBase : IDisposable
  {
    private double _error;

    private IControllableProcess _process;
    protected IControllableProcess Process { get { return _process; } }

    private double _setpoint;

    public ProcessControlBase(IControllableProcess process)
    {
      _process = process;
    }

    public double Error
    {
      get
      {
        // Recomputed on every read as Setpoint minus ProcessVariable, so a value given to the
        // setter is replaced at the next read.
        _error = Setpoint - _process.ProcessVariable;
        return _error;
      }
      set { _error = value; }
    }

    protected IProcessControllerCalculation ProcessCalculation { get; set; }

    public double SamplingFrequency
    {
      get { return ProcessCalculation.SamplingFrequency; }
      set { ProcessCalculation.SamplingFrequency = value; }
    }

    public virtual double Setpoint
    {
      get { return _setpoint; }
      set { _setpoint = value; }
    }

    public virtual void DoControlStep()
    {
      ProcessCalculation.Input = Error;
      ProcessCalculation.DoCalculation();
      _process.ProcessInput += ProcessCalculation.Output;
    }

    public virtual void Dispose()
    {
      if (_process is IDisposable)
        (_process as IDisposable).Dispose();
      // After Dispose the process is gone, so Error and DoControlStep can no longer be used.
      _process = null;
    }
  }
}

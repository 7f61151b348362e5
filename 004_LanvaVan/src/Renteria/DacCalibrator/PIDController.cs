/*
 * A PID controller built on PIDControlCalculation; IGain and DGain reach it through a cast, which
 * relies on the constructor having installed that type.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using LanvaVan.Utils;

  public class PIDController : ProcessControlBase
  {
    public PIDController(IControllableProcess process) :
      base(process)
    {
      ProcessCalculation = new PIDControlCalculation();
    }

    public double PGain
    {
      get { return ProcessCalculation.PGain; }
      set { ProcessCalculation.PGain = value; }
    }

    public double IGain
    {
      get { return ((PIDControlCalculation)ProcessCalculation).IGain; }
      set { ((PIDControlCalculation)ProcessCalculation).IGain = value; }
    }

    public double DGain
    {
      get { return ((PIDControlCalculation)ProcessCalculation).DGain; }
      set { ((PIDControlCalculation)ProcessCalculation).DGain = value; }
    }

    public override void DoControlStep()
    {
      ProcessCalculation.Input = Error;
      ProcessCalculation.DoCalculation();
      // Output is added to the current process input, as in the base step, so the calculation's
      // output acts as a per-step change.
      Process.ProcessInput += ProcessCalculation.Output;
    }
  }
}

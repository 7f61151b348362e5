/*
 * A PI variant whose calculation keeps an integral state, and whose controller overwrites the
 * process input with each output instead of adding to it.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using LanvaVan.Utils;

  internal class PIControlCalculation : PControlCalculation
  {
    private double _integral;

    private double _Igain;
    public double IGain
    {
      get { return _Igain; }
      set { _Igain = value; }
    }

    public override void DoCalculation()
    {
      // Output uses the integral from before this call; the integral then moves the fraction IGain
      // toward Output. With PGain 1, IGain 0.5 and input 2: first output 2 and integral 1, next
      // output 3 and integral 2.
      Output = PGain * Input + _integral;
      _integral += IGain * (Output - _integral);
    }
  }

  public class PIController : ProcessControlBase
  {
    public PIController(IControllableProcess process) : base(process)
    {
      ProcessCalculation = new PIControlCalculation();
    }

    public double Igain
    {
      get { return ((PIControlCalculation)ProcessCalculation).IGain; }
      set { ((PIControlCalculation)ProcessCalculation).IGain = value; }
    }

    public double Pgain
    {
      get { return ProcessCalculation.PGain; }
      set { ProcessCalculation.PGain = value; }
    }

    public override void DoControlStep()
    {
      ProcessCalculation.Input = Error;
      ProcessCalculation.DoCalculation();
      Process.ProcessInput = ProcessCalculation.Output;     //overwrite
    }
  }
}

/*
 * A proportional controller: PControlCalculation scales Input by PGain (default 1) into Output,
 * and PController installs it and runs the base control step. Reading or setting SamplingFrequency
 * throws NotImplementedException, also through the controller's SamplingFrequency.
 */
namespace LanvaVan.Renteria.DacCalibrator
{
  using LanvaVan.Utils;

  public class PControlCalculation : IProcessControllerCalculation
  {
    #region Implementation of IProcessControllerCalculation

    private double _input;
    public double Input
    {
      get { return _input; }
      set { _input = value; }
    }

    private double _output;
    public double Output
    {
      get { return _output; }
      set { _output = value;}
    }

    private double _gain = 1;
    public double PGain
    {
      get { return _gain; }
      set { _gain = value; }
    }

    public virtual void DoCalculation()
    {
      Output = Input * PGain;
    }

    public double SamplingFrequency
    {
      get { throw new System.NotImplementedException(); }
      set { throw new System.NotImplementedException(); }
    }

    #endregion
  }

  public class PController : ProcessControlBase
  {
    public PController(IControllableProcess process) : base(process)
    {
      ProcessCalculation = new PControlCalculation();
    }

    public double Pgain
    {
      get { return ProcessCalculation.PGain; }
      set { ProcessCalculation.PGain = value;}
    }

    public override void DoControlStep()
    {
      // The base step adds Output to the process input, so with error 2 and gain 0.5 the input
      // rises by 1 each step until the error reaches zero.
      base.DoControlStep();
    }
  }
}

/*
 * Configures the baseline-fit base class with an Exponential fitter and adds a UseOffset switch,
 * which defaults to true. The switch's setter copies the value into the fitter. The base class is
 * told to expect three coefficients, and the exponential fit editor is supplied.
 */
namespace LanvaVan.Maths.Commands.Fit
{
  using System;
  using System.ComponentModel;
  using LanvaVan.Maths.CurveFitting;
  using LanvaVan.Maths.Generators;
  using LanvaVan.Overall;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Editing;
  using LanvaVan.Utils.Sequencer.Simulation;

  [Serializable]
  public class ExponentialFitCommand : BaselineFitBaseCommand, IEditable
  {
    public ExponentialFitCommand()
      : base(new Exponential())
    {
      this.Name = "ExponentialFitCommand";
      this.ViewDataID = this.Name;

      this.CommandParameters13.Add(new CommandParameter("UseOffset", "UseOffset", new ParameterObject(true), IParameterDirection.Out, string.Empty, ParameterType.None));
      this.CommandParameters13.SetParent(this);

      this.UpdateDynamicCommandParameters();
    }

    [Category("Configuration")]
    public bool UseOffset
    {
      get
      {
        return this.CommandParameters13["UseOffset"].ValueAsBoolean;
      }

      set
      {
        // The parameter and the fitter's own UseOffset are written together, so changing the
        // switch through this property keeps them in step.
        this.CommandParameters13["UseOffset"].Value = value;
        ((Exponential)this.Fitting).UseOffset = value;
      }
    }

    protected override int DetermineNumberOfCoefficients()
    {
      // The count is three whether or not the offset is used.
      return 3;
    }

    public IAnalysisEditor GetAnalysisEditor()
    {
      return new ExponentialFitEditorControl(this);
    }
  }
}

/*
 * Configures the baseline-fit base class with a polynomial fitter of known order, starting at
 * order 1, which matches the parameter default. Setting PolynomialFixedOrder updates the stored
 * parameter and the fitter, then refreshes the dynamic parameters. That refresh can see the new
 * coefficient count, order + 1, because the parameter is written first.
 */
namespace LanvaVan.Maths.Commands.Fit
{
  using System;
  using System.ComponentModel;
  using LanvaVan.Maths.CurveFitting;
  using LanvaVan.Maths.Generators;
  using LanvaVan.Overall;
  using LanvaVan.Properties;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Editing;

  [Serializable]
  public class PolynomialFixedOrderFitCommand : BaselineFitBaseCommand, IEditable
  {
    public PolynomialFixedOrderFitCommand()
      : base(new PolynomialKnownOrder(1))
    {
      this.Name = "PolynomialFixedOrderFitCommand";
      this.ViewDataID = this.Name;
      this.CommandParameters13.Add(new CommandParameter("PolynomialFixedOrder", "PolynomialFixedOrder", new ParameterObject(1), IParameterDirection.In));
      this.CommandParameters13.SetParent(this);

      this.UpdateDynamicCommandParameters();
    }

    [DisplayName("Polynomial fixed order")]
    public int PolynomialFixedOrder
    {
      get
      {
        return this.CommandParameters13["PolynomialFixedOrder"].ValueAsInt;
      }

      set
      {
        // The parameter must be written before UpdateDynamicCommandParameters, since
        // DetermineNumberOfCoefficients reads the order from it.
        this.CommandParameters13["PolynomialFixedOrder"].Value = value;
        ((PolynomialKnownOrder)this.Fitting).PolynomialOrder = value;
        this.UpdateDynamicCommandParameters();
      }
    }

    protected override int DetermineNumberOfCoefficients()
    {
      // A polynomial of order n has n + 1 coefficients, so order 2 gives 3.
      return this.PolynomialFixedOrder + 1;
    }

    public IAnalysisEditor GetAnalysisEditor()
    {
      return new PolynomialFitEditorControl(this);
    }
  }
}

/*
 * Configures the baseline-fit base class with a polynomial fitter of unknown order, capped at a
 * maximum that starts at 1. Setting PolynomialMaximumOrder writes the parameter, updates the
 * fitter's cap and then refreshes the dynamic parameters. The coefficient count is sized for the
 * highest allowed order. The same polynomial editor is used as in the fixed-order command.
 */
namespace LanvaVan.Maths.Commands.Fit
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using LanvaVan.Maths.CurveFitting;
  using LanvaVan.Maths.Generators;
  using LanvaVan.Overall;
  using LanvaVan.Properties;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Editing;

  [Serializable]
  public class PolynomialMaxOrderFitCommand : BaselineFitBaseCommand, IEditable
  {
    public PolynomialMaxOrderFitCommand()
      : base(new PolynomialUnknownOrder(1))
    {
      this.Name = "PolynomialMaxOrderFitCommand";
      this.ViewDataID = this.Name;

      this.CommandParameters13.Add(new CommandParameter("PolynomialMaximumOrder", "PolynomialMaximumOrder", new ParameterObject(1), IParameterDirection.In));
      this.CommandParameters13.SetParent(this);

      this.UpdateDynamicCommandParameters();
    }

    [DisplayName("Polynomial maximum order")]
    public int PolynomialMaximumOrder
    {
      get
      {
        return this.CommandParameters13["PolynomialMaximumOrder"].ValueAsInt;
      }

      set
      {
        // The parameter is written first, because the refresh below reads the count through
        // DetermineNumberOfCoefficients.
        this.CommandParameters13["PolynomialMaximumOrder"].Value = value;
        ((PolynomialUnknownOrder)this.Fitting).PolynomialMaxOrder = value;
        this.UpdateDynamicCommandParameters();
      }
    }

    protected override int DetermineNumberOfCoefficients()
    {
      // The count reserves room for the maximum order, so a maximum of 3 gives 4 coefficients even
      // if a lower order is fitted.
      return this.PolynomialMaximumOrder + 1;
    }

    public IAnalysisEditor GetAnalysisEditor()
    {
      return new PolynomialFitEditorControl(this);
    }
  }
}

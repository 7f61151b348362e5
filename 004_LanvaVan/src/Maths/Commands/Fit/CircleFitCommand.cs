/*
 * Fits a circle to the input signal through the shared baseline-fit base class, built with a
 * Circle fitter. After the base OnStart has fitted, it reads coefficients 1 and 2 as the centre X
 * and Y, derives the centre angle, and rounds all three to NrOfSignificants. The three results are
 * stored as output parameters. After deserialization, Repair adds any of them that are missing
 * from the parameter set.
 */
namespace LanvaVan.Maths.Commands.Fit
{
  using System;
  using System.Runtime.Serialization;
  using LanvaVan.Maths.CurveFitting;
  using LanvaVan.Utils;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Editing;
  using LanvaVan.Overall;
  using LanvaVan.Properties;

  [Serializable]
  public class CircleFitCommand : BaselineFitBaseCommand, IEditable
  {
    public CircleFitCommand()
      : base(new Circle())
    {
      this.Name = "CircleFitCommand";
      this.ViewDataID = this.Name;

      // Output results start as NaN, so a command that has never run exposes NaN rather than zero.
      this.CommandParameters13.Add(new CommandParameter("CentreX", "CentreX", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      this.CommandParameters13.Add(new CommandParameter("CentreY", "CentreY", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      this.CommandParameters13.Add(new CommandParameter("CentreAngle", "CentreAngle", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      this.CommandParameters13.SetParent(this);

      this.UpdateDynamicCommandParameters();
    }

    protected override void OnStart(object[] args)
    {
      base.OnStart(args);

      // If an error occurred while fitting all result values stay NaN
      this.CentreX = this.CentreY = this.CentreAngle = double.NaN;

      // Results are only filled when the base fit succeeded and produced exactly three
      // coefficients.
      if (!this.Fitting.FittingSuccessful || this.Fitting.Function.Coefficients.Count != 3)
      {
        return;
      }

      // Any exception is swallowed. Results already assigned keep their values, and the rest stay
      // NaN.
      try
      {
        this.CentreX = Round.RoundSignificant(this.Fitting.Function.Coefficients[1], this.NrOfSignificants);
        this.CentreY = Round.RoundSignificant(this.Fitting.Function.Coefficients[2], this.NrOfSignificants);
        // Math.Atan2 of Y and X gives an angle in radians in the range -pi to pi. A centre at (-2,
        // 2) gives 3pi/4 and one at (2, -2) gives -pi/4, and X equal to 0 gives plus or minus pi/2.
        this.CentreAngle = Round.RoundSignificant(Math.Atan2(this.Fitting.Function.Coefficients[2], this.Fitting.Function.Coefficients[1]), this.NrOfSignificants);
      }
      catch
      {
      }
    }

    /// <summary>
    /// This command reports zero coefficients to the base class, while the exponential and
    /// polynomial commands report a positive count.
    /// </summary>
    protected override int DetermineNumberOfCoefficients()
    {
      return 0;
    }

    [OnDeserialized]
    // ReSharper disable UnusedMember.Local
    // ReSharper disable UnusedParameter.Local
    private void Repair(StreamingContext context)
    {
      if (!this.CommandParameters13.Contains("CentreX"))
      {
        this.CommandParameters13.Add(new CommandParameter("CentreX", "CentreX", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
        this.CommandParameters13["CentreX"].Parent = this;
      }

      if (!this.CommandParameters13.Contains("CentreY"))
      {
        this.CommandParameters13.Add(new CommandParameter("CentreY", "CentreY", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
        this.CommandParameters13["CentreY"].Parent = this;
      }

      if (!this.CommandParameters13.Contains("CentreAngle"))
      {
        this.CommandParameters13.Add(new CommandParameter("CentreAngle", "CentreAngle", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
        this.CommandParameters13["CentreAngle"].Parent = this;
      }
    }
    // ReSharper restore UnusedParameter.Local
    // ReSharper restore UnusedMember.Local

    public double CentreX
    {
      get
      {
        return this.CommandParameters13["CentreX"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["CentreX"].Value = value;
      }
    }

    public double CentreY
    {
      get
      {
        return this.CommandParameters13["CentreY"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["CentreY"].Value = value;
      }
    }

    public double CentreAngle
    {
      get
      {
        return this.CommandParameters13["CentreAngle"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["CentreAngle"].Value = value;
      }
    }

    public IAnalysisEditor GetAnalysisEditor()
    {
      // The editor control receives this command instance.
      return new CircleFitEditorControl(this);
    }
  }
}

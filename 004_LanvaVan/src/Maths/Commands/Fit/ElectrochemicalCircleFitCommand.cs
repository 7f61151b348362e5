/*
 * Extends the circle fit with an InputZ signal and five more results named CPE, Rp, Rs, WMax and
 * n. OnStart first resets these to NaN and then runs the circle fit through the base class, which
 * also fills the centre outputs. If that fit succeeded, InputX, InputY and InputZ are converted to
 * double lists. They are passed as f, imaginaryZ and realZ, together with the fitted circle, to
 * ElectrochemicalCircleFit.CalculateParameters. The rounded values are copied out only when that
 * calculation reports success.
 */
namespace LanvaVan.Maths.Commands.Fit
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using LanvaVan.Maths.CurveFitting;
  using LanvaVan.Maths.Generators;
  using LanvaVan.Utils;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Properties;

  [Serializable]
  public class ElectrochemicalCircleFitCommand : CircleFitCommand
  {
    public ElectrochemicalCircleFitCommand()
    {
      this.Name = "ElectrochemicalCircleFitCommand";
      this.ViewDataID = this.Name;

      this.CommandParameters13.Add(new CommandParameter("InputZ", "InputZ", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter("CPE", "CPE", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      this.CommandParameters13.Add(new CommandParameter("Rp", "Rp", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      this.CommandParameters13.Add(new CommandParameter("Rs", "Rs", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      // WMax is created with ParameterType.None, while the other four outputs are created as
      // Result.
      this.CommandParameters13.Add(new CommandParameter("WMax", "WMax", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.None));
      this.CommandParameters13.Add(new CommandParameter("n", "n", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));

      // When InputZ is linked, it takes over the unit of its source.
      this.CommandParameters13["InputZ"].CopyUnitWhenLinking = true;

      // SetParent is called again so that the parameters added here are attached too.
      this.CommandParameters13.SetParent(this);
    }

    [Category("Result")]
    public IList InputZ
    {
      get
      {
        // The cast throws if the stored value is not an IList.
        return (IList)this.CommandParameters13["InputZ"].Value;
      }

      set
      {
        this.CommandParameters13["InputZ"].Value = value;
      }
    }

    [Category("Result")]
    public double CPE
    {
      get
      {
        return this.CommandParameters13["CPE"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["CPE"].Value = value;
      }
    }

    [Category("Result")]
    public double Rp
    {
      get
      {
        return this.CommandParameters13["Rp"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["Rp"].Value = value;
      }
    }

    [Category("Result")]
    public double Rs
    {
      get
      {
        return this.CommandParameters13["Rs"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["Rs"].Value = value;
      }
    }

    [Category("Result")]
    public double WMax
    {
      get
      {
        return this.CommandParameters13["WMax"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["WMax"].Value = value;
      }
    }

    [Category("Result")]
    public double n
    {
      get
      {
        return this.CommandParameters13["n"].ValueAsDouble;
      }

      set
      {
        this.CommandParameters13["n"].Value = value;
      }
    }

    protected override void OnStart(object[] args)
    {
      // reset results to NaN before calculating
      this.CPE = double.NaN;
      // Resetting before the base fit means that any early return below leaves these outputs as
      // NaN rather than stale values.
      this.Rp = double.NaN;
      this.Rs = double.NaN;
      this.WMax = double.NaN;
      this.n = double.NaN;

      base.OnStart(args);

      if (!this.Fitting.FittingSuccessful)
      {
        return;
      }

      ElectrochemicalCircleFit electrochemicalCircleFit = new ElectrochemicalCircleFit();
      List<double> f = SignalGenerator.ConvertToListDoubles(this.InputX); 
      List<double> imaginaryZ = SignalGenerator.ConvertToListDoubles(this.InputY); 
      List<double> realZ = SignalGenerator.ConvertToListDoubles(this.InputZ); 
      // The cast to Circle relies on the fitter that CircleFitCommand passes to the base
      // constructor.
      electrochemicalCircleFit.CalculateParameters(f, imaginaryZ, realZ, (Circle)this.Fitting);

      // If this calculation fails, all five results remain NaN while the centre outputs from the
      // base fit keep their values.
      if (electrochemicalCircleFit.FittingSucceed)
      {
        this.CPE = Round.RoundSignificant(electrochemicalCircleFit.CPE, this.NrOfSignificants);
        this.Rp = Round.RoundSignificant(electrochemicalCircleFit.Rp, this.NrOfSignificants);
        this.Rs = Round.RoundSignificant(electrochemicalCircleFit.Rs, this.NrOfSignificants);
        this.WMax = Round.RoundSignificant(electrochemicalCircleFit.WMax, this.NrOfSignificants);
        this.n = Round.RoundSignificant(electrochemicalCircleFit.n, this.NrOfSignificants);
      }
    }
  }
}

/*
 * Finds every position where the piecewise-linear curve through paired InputX/InputY points meets
 * the Requested value, and writes the matching values to Results. It also writes a 1-based
 * position list to Index. In FindX mode the roles of the two inputs are swapped, so the search
 * runs along Y and X values are produced. The nested simulator only checks that both inputs are
 * linked.
 */
namespace LanvaVan.Maths.Commands.Filters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel; 
  using System.Linq;
  using LanvaVan.Utils.Sequencer;
  using LanvaVan.Utils.Sequencer.Simulation;

  /// <summary>
  /// This command interpolates the x and y values with a linear interpolation.
  /// Default is interpolating Y values. Set InterpolationMode to FindX
  /// if you want to interpolate X values.
  /// </summary>
  [Serializable]
  public class MathInterpolateLinear : ExecCommandBase, IRerunableExecCommand
  {
    public MathInterpolateLinear()
      : base()
    {
      this.Name = "MathInterpolationLinear";

      this.ViewDataID = this.Name;

      this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputX, ParameterNames.InputX, new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputY, ParameterNames.InputY, new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Requested, ParameterNames.Requested, new ParameterObject(0.0), IParameterDirection.In, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Index, ParameterNames.Index, new ParameterObject(new List<int>()), IParameterDirection.Out, ParameterType.Signal));
      this.CommandParameters13.Add(new CommandParameter(ParameterNames.Results, ParameterNames.Results, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
      
      // FindY is the default mode, so without changes Requested is matched against InputX.
      this.InterpolationMode = InterpolationModes.FindY;
    }

    public static class ParameterNames
    {
      public const string InputX = "InputX";
      public const string InputY = "InputY";
      public const string Results = "Results";
      public const string Index = "Index";
      public const string Requested = "Requested";
    }

    [Description("InputX")]
    [Category("Data")]
    public List<double> InputX
    {
      get
      {
        // Each read builds a new list that keeps only the double elements, so elements of any
        // other type are dropped.
        var xs = this.CommandParameters13[ParameterNames.InputX].Parameter.Value as IList;
        return xs == null ? null : xs.OfType<double>().ToList();
      }
    }

    [Description("InputY")]
    [Category("Data")]
    public List<double> InputY
    {
      get
      {
        var xs = this.CommandParameters13[ParameterNames.InputY].Parameter.Value as IList;
        return xs == null ? null : xs.OfType<double>().ToList();
      }
    }

    [Description("Index of results")]
    [Category("Data")]
    public List<int> Index 
    {
      get { return this.CommandParameters13[ParameterNames.Index].Parameter.Value as List<int>; }
      set { this.CommandParameters13[ParameterNames.Index].Parameter.Value = value; }
    }
    
    [Description("Results.")]
    [Category("Data")]
    public List<double> Results 
    {
      get { return this.CommandParameters13[ParameterNames.Results].Parameter.Value as List<double>; }
      set { this.CommandParameters13[ParameterNames.Results].Parameter.Value = value; }
    }
    
    [Description("Search value")]
    [Category("Data")]
    public double Requested
    {
      // Requested is read through the parameter on every comparison in the search loop below.
      get { return this.CommandParameters13[ParameterNames.Requested].Parameter.ValueAsDouble; }
      set { this.CommandParameters13[ParameterNames.Requested].Parameter.Value = value; }
    }

    public InterpolationModes InterpolationMode { get; set; }

    protected override void OnStart(object[] args)
    {
      IList<double> at;
      IList<double> to;
      if (this.InterpolationMode == InterpolationModes.FindX)
      {
        // In FindX mode Y is the searched axis and X supplies the results.
        at = this.InputY;
        to = this.InputX;
      }
      else
      {
        at = this.InputX;
        to = this.InputY;
      }

      List<double> results = new List<double>(30);
      base.OnStart(args);

      // When either list is empty the method returns before Results and Index are assigned, so
      // they keep their previous contents.
      if (at.Count == 0 || to.Count == 0)
      {
        return;
      }

      // start records whether the previous point lay below Requested. A change of side between
      // neighbouring points marks a crossing.
      bool start = at[0] < this.Requested;
      bool equal = false;
      if (at[0] == this.Requested)
      {
        results.Add(to[0]);
        equal = true;
      }

      // The loop stops at the shorter of the two lists, so any extra points in the longer list are
      // ignored.
      for (int i = 1; i < at.Count && i < to.Count; i++)
      {
        // Right after an exact hit, the next point is skipped and the flag is cleared. This keeps
        // a single exact hit from also being reported as a crossing on the following segment.
        if (!equal)
        {
          if (this.Requested == at[i])
          {
            results.Add(to[i]);
            equal = true;
          }

          if ((start && at[i] > this.Requested) || (!start && at[i] < this.Requested))
          {
            // The result is found by linear interpolation. With at = [0, 2, 4], to = [10, 20, 30]
            // and Requested 3, the crossing is at i = 2: from = (3 - 2) / 2 = 0.5, and the result
            // is 20 + 10 * 0.5 = 25.
            double deltaFrom = at[i] - at[i - 1];
            if (deltaFrom == 0)
            {
              // A zero step would divide by zero, so the pair is skipped. The continue also skips
              // the start update at the end of the loop body.
              continue;
            }

            double from = (this.Requested - at[i - 1]) / deltaFrom;
            double delta = to[i] - to[i - 1];
            double v = to[i - 1] + (delta * from);
            results.Add(v);
          }
        }
        else
        {
          equal = false;
        }

        start = at[i] < this.Requested;
      }

      this.Results = results;

      // Create index list
      this.Index = new List<int>(this.Results.Count);
      // Positions are 1-based: two results give Index [1, 2].
      int index = 1;
      foreach (var value in this.Results)
      {
        this.Index.Add(index++);
      }
    }

    public override EnumCommandType Type
    {
      get
      {
        return EnumCommandType.Math;
      }
    }

    public override SimulatorBase GetSimulator()
    {
      return new SimMathInterpolateLinear(this);
    }
  }

  public class SimMathInterpolateLinear : SimulatorBase
  {
    public SimMathInterpolateLinear(MathInterpolateLinear cmd)
      : base(cmd)
    { 
    }

    /// <summary>
    /// Reports an unlinked InputX or InputY and then defers to the base validation. Requested is
    /// not checked here.
    /// </summary>
    public override void Validate(SimulatedData simulatorData, bool fix)
    {
      simulatorData.ResultInfoList.AddRange(this.ValidateCommandParameterIsLinked(this.ExecCommand.CommandParameters13[MathInterpolateLinear.ParameterNames.InputX], Properties.Resource.ValidationStringInputXNotLinked, fix));
      simulatorData.ResultInfoList.AddRange(this.ValidateCommandParameterIsLinked(this.ExecCommand.CommandParameters13[MathInterpolateLinear.ParameterNames.InputY], Properties.Resource.ValidationStringInputYNotLinked, fix));
      base.Validate(simulatorData, fix);
    }
  }
}

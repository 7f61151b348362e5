/*
 * Estimates polarization resistance and corrosion current from the slope of the curve in a narrow
 * window around the observed corrosion potential. OnStart runs the base analysis and orders the
 * samples by rising x. It then finds the first sample at or above each window edge, interpolates y
 * there, and combines the resulting resistance with the configured anodic and cathodic slopes.
 */
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Maths.Commands.CorrosionRate
{
  [Serializable]
  public class CorrosionRatePolarizationResistanceCommand : CorrosionRateBaseCommand
  {
    public class ParameterNames
    {
      public const string SlopeCathodic = "SlopeCathodic";
      public const string SlopeAnodic = "SlopeAnodic";
      public const string Range = "Range";
    }

    [Category("Configuration")]
    public double SlopeAnodic
    {
      get { return CommandParameters13["SlopeAnodic"].ValueAsDouble; }
      set { CommandParameters13["SlopeAnodic"].Value = value; }
    }

    [Category("Configuration")]
    public double SlopeCathodic
    {
      get { return CommandParameters13["SlopeCathodic"].ValueAsDouble; }
      set { CommandParameters13["SlopeCathodic"].Value = value; }
    }

    [Category("Configuration")]
    public double Range
    {
      get { return CommandParameters13["Range"].ValueAsDouble; }
      set { CommandParameters13["Range"].Value = value; }
    }

    /// <summary>
    /// Parameters are registered before the property setters below run, because those setters read
    /// and write through CommandParameters13.
    /// </summary>
    public CorrosionRatePolarizationResistanceCommand()
    {
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeAnodic","SlopeAnodic", new ParameterObject(double.NaN),  IParameterDirection.In, ParameterType.None));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeCathodic","SlopeCathodic", new ParameterObject(double.NaN), IParameterDirection.In, ParameterType.None));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("Range", "Range", new ParameterObject(double.NaN), IParameterDirection.In, ParameterType.None));
      CommandParameters13.SetParent(this);

      Name = "CorrosionRatePolarizationResistanceCommand";    	
      ViewDataID = Name;
      Density = 7.86;
      SurfaceArea = 1.0;
      EquivalentWeight = 27.925;
      SlopeAnodic = 0.12;
      SlopeCathodic = 0.12;
      Range = 0.2;
    }

    protected override void OnStart(object[] args)
    {
      base.OnStart(args);

      // Range is divided by 1000 to give the half-width. The default 0.2 around an observed
      // potential of -0.5 gives a window from -0.5002 to -0.4998.
      double r = Range / 1000;
      double a = ECorrosionObserved - r;
      double b = ECorrosionObserved + r;

      // InputX and InputY must really be IList<double>, or the cast throws InvalidCastException.
      List<double> x = new List<double>((IList<double>)(object)InputX);
      List<double> y = new List<double>((IList<double>)(object)InputY);

      // The data counts as reversed only if x never rises. Both lists are then flipped so the
      // forward search sees rising x.
      bool isReverseDirection = true;
      for (int i = 1; i < x.Count; i++)
      {
        if (x[i] > x[i - 1])
        {
          isReverseDirection = false;
          break;
        }
      }

      if (isReverseDirection)
      {
        x.Reverse();
        y.Reverse();
      }

      int ia = -1;
      int ib = -1;
      // ia and ib become the first indices whose x reaches a and b. If either edge is never
      // reached, no result is computed.
      for (int i = 0; i < x.Count; i++)
      {
        if (ia == -1 && x[i] >= a)
          ia = i;

        if (ib == -1 && x[i] >= b)
          ib = i;

        if (ia != -1 && ib != -1)
          break;
      }

      if (ia != -1 && ib != -1)
      {
        // Pairs each index with the next sample, clamped to the last index when ia or ib is the
        // final point.
        var indexLeft = Math.Min(ia + 1, x.Count - 1);
        var left = Interpolation.Linear(x[ia], y[ia], x[indexLeft], y[indexLeft], a);
        var indexRight = Math.Min(ib + 1, x.Count - 1);
        var right = Interpolation.Linear(x[ib], y[ib], x[indexRight], y[indexRight], b);

        PolarizationResistance = (b - a) / (right - left);
        // With both slopes at 0.12 the factor is 0.0144 / (2.3026 × 0.24) ≈ 0.02606, so iCorrosion
        // ≈ 0.02606 / PolarizationResistance.
        iCorrosion = SlopeAnodic * SlopeCathodic / (Math.Log(10) * (SlopeAnodic + SlopeCathodic)) / PolarizationResistance;

        CalculateCorrosionRateAndICorrosion();
      }
    }
  }
}

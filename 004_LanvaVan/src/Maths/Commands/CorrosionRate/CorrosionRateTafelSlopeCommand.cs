/*
 * Derives Tafel slopes by fitting straight lines to log10|y| against x between two anodic points
 * and between two cathodic points. OnStart clears every output, runs the base start and fits each
 * branch through CorrosionRateLine. When both branches exist, it intersects the two lines for the
 * calculated corrosion potential and current. It then derives polarization resistance and the
 * analysed potential range, and rounds the results. CorrosionLineFunction turns a fitted line back
 * into y = 10^(c0 + c1 x), and subclasses set _noRounding to keep full precision during OnStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Functions;
using System.ComponentModel;

namespace LanvaVan.Maths.Commands.CorrosionRate
{
  [Serializable]
  public class CorrosionRateTafelSlopeCommand : CorrosionRateBaseCommand
  {
    /// <summary>
    /// Checked by RoundSignificantsTafelSlope. As a non-serialized field it is not stored, so a
    /// deserialized command has it false.
    /// </summary>
    [NonSerialized]
    protected bool _noRounding = false;
    public class ParameterNames
    {
      public const string EBegin = "EBegin";
      public const string EEnd = "EEnd";
      public const string SlopeAnodicFunction = "SlopeAnodicFunction";
      public const string SlopeCathodicFunction = "SlopeCathodicFunction";
      public const string ECorrosionCalc = "ECorrosionCalc";
      public const string SlopeCathodic = "SlopeCathodic";
      public const string SlopeAnodic = "SlopeAnodic";
    }


    [Category("Result")]
    public double ECorrosionCalc
    {
      get { return CommandParameters13["ECorrosionCalc"].ValueAsDouble; }
      set { CommandParameters13["ECorrosionCalc"].Value = value; }
    }

    [Category("Result")]
    public double EBegin
    {
      get { return CommandParameters13["EBegin"].ValueAsDouble; }
      set { CommandParameters13["EBegin"].Value = value; }
    }

    [Category("Result")]
    public double EEnd
    {
      get { return CommandParameters13["EEnd"].ValueAsDouble; }
      set { CommandParameters13["EEnd"].Value = value; }
    }

    [Category("Result")]
    public double SlopeAnodic
    {
      get { return CommandParameters13["SlopeAnodic"].ValueAsDouble; }
      set { CommandParameters13["SlopeAnodic"].Value = value; }
    }

    [Category("Result")]
    public double SlopeCathodic
    {
      get { return CommandParameters13["SlopeCathodic"].ValueAsDouble; }
      set { CommandParameters13["SlopeCathodic"].Value = value; }
    }

    /// <summary>
    /// The properties above look parameters up by these names, so a name changed here must change
    /// in the matching getter and setter too.
    /// </summary>
    public CorrosionRateTafelSlopeCommand()
    {
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("ECorrosionCalc", "ECorrosionCalc", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeAnodic", "SlopeAnodic", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeCathodic", "SlopeCathodic", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("EBegin", "EBegin", new ParameterObject(double.NaN), IParameterDirection.InOut, ParameterType.Result));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("EEnd", "EEnd", new ParameterObject(double.NaN), IParameterDirection.InOut, ParameterType.Result));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeAnodicFunction", "PlotFunctionAnodic", new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));
      CommandParameters13.Add(new Utils.Sequencer.CommandParameter("SlopeCathodicFunction", "PlotFunctionCathodic", new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));
      CommandParameters13.SetParent(this);

      Name = "CorrosionRateTafelSlopeCommand";
      ViewDataID = Name;
      Density = 7.86;
      SurfaceArea = 1.0;
      EquivalentWeight = 27.925;
    }

    /// <summary>
    /// Clears every output and sets both indices to -1, so a run that stops early leaves no results
    /// from an earlier run.
    /// </summary>
    private void Reset()
    {
      this.CorrosionRate = double.NaN;
      ECorrosionCalc = double.NaN;
      ECorrosionObserved = double.NaN;
      EEnd = Double.NaN;
      EBegin = Double.NaN;
      I_Corrosion = double.NaN;
      iCorrosion = Double.NaN;
      IndexBegin = -1;
      IndexEnd = -1;
      PolarizationResistance = double.NaN;
      SlopeCrossing = new ResultPoint(XYZPosition.NaN, string.Empty, PointAppearance.ArrowDownText);
    }

    protected override void OnStart(object[] args)
    {
      // Reset comes before base.OnStart, so whatever the base sets during this run is kept.
      Reset();

      base.OnStart(args);

      // Cast<double> needs the inputs to hold doubles; any other element type throws
      // InvalidCastException here.
      List<double> am1x = new List<double>(InputX.Cast<double>());
      List<double> am1y = new List<double>(InputY.Cast<double>());

      #region analyse anodic slope

      CorrosionRateLine lineAnodic = null;
      CorrosionRateLine lineCathodic = null;

      // A branch missing either point gets a NaN slope and no plot, but the other branch is still
      // fitted.
      if (XYZPosition.IsNaN(PointAnodic1.Point) || XYZPosition.IsNaN(PointAnodic2.Point))
      {
        SlopeAnodic = double.NaN;
        PlotFunctionAnodic = null;
      }
      else
      {
        lineAnodic = new CorrosionRateLine();
        lineAnodic.FindCoefficients(
          am1x,
          am1y,
          PointAnodic1.Point,
          PointAnodic2.Point);

        PlotFunctionAnodic = lineAnodic.PlotFunction;
        SlopeAnodic = lineAnodic.Slope;
      }

      #endregion

      #region analyse cathodic slope

      if (XYZPosition.IsNaN(PointCathodic1.Point) || XYZPosition.IsNaN(PointCathodic2.Point))
      {
        SlopeCathodic = double.NaN;
        PlotFunctionCathodic = null;
      }
      else
      {
        lineCathodic = new CorrosionRateLine();
        lineCathodic.FindCoefficients(
          am1x, 
          am1y,
          PointCathodic1.Point, 
          PointCathodic2.Point);

        PlotFunctionCathodic = lineCathodic.PlotFunction;
        SlopeCathodic = lineCathodic.Slope;
      }

      #endregion

      #region calculate ecorrcalc and iCorrosion
      // The crossing, resistance and range are only computed, and the results only rounded, when
      // both branches were fitted.
      if (lineAnodic != null && lineCathodic != null)
      {
        // For parallel lines the crossing is XYPosition.NaN, so the calculated potential and
        // current become NaN.
        XYPosition pos = lineCathodic.InterceptionWith(lineAnodic);

        ECorrosionCalc = pos.X;
        iCorrosion = pos.Y;

        SlopeCrossing.Point = pos;
        // The label is rounded even when _noRounding is set.
        SlopeCrossing.Label = string.Format("{0},{1}", Round.RoundSignificant(pos.X, NrOfSignificants), Round.RoundSignificant(pos.Y, NrOfSignificants));

        // Equals Sa·Sc / (ln10 · (Sa + Sc) · i), because each slope S is 1/|c1|. For example, both
        // |c1| = 8.333 (slopes 0.12) with i = 1e-6 give about 26058.
        PolarizationResistance = 1 / (iCorrosion * Math.Log(10) * (Math.Abs(lineAnodic.PlotFunction.Function.Coefficients[1]) + Math.Abs(lineCathodic.PlotFunction.Function.Coefficients[1])));

        // The range runs from the first point of whichever branch has the lower first x to the
        // second point of the other branch.
        if (PointAnodic1.Point.X < PointCathodic1.Point.X)
        {
          EBegin = PointAnodic1.Point.X;
          EEnd = PointCathodic2.Point.X;
        }
        else
        {
          EBegin = PointCathodic1.Point.X;
          EEnd = PointAnodic2.Point.X;
        }

        RoundSignificantsTafelSlope();
      }
      #endregion
    }

    /// <summary>
    /// Virtual so a derived command can extend the rounding. It returns at once when _noRounding is
    /// set.
    /// </summary>
    protected virtual void RoundSignificantsTafelSlope()
    {
      if (_noRounding)
        return;

      SlopeAnodic = Round.RoundSignificant(SlopeAnodic, NrOfSignificants);
      SlopeCathodic = Round.RoundSignificant(SlopeCathodic, NrOfSignificants);

      ECorrosionCalc = Round.RoundSignificant(ECorrosionCalc, NrOfSignificants);
      ECorrosionObserved = Round.RoundSignificant(ECorrosionObserved, NrOfSignificants);
      iCorrosion = Round.RoundSignificant(iCorrosion, NrOfSignificants);
      I_Corrosion = Round.RoundSignificant(I_Corrosion, NrOfSignificants);
      CorrosionRate = Round.RoundSignificant(CorrosionRate, NrOfSignificants);
      PolarizationResistance = Round.RoundSignificant(PolarizationResistance, NrOfSignificants);
      EBegin = Round.RoundSignificant(EBegin, NrOfSignificants);
      EEnd = Round.RoundSignificant(EEnd, NrOfSignificants);
    }

    public ResultFunction<double> PlotFunctionAnodic
    {
      get { return (ResultFunction<double>)CommandParameters13["SlopeAnodicFunction"].Value; }
      set { CommandParameters13["SlopeAnodicFunction"].Value = value; }
    }

    public ResultFunction<double> PlotFunctionCathodic
    {
      get { return (ResultFunction<double>)CommandParameters13["SlopeCathodicFunction"].Value; }
      set { CommandParameters13["SlopeCathodicFunction"].Value = value; }
    }   
  }

  [Serializable]
  public class CorrosionRateLine
  {

    public ResultFunction<double> _plotFunction;

    public CorrosionRateLine()
    {
      // Starts with a single NaN coefficient so PlotFunction is not null before FindCoefficients
      // runs.
      PlotFunction = new ResultFunction<double>(new CorrosionLineFunction<double>(new double[] { double.NaN }));
    }

    /// <summary>
    /// The fit uses log10 of |y|, so negative currents work, but a zero y becomes negative
    /// infinity. The regression is bounded by left.X and right.X, while the plot covers the whole x
    /// range of the data.
    /// </summary>
    public void FindCoefficients(List<double> xData, List<double> yData, XYPosition left, XYPosition right)
    {
      var yLog10 = new List<double>();

      foreach (var y in yData)
        yLog10.Add(Math.Log10(Math.Abs(y)));

      // The points' indices must lie inside xData.
      var direction = GetDirection(Math.Min(left.Index, right.Index), Math.Max(left.Index, right.Index), xData);

      LanvaVan.Maths.Functions.Polynomial<double> function;
      int fitPoints;
      function = Regression.LinearRegression(xData, yLog10, left.X, right.X, direction, out fitPoints);

      var x1 = Statistics.Min(xData, double.NaN);
      var x2 = Statistics.Max(xData);

      LanvaVan.Maths.Functions.Function<double,double> ownFunction = new CorrosionLineFunction<double>(function.Coefficients.ToArray());
      PlotFunction = new ResultFunction<double>(ownFunction, x1, x2, xData.Count);
    }

    /// <summary>
    /// Compares x at the two indices: rising gives Forward, falling gives Reverse and equal gives
    /// All.
    /// </summary>
    private Direction GetDirection(int minIndex, int maxIndex, IList<double> xData)
    {
      var xMin = xData[minIndex];
      var xMax = xData[maxIndex];

      if (xMin < xMax)
        return Direction.Forward;
      else if (xMin > xMax)
        return Direction.Reverse;
      else
        return Direction.All;
    }

    public ResultFunction<double> PlotFunction
    {
      get { return _plotFunction; }
      private set { _plotFunction = value; }
    }

    /// <summary>
    /// Equates c0 + c1·x for both lines, giving x = (c0 - c0B) / (c1B - c1). For example, c0 = -6,
    /// c1 = 8 and c0B = -2, c1B = -8 give x = 0.25 and y = 10^-4. Equal slopes return NaN.
    /// </summary>
    internal XYPosition InterceptionWith(CorrosionRateLine lineB)
    {
      if (lineB.PlotFunction.Function.Coefficients[1] == PlotFunction.Function.Coefficients[1])
        return XYPosition.NaN;

      var x = (PlotFunction.Function.Coefficients[0] - lineB.PlotFunction.Function.Coefficients[0]) / (lineB.PlotFunction.Function.Coefficients[1] - PlotFunction.Function.Coefficients[1]);

      var y = PlotFunction.Value(x);
      return new XYPosition(-1, x, y);
    }

    public double Slope
    {
      // The inverse of the log-slope, in x per decade of y: |c1| = 8.333 gives 0.12.
      get { return 1 / Math.Abs(PlotFunction.Function.Coefficients[1]); }
    }

  }


  [Serializable]
  public class CorrosionLineFunction<Tin> : LanvaVan.Maths.Functions.Polynomial<Tin> where Tin : IConvertible
  {
    public CorrosionLineFunction(params double[] coefficients)
      : base(coefficients)
    {
    }

    /// <summary>
    /// Raises 10 to the line's value, so c0 = -6, c1 = 8.333 at x = 0.12 gives about 10^-5.
    /// </summary>
    public override double Value(double x)
    {
      // calling polynomial.value(x) has computation overhead
      // but it has also the advantage that the z values, etc. work.
      double v = base.Value(x);
      return Math.Pow(10, v);
    }

    public override string ToString()
    {
      return ToString(String.Empty);
    }

    public override string ToString(string format)
    {
      return string.Format("y = 10^({0} + {1}x)", Coefficients[0].ToString(format), Coefficients[1].ToString(format)); 
    }

    public override string ToString(int nrOfSignificantDigits)
    {
      var a = Round.RoundSignificant(Coefficients[0], nrOfSignificantDigits);
      var b = Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits);
      return string.Format("y = 10^({0} + {1}x)", a, b); 
    }
  }
}

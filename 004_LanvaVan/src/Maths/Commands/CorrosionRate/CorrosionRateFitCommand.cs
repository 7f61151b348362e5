/*
 * Refines the Tafel-slope result with a Levenberg–Marquardt curve fit. OnStart runs the inherited
 * analysis with rounding switched off. It seeds the fit with that analysis's current, slopes,
 * observed potential and polarization resistance, then fits the samples between IndexBegin and
 * IndexEnd. The fitted values are written back into the inherited outputs, and chi-square, the
 * iteration count and a plot of the curve are added. CorrosionFittedLineFunction evaluates and
 * prints that curve from four coefficients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;
using System.ComponentModel;
using LanvaVan.Maths.Fit.LevenbergMarquardt;

namespace LanvaVan.Maths.Commands.CorrosionRate
{
  [Serializable]
  public class CorrosionRateFitCommand : CorrosionRateTafelSlopeCommand
  {
    int _maxIterations = 200;

    /// <summary>
    /// Runs after the base constructor has registered its parameters. The three result parameters
    /// are appended here, and SetParent is called again after the additions.
    /// </summary>
    public CorrosionRateFitCommand()
    {
      Name = "CorrosionRateFitCommand";
      ViewDataID = Name;
      CommandParameters13.Add(new CommandParameter(CorrosionRateBaseCommand.ParameterNames.ChiSquare, "ChiSquare", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
      CommandParameters13.Add(new CommandParameter("NumberOfIterations", "NumberOfIterations", new ParameterObject(0), IParameterDirection.Out, ParameterType.Result));
      CommandParameters13.Add(new CommandParameter("FitFunction", "PlotFunctionFit", new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));
      CommandParameters13.SetParent(this);
    }

    [Category("Configuration")]
    public int MaximumIterations
    {
      get { return _maxIterations; }
      set { _maxIterations = value; }
    }

    [Category("Result")]
    public double ChiSquare
    {
      get { return CommandParameters13[CorrosionRateBaseCommand.ParameterNames.ChiSquare].ValueAsDouble; }
      set { CommandParameters13[CorrosionRateBaseCommand.ParameterNames.ChiSquare].Value = value; }
    }

    [Category("Result")]
    public int NumberOfIterations
    {
      get { return CommandParameters13["NumberOfIterations"].ValueAsInt; }
      set { CommandParameters13["NumberOfIterations"].Value = value; }
    }

    [Category("Graphical result")]
    public ResultFunction<double> PlotFunctionFit
    {
      get { return (ResultFunction<double>)CommandParameters13["FitFunction"].Value; }
      set { CommandParameters13["FitFunction"].Value = value; }
    }

    /// <summary>
    /// Clears only the fit outputs and the slope crossing; the inherited Tafel results are left as
    /// they are.
    /// </summary>
    private void Reset()
    {
      NumberOfIterations = 0;
      PlotFunctionFit = null;
      ChiSquare = double.NaN;
      SlopeCrossing = new ResultPoint(XYZPosition.NaN, string.Empty, PointAppearance.ArrowDownText);
    }

    protected override void OnStart(object[] args)
    {
      // Suppresses RoundSignificantsTafelSlope inside base.OnStart so the fit starts from
      // unrounded values. The flag is cleared straight after, so the rounding in the finally block
      // does run.
      _noRounding = true;

      base.OnStart(args);

      _noRounding = false;

      // All four points are needed to seed the fit. Without them the fit outputs are cleared, and
      // the inherited results stay unrounded.
      if (XYZPosition.IsNaN(PointAnodic1.Point) ||
          XYZPosition.IsNaN(PointAnodic2.Point) ||
          XYZPosition.IsNaN(PointCathodic1.Point) ||
          XYZPosition.IsNaN(PointCathodic2.Point))
      {
        Reset();
        return;
      }

      LanvaVan.Maths.Fit.LevenbergMarquardt.LevenbergMarquardt fit = new LanvaVan.Maths.Fit.LevenbergMarquardt.LevenbergMarquardt();

      #region preconditions

      int nFitParameters = 3; //corr current, slopes cathodic and anodic
      int nParameters = 5; 
      fit.Initialize(nFitParameters, nParameters);

      LanvaVan.Maths.Fit.LevenbergMarquardt.LevenbergMarquardt.FitParameters fitParams = new LanvaVan.Maths.Fit.LevenbergMarquardt.LevenbergMarquardt.FitParameters();

      fitParams.CorrosionCurrent = iCorrosion;
      // Turns a slope in x per decade into a natural-log rate: SlopeCathodic 0.12 gives ln 10 /
      // 0.12 ≈ 19.19. The same conversion is undone after the fit.
      fitParams.Slope1 = Math.Log(10) / SlopeCathodic;
      fitParams.Slope2 = Math.Log(10) / SlopeAnodic;
      fitParams.EcorrosionObserved = ECorrosionObserved;
      fitParams.Rp = PolarizationResistance;

      fitParams.NumberOfParameters = nParameters;
      fitParams.NumberOfFitParameters = nFitParameters;

      // A NaN seed returns before the try, so nothing is fitted or rounded and earlier fit outputs
      // stay in place.
      if (fitParams.IsNaN)
        return;

      #endregion

      try
      {
        // Index order is normalised, so IndexBegin 40 with IndexEnd 10 selects samples 10 to 40
        // inclusive, which is 31 points.
        var minIndex = Math.Min(IndexBegin, IndexEnd);
        var maxIndex = Math.Max(IndexBegin, IndexEnd);

        var xValid = InputX.Cast<double>().Skip(minIndex).Take(maxIndex - minIndex + 1).ToList();
        var yValid = InputY.Cast<double>().Skip(minIndex).Take(maxIndex - minIndex + 1).ToList();

        double chi;

        // Fit updates fitParams in place and reports chi-square through chi. Its return value is
        // stored as the iteration count.
        NumberOfIterations = fit.Fit(xValid, yValid, 
          MaximumIterations, 
          out chi,
          ref fitParams);

        iCorrosion = fitParams.CorrosionCurrent;
        SlopeCathodic = Math.Log(10) / fitParams.Slope1;
        SlopeAnodic = Math.Log(10) / fitParams.Slope2;
        PolarizationResistance = fitParams.Rp;

        ChiSquare = chi;
        LanvaVan.Maths.Functions.Function<double, double> f = new CorrosionFittedLineFunction<double>(fitParams.AsVector);
        // The plot spans the first to the last x of the slice, with one point per sample.
        PlotFunctionFit = new ResultFunction<double>(f, xValid.First(), xValid.Last(), xValid.Count);
      }
      finally
      {
        // Runs even when fitting or plotting throws, so the Tafel results and chi-square are
        // rounded either way.
        RoundSignificantsFit();
      }
    }


    private void RoundSignificantsFit()
    {
      RoundSignificantsTafelSlope();
      ChiSquare = Round.RoundSignificant(ChiSquare, NrOfSignificants);
    }
  }

  [Serializable]
  public class CorrosionFittedLineFunction<TIn> : LanvaVan.Maths.Functions.Exponential<TIn> where TIn : IConvertible
  {
    public CorrosionFittedLineFunction() : base(new double[0]) { }

    public CorrosionFittedLineFunction(params double[] coefficients)
      : base(coefficients)
    {
    }

    /// <summary>
    /// Computes c0 * (e^(c2*(x-c3)) - e^(-c1*(x-c3))); for example c = {1, 1, 1, 0} at x = 0 gives
    /// 0. Fewer than four coefficients give NaN.
    /// </summary>
    public override double Value(double x)
    {
      if (Coefficients == null)
        return double.NaN;
      if (Coefficients.Count < 4)
        return double.NaN;

      double v = x - Coefficients[3];
      double a = Math.Exp(Coefficients[2] * v);
      double b = Math.Exp(-Coefficients[1] * v);
      return Coefficients[0] * (a - b);
    }

    /// <summary>
    /// Keeps exactly four coefficients, padding with zeros or dropping the extras.
    /// </summary>
    protected override List<double> CheckCoefficients(List<double> coefList)
    {
      List<double> list = new List<double>(coefList);

      while (list.Count < 4)
      {
        list.Add(0);
      }
      while (list.Count > 4)
      {
        list.RemoveAt(list.Count - 1);
      }
      return list;
    }

    /// <summary>
    /// A negative shift is printed as x plus its magnitude, so c3 = -0.45 appears as (x+0.45).
    /// </summary>
    public override string ToString(string format)
    {
      if (Coefficients[3] < 0)
      {
        return string.Format("y = {0} * (e^({2}*(x+{3})) - e^({1}*(x+{3})))", 
              Coefficients[0].ToString(format),
              Coefficients[1].ToString(format),
              Coefficients[2].ToString(format),
              (-Coefficients[3]).ToString(format));
      }

      return string.Format("y = {0} * (e^({2}*(x-{3})) - e^({1}*(x-{3})))",
              Coefficients[0].ToString(format),
              Coefficients[1].ToString(format),
              Coefficients[2].ToString(format),
              Coefficients[3].ToString(format)); 

    }

    /// <summary>
    /// Each coefficient is rounded first, and a missing fourth one is treated as 0.
    /// </summary>
    public override string ToString(int nrOfSignificantDigits)
    {
      var a = Round.RoundSignificant(Coefficients[0], nrOfSignificantDigits);
      var b = Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits);
      var c = Round.RoundSignificant(Coefficients[2], nrOfSignificantDigits);
      double d;
      if (Coefficients.Count < 4)
        d = 0;
      else
        d = Round.RoundSignificant(Coefficients[3], nrOfSignificantDigits);

      if (d < 0)
      {
        return string.Format("y = {0} * (e^({2}*(x+{3})) - e^({1}*(x+{3})))", a, b, c, -d);
      }
      return string.Format("y = {0} * (e^({2}*(x-{3})) - e^({1}*(x-{3})))", a, b, c, d); 
    }
  }
}

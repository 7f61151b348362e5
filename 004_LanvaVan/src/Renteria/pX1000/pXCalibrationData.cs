using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Calibration of a pH electrode on a pX module, used as the function of the pH signal. The
  /// calibration points hold a known pH (X) and the measured potential in V (Y) at
  /// CalibrationTemperature; a straight line through them gives E = Offset + Slope * pH. The
  /// slope follows the absolute temperature (Nernst), so a potential measured at another
  /// temperature is converted with the slope scaled by (T + 273.15) / (CalibrationTemperature +
  /// 273.15). The temperature is the second source value when the signal has one, otherwise
  /// MeasurementTemperature.
  /// </summary>
  [Serializable]
  public class pXCalibrationData : Function<double, double>
  {
    private const double ZeroCelsiusInKelvin = 273.15;

    private List<PointF> _calibrationPoints = new List<PointF>();
    private double _calibrationTemperature = 25.0;
    private double _measurementTemperature = 25.0;

    /// <summary>
    /// Known pH (X) and measured potential in V (Y) of each calibration point.
    /// </summary>
    public List<PointF> CalibrationPoints
    {
      get { return _calibrationPoints; }
      set { _calibrationPoints = value ?? new List<PointF>(); }
    }

    /// <summary>
    /// Temperature (°C) at which the calibration points were measured.
    /// </summary>
    public double CalibrationTemperature
    {
      get { return _calibrationTemperature; }
      set { _calibrationTemperature = value; }
    }

    /// <summary>
    /// Temperature (°C) of the solution when the signal has no temperature source.
    /// </summary>
    public double MeasurementTemperature
    {
      get { return _measurementTemperature; }
      set { _measurementTemperature = value; }
    }

    /// <summary>
    /// Set when the calibration changed and still has to be written to the module.
    /// </summary>
    public bool IsDirty { get; set; }

    /// <summary>
    /// Straight line fit of pH against potential (Function gives the pH of a potential at the
    /// calibration temperature); NaN coefficients with fewer than two distinct points.
    /// </summary>
    public Regression.RegressionResults RegressionResults
    {
      get
      {
        List<double> potentials = _calibrationPoints.Select(point => (double) point.Y).ToList();
        List<double> pHs = _calibrationPoints.Select(point => (double) point.X).ToList();
        return Regression.LinearRegression(potentials, pHs, false);
      }
    }

    /// <summary>
    /// Slope of E against pH (V/pH) at the calibration temperature.
    /// </summary>
    public double Slope
    {
      get { return 1.0 / PhCoefficients()[1]; }
    }

    /// <summary>
    /// Potential (V) at pH 0 at the calibration temperature.
    /// </summary>
    public double Offset
    {
      get
      {
        double[] coefficients = PhCoefficients();
        return -coefficients[0] / coefficients[1];
      }
    }

    /// <summary>
    /// Potential (V) the calibration gives for pH at the calibration temperature.
    /// </summary>
    public double Voltage(double pH)
    {
      return Offset + Slope * pH;
    }

    /// <summary>
    /// pH of potential e at temperature (°C).
    /// </summary>
    public double PH(double e, double temperature)
    {
      double slope = Slope * (temperature + ZeroCelsiusInKelvin) / (CalibrationTemperature + ZeroCelsiusInKelvin);
      return (e - Offset) / slope;
    }

    /// <summary>
    /// pH of potential x at MeasurementTemperature.
    /// </summary>
    public override double Value(double x)
    {
      return PH(x, MeasurementTemperature);
    }

    /// <summary>
    /// pH of the potential x[0]; x[1], when present, is the temperature (°C).
    /// </summary>
    public override double Value(IList<double> x)
    {
      if (x.Count > 1)
        return PH(x[0], x[1]);
      return Value(x[0]);
    }

    public T Clone<T>() where T : pXCalibrationData
    {
      return (T) SerializeHelper.Clone(this);
    }

    /// <summary>
    /// Intercept and slope of pH against potential.
    /// </summary>
    private double[] PhCoefficients()
    {
      List<double> coefficients = RegressionResults.Function.Coefficients;
      return new double[] { coefficients[0], coefficients[1] };
    }
  }
}

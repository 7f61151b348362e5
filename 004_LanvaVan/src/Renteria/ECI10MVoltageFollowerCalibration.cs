/*
 * Corrects only the modulus of ECI10M voltage-follower readings with one frequency polynomial.
 * SetFcl loads it from calibration ID 101, and only when the main electrochemical interface is a
 * CBA module. Above the calibrated band a point is returned unchanged. Below it the factor ramps
 * linearly to 1 at zero frequency.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
  [Serializable]
  public class ECI10MVoltageFollowerCalibration : IFunction<ComplexFreq, ComplexFreq>, IPrepareWithFcl
  {
    [NonSerialized]
    private BaseCalibration.PolynomialScaled Scaled;

    [NonSerialized]
    private BaseCalibration.PolynomialData2D Data;

    public void SetFcl(FunctionCallLayer fcl)
    {
      // Only Scaled is reset here. Value needs both Scaled and Data, so a call that loads nothing
      // makes Value throw.
      Scaled = null;
      if (fcl != null)
      {
        HEI hei = null;
        TheRenteria renteria = TheRenteria.FindInstance(fcl);
        if (renteria != null)
        {
          hei = renteria.GetMainElectrochemicalInterface();
        }
        if (hei != null && hei.RenteriaModule == RenteriaModule.CBA)
        {
          var cbaCal = new CBA.ECI10MCalibration(fcl);
          Data = cbaCal.GetPolynomialData(101);
          Scaled = cbaCal.GetPolynomial(Data);
        }
      }
    }

    public ComplexFreq Value(ComplexFreq x)
    {
      if (Scaled != null && Data != null)
      {
        if (x.Frequency > Data.MaxX)
          return x; // we don't have a calibration for this point, return measured value
        else
        {
          // Example: with MinX at 100 Hz and a factor of 0.9 there, a 25 Hz point gets 1 + 0.25 ×
          // (0.9 − 1) = 0.975.
          double modulusCorrectionFactor = Scaled.Value(x.Frequency);
          // below the calibrated range: scale from K (at the lowest calibrated frequency) down to 1 (zero frequency)
          if (x.Frequency < Data.MinX)
            modulusCorrectionFactor = 1 + (x.Frequency / Data.MinX) * (Scaled.Value(Data.MinX) - 1);
          // The phase is passed through unchanged.
          var correctedComplex = Complex.FromModulusPhase(x.Complex.Modulus * modulusCorrectionFactor, x.Complex.Phase);
          return new ComplexFreq(x.Frequency, correctedComplex);
        }
      }
      else
      {
        throw new Exception("No calibration data available for ECI10M");
      }
    }

    public List<ComplexFreq> Values(IList<ComplexFreq> xList)
    {
      // Applies Value to each point in order; the params overload below throws
      // NotSupportedException.
      List<ComplexFreq> result = new List<ComplexFreq>();
      foreach (ComplexFreq complex in xList)
      {
        result.Add(Value(complex));
      }
      return result;
    }

    public List<ComplexFreq> Values(params ComplexFreq[] xParams)
    {
      throw new NotSupportedException();
    }

    public ComplexFreq Reverse(ComplexFreq x) { throw new NotSupportedException(); }

    public List<double> Coefficients { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public ComplexFreq Value(params ComplexFreq[] x) { throw new NotSupportedException(); }
    public ComplexFreq Value(IList<ComplexFreq> x) { throw new NotSupportedException(); }
    public string ToString(string format) { throw new NotSupportedException(); }
  }
}

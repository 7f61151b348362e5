/*
 * Corrects complex current-follower readings of an ECI10M by frequency, using a modulus and a
 * phase polynomial for each current range. SetFcl must run first. It finds the main
 * electrochemical interface through the function call layer and, only for a CBA module, loads
 * calibrations for seven current ranges. Value and Values then take the interface's current range,
 * scale the modulus and shift the phase. Above the calibrated band they apply no correction, and
 * below it they ramp linearly toward none. The calibration fields are not serialized, so a
 * deserialized instance needs SetFcl again before use.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
  [Serializable]
  public class ECI10MCurrentFollowerCalibration : IFunction<ComplexFreq, ComplexFreq>, IPrepareWithFcl
  {
    /// <summary>
    /// Raw calibration data per range. Only its MinX and MaxX bounds are read, to decide where the
    /// matching fitted polynomial applies.
    /// </summary>
    [NonSerialized]
    private Dictionary<CurrentRange, BaseCalibration.PolynomialData2D> DataModulus;
    [NonSerialized]
    private Dictionary<CurrentRange, BaseCalibration.PolynomialScaled> ScaledModulus;

    [NonSerialized]
    private Dictionary<CurrentRange, BaseCalibration.PolynomialData2D> DataPhase;
    [NonSerialized]
    private Dictionary<CurrentRange, BaseCalibration.PolynomialScaled> ScaledPhase;

    /// <summary>
    /// Its CurrentRange chooses which range's calibration is applied when a value is evaluated.
    /// </summary>
    [NonSerialized]
    private HEI HEI;

    public void SetFcl(FunctionCallLayer fcl)
    {
      // Every field is cleared first, so a call with a null layer or a non-CBA interface leaves
      // nothing behind from an earlier call.
      DataModulus = null;
      DataPhase = null;
      ScaledModulus = null;
      ScaledPhase = null;
      HEI = null;
      if (fcl != null)
      {
        TheRenteria renteria = TheRenteria.FindInstance(fcl);
        if (renteria != null)
        {
          HEI = renteria.GetMainElectrochemicalInterface();
        }
        if (HEI != null && HEI.RenteriaModule == RenteriaModule.CBA)
        {
          var cbaCal = new CBA.ECI10MCalibration(fcl);
          DataModulus = new Dictionary<CurrentRange, BaseCalibration.PolynomialData2D>();
          DataPhase = new Dictionary<CurrentRange, BaseCalibration.PolynomialData2D>();
          ScaledModulus = new Dictionary<CurrentRange, BaseCalibration.PolynomialScaled>();
          ScaledPhase = new Dictionary<CurrentRange, BaseCalibration.PolynomialScaled>();

          // Each range takes two consecutive calibration IDs, the first for modulus and the second
          // for phase. The raw data is kept beside the polynomial built from it because evaluation
          // needs the data's frequency bounds.
          var data = cbaCal.GetPolynomialData(103);
          DataModulus.Add(CurrentRange.CR08_100mA, data);
          ScaledModulus.Add(CurrentRange.CR08_100mA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(104);
          DataPhase.Add(CurrentRange.CR08_100mA, data);
          ScaledPhase.Add(CurrentRange.CR08_100mA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(105);
          DataModulus.Add(CurrentRange.CR09_10mA, data);
          ScaledModulus.Add(CurrentRange.CR09_10mA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(106);
          DataPhase.Add(CurrentRange.CR09_10mA, data);
          ScaledPhase.Add(CurrentRange.CR09_10mA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(107);
          DataModulus.Add(CurrentRange.CR10_1mA, data);
          ScaledModulus.Add(CurrentRange.CR10_1mA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(108);
          DataPhase.Add(CurrentRange.CR10_1mA, data);
          ScaledPhase.Add(CurrentRange.CR10_1mA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(109);
          DataModulus.Add(CurrentRange.CR11_100uA, data);
          ScaledModulus.Add(CurrentRange.CR11_100uA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(110);
          DataPhase.Add(CurrentRange.CR11_100uA, data);
          ScaledPhase.Add(CurrentRange.CR11_100uA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(111);
          DataModulus.Add(CurrentRange.CR12_10uA, data);
          ScaledModulus.Add(CurrentRange.CR12_10uA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(112);
          DataPhase.Add(CurrentRange.CR12_10uA, data);
          ScaledPhase.Add(CurrentRange.CR12_10uA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(113);
          DataModulus.Add(CurrentRange.CR13_1uA, data);
          ScaledModulus.Add(CurrentRange.CR13_1uA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(114);
          DataPhase.Add(CurrentRange.CR13_1uA, data);
          ScaledPhase.Add(CurrentRange.CR13_1uA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(115);
          DataModulus.Add(CurrentRange.CR14_100nA, data);
          ScaledModulus.Add(CurrentRange.CR14_100nA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(116);
          DataPhase.Add(CurrentRange.CR14_100nA, data);
          ScaledPhase.Add(CurrentRange.CR14_100nA, cbaCal.GetPolynomial(data));

          data = cbaCal.GetPolynomialData(117);
          DataModulus.Add(CurrentRange.CR15_10nA, data);
          ScaledModulus.Add(CurrentRange.CR15_10nA, cbaCal.GetPolynomial(data));
          data = cbaCal.GetPolynomialData(118);
          DataPhase.Add(CurrentRange.CR15_10nA, data);
          ScaledPhase.Add(CurrentRange.CR15_10nA, cbaCal.GetPolynomial(data));
        }
      }
    }

    /// <summary>
    /// The range is read at each call, so the correction follows range changes made on the
    /// interface between calls.
    /// </summary>
    public ComplexFreq Value(ComplexFreq x)
    {
      return Value(x, HEI.CurrentRange);
    }

    /// <summary>
    /// cr must be one of the seven ranges loaded in SetFcl; the dictionary indexers throw
    /// KeyNotFoundException for any other range.
    /// </summary>
    private ComplexFreq Value(ComplexFreq x, CurrentRange cr)
    {
      if (ScaledModulus != null && DataModulus != null && ScaledPhase != null && DataPhase != null && HEI != null)
      {
        // Both polynomials are evaluated first and then overridden outside their band. Modulus and
        // phase bounds are checked separately, so one can be corrected while the other is not.
        double modulusCorrectionFactor = ScaledModulus[cr].Value(x.Frequency);
        // Example: with MinX at 10 Hz, a factor of 1.2 and a phase shift of 0.1 there, a point at
        // 5 Hz gets factor 1 + 0.5 × 0.2 = 1.1 and phase shift 0.5 × 0.1 = 0.05.
        double phaseCorrection = ScaledPhase[cr].Value(x.Frequency);
        // we don't have a calibration for this frequency. No correction
        if (x.Frequency > DataModulus[cr].MaxX)
          modulusCorrectionFactor = 1.0;

        // we don't have a calibration for this frequency. No correction
        if (x.Frequency > DataPhase[cr].MaxX)
          phaseCorrection = 0;

        // below the calibrated range: scale from K (at the lowest calibrated frequency) down to 1 (zero frequency)
        if (x.Frequency < DataModulus[cr].MinX)
          modulusCorrectionFactor = 1 + (x.Frequency / DataModulus[cr].MinX) * (ScaledModulus[cr].Value(DataModulus[cr].MinX) - 1);

        // below the calibrated range: scale from K (at the lowest calibrated frequency) down to 0 (zero frequency)
        if (x.Frequency < DataPhase[cr].MinX)
          phaseCorrection = (x.Frequency / DataPhase[cr].MinX) * ScaledPhase[cr].Value(DataPhase[cr].MinX);

        // Only modulus and phase change; the frequency is carried over to the returned point.
        var correctedComplex = Complex.FromModulusPhase(x.Complex.Modulus * modulusCorrectionFactor, x.Complex.Phase + phaseCorrection);
        return new ComplexFreq(x.Frequency, correctedComplex);
      }
      else
      {
        // Reached when an interface was found but is not a CBA module, since then the tables stay
        // null.
        throw new Exception("No calibration data available for ECI10M");
      }
    }

    public List<ComplexFreq> Values(IList<ComplexFreq> xList)
    {
      // The range is read once, so every point in the list is corrected with the same range.
      var cr = HEI.CurrentRange;
      List<ComplexFreq> result = new List<ComplexFreq>();
      foreach (ComplexFreq complex in xList)
      {
        result.Add(Value(complex, cr));
      }
      return result;
    }

    /// <summary>
    /// Only the single-point and list overloads work; this and the members below throw
    /// NotSupportedException.
    /// </summary>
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

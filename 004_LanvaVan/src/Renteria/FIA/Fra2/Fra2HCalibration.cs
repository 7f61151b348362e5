/*
 * Corrects each complex transfer value in a list in three steps: it inverts the value, passes the
 * inverse and its frequency to a calibration calculator, and inverts the result back. A point is
 * returned unchanged when its frequency is zero, its value is zero, or the compensated inverse is
 * zero, so each division here is by a nonzero value.
 */
using System.Collections.Generic;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Fra2
{
  class Fra2HCalibration : Function<IList<ComplexFreq>, IList<ComplexFreq>>
  {
    private readonly TransferCalibrationCalculator _transferCalibrationCalculator;

    internal Fra2HCalibration(RenteriaHardware.FraModuleProperties properties)
    {
      _transferCalibrationCalculator = new TransferCalibrationCalculator(properties);
    }

    private TransferCalibrationCalculator TransferCalibrationCalculator
    {
      get { return _transferCalibrationCalculator; }
    }

    private ComplexFreq Value(ComplexFreq H)
    {
      if (H.Frequency == 0.0 || Complex.IsZero(H.Complex))
      {
        return new ComplexFreq(H.Frequency, H.Complex);
      }

      Complex hInverted = 1 / H.Complex;

      Complex hCompensated =
        this.TransferCalibrationCalculator.CalcModulusAndArgumentCompensation(hInverted, H.Frequency);

      if (Complex.IsZero(hCompensated))
      {
        return new ComplexFreq(H.Frequency, H.Complex);
      }

      // Example: H = 2 gives an inverse of 0.5; if the calculator returns 0.4, the result is 1 /
      // 0.4 = 2.5.
      Complex result = 1 / hCompensated;
      return new ComplexFreq(H.Frequency, result);
    }

    public override IList<ComplexFreq> Value(IList<ComplexFreq> list)
    {
      List<ComplexFreq> result = new List<ComplexFreq>();

      foreach (ComplexFreq complexFreq in list)
      {
        result.Add(this.Value(complexFreq));
      }
      return result;
    }
  }
}

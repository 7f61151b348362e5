/*
 * Computes the forward FFT of a real sequence with the Fourier routine and copies the result into
 * a new list of complex values.
 */
using LanvaVan.Maths.Functions;
using System.Collections.Generic;
using LanvaVan.Maths.Fourier;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
  internal class FFTCalculator : Function<IList<double>, List<LanvaVan.Maths.Complex>>
  {
    public override List<LanvaVan.Maths.Complex> Value(IList<double> x)
    {
      return new List<LanvaVan.Maths.Complex>(Fourier.FFT_ForwardNotInverted(EcoConvert.ToList(x)));
    }
  }
}

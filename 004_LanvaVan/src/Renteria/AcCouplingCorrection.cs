/*
 * Adds a stored offset to each value. Sample records the measured BNC offset when the analyzer is
 * AC coupled and zero otherwise, so DC-coupled readings pass through Value unchanged.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
  internal class AcCouplingCorrection : Function<double, double>
  {
    public double CouplingCorrection { get; private set; }

    internal void Sample(ImpedanceAnalyzer fia, ImpedanceChannel channel, double measuredBncOffset)
    {
      if(fia.Coupling == InputCoupling.AC_Coupled)
        CouplingCorrection = measuredBncOffset;
      else
        CouplingCorrection = 0;
    }

    public override double Value(double x)
    {
      return x + CouplingCorrection;
    }
  }
}

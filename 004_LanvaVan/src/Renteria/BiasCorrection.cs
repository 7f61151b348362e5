/*
 * Subtracts the channel's DC bias offset, captured by the last Sample call, from each value;
 * before any call the bias is zero.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
  internal class BiasCorrection : Function<double, double>
  {
    public double Bias { get; private set; }

    internal void Sample(ImpedanceAnalyzer fia, ImpedanceChannel channel)
    {
      Bias = channel.DCBiasOffset;
    }

    public override double Value(double x)
    {
      return x - Bias;
    }
  }
}

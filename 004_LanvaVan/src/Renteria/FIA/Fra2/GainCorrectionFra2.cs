/*
 * Divides a value by the numeric gain of a channel's current gain setting.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Fra2
{
  class GainCorrectionFra2 : Function<double, double>
  {
    private LanvaVan.Renteria.Fra2.Gain _gain;

    private double _correctionFactor;

    internal void Sample(ImpedanceChannelFra2 channel)
    {
      this.Gain = channel.GainFra2;
    }
    
    public LanvaVan.Renteria.Fra2.Gain Gain 
    { 
      get {return _gain;}
      set
      {
        _gain = value;
        // Assigning Gain always recomputes the factor, so Sample and direct assignment both keep
        // the two in step.
        this.Correctionfactor = LanvaVan.Renteria.Fra2.FraGain2GainValue(_gain);
      }
    }

    public double Correctionfactor 
    { 
      get {return _correctionFactor;}
      private set {_correctionFactor = value;}
    }

    public override double Value(double x)
    {
      // Example: a gain setting worth 8 turns 4.0 into 0.5.
      return x / this.Correctionfactor;
    }
  }
}

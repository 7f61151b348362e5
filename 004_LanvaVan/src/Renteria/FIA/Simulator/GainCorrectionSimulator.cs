/*
 * Converts an ADC value to a BNC value by dividing it by the gain that Sample copies from a
 * simulated channel. Sample must run before Value.
 */
using LanvaVan.Maths.Functions;  

namespace LanvaVan.Renteria.FIA.Simulator
{
   internal class GainCorrectionSimulator : Function<double, double>
   {
      private double _gain;

      internal void Sample( ImpedanceChannelSimulator channel )
      {
         this.Gain = channel.Gain;
      }

      public double Gain
      {
         get
         {
            return this._gain;
         }

         set
         {
            this._gain = value;
         }
      }

      public override double Value( double x )
      {
         return x / this.Gain;
      }
   }
}

/*
 * Converts an ADC value to a BNC value by dividing it by a gain that Sample copies from an IA
 * channel. Sample must run before Value, and a zero gain gives infinity or NaN.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
   /// <summary>
   /// Calculates BNC-value from Adc-data: BNC := Adc / Gain
   /// </summary>
   internal class GainCorrectionIA : Function<double, double>
   {
      private double _gain;

      internal void Sample( ImpedanceChannelIA channel )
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

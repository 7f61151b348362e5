/*
 * Measures the ADC bias of both IA channels over one line period and stores the results as the
 * sampled X and Y means. The period is converted from microseconds to seconds first, so 20000 µs
 * becomes 0.02 s.
 */
using System;

namespace LanvaVan.Renteria.FIA.IA
{
   public class ImpedanceOffsetMeasurementIA : ImpedanceOffsetMeasurement
   {
      private ImpedanceAnalyzerIA _ia;

      public ImpedanceOffsetMeasurementIA( ImpedanceAnalyzerIA ia )
      {
         this.IA = ia;
      }

      public ImpedanceAnalyzerIA IA
      {
         get
         {
            return this._ia;
         }
         set
         {
            this._ia = value;
         }
      }

      public override void Sample()
      {
         double t = Convert.ToDouble( TheRenteria.DefaultInstance.LinePeriodTimeInMicroseconds() ) * 1e-6;
         this.SampledMeanX = ((ImpedanceChannelIA)this.IA.ChannelX).MeasureADCBias( t );
         this.SampledMeanY = ((ImpedanceChannelIA)this.IA.ChannelY).MeasureADCBias( t );
      }

   }
}

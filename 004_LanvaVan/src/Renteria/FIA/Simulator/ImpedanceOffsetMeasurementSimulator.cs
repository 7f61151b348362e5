/*
 * Reports zero offsets for both simulated channels unless the analyzer is DC-coupled, in which
 * case each channel's offset amplitude is reported. The means are reset to zero first, so values
 * from an earlier sample never remain.
 */
namespace LanvaVan.Renteria.FIA.Simulator
{
   public class ImpedanceOffsetMeasurementSimulator : ImpedanceOffsetMeasurement
   {
      public ImpedanceOffsetMeasurementSimulator( ImpedanceAnalyzerSimulator analyzer )
      {
         this.ImpedanceAnalyzer = analyzer;
      }

      private ImpedanceAnalyzerSimulator ImpedanceAnalyzer { get; }

      public override void Sample()
      {
         SampledMeanX = 0.0;
         SampledMeanY = 0.0;

         if ( ImpedanceAnalyzer.Coupling == InputCoupling.DC_Coupled )
         {
            SampledMeanX = ( ImpedanceAnalyzer.ChannelX as ImpedanceChannelSimulator ).OffsetAmplitude;
            SampledMeanY = ( ImpedanceAnalyzer.ChannelY as ImpedanceChannelSimulator ).OffsetAmplitude;
         }
      }
   }
}

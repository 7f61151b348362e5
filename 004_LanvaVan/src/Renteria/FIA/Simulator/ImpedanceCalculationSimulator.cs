/*
 * Builds the simulator's impedance calculation from two channel calculators that sample only raw
 * ADC data, with the min/max/mean and FFT sampling flags off. Sample fills both channels from the
 * analyzer's channels and their BNC offsets before the base calculation runs. The frequencies of
 * interest come from the applied frequency and wave type.
 */
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.FIA.Simulator
{
   [
      System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )
   ]
   public class ImpedanceCalculationSimulator : ImpedanceCalculation
   {
      public ImpedanceCalculationSimulator()
      {
         CalculationPath cp = new CalculationPath();
         cp.SampleRawAdcData                = true;
         cp.SampleRawAdcDataMinMaxMean      = false;
         cp.SampleRawAdcData_fft            = false;
         cp.SampleRawAdcData_fft_of_Interest = false;

         // Both channels get the same CalculationPath object, so a change to it affects both.
         this.ChannelX = new ImpedanceChannelCalculationSimulator( cp );
         this.ChannelY = new ImpedanceChannelCalculationSimulator( cp );
      }

      internal override void Sample( ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY )
      {
         ( this.ChannelX as ImpedanceChannelCalculationSimulator ).Sample( ia, snapshot, ia.ChannelX, bncOffsetChannelX );
         ( this.ChannelY as ImpedanceChannelCalculationSimulator ).Sample( ia, snapshot, ia.ChannelY, bncOffsetChannelY );
         // The base step runs last, so it works on channel data already taken for this sample.
         base.Sample( ia, snapshot, bncOffsetChannelX, bncOffsetChannelY );
      }

      public override void SetFcl( Renteria.Apk.FunctionCallLayer fcl )
      {
      }

      public override void ReleaseFcl()
      {
      }

      #region Pin and Tf

      protected override IList<double> GetFrequenciesOfInterest()
      {
         return LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic( this.FrequencyApplied, this.WaveType );
      }

      #endregion
   }
}

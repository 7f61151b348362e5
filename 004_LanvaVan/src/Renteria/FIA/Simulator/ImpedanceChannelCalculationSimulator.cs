/*
 * Calculates one simulated channel. Sample takes the simulated channel's raw ADC values and gain
 * before the base calculation runs. The overrides then turn ADC voltages, their min/max range and
 * FFT moduli into BNC values by dividing by that gain. The min/max/mean of the raw data is
 * computed on first request and cached until new raw data is set.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Simulator
{
   [
      System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )
   ]
   public class ImpedanceChannelCalculationSimulator : ImpedanceChannelCalculation
   {
      private List<double> _rawAdcData;

      internal ImpedanceChannelCalculationSimulator( CalculationPath cp )
         : base( cp, -1, 1 )
      {
         this.RawAdcToVolt = new RawAdcToVoltSimulator();
         this.GainCorrection = new GainCorrectionSimulator();
      }

      internal void Sample( ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, ImpedanceChannel channel, double measuredBncOffset )
      {
         ImpedanceChannelSimulator iachannel = channel as ImpedanceChannelSimulator;
         // The as cast gives null for a channel that is not a simulator channel, and this line
         // then throws.
         this.RawAdcData = iachannel.RawAdcValues;

         // Gain is sampled before the base step so the BNC conversions below divide by this
         // sample's gain.
         if ( GainCorrection != null )
            GainCorrection.Sample( iachannel );

         base.Sample( ia, snapshot, channel, measuredBncOffset );
      }

      private GainCorrectionSimulator GainCorrection { get; }

      #region RawAdcData and derivations

      protected override IList<double> GetRawAdcData()
      {
         return this.RawAdcData;
      }

      public List<double> RawAdcData
      {
         get
         {
            return this._rawAdcData;
         }
         private set
         {
            this._rawAdcData = value;
            // Clearing the cache here makes the next GetAdcRawDataMinMaxMean call recompute for
            // the new data.
            this.AdcRawDataMinMaxMean = null;
         }
      }

      protected override MinMaxMean GetAdcRawDataMinMaxMean()
      {
         if ( this.AdcRawDataMinMaxMean == null )
            this.AdcRawDataMinMaxMean = CalcMinMaxMean( this.RawAdcData );
         return this.AdcRawDataMinMaxMean;
      }

      #endregion

      #region BncBiased and derivations

      protected override IList<double> GetBncBiased( IList<double> adcVoltage )
      {
         return GainCorrection.Values( adcVoltage );
      }

      protected override MinMaxRange GetBncBiasedMinMaxRange( MinMaxRange adcVoltageMinMaxRange )
      {
         return ConvertToXXX( adcVoltageMinMaxRange, GainCorrection.Value );
      }

      #endregion

      #region BncBiased_fft and derivations

      protected override IList<ComplexFreq> GetBncBiased_fft( IList<ComplexFreq> adcVoltage_fft )
      {
         return new ModulusFunction(GainCorrection ).Values( adcVoltage_fft );
      }

      #endregion

   }
}

using System;
using System.Collections.Generic;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Fra2
{
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ImpedanceChannelCalculationFra2 : ImpedanceChannelCalculation
    {
        private List<int> _rawAdcData;
        
        private GainCorrectionFra2 _gainCorrection;
        private GainCalibrationFra2 _gainCalibration;

        /// <summary>
        /// Создает экземпляр класса ImpedanceChannelCalculationFra2
        /// </summary>
        /// <param name="properties">Свойства измерительного модуля</param>
        /// <param name="cp">Признак значимости направления измерения</param>
        internal ImpedanceChannelCalculationFra2(FraModuleProperties properties, CalculationPath cp)
            : base(cp, -2.5, 2.5)
        {
            this.RawAdcToVolt = new RawAdcToVoltFra2();

            this.GainCorrection = new GainCorrectionFra2();
            this.GainCalibration = new GainCalibrationFra2(properties);
        }

        /// <summary>
        /// Calculates in combination with ImpedanceSnapshot
        /// </summary>
        internal void Sample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, ImpedanceChannelFra2 channel, double measuredBncOffset, List<int> rawAdcData)
        {
            this.RawAdcData = rawAdcData;
            
            // Sample is called on both before the base Sample so that the gains reflect the
            // channel state when the base computes voltages.
            if (this.GainCorrection != null)
            {   // ia.uv = ia.bnc * Gaincorr
                this.GainCorrection.Sample(channel);
            }
            if (this.GainCalibration != null)
            {   // ia.uv = ia.bnc * Gaincorr + calibration
                this.GainCalibration.Sample((ImpedanceAnalyzerFra2)ia, channel);
            }
            this.Sample(ia, snapshot, channel, measuredBncOffset);
        }

        /// <summary>
        /// Converts data stored as integer values to double values 
        /// </summary>
        /// <returns>A list of data (type double) which is converted from values (type integer) in list RawAdcData</returns>
        protected override IList<double> GetRawAdcData()
        {
            return this.RawAdcData.ConvertAll<double>(new Converter<int, double>(ConvertToDouble));
        }

        public List<int> RawAdcData
        {
            get { return _rawAdcData; }
            private set
            {
                _rawAdcData = value;
                // Replacing the data clears the cached min/max/mean so that it is recomputed
                // lazily from the new buffer.
                this.AdcRawDataMinMaxMean = null;
            }
        }

        /// <summary>
        /// Converts a value from type integer to type double 
        /// </summary>
        /// <param name="value"> Value of type int</param>
        /// <returns> Value of type double </returns>
        private double ConvertToDouble(int value)
        {
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// Get the minmax and mean values of the rawadcdata
        /// </summary>
        protected override ImpedanceChannelCalculation.MinMaxMean GetAdcRawDataMinMaxMean()
        {
            // The result is computed once per RawAdcData assignment and then served from the
            // cache.
            if (this.AdcRawDataMinMaxMean == null)
            {
                this.AdcRawDataMinMaxMean = ImpedanceChannelCalculation.CalcMinMaxMean(this.RawAdcData);
            }
            return this.AdcRawDataMinMaxMean;
        }

        /// <summary>
        /// create BNC Voltage region list on the account of Gain Calibration and Gain Correction
        /// </summary>
        /// <returns></returns>
        protected override IList<double> GetBncBiased(IList<double> adcVoltage)
        {
            // Gain correction is always applied first, and calibration is applied only when
            // present.
            List<double> v = this.GainCorrection.Values(adcVoltage);

            if (this.GainCalibration != null)
            {
                v = this.GainCalibration.Values(v);
            }
            return v;
        }

        /// <summary>
        /// create Bnc voltage min max values (eg. limits detection and mean bnc offset measurement)
        /// </summary>
        protected override ImpedanceChannelCalculation.MinMaxRange GetBncBiasedMinMaxRange(ImpedanceChannelCalculation.MinMaxRange adcVoltageMinMaxRange)
        {
            ImpedanceChannelCalculation.MinMaxRange minMaxRange = ImpedanceChannelCalculation.ConvertToXXX(adcVoltageMinMaxRange, new ImpedanceChannelCalculation.ToXXX(this.GainCorrection.Value));

            if (this.GainCalibration != null)
            {
                minMaxRange = ImpedanceChannelCalculation.ConvertToXXX(minMaxRange, new ImpedanceChannelCalculation.ToXXX(this.GainCalibration.Value));
            }
            return minMaxRange;
        }

        private GainCorrectionFra2 GainCorrection
        {
            get { return _gainCorrection; }
            set { _gainCorrection = value; }
        }

        private GainCalibrationFra2 GainCalibration
        {
            get { return _gainCalibration; }
            set { _gainCalibration = value; }
        }

        /// <summary>
        /// get Bnc voltage Fourier transformed
        /// </summary>
        /// <returns></returns>
        protected override IList<ComplexFreq> GetBncBiased_fft(IList<ComplexFreq> adcVoltage_fft)
        {
            List<ComplexFreq> v = new ImpedanceChannelCalculation.ModulusFunction(this.GainCorrection).Values(adcVoltage_fft);
            // Unlike the time-domain path, calibration is applied here without a null check.
            v = new ImpedanceChannelCalculation.ModulusFunction(this.GainCalibration).Values(v);
            return v;
        }
    }
}

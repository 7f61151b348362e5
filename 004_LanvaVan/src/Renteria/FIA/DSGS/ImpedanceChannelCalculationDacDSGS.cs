/*
 * Supplies channel X of a DSGS snapshot from the DAC samples that the analyzer's SinusCalculator
 * currently generates, converting them to volts with RawDacToVoltDSGS. Each Sample regenerates the
 * samples, stores them as RawDacData and clears the cached minimum, maximum and mean, which are
 * rebuilt on first request.
 */
using System;
using System.Collections.Generic;
using static LanvaVan.Renteria.Fra2;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;


namespace LanvaVan.Renteria.FIA.DSGS
{
    class ImpedanceChannelCalculationDacDSGS : ImpedanceChannelCalculationDSGS
    {
        private List<short> _rawDacData;

        public ImpedanceChannelCalculationDacDSGS()
            : base()
        {
            RawAdcToVolt = new RawDacToVoltDSGS();
        }

        internal override void Sample(ImpedanceAnalyzerDSGS ia, ImpedanceCalculation snapshot, ImpedanceChannelDSGS channel)
        {
            // Taken fresh from the calculator, so the channel reflects the frequency and amplitude
            // in force at sampling time rather than when the snapshot was created.
            RawDacData = ia.SinusCalculator.GetDacValues();
            base.Sample(ia, snapshot, channel);
        }

        public List<short> RawDacData
        {
            get { return _rawDacData; }
            private set
            {
                _rawDacData = value;
                AdcRawDataMinMaxMean = null;
            }
        }



        protected override IList<double> GetRawAdcData()
        {
            return RawDacData.ConvertAll<double>(
                delegate(short s) { return Convert.ToDouble(s); }
                );
        }

        protected override MinMaxMean GetAdcRawDataMinMaxMean()
        {
            if (AdcRawDataMinMaxMean == null)
            {
                AdcRawDataMinMaxMean = CalcMinMaxMean(RawDacData);
            }
            return AdcRawDataMinMaxMean;
        }
    }
}

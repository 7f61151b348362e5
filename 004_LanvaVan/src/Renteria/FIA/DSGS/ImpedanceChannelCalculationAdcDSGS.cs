/*
 * Supplies channel Y of a DSGS snapshot from the analyzer's ADC buffer. Sample pulls the buffer
 * from the embedded side, keeps a copy as RawAdcData and then runs the shared channel calculation,
 * which reads the values as doubles and scales them with RawAdcToVoltDSGS. Minimum, maximum and
 * mean are computed lazily and cached until RawAdcData changes.
 */
using System;
using System.Collections.Generic;
using static LanvaVan.Renteria.Fra2;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class ImpedanceChannelCalculationAdcDSGS : ImpedanceChannelCalculationDSGS
    {
        private List<int> _rawAdcData;

        public ImpedanceChannelCalculationAdcDSGS()
            : base()
        {
            // When this is cleared, Sample returns at once and leaves RawAdcData and all derived
            // results as they were.
            EnableSampling = true;
            RawAdcToVolt = new RawAdcToVoltDSGS();
        }

        /// <summary>
        /// Copies calculation settings only; raw data, EnableSampling and the converter stay with
        /// this instance.
        /// </summary>
        public void CopySettings(ImpedanceChannelCalculationAdcDSGS src)
        {
            PointsInAveragedData = src.PointsInAveragedData;
            FrequencyApplied = src.FrequencyApplied;
            SamplingFrequency = src.SamplingFrequency;
            BinFrequency = src.BinFrequency;
            CalculationPath = src.CalculationPath;
        }


        internal override void Sample(ImpedanceAnalyzerDSGS ia, ImpedanceCalculation snapshot, ImpedanceChannelDSGS channel)
        {
            if (!EnableSampling) return;

            // The sync runs before ValueAsIntArray is read, and the values go into a new list so
            // RawAdcData does not share storage with the buffer array.
            ia.AdcBuffer.SyncEmbeddedToHost();
            RawAdcData = new List<int>(ia.AdcBuffer.ValueAsIntArray);
            base.Sample(ia, snapshot, channel);
        }

        public List<int> RawAdcData
        {
            get { return _rawAdcData; }
            set
            {
                _rawAdcData = value;
                // Clearing the cache forces GetAdcRawDataMinMaxMean to recompute from the new data
                // on its next call.
                AdcRawDataMinMaxMean = null;
            }
        }

        internal RawAdcToVoltDSGS RawAdcToVoltDSGS
        {
            get { return RawAdcToVolt as RawAdcToVoltDSGS; }
        }

        protected override IList<double> GetRawAdcData()
        {
            // Before the first Sample, RawAdcData is null and this call throws
            // NullReferenceException.
            return RawAdcData.ConvertAll<double>(
                delegate(int s) { return Convert.ToDouble(s); }
                );
        }
        protected override MinMaxMean GetAdcRawDataMinMaxMean()
        {
            if (AdcRawDataMinMaxMean == null)
            {
                AdcRawDataMinMaxMean = CalcMinMaxMean(RawAdcData);
            }
            return AdcRawDataMinMaxMean;
        }

        public bool EnableSampling { get; set; }
    }
}

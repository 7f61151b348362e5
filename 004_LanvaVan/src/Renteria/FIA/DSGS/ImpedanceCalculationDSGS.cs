/*
 * Computes one impedance snapshot for the DSGS analyzer, with channel X taken from the DAC samples
 * the analyzer generates and channel Y from its ADC buffer. Sample first copies the analyzer's
 * time step and lets each channel load its raw data, then runs the base calculation on that data.
 * GetX builds a matching time axis from the stored step.
 */
using System.Collections.Generic;
using LanvaVan.Maths;
using static LanvaVan.Renteria.Fra2;
using LanvaVan.Renteria.Apk;




namespace LanvaVan.Renteria.FIA.DSGS
{
    class ImpedanceCalculationDSGS : ImpedanceCalculation
    {
        public ImpedanceCalculationDSGS()
            :base()
        {
            ChannelX = new ImpedanceChannelCalculationDacDSGS();
            ChannelY = new ImpedanceChannelCalculationAdcDSGS();
        }

        /// <summary>
        /// Accepts any DSGS channel calculation, DAC or ADC based; the typed getters return null
        /// only if ChannelX or ChannelY holds a type outside that family.
        /// </summary>
        public void SetChannelX(ImpedanceChannelCalculationDSGS channel)
        {
            ChannelX = channel;
        }
        public void SetChannelY(ImpedanceChannelCalculationDSGS channel)
        {
            ChannelY = channel;
        }

        public override void SetFcl(FunctionCallLayer fcl)
        {
        }

        public override void ReleaseFcl()
        {
        }

        protected override IList<double> GetFrequenciesOfInterest()
        {
            return FrequenciesOfInterestStatic(FrequencyApplied, WaveType);
        }

        public ImpedanceChannelCalculationDSGS ChannelXTyped
        {
            get { return ChannelX as ImpedanceChannelCalculationDSGS; }
        }
        public ImpedanceChannelCalculationDSGS ChannelYTyped
        {
            get { return ChannelY as ImpedanceChannelCalculationDSGS; }
        }

        internal override void Sample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY)
        {
            // Runs before base.Sample so TStep and both channels' raw data reflect the analyzer's
            // current state when the base calculation reads them; the cast throws for any other
            // analyzer type.
            OnSampling((ImpedanceAnalyzerDSGS)ia, snapshot, bncOffsetChannelX, bncOffsetChannelY);
            base.Sample(ia, snapshot, bncOffsetChannelX, bncOffsetChannelY);
        }

        private void OnSampling(ImpedanceAnalyzerDSGS ia, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY)
        {
            TStep = ia.SinusCalculator.Tstep;

            ChannelXTyped.Sample(ia, snapshot, ia.ChannelXTyped);
            ChannelYTyped.Sample(ia, snapshot, ia.ChannelYTyped);
        }

        public double TStep { get; private set; }

        public int NrOfWavesPerCycle { get; private set; }

        protected List<double> GetX(int count)
        {
            List<double> x = new List<double>();
            for (int i = 0; i < count; i++)
            {
                // Point i sits at i * TStep, e.g. TStep 20 and count 3 give 0, 20, 40; a count of
                // 0 or less returns an empty list.
                x.Add(i * TStep);
            }
            return x;
        }
    }
}

/*
 * Common base of the DSGS channel calculations. It asks the base class for the complete spectrum
 * and passes voltages, ranges and spectra through the BNC-bias steps unchanged, so no bias offset
 * is applied on the DSGS path. Subclasses load their raw samples and then call its Sample, which
 * forwards with a fixed last argument of 0.
 */
using System;
using System.Collections.Generic;

using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.Apk;
using static LanvaVan.Renteria.Fra2;


namespace LanvaVan.Renteria.FIA.DSGS
{
    abstract class ImpedanceChannelCalculationDSGS : LanvaVan.Renteria.ImpedanceChannelCalculation
    {
        public ImpedanceChannelCalculationDSGS()
            :base(new CalculationPath(){CalculateCompleteSpectrum = true},0,0)
        {
        }

        protected override IList<double> GetRawAdcData()
        {
            throw new NotImplementedException();
        }

        protected override IList<double> GetBncBiased(IList<double> adcVoltage)
        {
            return adcVoltage;
        }

        protected override LanvaVan.Renteria.ImpedanceChannelCalculation.MinMaxRange GetBncBiasedMinMaxRange(LanvaVan.Renteria.ImpedanceChannelCalculation.MinMaxRange adcVoltageMinMaxRange)
        {
            return adcVoltageMinMaxRange;
        }

        protected override IList<ComplexFreq> GetBncBiased_fft(IList<ComplexFreq> adcVoltage_fft)
        {
            return adcVoltage_fft;
        }

        internal virtual void Sample(ImpedanceAnalyzerDSGS ia, ImpedanceCalculation snapshot, ImpedanceChannelDSGS channel)
        {
            Sample(ia, snapshot, channel, 0);
        }

    }
}

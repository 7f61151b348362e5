/*
 * Converts a raw ADC value to volts for a DSGS channel, using the ADC gain and acquisition cycle
 * count that OnSample copies from the analyzer; OnSample must run before Value.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class RawAdcToVoltDSGS : Function<double, double>, IASnapshot
    {
        #region Value

        public override double Value(double x)
        {
            // e.g. x = 131072 with 2 acquisition cycles gives exactly the gain multiplier, since
            // 131072 / 2 / 65536 = 1; with AcquisitionCycles still 0 the double division yields
            // infinity or NaN.
            return x * Adc164Sample.GetMultiplier(Gain) / AcquisitionCycles / 65536.0;
        }
        #endregion

        #region OnSample

        public void OnSample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot)
        {
            Gain = ((ImpedanceAnalyzerDSGS)ia).AdcGainUsed;
            AcquisitionCycles = ((ImpedanceAnalyzerDSGS)ia).AcquisitionCycles;
        }
        #endregion

        public ADCGain Gain { get; set; }
        public int AcquisitionCycles { get; set; }
    }
}

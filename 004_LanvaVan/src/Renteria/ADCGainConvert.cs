/*
 * Translates ADC gain settings in both directions between the embedded ADC_GAIN codes and the
 * ADCGain enum, with one switch per direction. Each of the four codes pairs with exactly one
 * ADCGain member, so a value round-trips unchanged through ToNet and then ToEmbeddedGain.
 */
using LanvaVan.Utils;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria
{
    public class ADCGainConvert
    {
        public enum ADC_GAIN : int
        {
            GAIN1 = 0x0,
            GAIN10 = 0x40,
            GAIN100 = 0x80,
            GAIN1000 = 0xC0
        }

        /// <summary>
        /// An integer cast to ADC_GAIN that is not one of the four listed codes, such as 0x20,
        /// reaches the default branch and throws ArgumentException.
        /// </summary>
        public static ADCGain ToNet(ADC_GAIN adk)
        {
            switch (adk)
            {
                case ADC_GAIN.GAIN1:
                    return ADCGain.Gain_1;
                case ADC_GAIN.GAIN10:
                    return ADCGain.Gain_10;
                case ADC_GAIN.GAIN100:
                    return ADCGain.Gain_100;
                case ADC_GAIN.GAIN1000:
                    return ADCGain.Gain_1000;
                default:
                    throw new System.ArgumentException("Unknown ADC_GAIN value.");
            }
        }

        /// <summary>
        /// An undefined ADCGain value throws ArgumentException rather than falling back to GAIN1.
        /// </summary>
        public static ADC_GAIN ToEmbeddedGain(ADCGain net)
        {
            switch (net)
            {
                case ADCGain.Gain_1:
                    return ADC_GAIN.GAIN1;
                case ADCGain.Gain_10:
                    return ADC_GAIN.GAIN10;
                case ADCGain.Gain_100:
                    return ADC_GAIN.GAIN100;
                case ADCGain.Gain_1000:
                    return ADC_GAIN.GAIN1000;
                default:
                    throw new System.ArgumentException("Unknown ADCGAIN value.");
            }
        }
    }
}

// Stand-in for the modules fitted to the instrument beside its main module: which answer on the
// ATS bus (the main instrument and the ADC750, see Adc750.cs), which the instrument EEPROM lists on its board (the FRA2,
// see Fra.cs; the FI20, see I20.cs), and the ADC164 channels their signals are wired to (the FRA2's DC offsets). Each
// answers from the same dummy cell as the main module.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // ATS module types (ATSModuleType) that answer: the main instrument and the ADC750 (r5, 3).
        private static readonly long[] AtsModulesFitted = { 0, 3 };

        // Non-ATS module list of the instrument EEPROM: two bytes (major, minor) each, in the
        // order ADC164, analog bus, analog card, control amplifier, DAC164, digital bus, ECD, ECN,
        // FI20, FRA2, MUX, ...
        private const int NonAtsFi20 = 8, NonAtsFra2 = 9;

        /// <summary>The modules on the board: an FRA2 of revision 8.1 (its offset DACs +-10 V) and an
        /// FI20 of revision 1.0 (its integrator, see I20.cs).</summary>
        private static void SetNonAtsModules(byte[] e, int offset)
        {
            e[offset + 2 * NonAtsFra2] = 8;
            e[offset + 2 * NonAtsFra2 + 1] = 1;
            e[offset + 2 * NonAtsFi20] = 1;
        }

        // ADC164 channels beyond potential (0) and current (1): the FRA2's DC offsets of its
        // potential and current channels.
        private const int AdcFraOffset1Channel = 2, AdcFraOffset2Channel = 3;

        /// <summary>An ADC164 sample of a module's signal on a channel beyond potential and current
        /// (0 V on a channel nothing drives).</summary>
        private byte[] ModuleAdcSample(long channel, double potential, double current)
        {
            if (channel == AdcFraOffset1Channel)
                return AdcSample(potential, 0);
            if (channel == AdcFraOffset2Channel)
                return AdcSample(current / CurrentRangeAmpere(), 0);
            return AdcSample(0, 0);
        }

        private static bool IsAtsModuleFitted(long type, long index)
        {
            return index == 0 && Array.IndexOf(AtsModulesFitted, type) >= 0;
        }
    }
}

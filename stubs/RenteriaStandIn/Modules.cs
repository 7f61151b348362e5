// Stand-in for the modules fitted to the instrument beside its main module: which answer on the
// ATS bus (the main instrument and the ADC750, see Adc750.cs; on the second instrument the FRA32M
// instead of the FRA2, see Fra32m.cs), which the instrument EEPROM lists on its board (the FRA2,
// see Fra.cs), and the ADC164 channels their signals are wired to (the FRA2's DC offsets). Each
// answers from the same dummy cell as the main module.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // ATS module types (ATSModuleType) that answer: the main instrument and the ADC750 (r5, 3).
        private static readonly long[] AtsModulesFitted = { 0, 3 };

        // The second instrument (serial 1001) has an FRA32M (ATS type 9) in place of the FRA2: the
        // program's setup allows one of them on an instrument.
        private const int Fra32mSerial = 1001;
        private const long AtsFra32m = 9;

        // Non-ATS module list of the instrument EEPROM: two bytes (major, minor) each, in the
        // order ADC164, analog bus, analog card, control amplifier, DAC164, digital bus, ECD, ECN,
        // FI20, FRA2, MUX, ...
        private const int NonAtsFra2 = 9;

        /// <summary>The modules on the board: an FRA2 of revision 8.1 (its offset DACs +-10 V), but
        /// on the instrument with the FRA32M.</summary>
        private static void SetNonAtsModules(byte[] e, int offset, int serialNumber)
        {
            if (serialNumber == Fra32mSerial)
                return;
            e[offset + 2 * NonAtsFra2] = 8;
            e[offset + 2 * NonAtsFra2 + 1] = 1;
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

        private bool IsAtsModuleFitted(long type, long index)
        {
            return index == 0 && (Array.IndexOf(AtsModulesFitted, type) >= 0 || (type == AtsFra32m && SerialNumber == Fra32mSerial));
        }
    }
}

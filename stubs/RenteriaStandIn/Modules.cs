// Stand-in for the modules fitted to the instrument beside its main module: which answer on the
// ATS bus (the main instrument, the ADC750, the SCAN250, the BA, the EQCM and the pX1000, see Adc750.cs, Scan250.cs, BipotArray.cs, Eqcm.cs and PX1000.cs, with their EEPROMs;
// on the second instrument the FRA32M instead of the FRA2, see Fra32m.cs), which the instrument EEPROM lists on its board (the FRA2,
// see Fra.cs; the ECD, see Ecd.cs; the FI20, see I20.cs), and the ADC164 channels their signals are wired to (the FRA2's DC offsets, the BA's current, the pX1000's pH and temperature). Each
// answers from the same dummy cell as the main module.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        // ATS module types (ATSModuleType) that answer: the main instrument, the ADC750 (r5, 3), the SCAN250 (4),
        // the EQCM (5), the BA (6) and the pX1000 (8).
        private static readonly long[] AtsModulesFitted = { 0, 3, 4, 5, 6, 8 };

        // The second instrument (serial 1001) has an FRA32M (ATS type 9) in place of the FRA2: the
        // program's setup allows one of them on an instrument.
        private const int Fra32mSerial = 1001;
        private const long AtsFra32m = 9;

        // Non-ATS module list of the instrument EEPROM: two bytes (major, minor) each, in the
        // order ADC164, analog bus, analog card, control amplifier, DAC164, digital bus, ECD, ECN,
        // FI20, FRA2, MUX, ...
        private const int NonAtsFra2 = 9, NonAtsEcd = 6, NonAtsFi20 = 8;

        /// <summary>The modules on the board: an FRA2 of revision 8.1 (its offset DACs +-10 V; not on
        /// the instrument with the FRA32M), an ECD of revision 1.0 (see Ecd.cs) and an FI20 of revision
        /// 1.0 (its integrator, see I20.cs).</summary>
        private static void SetNonAtsModules(byte[] e, int offset, int serialNumber)
        {
            if (serialNumber != Fra32mSerial)
            {
                e[offset + 2 * NonAtsFra2] = 8;
                e[offset + 2 * NonAtsFra2 + 1] = 1;
            }
            e[offset + 2 * NonAtsEcd] = 1;
            e[offset + 2 * NonAtsFi20] = 1;
        }

        // ADC164 channels beyond potential (0) and current (1): the FRA2's DC offsets of its
        // potential and current channels.
        private const int AdcFraOffset1Channel = 2, AdcFraOffset2Channel = 3;
        // ADC164 channel of the BA's current output (BipotArray.cs).
        private const int AdcBipotCurrentChannel = 4;

        /// <summary>An ADC164 sample of a module's signal on a channel beyond potential and current
        /// (0 V on a channel nothing drives).</summary>
        private byte[] ModuleAdcSample(long channel, double potential, double current)
        {
            if (channel == AdcFraOffset1Channel)
                return AdcSample(potential, 0);
            if (channel == AdcFraOffset2Channel)
                return AdcSample(current / CurrentRangeAmpere(), 0);
            if (channel == AdcBipotCurrentChannel)
                return BipotCurrentSample(potential);
            if (channel == AdcPx1000PhChannel)
                return AdcSample(Px1000PhPotential(), 0);
            if (channel == AdcPx1000TemperatureChannel)
                return AdcSample(Px1000TemperatureOutput(), 0);
            return AdcSample(0, 0);
        }

        /// <summary>The EEPROM of an ATS module: the main instrument's, the SCAN250's (see Scan250.cs),
        /// the BA's (see BipotArray.cs), the pX1000's (see PX1000.cs); null for none.</summary>
        private byte[] AtsEeprom(EmbeddedObject ats)
        {
            if (ats.IntValue(AtsModuleIndex) != 0)
                return null;
            long type = ats.IntValue(AtsModuleType);
            return type == 0 ? Eeprom : type == 4 ? Scan250Eeprom : type == BipotAtsType ? BipotEeprom(ats) : type == AtsPx1000 ? Px1000Eeprom() : null;
        }

        private bool IsAtsModuleFitted(long type, long index)
        {
            return index == 0 && (Array.IndexOf(AtsModulesFitted, type) >= 0 || (type == AtsFra32m && SerialNumber == Fra32mSerial));
        }
    }
}

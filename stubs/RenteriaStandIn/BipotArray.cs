// Stand-in for the BA module (bipotentiostat, an ATS module of type 6) and its embedded object
// (group 25): the second working electrode, WE2, on a resistor like the dummy cell's (1 kOhm).
// The object keeps its values as set (module index, address, current range, cell, mode, setpoint,
// electrode control) and tells that the module is present; its EEPROM is read on its ATS. WE2's
// potential is the BA setpoint: in bipotentiostat mode against the reference, in scanning
// bipotentiostat mode an offset to WE1's potential; a current flows while WE2's cell is on (WE1's
// cell on, and its own cell unless it is linked to WE1's) and the BA's current follower gives it
// over the BA's current range on the ADC164 channel the BA's current output is wired to.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short BipotGroup = 25, BipotCreate = 7;
        // BA values (BipotArray.ValueId, BAModule.ValueIdBaModule).
        private const int BaCurrentRange = 2, BaCellOnOff = 3, BaMode = 5, BaDacVoltage = 10, BaIsPresent = 12, BaEnabled = 15;

        // The BA on the ATS bus (ATSModuleType.BA) and the local device of its EEPROM.
        private const int BipotAtsType = 6, BipotEepromDevice = 2, AtsLocalDevice = 15;

        /// <summary>The BA's EEPROM: header (module type 6, version 1.0, the instrument's serial)
        /// and its part (layout 0, a single BA, its eight trim DACs at mid scale).</summary>
        private byte[] _bipotEeprom;

        /// <summary>The EEPROM a local device driver reads on the BA's ATS (null for another of
        /// its devices).</summary>
        private byte[] BipotEeprom(EmbeddedObject ats)
        {
            if (ats.IntValue(AtsLocalDevice) != BipotEepromDevice)
                return null;
            if (_bipotEeprom == null)
            {
                _bipotEeprom = new byte[128];
                Array.Copy(Eeprom, 2, _bipotEeprom, 2, 11);
                _bipotEeprom[5] = BipotAtsType;
                _bipotEeprom[13 + 1] = 1;
                for (int i = 0; i < 8; i++)
                    _bipotEeprom[13 + 2 + 2 * i] = 128;
                SetChecksum(_bipotEeprom);
            }
            return _bipotEeprom;
        }

        private void AddBipotFunctions()
        {
            // The BA object: create 7 (handle), values get 8/set 9 (value 0 releases it).
            AddCreate(BipotGroup, BipotCreate, 0);
            AddGetSet(BipotGroup, 8, 9);
        }

        private bool GetBipotValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (o.Group != BipotGroup || o.CreateFunction != BipotCreate)
                return false;
            if (index == BaIsPresent)
                value = Pad(BitConverter.GetBytes(1));
            else if (index == 0)
                Release(o.Handle);
            else
                return false;
            return true;
        }

        /// <summary>The BA object (its module 0), or null where none is created.</summary>
        private EmbeddedObject Bipot()
        {
            foreach (EmbeddedObject o in _objects.Values)
                if (o.Group == BipotGroup && o.CreateFunction == BipotCreate)
                    return o;
            return null;
        }

        /// <summary>The ADC164 sample of the BA's current follower output, WE2's current over
        /// the BA's current range (in its bytes 4-5), with WE1 at a potential: WE2 is at the BA
        /// setpoint, an offset to WE1 in scanning bipotentiostat mode (1), while its cell is on;
        /// no current, so no potential, while off.</summary>
        private byte[] BipotCurrentSample(double we1)
        {
            EmbeddedObject ba = Bipot();
            if (ba == null)
                return AdcSample(0, 0);
            bool on = Ei(EiCellOnOff) != 0 && Ei(EiIInterrupt) == 0 && (ba.IntValue(BaEnabled) != 0 || ba.IntValue(BaCellOnOff) != 0);
            double potential = on ? ba.DoubleValue(BaDacVoltage) + (ba.IntValue(BaMode) != 0 ? we1 : 0) : 0;
            long range = ba.IntValue(BaCurrentRange);
            return AdcSample(potential / CellResistance / Math.Pow(10, range), (short)range);
        }
    }
}

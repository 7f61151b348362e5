/*
 * Programs the potentiometers and DACs of a PowerPStat module from its stored EEPROM image, and
 * exposes each setting as a property that can be read back or changed later. Initialize decodes
 * the module-specific EEPROM block, pushes thirteen digipot values, the trimdac array and the IR
 * compensation DAC to hardware, and then hands over to the base class. Each hardware write follows
 * the same pattern: build AtsSelectionData for a device-select code, create a device object, give
 * it a value, and call Release. The property setters repeat that pattern for a single device and
 * also write the new value into the EEPROM wrapper.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Subclass of AtsSupport whose data comes from the inherited EEProm object's header and
    /// specific-data arrays, and whose hardware access goes through the inherited
    /// CreateAtsSelectionData.
    /// </summary>
    public class AtsSupportPowerPStat : AtsSupport
    {

        /// <summary>
        /// All four arguments are passed to AtsSupport unchanged, and no extra state is kept here.
        /// </summary>
        public AtsSupportPowerPStat(int moduleType, int moduleIndex, int localEEPromSelect, FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl) { }

        /// <summary>
        /// Each call builds a new EEPromHeader over EEProm.HeaderDataArray, so the result is
        /// decoded from that array at the moment of the call.
        /// </summary>
        public EEPromHeader GetEEPromHeader()
        {
            return new EEPromHeader(EEProm.HeaderDataArray);
        }

        /// <summary>
        /// Each access builds a new EEPromPowerPStat over EEProm.SpecificDataArray, so every read
        /// and store below goes through a separate wrapper over that same array.
        /// </summary>
        public EEPromPowerPStat EEPromPowerPStat
        {
            get
            {
                return new EEPromPowerPStat(EEProm.SpecificDataArray);
            }
        }

        /// <summary>
        /// The EEPROM values are written to hardware before base.Initialize runs, so the base class
        /// starts with the potentiometers and DACs already set from the stored image.
        /// </summary>
        public override void Initialize()
        {
            if (EEPromPowerPStat != null)
            {
                // Digipots 0 to 12 are written one at a time, each with its own device-select code
                // derived in WriteDigipot.
                WriteDigipot(0, EEPromPowerPStat.Digipot0);
                WriteDigipot(1, EEPromPowerPStat.Digipot1);
                WriteDigipot(2, EEPromPowerPStat.Digipot2);
                WriteDigipot(3, EEPromPowerPStat.Digipot3);
                WriteDigipot(4, EEPromPowerPStat.Digipot4);
                WriteDigipot(5, EEPromPowerPStat.Digipot5);
                WriteDigipot(6, EEPromPowerPStat.Digipot6);
                WriteDigipot(7, EEPromPowerPStat.Digipot7);
                WriteDigipot(8, EEPromPowerPStat.Digipot8);
                WriteDigipot(9, EEPromPowerPStat.Digipot9);
                WriteDigipot(10, EEPromPowerPStat.Digipot10);
                WriteDigipot(11, EEPromPowerPStat.Digipot11);
                WriteDigipot(12, EEPromPowerPStat.Digipot12);
                // The two trimdac groups are joined in order, with Trimdacs1_8 first and
                // Trimdacs9_16 second, so list positions match the Index values used by the
                // TrimDac0 to TrimDac15 setters.
                var trimdacValues = new List<byte>();
                trimdacValues.AddRange(EEPromPowerPStat.Trimdacs1_8.Values);
                trimdacValues.AddRange(EEPromPowerPStat.Trimdacs9_16.Values);
                // The whole list goes to one TrimDacAD8842 in a single WriteValues call, not
                // through sixteen separate device objects.
                InitTrimdacArray(trimdacValues);
                // The IR compensation DAC holds a ushort rather than a byte, so it uses the
                // TrimdacAD5543 path in InitSingleTrimdac.
                InitSingleTrimdac(EEPromPowerPStat.IrCompDac, ATSLocalDeviceSelect.IrCompDacSelect_PowerPStat);
            }
            // The base initialization runs even when the guarded block above is skipped.
            base.Initialize();
        }

        /// <summary>
        /// Writes one ushort value to a TrimdacAD5543 chosen by deviceSelect; Initialize and the
        /// IrCompDac setter both use it.
        /// </summary>
        private void InitSingleTrimdac(ushort value, ATSLocalDeviceSelect deviceSelect)
        {
            // The enum value is cast to int because CreateAtsSelectionData takes the raw
            // device-select code.
            AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)deviceSelect);
            var trimdac = new TrimdacAD5543
            {
                AtsSelectionData = atsSelectionData,
                Value = value
            };
            // Release is called only after the selection data and value have been set in the
            // initializer.
            trimdac.Release();

        }

        /// <summary>
        /// Sends a sequence of byte values to the trimdac array through one device object, in the
        /// order the enumerable gives them.
        /// </summary>
        private void InitTrimdacArray(IEnumerable<byte> trimdacValues)
        {
            // A single select code, TrimdacSelect_PowerPStat, addresses the whole array; each
            // value's position is left to WriteValues.
            AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
            var trimdac = new TrimDacAD8842();
            trimdac.AtsSelectionData = atsSelectionData;
            trimdac.WriteValues(trimdacValues);
            trimdac.Release();
        }
        
        /// <summary>
        /// Writes one byte to a DigipotAD5290, where digipotNumber picks the device.
        /// </summary>
        private void WriteDigipot(int digipotNumber, byte digipotValue)
        {
            // Only numbers 0 to 12 are accepted; anything else throws ArgumentException before any
            // selection data is built.
            if (digipotNumber < 0 || digipotNumber > 12)
            {
                throw new System.ArgumentException("Illegal digipot number");
            }
            // Digipot select codes are consecutive from DigipotSelect_PowerPStat. For example,
            // number 5 gives DigipotSelect_PowerPStat + 5, and number 12 gives the base code + 12.
            var selectDigipotNumber = (int)ATSLocalDeviceSelect.DigipotSelect_PowerPStat + digipotNumber;
            AtsSelectionData atsSelectionData = CreateAtsSelectionData(selectDigipotNumber);
            var digipot = new DigipotAD5290
            {
                AtsSelectionData = atsSelectionData,
                Value = digipotValue
            };
            digipot.Release();
        }
        /// <summary>
        /// Reads come from the decoded EEPROM block, not from the device. The setter writes
        /// hardware first and stores second, so if WriteDigipot throws, the stored value is left
        /// unchanged. DigiPot1 to DigiPot12 below follow the same pattern with their own numbers.
        /// </summary>
        public byte DigiPot0
        {
            get { return EEPromPowerPStat.Digipot0; }
            set
            {
                // The digipot number passed here must match the EEPROM field assigned on the next
                // line, or the hardware and the stored image will disagree.
                WriteDigipot(0, value);
                EEPromPowerPStat.Digipot0 = value;
            }
        }

        public byte DigiPot1
        {
            get { return EEPromPowerPStat.Digipot1; }
            set
            {
                WriteDigipot(1, value);
                EEPromPowerPStat.Digipot1 = value;
            }
        }

        public byte DigiPot2
        {
            get { return EEPromPowerPStat.Digipot2; }
            set
            {
                WriteDigipot(2, value);
                EEPromPowerPStat.Digipot2 = value;
            }
        }

        public byte DigiPot3
        {
            get { return EEPromPowerPStat.Digipot3; }
            set
            {
                WriteDigipot(3, value);
                EEPromPowerPStat.Digipot3 = value;
            }
        }

        public byte DigiPot4
        {
            get { return EEPromPowerPStat.Digipot4; }
            set
            {
                WriteDigipot(4, value);
                EEPromPowerPStat.Digipot4 = value;
            }
        }

        public byte DigiPot5
        {
            get { return EEPromPowerPStat.Digipot5; }
            set
            {
                WriteDigipot(5, value);
                EEPromPowerPStat.Digipot5 = value;
            }
        }

        public byte DigiPot6
        {
            get { return EEPromPowerPStat.Digipot6; }
            set
            {
                WriteDigipot(6, value);
                EEPromPowerPStat.Digipot6 = value;
            }
        }

        public byte DigiPot7
        {
            get { return EEPromPowerPStat.Digipot7; }
            set
            {
                WriteDigipot(7, value);
                EEPromPowerPStat.Digipot7 = value;
            }
        }

        public byte DigiPot8
        {
            get { return EEPromPowerPStat.Digipot8; }
            set
            {
                WriteDigipot(8, value);
                EEPromPowerPStat.Digipot8 = value;
            }
        }

        public byte DigiPot9
        {
            get { return EEPromPowerPStat.Digipot9; }
            set
            {
                WriteDigipot(9, value);
                EEPromPowerPStat.Digipot9 = value;
            }
        }

        public byte DigiPot10
        {
            get { return EEPromPowerPStat.Digipot10; }
            set
            {
                WriteDigipot(10, value);
                EEPromPowerPStat.Digipot10 = value;
            }
        }

        public byte DigiPot11
        {
            get { return EEPromPowerPStat.Digipot11; }
            set
            {
                WriteDigipot(11, value);
                EEPromPowerPStat.Digipot11 = value;
            }
        }

        /// <summary>
        /// Number 12 is the highest value the range check in WriteDigipot accepts.
        /// </summary>
        public byte DigiPot12
        {
            get { return EEPromPowerPStat.Digipot12; }
            set
            {
                WriteDigipot(12, value);
                EEPromPowerPStat.Digipot12 = value;
            }
        }

        /// <summary>
        /// The getter reads slot 0 of Trimdacs1_8. The setter addresses the shared trimdac array,
        /// selects channel 0 through Index, and stores the value before calling Release.
        /// </summary>
        public byte TrimDac0
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_0; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                // Index is set before AtsSelectionData and Value, so the device object knows its
                // channel when the value is given.
                trimdac.Index = 0;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                // The EEPROM store comes before Release here, which is the reverse of the digipot
                // setters' hardware-then-store order.
                EEPromPowerPStat.Trimdacs1_8.TrimDac_0 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac1
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_1; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 1;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_1 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac2
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_2; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 2;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_2 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac3
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_3; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 3;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_3 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac4
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_4; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 4;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_4 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac5
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_5; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 5;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_5 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac6
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_6; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 6;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_6 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac7
        {
            get { return EEPromPowerPStat.Trimdacs1_8.TrimDac_7; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 7;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs1_8.TrimDac_7 = value;
                trimdac.Release();
            }
        }

        /// <summary>
        /// Channels 8 to 15 are kept in the second group, so the stored slot number is the channel
        /// minus 8. TrimDac8 therefore uses Index 8 but stores to Trimdacs9_16.TrimDac_0.
        /// </summary>
        public byte TrimDac8
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_0; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                // The device channel uses the full 0 to 15 numbering, the same position this value
                // takes in the list built by Initialize.
                trimdac.Index = 8;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                // Slot 0 of the second group corresponds to channel 8. For example, TrimDac10
                // below uses Index 10 and slot TrimDac_2.
                EEPromPowerPStat.Trimdacs9_16.TrimDac_0 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac9
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_1; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 9;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_1 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac10
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_2; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 10;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_2 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac11
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_3; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 11;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_3 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac12
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_4; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 12;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_4 = value;
                trimdac.Release();
            }
        }

        /// <summary>
        /// Index 13 maps to slot 5 of Trimdacs9_16, since 13 - 8 = 5.
        /// </summary>
        public byte TrimDac13
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_5; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 13;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_5 = value;
                trimdac.Release();
            }
        }

        public byte TrimDac14
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_6; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 14;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_6 = value;
                trimdac.Release();
            }
        }

        /// <summary>
        /// Last channel of the array: Index 15 maps to slot 7 of the second group.
        /// </summary>
        public byte TrimDac15
        {
            get { return EEPromPowerPStat.Trimdacs9_16.TrimDac_7; }
            set
            {
                AtsSelectionData atsSelectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.TrimdacSelect_PowerPStat);
                var trimdac = new TrimDacAD8842();
                trimdac.Index = 15;
                trimdac.AtsSelectionData = atsSelectionData;
                trimdac.Value = value;
                EEPromPowerPStat.Trimdacs9_16.TrimDac_7 = value;
                trimdac.Release();
            }
        }

        /// <summary>
        /// The full ushort range is passed through to the TrimdacAD5543 unchanged.
        /// </summary>
        public ushort IrCompDac
        {
            get { return EEPromPowerPStat.IrCompDac; }
            set 
            {
                // Unlike the digipot setters, this one stores to the EEPROM wrapper before the
                // hardware write, so the stored value is updated even if the write that follows
                // throws.
                EEPromPowerPStat.IrCompDac = value;
                // This uses the same select code and device path as the last step of Initialize,
                // so a value set here matches what the next Initialize would write from the EEPROM
                // block.
                InitSingleTrimdac(value, ATSLocalDeviceSelect.IrCompDacSelect_PowerPStat);
            }
        }

    }
}

using System;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class DigipotIA
    {
        readonly IA _ia;

        public DigipotIA(IA ia)
        {
            _ia = ia;
        }

        public enum DigipotIndex
        {
            DsgCommonModeVoltage = 0,
            DDSHighOutputLevel = 1,
            CommonModeVoltageChannel1 = 2,
            CommonModeVoltageChannel2 = 3,
            LinearGainChannel1 = 4,
            LinearGainChannel2 = 5,
            DDSLowOutputLevel = 6,
        }

        /// <summary>
        /// The index is not range-checked here; the DigipotIndex members run from 0 to 6.
        /// </summary>
        public void SetIndexedDigipotValue(int index, byte value)
        {
           // The digipot index goes in the upper 32 bits and the value in the low byte, so index 4
           // with value 200 packs to 0x00000004_000000C8. The "|" binds looser than "<<", so no
           // extra parentheses are needed.
           ulong uiValue = Convert.ToUInt64(index) << 32 | Convert.ToUInt64(value);
            _ia.SetValue((int)IA.ValueId.IA_GetSet_Digipot, new EmbValue(uiValue));
        }

        public byte GetIndexedDigipotValue(int index)
        {
            // A read sends only the index as the argument to value ID 92, and the byte of the
            // reply is taken as the setting.
            EmbValue value = new EmbValue(index);
            return _ia.GetValue((int)IA.ValueId.IA_GetSet_Digipot, value).ByteValue;
        }

        [Description("Get or set the DSG - Common mode voltage level for VGA")]
        public byte DSGCommonModeVoltage
        {
            // Each property passes the literal index that matches its DigipotIndex member. If the
            // enum is renumbered, these must follow.
            get { return GetIndexedDigipotValue(0); }
            set { SetIndexedDigipotValue(0, value); }

        }

        [Description("Get or set the DSG - DDS output level adjustment")]
        public byte DDSHighOutputLevel
        {
            get { return GetIndexedDigipotValue(1); }
            set { SetIndexedDigipotValue(1, value); }

        }

        [Description("Get or set the DSG - DDS output level adjustment")]
        public byte DDSLowOutputLevel
        {
            get { return GetIndexedDigipotValue(6); }
            set { SetIndexedDigipotValue(6, value); }

        }


        [Description("Get or set the IA - VGA common model voltage for Channel 1")]
        public byte CommonModeVoltageChannel1
        {
            get { return GetIndexedDigipotValue(2); }
            set { SetIndexedDigipotValue(2, value); }
        }

        [Description("Get or set the IA - VGA common model voltage for Channel 2")]
        public byte CommonModeVoltageChannel2
        {
            get { return GetIndexedDigipotValue(3); }
            set { SetIndexedDigipotValue(3, value); }
        }

        [Description("Get or set the IA - VGA Linear Gain for Channel 1 (VMAG)")]
        public byte LinearGainChannel1
        {
            get { return GetIndexedDigipotValue(4); }
            set { SetIndexedDigipotValue(4, value); }
        }

        [Description("Get or set the IA - VGA Linear Gain for Channel 2 (VMAG)")]
        public byte LinearGainChannel2
        {
            get { return GetIndexedDigipotValue(5); }
            set { SetIndexedDigipotValue(5, value); }
        }
    }
}

/*
 * Gets and sets the IA's digital potentiometers through one shared device value,
 * IA_GetSet_Digipot, which carries a potentiometer index alongside the data. Each named property
 * only picks its DigipotIndex and calls the indexed getter or setter, so adding a potentiometer
 * takes an enum member and a matching property.
 */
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

        /// <summary>
        /// These numbers are the indexes that go over the wire; they are not in declaration order
        /// (DDSLowOutputLevel is 6), so changing one retargets a different potentiometer.
        /// </summary>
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
        /// Any int is accepted here without a range check against DigipotIndex; the typed
        /// properties below are the only callers that are limited to known indexes.
        /// </summary>
        public void SetIndexedDigipotValue(int index, byte value)
        {
           // The index fills the upper 32 bits and the byte fills the lowest 8, so index 4 with
           // value 200 gives 0x00000004000000C8. A negative index makes Convert.ToUInt64 throw
           // OverflowException before anything is sent.
           ulong uiValue = Convert.ToUInt64(index) << 32 | Convert.ToUInt64(value);
            _ia.SetValue((int)IA.ValueId.IA_GetSet_Digipot, new EmbValue(uiValue));
        }

        public byte GetIndexedDigipotValue(int index)
        {
            // A read sends only the index as its argument, with no shift, unlike the packed form
            // used for writing; the reply is taken as its byte value.
            EmbValue value = new EmbValue(index);
            return _ia.GetValue((int)IA.ValueId.IA_GetSet_Digipot, value).ByteValue;
        }

        [Description("Get or set the DSG - Common mode voltage level for VGA")]
        public byte DSGCommonModeVoltage
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.DsgCommonModeVoltage); }
            set { SetIndexedDigipotValue((int)DigipotIndex.DsgCommonModeVoltage, value); }

        }

        [Description("Get or set the DSG - DDS output level adjustment")]
        public byte DDSHighOutputLevel
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.DDSHighOutputLevel); }
            set { SetIndexedDigipotValue((int)DigipotIndex.DDSHighOutputLevel, value); }

        }

        [Description("Get or set the DSG - DDS output level adjustment")]
        public byte DDSLowOutputLevel
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.DDSLowOutputLevel); }
            set { SetIndexedDigipotValue((int)DigipotIndex.DDSLowOutputLevel, value); }

        }


        /// <summary>
        /// Properties for channels 1 and 2 use separate indexes, so each channel's common-mode
        /// voltage and gain are adjusted independently.
        /// </summary>
        [Description("Get or set the IA - VGA common model voltage for Channel 1")]
        public byte CommonModeVoltageChannel1
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.CommonModeVoltageChannel1); }
            set { SetIndexedDigipotValue((int)DigipotIndex.CommonModeVoltageChannel1, value); }
        }

        [Description("Get or set the IA - VGA common model voltage for Channel 2")]
        public byte CommonModeVoltageChannel2
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.CommonModeVoltageChannel2); }
            set { SetIndexedDigipotValue((int)DigipotIndex.CommonModeVoltageChannel2, value); }
        }

        [Description("Get or set the IA - VGA Linear Gain for Channel 1 (VMAG)")]
        public byte LinearGainChannel1
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.LinearGainChannel1); }
            set { SetIndexedDigipotValue((int)DigipotIndex.LinearGainChannel1, value); }
        }

        [Description("Get or set the IA - VGA Linear Gain for Channel 2 (VMAG)")]
        public byte LinearGainChannel2
        {
            get { return GetIndexedDigipotValue((int)DigipotIndex.LinearGainChannel2); }
            set { SetIndexedDigipotValue((int)DigipotIndex.LinearGainChannel2, value); }
        }
    }
}

/*
 * EmbAdcDataPoint overlays one 8-byte double with two 16-bit ADC readings and a register byte, so
 * a raw value received as a double can be read field by field.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Transparent structure to decode ADC10M and ADC750 data. (EmbHREQ)
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	[TypeConverter(typeof(Adc750Converter))]
	public struct EmbAdcDataPoint
	{
		/// <summary>
		/// All fields share storage: adc1Val is bytes 0-1, adc2Val bytes 2-3 and softRegVal byte 4
		/// of allBytes.
		/// </summary>
		[FieldOffset(0)]
		internal double allBytes;
		[FieldOffset(0)]
		public ushort adc1Val;
		[FieldOffset(2)]
		public ushort adc2Val;
		[FieldOffset(4)]
		public byte softRegVal;

		public void Parse(object arg)
		{
			allBytes = Convert.ToDouble(arg);
		}

		public EmbAdcDataPoint(ushort adc1Value, ushort adc2Value, byte softRegVal)
		{
			// allBytes is zeroed first because it spans the other fields, and assigning it last
			// would wipe the three values.
			this.allBytes = 0;
			this.adc1Val = adc1Value;
			this.adc2Val = adc2Value;
			this.softRegVal = softRegVal;
		}

		public EmbAdcDataPoint(Double allBytes)
		{
			this.adc1Val = 0;
			this.adc2Val = 0;
			this.softRegVal = 0;
			// Assigned last so it overwrites the zeros just written into the overlapping fields.
			this.allBytes = allBytes;
		}

		public override string ToString()
        {
            // Shows the register byte as a binary string and both readings in hex.
            return string.Format("[{0}] {1:x} {2:x}", EcoConvert.ConvertToBinarystring(softRegVal), adc1Val, adc2Val);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BRILATO.MicrocellHC.Modbus
{
    /// <summary>
    /// Wrapper around a collection for type-safe accepting of registers from a modbus read 
    /// </summary>
	public class RegisterCollection : ReadOnlyCollection<UInt16>
	{
		/// <summary>
		/// ReadOnlyCollection wraps the given list without copying it, so later changes to that
		/// list show through.
		/// </summary>
		public RegisterCollection(IList<UInt16> values) : base(values)
		{
		}

        /// <summary>
        /// Converts two 16-bit registers into a float
        /// </summary>
        /// <remarks>
        /// The datasheet (2216-manual-and-toolkit-v1.4.pdf) Appendix 3 indicates the MSB bytes come first.
        /// The high-order register supplies the upper 16 bits of the value.
        /// </remarks>
        public static float RegsToFloat(UInt16 regHigh, UInt16 regLow)
        {
            // Bytes are laid out low first for BitConverter, which assumes a little-endian host;
            // regHigh supplies the upper 16 bits. E.g. 0x3F80 and 0x0000 give 1.0f.
            byte[] data = {LB(regLow), HB(regLow), LB(regHigh), HB(regHigh)};
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// Converts a float to two 16-bit registers
        /// </summary>
        /// <returns>Tuple of hi-order first, low-order second in 32-bit word</returns>
        public static Tuple<UInt16, UInt16> FloatToRegs(float value)
        {
            byte[] arrayForm = BitConverter.GetBytes(value);

            // Splits the bytes so that 1.0f gives (0x3F80, 0x0000), the reverse of RegsToFloat on
            // a little-endian host.
            UInt16 hiOrder = (UInt16)(arrayForm[3] << 8 | arrayForm[2]);
            UInt16 lowOrder = (UInt16)(arrayForm[1] << 8 | arrayForm[0]);

            return Tuple.Create(hiOrder, lowOrder);
        }

        /// <summary>
        /// Convert a hi-order field in a two 16-bit register floating-point form to 32-bit float  
        /// </summary>
        public float FloatFromIndex(int index)
        {
            // hi-order, low-order form
            if (index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return RegsToFloat(this[index], this[index + 1]);
        }

        static byte HB(UInt16 v)
        {
            return (byte)(v >> 8);
        }

        static byte LB(UInt16 v)
        {
            return (byte)(v & 0xff);
        }
	}
}

/*
 * Wraps an int in a BitVector32 so single bits can be read and set by position, and the value can
 * be printed as a zero-padded binary string of 8, 16 or 32 digits.
 */
using System;
using System.Collections.Specialized;

namespace LanvaVan.Utils
{
	public class BitNumber
	{
		public BitNumber(int data)
		{
			// Uses BitVector32 :-)
			m_Vector = new BitVector32(data);
		}


		public bool this[BitPositions bitPosition]
		{
			get
			{
				// Bit 31 is tested against the sign bit of Data directly. Other positions go to
				// the vector's int indexer, which treats the enum value as a mask and is true only
				// when all its bits are set.
				if (bitPosition == BitPositions.BIT31)
				{
					return (m_Vector.Data & 0x80000000) != 0;
				}
				else
				{
					return m_Vector[(int)bitPosition];
				}
			}
			set
			{
				m_Vector[(int)bitPosition] = value;
			}
		}

		public int Data
		{
			get
			{
				return m_Vector.Data;
			}
            set
            {
                m_Vector = new BitVector32(value);
            }
		}

		
		public override string ToString()
		{
            int Data = this.Data;
			// The width comes from the value: 200 gives 8 digits and 300 gives 16. Negative values
			// are below 256 and also get 8.
			if ( Data < 256)
			{
				return ToString(8);
			}
			if ( Data < 65536 )
			{
				return ToString(16);
			}
			
			return ToString(32); 

		}

		public string ToString(IFormatProvider fp)
		{
				return Data.ToString(fp);
		}

		public string ToString(string format)
		{
			if (format.Equals("b")) 
				return ToString();
			
			
			return Data.ToString(format);
		}

		public string ToString(string format, IFormatProvider fp)
		{
			if (format.Equals("b")) 
				return ToString();
			
			return Data.ToString(format, fp);
		}

		public string ToString(int nrOfBits)
		{
			// BitVector32.ToString yields "BitVector32{", then 32 binary digits, then "}".
			// Dropping the brace and all but the last nrOfBits characters turns 5 with 8 bits into
			// "00000101".
			string s = m_Vector.ToString();

			s = s.Remove(s.Length-1, 1);
			
			s = s.Remove(0, s.Length-nrOfBits);
			
			return s;
		}

		public string ToString(int nrOfBits, IFormatProvider fp)
		{
			return ToString(fp);
		}
		public string ToString(string format, int nrOfBits)
		{
			if (format.Equals("b")) 
				return ToString(nrOfBits);
			
			return Data.ToString(format);
		}

		public string ToString(string format, int nrOfBits, IFormatProvider fp)
		{
			return ToString(fp);
		}

		#region private data
		private BitVector32 m_Vector;
		#endregion
	}
}

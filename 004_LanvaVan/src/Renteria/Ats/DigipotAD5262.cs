/*
 * Sends one 9-bit serial word per write, with the Index property above the 8-bit value.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
	public class DigipotAD5262 : TrimDacDigiPot
	{
		public DigipotAD5262()
            : base (0,8)
		{

		}

        protected override void WriteValue(int index, uint value)
		{
			WriteSerialData (Convert.ToByte (value));
		}
		
		private void WriteSerialData (byte value)
		{
			// Example: Index 1 and value 0x40 give 0x140.
			int serialValue = Index << 8;

			serialValue += value;
			
			//always 9 bits
			Ats.WriteSerialBits1 (serialValue, 0, 9);
		}
	}
}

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
			int ourvalue = Index << 8;

			ourvalue += value;
			
			//always 9 bits
			Ats.WriteSerialBits1 (ourvalue, 0, 9);
		}
	}
}

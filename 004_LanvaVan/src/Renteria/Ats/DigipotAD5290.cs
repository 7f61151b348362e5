namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Single channel 8-bit digital potentiometer AD5290, written with one 8-bit serial word.
	/// </summary>
	public class DigipotAD5290 : TrimDacDigiPot
	{
		public DigipotAD5290()
			: base(0, 8)
		{
		}

		protected override void WriteValue(int index, uint value)
		{
			Ats.WriteSerialBits1((int)(value & 0xFF), 0, 8);
		}
	}
}

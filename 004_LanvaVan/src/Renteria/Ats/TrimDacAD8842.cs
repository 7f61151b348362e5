namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Octal 8-bit trim DAC AD8842. A 12-bit serial word carries the DAC address (1..8 for
	/// channels 0..7) in the high nibble and the value in the low byte.
	/// </summary>
	public class TrimDacAD8842 : TrimDacDigiPot
	{
		public TrimDacAD8842()
			: base(0, 8)
		{
		}

		protected override void WriteValue(int index, uint value)
		{
			int word = ((index + 1) << 8) + (int)(value & 0xFF);
			Ats.WriteSerialBits1(word, 0, 12);
		}
	}
}

/*
 * Writes the full 16-bit value straight to the serial bus through Ats, with no index bits.
 */
namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Summary description for TrimdacAD5543.
	/// </summary>
	public class TrimdacAD5543 : TrimDacDigiPot
	{
		public TrimdacAD5543(): base (0,16)
		{
		}

		protected override void WriteValue (
			int index, 
			uint value)
		{
			Ats.WriteSerialBits1 (
				(int)value,
				0,
				16);
		}
	}
}

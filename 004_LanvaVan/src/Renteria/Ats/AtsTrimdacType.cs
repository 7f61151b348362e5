/*
 * Byte codes 0 to 5 that name the chip types of a trim DAC.
 */
namespace LanvaVan.Renteria.Ats {
	public enum AtsTrimdacType : byte {
		AD8842 = 00,
		AD5262 = 01,
		AD5308 = 02,
		TI8831 = 03,
		AD5543 = 04,
		AD5290 = 05
	}
}

/*
 * Device makers recognised, with Unknown as the zero default.
 */
namespace BRILATO.MicrocellHC
{
	public enum Manufacturer
	{
		Unknown = 0,
		Eurotherm = 1,
	}
}

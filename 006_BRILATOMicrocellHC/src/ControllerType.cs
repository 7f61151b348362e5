/*
 * Controller models a device may be identified as, with Unknown as zero.
 */
namespace BRILATO.MicrocellHC
{
	public enum ControllerType
	{
		Unknown = 0,
		ET3216 = 1,
		ET2408 = 2,
		ET2416 = 3,
	}
}

/*
 * Trace verbosity levels, rising from Off up to Debug.
 */
namespace BRILATO.MicrocellHC
{
	public enum TraceLogLevel
	{
		Off = 0,
		Exception = 1,
		Information = 2,
		Debug = 3,
	}
}

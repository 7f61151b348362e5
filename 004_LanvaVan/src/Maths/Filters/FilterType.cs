/*
 * Enumerates the filter kinds, from low pass to band stop, plus Other.
 */
namespace LanvaVan.Maths.Filters
{
	public enum FilterType
	{
		/// <summary>
		/// Implicit values run 0 to 4 in this order.
		/// </summary>
		LowPass, HighPass, BandPass, BandStop, Other
	}
}

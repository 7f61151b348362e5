/*
 * Maps the strings "pH" and "pX" to their PX1000.ModepX1000 values, added to the dictionary the
 * base converter returns.
 */
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// type converter for the pX1000 mode
	/// </summary>
	public class ModepX1000TypeConverter : EnumTypeConverter<PX1000.ModepX1000>
	{
		protected override Dictionary<string, PX1000.ModepX1000> GetDictionary()
		{
			var dict = base.GetDictionary();

			// Add throws if the base dictionary already holds either key.
			dict.Add("pH", PX1000.ModepX1000.pH);
			dict.Add("pX", PX1000.ModepX1000.pX);

			return dict;
		}
	}
}

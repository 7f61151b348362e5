/*
 * Extends the base enum converter's dictionary with the display texts "Unreferenced" and
 * "Referenced" for the pX1000 reference modes UNREF and REF.
 */
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// type converter for the pX1000 reference mode
	/// </summary>
	public class ReferenceModepX1000TypeConverter : EnumTypeConverter<PX1000.ReferenceModepX1000>
	{
		protected override Dictionary<string, PX1000.ReferenceModepX1000> GetDictionary()
		{
			var dict = base.GetDictionary();

			// Dictionary.Add throws if the base dictionary already holds either text.
			dict.Add("Unreferenced", PX1000.ReferenceModepX1000.UNREF);
			dict.Add("Referenced", PX1000.ReferenceModepX1000.REF);

			return dict;
		}
	}
}

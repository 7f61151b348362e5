using LanvaVan.Utils;
using System.Collections.Generic;
using LanvaVan.Properties;

namespace LanvaVan.Maths.Filters
{
	/// <summary>
	/// Represent a class that can convert a value of type <see cref="FilterType"/> to string and back.
	/// </summary>
	public class FilterTypeTypeConverter : EnumTypeConverter<FilterType>
	{
		protected override Dictionary<string, FilterType> GetDictionary()
		{
			// Keys are resource strings, so the text depends on the resource language and the five
			// strings must be distinct.
			return new Dictionary<string, FilterType>
			{
				{ Resource.FilterType_LowPass, FilterType.LowPass },
				{ Resource.FilterType_HighPass, FilterType.HighPass },
				{ Resource.FilterType_BandPass, FilterType.BandPass },
				{ Resource.FilterType_BandStop, FilterType.BandStop },
				{ Resource.FilterType_Other, FilterType.Other },
			};
		}
	}
}

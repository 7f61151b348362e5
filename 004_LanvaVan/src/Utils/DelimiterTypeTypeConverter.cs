/*
 * Builds the name-to-value map for delimiter choices by adding five localized resource strings,
 * one per delimiter, to whatever the base enum converter supplies.
 */
using System.Collections.Generic;
using LanvaVan.Properties;
using LanvaVan.Maths.Commands.Generators;

namespace LanvaVan.Utils
{
	/// <summary>
    /// type converter for DelimiterType
    /// </summary>
    public class DelimiterTypeTypeConverter : EnumTypeConverter<DelimiterType>
    {
        protected override Dictionary<string, DelimiterType> GetDictionary()
        {
            // Dictionary.Add throws on a duplicate key, so two resource strings with equal text
            // would fail here.
            var dict = base.GetDictionary();

            dict.Add(Resource.DelimiterSpace, DelimiterType.Space);
            dict.Add(Resource.DelimiterTab, DelimiterType.Tab);
            dict.Add(Resource.DelimiterColon, DelimiterType.Colon);
            dict.Add(Resource.DelimiterSemicolon, DelimiterType.Semicolon);
            dict.Add(Resource.DelimiterComma, DelimiterType.Comma);

            return dict;
        }
    }
}

/*
 * Extends the base enum converter's map with the two localized resource strings for the dot and
 * comma decimal separators.
 */
using System.Collections.Generic;
using LanvaVan.Properties;
using LanvaVan.Maths.Commands.Generators;

namespace LanvaVan.Utils
{
    /// <summary>
    /// type converter for DecimalSeparator
    /// </summary>
    public class DecimalSeparatorTypeConverter : EnumTypeConverter<DecimalSeparator>
    {
        protected override Dictionary<string, DecimalSeparator> GetDictionary()
        {
            // Dictionary.Add throws if the base map already holds either key.
            var dict = base.GetDictionary();

            dict.Add(Resource.DecimalSeparatorDot, DecimalSeparator.Dot);
            dict.Add(Resource.DecimalSeparatorComma, DecimalSeparator.Comma);

            return dict;
        }
    }
}

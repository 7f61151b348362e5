/*
 * Extends the generic enum converter's string-to-value lookup with a localized resource string for
 * each of five AxisType values.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Graphics
{
    public class AxisTypeTypeConverter : EnumTypeConverter<AxisType>
    {
        override protected Dictionary<string, AxisType> GetDictionary()
        {
            Dictionary<string, AxisType> dictionary = base.GetDictionary();
            // Dictionary.Add throws if a resource string equals a key already present, so every
            // label here must be distinct.
            dictionary.Add(Resource.AxisType_Linear, AxisType.Linear);
            dictionary.Add(Resource.AxisType_LogarithmicAbsolute, AxisType.LogarithmicAbsolute);
            dictionary.Add(Resource.AxisType_Pi, AxisType.Pi);
            dictionary.Add(Resource.AxisType_SquareRootAbsolute, AxisType.SquareRootAbsolute);
            dictionary.Add(Resource.AxisType_Time, AxisType.Time);

            return dictionary;
        }
    }
}

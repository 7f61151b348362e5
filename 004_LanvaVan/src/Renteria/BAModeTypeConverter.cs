/*
 * Extends the base enum converter's string-to-BAMode table with resource strings for Array and
 * Bipot; Dictionary.Add throws if a key already exists.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Properties;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class BAModeTypeConverter : EnumTypeConverter<BAMode>
    {
        protected override Dictionary<string, BAMode> GetDictionary()
        {
            var d = base.GetDictionary();
            d.Add(Resource.BAMode_Array, BAMode.Array);
            d.Add(Resource.BAMode_Bipot, BAMode.Bipot);
            return d;
        }
    }
}

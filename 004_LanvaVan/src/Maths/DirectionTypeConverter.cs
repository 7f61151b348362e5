/*
 * Maps localized resource strings to Direction values, on top of the entries the base enum
 * converter supplies.
 */
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Maths
{
    public class DirectionTypeConverter : EnumTypeConverter<Direction>
    {
        protected override Dictionary<string, Direction> GetDictionary()
        {
            // Starts from the base entries; Add throws if a resource string duplicates an existing
            // key.
            Dictionary<string, Direction> d = base.GetDictionary();
            d.Add(Resource.Forward, Direction.Forward);
            d.Add(Resource.Reverse, Direction.Reverse);
            d.Add(Resource.AllDirections, Direction.All);
            return d;
        }
    }
}

/*
 * Maps the localized display strings for Disable and Enable onto the BAEnable values by adding
 * them to the dictionary the base enum converter supplies.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Renteria
{
    public class BAEnableTypeConverter : EnumTypeConverter<BAEnable>
    {
        protected override Dictionary<string, BAEnable> GetDictionary()
        {
            Dictionary<string, BAEnable> dict = base.GetDictionary();
            dict.Add(Resource.BAEnable_Disable, BAEnable.Disable);
            dict.Add(Resource.BAEnable_Enable, BAEnable.Enable);
            return dict;
        }
    }

}

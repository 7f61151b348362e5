/*
 * Gives InputSelect a type converter whose name table adds the localized Internal and External
 * resource texts to the base dictionary, so those strings convert to the matching InputSelect
 * members.
 */
using LanvaVan.Utils;
using LanvaVan.Renteria;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    public class InputSelectTypeConverter : EnumTypeConverter<InputSelect>
    {
        protected override Dictionary<string, InputSelect> GetDictionary()
        {
            Dictionary<string, InputSelect> dictionary =
               base.GetDictionary();

            dictionary.Add(Properties.Resource.Internal, InputSelect.Internal);
            dictionary.Add(Properties.Resource.External, InputSelect.External);

            return dictionary;
        }
    }
}

/*
 * Adds the localized resource strings for the two PointSelection values to the base dictionary.
 * Dictionary.Add throws if either string is already a key.
 */
using LanvaVan.Utils;
using System.Collections.Generic;
using LanvaVan.Properties;

namespace LanvaVan.Maths.CurveFitting
{
    public class PointSelectionTypeConverter : EnumTypeConverter<PointSelection>
    {
        protected override Dictionary<string, PointSelection> GetDictionary()
        {
            var dict = base.GetDictionary();
            dict.Add(Resource.PointSelection_SnapToDataset, PointSelection.SnapToDataset);
            dict.Add(Resource.PointSelection_SelectFreely, PointSelection.SelectFreely);
            return dict;
        }
    }
}

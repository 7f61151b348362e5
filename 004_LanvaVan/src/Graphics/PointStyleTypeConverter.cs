/*
 * Maps localized resource strings to the twenty-one PointStyle marker shapes for the generic enum
 * converter, taking the base class dictionary and adding one entry per shape before returning it.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Graphics
{
    public class PointStyleTypeConverter : EnumTypeConverter<PointStyle>
    {
        override protected Dictionary<string, PointStyle> GetDictionary()
        {
            // The base dictionary is added to rather than replaced, so any entries it already
            // carries stay alongside the shapes added below.
            Dictionary<string, PointStyle> dictionary = base.GetDictionary();
            // Keys are the resource strings themselves, so two shapes whose localized labels match
            // would make Add throw an ArgumentException.
            dictionary.Add(Resource.PointStyle_Dot, PointStyle.Dot);
            dictionary.Add(Resource.PointStyle_Cross, PointStyle.Cross);
            dictionary.Add(Resource.PointStyle_Plus, PointStyle.Plus);
            dictionary.Add(Resource.PointStyle_Star, PointStyle.Star);
            dictionary.Add(Resource.PointStyle_Pyramid, PointStyle.Pyramid);
            dictionary.Add(Resource.PointStyle_UpsidedownPyramid, PointStyle.UpsidedownPyramid);
            dictionary.Add(Resource.PointStyle_TriangleUp, PointStyle.TriangleUp);
            dictionary.Add(Resource.PointStyle_TriangleDown, PointStyle.TriangleDown);
            dictionary.Add(Resource.PointStyle_ArrowUp, PointStyle.ArrowUp);
            dictionary.Add(Resource.PointStyle_ArrowDown, PointStyle.ArrowDown);
            dictionary.Add(Resource.PointStyle_Square, PointStyle.Square);
            // Outline and filled variants need separate labels, since each pair maps to two
            // distinct enum values.
            dictionary.Add(Resource.PointStyle_SquareFilled, PointStyle.SquareFilled);
            dictionary.Add(Resource.PointStyle_Circle, PointStyle.Circle);
            dictionary.Add(Resource.PointStyle_Diamond, PointStyle.Diamond);
            dictionary.Add(Resource.PointStyle_DiamondFilled, PointStyle.DiamondFilled);
            dictionary.Add(Resource.PointStyle_Diabolo, PointStyle.Diabolo);
            dictionary.Add(Resource.PointStyle_DiaboloFilled, PointStyle.DiaboloFilled);
            dictionary.Add(Resource.PointStyle_FlagUp, PointStyle.FlagUp);
            dictionary.Add(Resource.PointStyle_FlagUpFilled, PointStyle.FlagUpFilled);
            dictionary.Add(Resource.PointStyle_FlagDown, PointStyle.FlagDown);
            dictionary.Add(Resource.PointStyle_FlagDownFilled, PointStyle.FlagDownFilled);

            return dictionary;
        }
    }
}

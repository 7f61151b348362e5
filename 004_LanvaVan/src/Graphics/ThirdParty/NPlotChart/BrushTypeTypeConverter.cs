/*
 * Supplies the base enum converter with a table that pairs each plot-background display string
 * from the resource class with a BrushType value, covering seven brush styles plus None.
 */
using LanvaVan.Utils;
using System.Collections.Generic;
using LanvaVan.Properties;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    public class BrushTypeTypeConverter : EnumTypeConverter<BrushType>
    {
        protected override Dictionary<string, BrushType> GetDictionary()
        {
            // A new dictionary is built on each call; if two of these resource strings held the
            // same text, the collection initializer's Add would throw ArgumentException for the
            // duplicate key.
            return new Dictionary<string, BrushType>
                {
                    {Resource.PlotBackgroundSolid, BrushType.Solid},
                    {Resource.PlotBackgroundHorizontal, BrushType.Horizontal},
                    {Resource.PlotBackgroundVertical, BrushType.Vertical},
                    {Resource.PlotBackgroundHorizontalCenterFade, BrushType.HorizontalCenterFade},
                    {Resource.PlotBackgroundVerticalCenterFade, BrushType.VerticalCenterFade},
                    {Resource.PlotBackgroundForwardDiagonal, BrushType.ForwardDiagonal},
                    {Resource.PlotBackgroundBackwardDiagonal, BrushType.BackwardDiagonal},
                    {Resource.PlotBackgroundNone, BrushType.None}
                };
        }
    }
}

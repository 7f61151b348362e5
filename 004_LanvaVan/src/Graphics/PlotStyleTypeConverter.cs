/*
 * Gives the generic enum converter its lookup from localized resource strings to the five
 * PlotStyle values, built on top of whatever the base dictionary returns.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Graphics
{
    public class PlotStyleTypeConverter : EnumTypeConverter<PlotStyle>
    {
        override protected Dictionary<string, PlotStyle> GetDictionary()
        {
            Dictionary<string, PlotStyle> dictionary = base.GetDictionary();
            // Each label must differ from every other key, because Add throws on a duplicate.
            dictionary.Add(Resource.PlotStyle_PointPlot, PlotStyle.PointPlot);
            dictionary.Add(Resource.PlotStyle_LinePlot, PlotStyle.LinePlot);
            dictionary.Add(Resource.PlotStyle_CombiPlot, PlotStyle.CombiPlot);
            dictionary.Add(Resource.PlotStyle_StepPlot, PlotStyle.StepPlot);
            dictionary.Add(Resource.PlotStyle_HistogramPlot, PlotStyle.HistogramPlot);

            return dictionary;
        }
    }
}

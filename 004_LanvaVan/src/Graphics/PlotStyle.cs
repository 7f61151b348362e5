using System.ComponentModel;
using LanvaVan.NPlot;
using System.Drawing;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Graphics
{
    /// <summary>
    /// The type converter supplies the names shown in property grids.
    /// </summary>
    [TypeConverter(typeof(PlotStyleTypeConverter))]
    public enum PlotStyle { PointPlot, LinePlot, CombiPlot, StepPlot, HistogramPlot, Points_And_VerticalLines } // Points_And_VerticalLines: residual plots (points with vertical lines)
}

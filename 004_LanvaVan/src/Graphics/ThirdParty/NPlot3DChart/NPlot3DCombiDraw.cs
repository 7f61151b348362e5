/*
 * Builds a combined line-and-marker 3D plot for a dataset. When highlighting is on, it recolors
 * and enlarges the dataset's marker and draws the line with a highlight pen. Otherwise the line
 * uses the dataset's color, width and dash style.
 */
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;
using System.Drawing;

namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    public class NPlot3DCombiDraw : PlotDraw3D
    {
        #region PlotDraw3D Members

        public override BaseSequencePlot3D GetDrawable(NPlot3DDataset parent)
        {
            Marker marker = parent.GetMarker();

            if (HighLight)
            {
                marker.Pen.Color = HighLightColor;
                // With PlotDraw3D's values, a highlighted marker turns orange and grows by 3.
                marker.Size += HighLightExtraSize;
            }

            CombiPlot3D plot = new CombiPlot3D(marker);

            if (HighLight)
            {
                // The highlight line is one pixel wider than the extra size, so 3 + 1 = 4 with the
                // base values.
                plot.Pen = new Pen(HighLightColor, HighLightExtraSize + 1);
                plot.Color = HighLightColor;
            }
            else
            {
                plot.Pen = new Pen(parent.LineColor, parent.LineSize);
                plot.Pen.DashStyle = parent.LineStyle;
                plot.Color = parent.LineColor;
            }

            // Passed on from the dataset unchanged in both cases.
            plot.DatapointVsMarkerRate = parent.DatapointVsMarkerRate;

            return plot;
        }

        #endregion
    }
}

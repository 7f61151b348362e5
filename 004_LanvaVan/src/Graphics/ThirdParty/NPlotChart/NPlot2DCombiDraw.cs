/*
 * Builds CombiPlot2D line-and-marker drawables for a 2D dataset's XY and XZ views. Each takes its
 * marker, line style and marker rate from the dataset. The XY view switches to the highlight
 * colour and sizes when HighLight is set. The XZ view always colours markers with the dataset's
 * ZColor.
 */
using System.Drawing;

using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    /// <summary>
    /// Determines how points and markers for the dataset are drawn.
    /// </summary>
    public class NPlot2DCombiDraw : PlotDraw2D
    {
        public override BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent)
        {
            Marker m = parent.GetMarker();

            //Assign different color for marker when HighLight
            if (this.HighLight)
            {
                // The marker from GetMarker is modified directly before it is handed to the
                // CombiPlot2D.
                m.Pen.Color = this.HighLightColor;
                m.Size += this.HighLightExtraSize;
            }

            CombiPlot2D combiPlot = new CombiPlot2D(m);

            if (this.HighLight)
            {
                // The highlighted line width is 1 plus the extra size, regardless of LineSize; an
                // extra size of 2 gives width 3.
                combiPlot.Pen = new Pen(this.HighLightColor, 1 + this.HighLightExtraSize);
                combiPlot.Color = this.HighLightColor;
            }
            else
            {
                combiPlot.Pen = new Pen(parent.LineColor, parent.LineSize);
                combiPlot.Pen.DashStyle = parent.LineStyle;
                combiPlot.Color = parent.LineColor;
            }

            combiPlot.DatapointVsMarkerRate = parent.DatapointVsMarkerRate;

            return combiPlot;

        }

        /// <summary>
        /// Determines how points and markers for the dataset are drawn.
        /// </summary>
        public override BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent)
        {
            Marker m = parent.GetMarker();
            // Only the marker and fill colour switch to ZColor; the line pen keeps LineColor, and
            // highlighting is not applied here.
            m.Pen.Color = parent.ZColor;
            CombiPlot2D combiPlot = new CombiPlot2D(m);
            combiPlot.Pen = new Pen(parent.LineColor, parent.LineSize);
            combiPlot.Pen.DashStyle = parent.LineStyle;
            combiPlot.Color = parent.ZColor;
            combiPlot.DatapointVsMarkerRate = parent.DatapointVsMarkerRate;
            return combiPlot;

        }
    }
}

/*
 * Provides four drawing styles for a 2D dataset: line, step, histogram and point. Each style turns
 * an NPlot2DDataset into one NPlot sequence plot for the Y series and another for the Z series.
 * For the line, step and histogram styles, the XY plot uses the highlight color with a pen widened
 * by HighLightExtraSize when HighLight is set; otherwise it uses the dataset's color, size and
 * dash style. The XZ plot of every style is drawn in the dataset's ZColor.
 */
using System.Drawing;

using LanvaVan.Graphics.Settings;

using NP = LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    public class NPlot2DLineDraw : PlotDraw2D
    {
        public override NP.BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent)
        {
            NP.LinePlot2D drawable = new NP.LinePlot2D();
            if (HighLight)
            {
                // Example: LineSize 2 with a HighLightExtraSize of 3 gives a 5-wide pen; this
                // branch does not set DashStyle, so a highlighted line uses the Pen default of
                // solid.
                drawable.Pen = new Pen(HighLightColor, parent.LineSize + HighLightExtraSize);
            }
            else
            {
                drawable.Pen = new Pen(parent.LineColor, parent.LineSize);
                drawable.Pen.DashStyle = parent.LineStyle;
            }
            return drawable;
        }
        public override LanvaVan.NPlot.BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent)
        {
            return new NP.LinePlot2D()
            {
                Pen = new Pen(parent.ZColor, parent.LineSize)
            };
        }
    }
    public class NPlot2DStepDraw : PlotDraw2D
    {
        public override NP.BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent)
        {
            NP.StepPlot2D drawable = new NP.StepPlot2D();
            if (HighLight)
            {
                drawable.Pen = new Pen(HighLightColor, parent.LineSize + HighLightExtraSize);
            }
            else
            {
                drawable.Pen = new Pen(parent.LineColor, parent.LineSize);
                drawable.Pen.DashStyle = parent.LineStyle;
            }
            return drawable;
        }

        public override NP.BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent)
        {
            return new NP.StepPlot2D()
            {
                Pen = new Pen(parent.ZColor, parent.LineSize)
            };
        }
    }
    public class NPlot2DHistogramDraw : PlotDraw2D
    {
        public override NP.BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent)
        {
            NP.HistogramPlot2D drawable = new NP.HistogramPlot2D();
            if (HighLight)
            {
                drawable.Pen = new Pen(HighLightColor, parent.LineSize + HighLightExtraSize);
            }
            else
            {
                drawable.Pen = new Pen(parent.LineColor, parent.LineSize);
                drawable.Pen.DashStyle = parent.LineStyle;
            }
            // The XY and XZ histogram plots both use a BaseWidth of 0.5.
            drawable.BaseWidth = 0.5f;
            return drawable;
        }
        public override NP.BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent)
        {
            return new NP.HistogramPlot2D()
            {
                Pen = new Pen(parent.ZColor, parent.LineSize),
                BaseWidth = 0.5f
            };
        }
    }
    public class NPlot2DPointDraw : PlotDraw2D
    {
        public override LanvaVan.NPlot.BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent)
        {
            // The highlight changes the pen color and size of the marker returned by GetMarker,
            // instead of building a new pen as the other styles do.
            NP.Marker marker = parent.GetMarker();
            if (HighLight)
            {
                marker.Pen.Color = HighLightColor;
                marker.Size += HighLightExtraSize;
            }
            // XY points use LabelPointPlot2D, while the XZ series uses a plain PointPlot2D.
            return new NP.LabelPointPlot2D(marker);
        }
        public override LanvaVan.NPlot.BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent)
        {
            NP.Marker marker = parent.GetMarker();
            // The Z series reuses the dataset's marker, with its pen recolored to ZColor.
            marker.Pen.Color = parent.ZColor;
            return new NP.PointPlot2D(marker);
        }
    }
}

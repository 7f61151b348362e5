/*
 * Creates 3D plot items (lines, text, arrows and markers), wraps each in an NPlotDrawable and
 * stores it through the base Add. When drawn, their inner objects go onto an NPlot3DPlot's 3D
 * surface. The marker overload taking an XY position and both control overloads throw, and axis
 * positions are ignored throughout. NPlot3DLineDraw and NPlot3DPointDraw turn a 3D dataset's line
 * and marker settings into a LinePlot3D or PointPlot3D. When HighLight is set, they substitute the
 * highlight colour and add the extra size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot;

using LanvaVan.Graphics.ThirdParty.NPlotChart;

using static LanvaVan.NPlot.PlotSurface;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    [Serializable]
    public class NPlot3DDrawableCollection : DrawableCollection
    {
        /// <summary>
        /// Internal, so only code in this assembly creates the collection.
        /// </summary>
        internal NPlot3DDrawableCollection() : base() { }
       
        #region IDrawableCollection
        public override void DrawCollection(IPeldaDor chart)
        {
            // Casts the chart to NPlot3DPlot, so any other IPeldaDor throws here; entries whose
            // inner object is not IDrawable3D are passed on as null.
            foreach (IPlotDrawable drawable in List)
            {
                ((NPlot3DPlot)chart).InnerPlotSurface3D.Add(
                    drawable.InternalDrawableObject as IDrawable3D);
            }
        }

        /// <summary>
        /// The 3D surface has no axis placement, so both positions are dropped and drawing goes
        /// through the plain overload.
        /// </summary>
        public override void DrawCollection(IPeldaDor chart, XAxisPosition xpos, YAxisPosition ypos)
        {
            DrawCollection(chart);
        }

        /// <summary>
        /// Only DrawableType.Line gets an inner drawable here; for any other type a wrapper with
        /// nothing assigned is still added and returned. Line items are kept out of the legend.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYZPosition positionStart, XYZPosition positionEnd, string name, Color color, int lineSize)
        {
            bool addToLegend = false;
            NPlotDrawable<IDrawable3D> pDraw = new NPlotDrawable<IDrawable3D>(name);
            if (type == DrawableType.Line)
            {
                PointD3D pstart = new PointD3D(positionStart.X, positionStart.Y, positionStart.Z);
                PointD3D pend = new PointD3D(positionEnd.X, positionEnd.Y, positionEnd.Z);
                LineItem lItem = new LineItem(pstart, pend);
                lItem.Pen = new Pen(color, lineSize);

                pDraw.InternalDrawable = lItem;
            }

            Add(pDraw, addToLegend);
            return pDraw;
        }

        /// <summary>
        /// Accepts only FixedText and throws for every other type; angle and length are not used.
        /// Unlike line items, fixed text is added to the legend.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYPosition position, string name, string label, Color color, System.Drawing.Font font, double angle, float length)
        {
            NPlotDrawable<IDrawable3D> pDraw = new NPlotDrawable<IDrawable3D>(name);

            if (type == DrawableType.FixedText)
            {
                // The text is anchored by a 2D point built from the XY position, with no Z
                // coordinate.
                FixedTextItem tItem = new FixedTextItem(new PointD(position.X, position.Y), label);
                tItem.TextFont = font;
                tItem.TextColor = color;
                pDraw.InternalDrawable = tItem;
            }
            else
            {
                throw new Exception("Not supported Drawable type");
            }

            Add(pDraw, true);
            return pDraw;
        }

        /// <summary>
        /// Supplies a 10-pixel regular Arial font with angle 270 and length 20; the FixedText
        /// branch it reaches ignores the angle and length.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYPosition position, string name, string label, Color color)
        {
            Font font = new Font(new FontFamily("Arial"), 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            return AddNew(type, position, name, label, color, font, 270d, 20);
        }

        /// <summary>
        /// Same defaults, forwarded to the XYZ overload, where 270 picks upward marker arrows and
        /// 20 becomes the ArrowText length.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYZPosition position, string name, string label, Color color)
        {
            Font font = new Font(new FontFamily("Arial"), 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            return AddNew(type, position, name, label, color, font, 270d, 20);
        }

        /// <summary>
        /// Types with no case fall through and add a wrapper with no inner drawable. Text,
        /// ArrowText and LineText go into the legend. ArrowTextVisibleText and the marker types do
        /// not.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYZPosition position, string name, string label, Color color, System.Drawing.Font font, double angle, float length)
        {
            bool addToLegend = false;
            NPlotDrawable<IDrawable3D> pDraw = new NPlotDrawable<IDrawable3D>(name);
            switch (type)
            {
                case DrawableType.Text:
                    pDraw.InternalDrawable = new NPlot.TextItem(
                        new PointD3D(position.X, position.Y, position.Z), label);
                    addToLegend = true;
                    break;
                case DrawableType.ArrowText:
                    ArrowTextItem aItem1 = new ArrowTextItem(
                        new PointD3D(position.X, position.Y, position.Z), angle, label);
                    aItem1.HeadOffset = 0;
                    aItem1.ArrowColor = color;
                    aItem1.TextColor = color;
                    aItem1.TextFont = font;
                    aItem1.HeadSize = 10;
                    // Only ArrowText takes the caller's length; LineText fixes it at 16 and
                    // ArrowTextVisibleText at 20.
                    aItem1.PhysicalLength = length;
                    pDraw.InternalDrawable = aItem1;
                    addToLegend = true;
                    break;
                // Arrow with a line at the tip of arrow to mark the point on the axis.
                case DrawableType.LineText:
                    ArrowTextItem aItem2 = new ArrowTextItem(
                        new PointD3D(position.X, position.Y, position.Z), angle, label);
                    aItem2.HeadOffset = 0;
                    aItem2.ArrowColor = color;
                    aItem2.TextColor = color;
                    aItem2.TextFont = font;
                    // HeadSize 0 gives this item no arrow head, whereas the other arrow cases use
                    // 10.
                    aItem2.HeadSize = 0;
                    aItem2.PhysicalLength = 16;
                    pDraw.InternalDrawable = aItem2;
                    addToLegend = true;
                    break;
                // This draws an arrow with the text placed relatively next to the arrow. 
                // WATCH OUT!! This one adds additional balloon behind the text. PhysicalLength
                // is the distance between the arrow and the text.
                case DrawableType.ArrowTextVisibleText:
                    ArrowTextItem aItem3 = new ArrowTextItem(
                        new PointD3D(position.X, position.Y, position.Z), angle, label);
                        aItem3.HeadOffset = 0;
                    aItem3.ArrowColor = color;
                    aItem3.TextColor = color;
                    aItem3.TextFont = font;
                    aItem3.HeadSize = 10;
                    aItem3.PhysicalLength = 20;
                    aItem3.ShowLabelBorder = true;
                    // addToLegend stays false here, so this labelled arrow does not reach the
                    // legend.
                    pDraw.InternalDrawable = aItem3;
                    break;
                case DrawableType.MarkerArrow:
                    Marker marker;
                    // Only an angle of exactly 270 gives an upward arrow; for example 270 gives
                    // ArrowUp, while 90 or 269.5 give ArrowDown.
                    if(angle == 270)
                        marker = new Marker(Marker.MarkerType.ArrowUp, 14, new Pen(color));
                    else
                        marker = new Marker(Marker.MarkerType.ArrowDown, 14, new Pen(color));

                    pDraw.InternalDrawable = new MarkerItem(
                        marker,
                        new PointD3D(position.X, position.Y, position.Z));
                    break;
                case DrawableType.MarkerArrowFilled:
                    Marker marker2;
                    // Same exact-270 test as above, choosing the filled up or down arrow.
                    if(angle == 270)
                        marker2 = new Marker(Marker.MarkerType.ArrowUpFilled, 14, new Pen(color));
                    else
                        marker2 = new Marker(Marker.MarkerType.ArrowDownFilled, 14, new Pen(color));

                    pDraw.InternalDrawable = new MarkerItem(
                        marker2,
                        new PointD3D(position.X, position.Y, position.Z));
                    break;
                case DrawableType.MarkerPlus:
                    // The cross ignores angle, font and label and always uses size 14 with the
                    // given colour.
                    Marker marker3 = new Marker(Marker.MarkerType.HorizontalCross, 14, new Pen(color));
                    pDraw.InternalDrawable = new MarkerItem(
                        marker3,
                        new PointD3D(position.X, position.Y, position.Z));
                    break;
            }

            Add(pDraw, addToLegend);
            return pDraw;
        }

        public override IPlotDrawable AddMarker(Marker marker, XYPosition position, string name, XAxisPosition xAxis, YAxisPosition yAxisPos)
        {
            throw new Exception("Not supported");
        }

        /// <summary>
        /// Axis positions are ignored; the marker is placed at the XYZ point and added with the
        /// single-argument Add.
        /// </summary>
        public override IPlotDrawable AddMarker(Marker marker, XYZPosition position, string name, XAxisPosition xAxis, YAxisPosition yAxisPos, ZAxisPosition zAxis)
        {
            NPlotDrawable<IDrawable3D> pDraw = new NPlotDrawable<IDrawable3D>(name);
            pDraw.InternalDrawable = new MarkerItem(
                        marker,
                        new PointD3D(position.X, position.Y, position.Z));

            Add(pDraw);
            return pDraw;
        }

        public override IPlotDrawable AddObjectItem(System.Windows.Forms.Control control, XYPosition position, string name)
        {
            throw new Exception("Not supported");
        }

        public override IPlotDrawable AddObjectItem(System.Windows.Forms.Control control, XYZPosition position)
        {
            throw new Exception("Not supported");
        }

        /// <summary>
        /// The item is read before RemoveAt so that OnRemoved can still receive it once it has left
        /// the list.
        /// </summary>
        public override void Remove(int i)
        {
            IPlotDrawable drawable = (IPlotDrawable)List[i];
            List.RemoveAt(i);
            OnRemoved(drawable);
        }

        #endregion
    }

    /// <summary>
    /// Determines how line for the dataset is drawn.
    /// </summary>
    public class NPlot3DLineDraw : PlotDraw3D
    {
        /// <summary>
        /// When highlighted, the pen uses the highlight colour with width LineSize plus
        /// HighLightExtraSize, e.g. 2 + 3 = 5, and keeps the default dash style. Otherwise it uses
        /// the dataset's colour, width and dash style.
        /// </summary>
        public override BaseSequencePlot3D GetDrawable(NPlot3DDataset parent)
        {
            LinePlot3D lineplot3D = new LinePlot3D();

            if (this.HighLight)
            {
                lineplot3D.Pen = new Pen(this.HighLightColor, parent.LineSize + this.HighLightExtraSize);
            }
            else
            {
                lineplot3D.Pen = new Pen(parent.LineColor, parent.LineSize);
                lineplot3D.Pen.DashStyle = parent.LineStyle;
            }
            
            return lineplot3D;
        }
    }

    /// <summary>
    /// Determines how points and markers for the dataset are drawn.
    /// </summary>
    public class NPlot3DPointDraw : PlotDraw3D
    {
        /// <summary>
        /// The marker returned by GetMarker is changed in place when highlighted: its pen takes the
        /// highlight colour and its size grows by the extra amount, e.g. 8 + 4 = 12.
        /// </summary>
        public override BaseSequencePlot3D GetDrawable(NPlot3DDataset parent)
        {
            PointPlot3D pp = new PointPlot3D();
            Marker m = parent.GetMarker();

            //Assign different color for marker when HighLight
            if (this.HighLight)
            {
                m.Pen.Color = this.HighLightColor;
                m.Size += this.HighLightExtraSize;
            }
            pp.Marker = m;
            return pp;
        }
    }
}

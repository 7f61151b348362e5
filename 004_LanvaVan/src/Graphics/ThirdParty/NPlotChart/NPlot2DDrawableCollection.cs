/*
 * Creates and stores annotation drawables for a 2D NPlot chart: lines, text items, arrow labels,
 * markers and movable controls. Each one is an NPlot item wrapped in an NPlotDrawable. The AddNew
 * overloads choose the NPlot item from the DrawableType and pass a defaultColor flag to Add.
 * DrawCollection later hands each stored item to the chart's inner plot surface, either at the
 * drawable's own axis positions or at positions given by the caller. The XYZ overloads are not
 * supported and throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using LanvaVan.Graphics.Settings;
using LanvaVan.Utils;

using NP = LanvaVan.NPlot;
using LanvaVan.NPlot;
using System.Windows.Forms;
using static LanvaVan.NPlot.PlotSurface;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    [Serializable]
    public class NPlot2DDrawableCollection : DrawableCollection
    {
        /// <summary>
        /// The chart must be an NPlot2DPlot, or the direct cast throws InvalidCastException. Items
        /// are added in list order under the collection lock, and an item whose
        /// InternalDrawableObject is not an IDrawable2D is passed as null by the as-cast.
        /// </summary>
        public override void DrawCollection(IPeldaDor chart)
        {
            lock (this)
            {
                foreach (IPlotDrawable pd in List)
                {
                    ((NPlot2DPlot)chart).InnerPlotSurface2D.Add(pd.InternalDrawableObject as NP.IDrawable2D, pd.XAxisPosition, pd.YAxisPosition);
                }
            }
        }
        /// <summary>
        /// This overload ignores each drawable's own XAxisPosition and YAxisPosition and places
        /// every item on xpos and ypos.
        /// </summary>
        public override void DrawCollection(IPeldaDor chart, XAxisPosition xpos, YAxisPosition ypos)
        {
            lock (this)
            {
                foreach (IPlotDrawable pd in List)
                {
                    ((NPlot2DPlot)chart).InnerPlotSurface2D.Add(pd.InternalDrawableObject as NP.IDrawable2D, xpos, ypos);
                }
            }
        }
        public override IPlotDrawable AddNew(DrawableType type, XYPosition position, string name, string label, Color color)
        {
            // The defaults are 10-pixel regular Arial, an angle of 270 and a length of 20; a new
            // Font is created on each call.
            Font font = new Font(new FontFamily("Arial"), 10, FontStyle.Regular, GraphicsUnit.Pixel);
            return AddNew(type, position, name, label, color, font, 270, 20);
        }
        /// <summary>
        /// Only DrawableType.Line creates an item. For any other type, the drawable is still added
        /// and returned, but no InternalDrawable is set.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, IList xValues, IList yValues, string name, Color color, int lineSize)
        {
            bool defaultColor = false;
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            if (type == DrawableType.Line)
            {
                LineItem i = new LineItem(xValues, yValues);
                i.Pen = new Pen(color, lineSize);
                drawable.InternalDrawable = i;
            }
            this.Add(drawable, defaultColor);
            return drawable;
        }
        public override IPlotDrawable AddNew(DrawableType type, List<double> xValues, List<double> yValues, string name, Color color, int lineSize)
        {
            bool defaultColor = false;
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            if (type == DrawableType.Line)
            {
                LineItem i = new LineItem(xValues, yValues);
                i.Pen = new Pen(color, lineSize);
                drawable.InternalDrawable = i;
            }
            this.Add(drawable, defaultColor);
            return drawable;
        }
        /// <summary>
        /// The X and Y of the start and end positions become two NPlot points, which form a single
        /// line segment.
        /// </summary>
        public override IPlotDrawable AddNew(DrawableType type, XYPosition positionStart, XYPosition positionEnd, string name, Color color, int lineWidth)
        {
            bool defaultColor = false;
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            if (type == DrawableType.Line)
            {
                NP.PointD p1 = new NP.PointD(positionStart.X, positionStart.Y);
                NP.PointD p2 = new NP.PointD(positionEnd.X, positionEnd.Y);
                LineItem i = new LineItem(p1, p2);
                i.Pen = new Pen(color, lineWidth);
                drawable.InternalDrawable = i;
            }
            this.Add(drawable, defaultColor);
            return drawable;
        }
        public override IPlotDrawable AddNew(DrawableType type, XYPosition position, string name, string label, Color color, Font font, double angle, float length)
        {
            // defaultColor becomes true only for Text, FixedText and ArrowText; every other type
            // passes false to Add, even though each of them also applies the given color.
            bool defaultColor = false;
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            // A type with no case here, such as Line, leaves the drawable without an
            // InternalDrawable, but it is still added and returned.
            switch (type)
            {
                case DrawableType.Text:
                    NP.TextItem textItem1 = new NP.TextItem(new NP.PointD(position.X, position.Y), label);
                    textItem1.TextColor = color;
                    textItem1.TextFont = font;
                    drawable.InternalDrawable = textItem1;
                    defaultColor = true;
                    break;
                case DrawableType.FixedText:
                    NP.FixedTextItem textItem2 = new NP.FixedTextItem(new NP.PointD(position.X, position.Y), label);
                    textItem2.TextColor = color;
                    textItem2.TextFont = font;
                    drawable.InternalDrawable = textItem2;
                    defaultColor = true;
                    break;
                case DrawableType.ArrowText:
                    NP.ArrowTextItem atNormal = new NP.ArrowTextItem(new NP.PointD(position.X, position.Y), angle, label);
                    atNormal.HeadOffset = 0;
                    atNormal.ArrowColor = color;
                    atNormal.TextColor = color;
                    atNormal.TextFont = font;
                    atNormal.HeadSize = 10;
                    atNormal.PhysicalLength = length;
                    drawable.InternalDrawable = atNormal;
                    defaultColor = true;
                    break;
                case DrawableType.LineText:
                    // LineText ignores the angle and length arguments: it fixes the angle at 270,
                    // uses no head, and sets a physical length of 16.
                    NP.ArrowTextItem atHorizontal = new NP.ArrowTextItem(new NP.PointD(position.X, position.Y), 270, label);
                    atHorizontal.HeadOffset = 0;
                    atHorizontal.ArrowColor = color;
                    atHorizontal.TextColor = color;
                    atHorizontal.TextFont = font;
                    atHorizontal.HeadSize = 0;
                    atHorizontal.PhysicalLength = 16;
                    drawable.InternalDrawable = atHorizontal;
                    break;
                case DrawableType.ArrowTextVisibleText:
                    // Like ArrowText, this uses the caller's angle, but it fixes the length at 20
                    // and sets AlwaysShowLabel and ShowLabelBorder.
                    NP.ArrowTextItem atArrowVisibleText = new NP.ArrowTextItem(new NP.PointD(position.X, position.Y), angle, label);
                    atArrowVisibleText.HeadOffset = 0;
                    atArrowVisibleText.ArrowColor = color;
                    atArrowVisibleText.TextColor = color;
                    atArrowVisibleText.TextFont = font;
                    atArrowVisibleText.HeadSize = 10;
                    atArrowVisibleText.PhysicalLength = 20;
                    atArrowVisibleText.AlwaysShowLabel = true;
                    atArrowVisibleText.ShowLabelBorder = true;
                    drawable.InternalDrawable = atArrowVisibleText;
                    break;
                case DrawableType.LineThrough:
                    // LineThrough fixes the angle at 90, uses a head offset of -8 and no head, and
                    // sets TextVisible to false.
                    NP.ArrowTextItem atThroughText = new NP.ArrowTextItem(new NP.PointD(position.X, position.Y), 90, label);
                    atThroughText.HeadOffset = -8;
                    atThroughText.ArrowColor = color;
                    atThroughText.TextColor = color;
                    atThroughText.TextFont = font;
                    atThroughText.HeadSize = 0;
                    atThroughText.PhysicalLength = 16;
                    atThroughText.TextVisible = false;
                    drawable.InternalDrawable = atThroughText;
                    break;
                case DrawableType.MarkerArrow:
                    NP.Marker mArrow;
                    // Only an angle of exactly 270 selects the upward arrow; any other value, such
                    // as 90 or 269.9, selects the downward one. All marker cases use size 14 and a
                    // new Pen(color), which has a width of 1.
                    if (angle == 270)
                    {
                        mArrow = new NP.Marker(Marker.MarkerType.ArrowUp, 14, new Pen(color));
                    }
                    else
                    {
                        mArrow = new NP.Marker(Marker.MarkerType.ArrowDown, 14, new Pen(color));
                    }
                    drawable.InternalDrawable = new MarkerItem(mArrow, new NP.PointD(position.X, position.Y));
                    break;
                case DrawableType.MarkerArrowFilled:
                    NP.Marker mArrowFilled;
                    if (angle == 270)
                    {
                        mArrowFilled = new NP.Marker(Marker.MarkerType.ArrowUpFilled, 14, new Pen(color));
                    }
                    else
                    {
                        mArrowFilled = new NP.Marker(Marker.MarkerType.ArrowDownFilled, 14, new Pen(color));
                    }
                    drawable.InternalDrawable = new MarkerItem(mArrowFilled, new NP.PointD(position.X, position.Y));
                    break;
                case DrawableType.MarkerPlus:
                    NP.Marker mPlus = new NP.Marker(Marker.MarkerType.HorizontalCross, 14, new Pen(color));
                    drawable.InternalDrawable = new MarkerItem(mPlus, new NP.PointD(position.X, position.Y));
                    break;
            }
            this.Add(drawable, defaultColor);
            return drawable;
        }
        /// <summary>
        /// Unlike AddNew, this records the caller's axis positions on the drawable, so the
        /// single-argument DrawCollection places the marker on those axes.
        /// </summary>
        public override IPlotDrawable AddMarker(Marker marker, XYPosition position, string name, XAxisPosition xAxisPos, YAxisPosition yAxisPos)
        {
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            drawable.XAxisPosition = xAxisPos;
            drawable.YAxisPosition = yAxisPos;
            drawable.InternalDrawable = new MarkerItem(marker, new NP.PointD(position.X, position.Y));
            Add(drawable);
            return drawable;
        }
        /// <summary>
        /// The control is wrapped in a MovableObjectItem at the X and Y of the given position.
        /// </summary>
        public override IPlotDrawable AddObjectItem(Control control, XYPosition position, string name)
        {
            NPlotDrawable<NP.IDrawable2D> drawable = new NPlotDrawable<NP.IDrawable2D>(name);
            drawable.InternalDrawable = new MovableObjectItem(control, position.X, position.Y);
            Add(drawable);
            return drawable;
        }
        public override IPlotDrawable AddMarker(Marker marker, XYZPosition position, string label, XAxisPosition xAxis, YAxisPosition yAxisPos, ZAxisPosition zAxis)
        {
            throw new Exception("Not supported");
        }
        public override IPlotDrawable AddObjectItem(Control control, XYZPosition position)
        {
            throw new Exception("Not supported");
        }
        /// <summary>
        /// OnRemoved is raised only when the base removal returns a drawable; when nothing matches,
        /// no event is raised and null is returned.
        /// </summary>
        public override IPlotDrawable Remove(object innerDrawable)
        {
            IPlotDrawable d = base.Remove(innerDrawable);
            if (d != null)
            {
                OnRemoved(d);
            }
            return d;
        }
        /// <summary>
        /// Removes by index under the lock and, unlike Remove(object), raises no OnRemoved.
        /// </summary>
        public override void Remove(int i)
        {
            lock (this)
            {
                List.RemoveAt(i);
            }
        }
    }
}

/*
 * Builds a serializable description of a plot drawable from a live IPlotDrawable: its kind, text,
 * font with colour, position, angle and length. The constructor first tests for a 2D wrapper, then
 * for a 3D wrapper, then for any other non-null drawable through InternalDrawableObject. Each
 * branch classifies the inner object as a text item or an arrow-text item. Text items record their
 * start point in LocationXY, while arrow items record their tip, angle and physical length. Any
 * field a branch does not set keeps its default, so LocationXYZ stays NaN for a text item.
 */
using System;
using LanvaVan.NPlot;
using System.Xml.Serialization;
using LanvaVan.Utils;

using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics.Datastore
{
    /// <summary>
    /// NPlot drawable defined in form able to store in settings tables
    /// </summary>
    [Serializable()]
    public class StorableDrawableItem
    {
        public string Text;
        /// <summary>
        /// Note that 
        /// - the types arrow and line are determined by the value of the headsize
        /// - valuelabels normally are not stored because they are machine generated
        /// </summary>
        public DrawableCollection.DrawableType Type;
        /// <summary>
        /// Drawable name
        /// </summary>
        public string Name;
        /// <summary>
        /// Text font
        /// </summary>
        public FontStoreObject TextFont;

        /// <summary>
        /// Drawable position in XY coordinate system
        /// </summary>
        public XYPosition LocationXY = XYPosition.NaN;
        /// <summary>
        /// Drawable position in XYZ coordinate system
        /// </summary>
        public XYZPosition LocationXYZ = XYZPosition.NaN;

        /// <summary>
        /// Angle
        /// </summary>
        public double Angle;
        /// <summary>
        /// Length
        /// </summary>
        public float Length;

        /// <summary>
        /// Used by serializers; Type and the other fields keep their defaults.
        /// </summary>
        public StorableDrawableItem()
        {
        }
        /// <summary>
        /// Generates a storable object from a non storable one
        /// </summary>
        /// <param name="drawableItem"></param>
        public StorableDrawableItem(IPlotDrawable drawableItem)
        {
            // Name is copied before any type test, so every branch below can compare it with the
            // marker name.
            this.Name = drawableItem.Name;
            //  LocationXY
            //  LocationXYZ
            if (drawableItem is NPlotDrawable<IDrawable2D>)
            {
                // The wrapper's InternalDrawable is then checked against concrete item classes.
                NPlotDrawable<IDrawable2D> npDrawableItem = drawableItem as NPlotDrawable<IDrawable2D>;
                if (npDrawableItem.InternalDrawable is TextItem)
                {   // the text item class should be the only class directly derived from the drawable object
                    // the fixed text item inherits the text item class
                    if (npDrawableItem.InternalDrawable is FixedTextItem)
                    {
                        // This test must come before the plain Text case because FixedTextItem is
                        // itself a TextItem.
                        Type = DrawableCollection.DrawableType.FixedText;
                    }
                    else
                    {
                        Type = DrawableCollection.DrawableType.Text;
                    }
                    TextItem textItem = npDrawableItem.InternalDrawable as TextItem;
                    Text = textItem.Text;
                    TextFont = new FontStoreObject(textItem.TextFont, textItem.TextColor);
                    // Only the start X and Y are kept; text has no angle or length here.
                    LocationXY = new XYPosition(-1, textItem.Start.X, textItem.Start.Y);
                    return;
                }
                if (npDrawableItem.InternalDrawable is ArrowTextItem)
                {
                    if (Name == "StepThroughMarker")
                    {
                        Type = DrawableCollection.DrawableType.Unspecified;
                    }
                    ArrowTextItem arrowTextItem = npDrawableItem.InternalDrawable as ArrowTextItem;
                    // In 2D the head size alone decides the kind: a HeadSize of exactly 0.0f
                    // becomes LineText, and any other value, for example 5, becomes ArrowText.
                    if (arrowTextItem.HeadSize == 0.0f)
                    {
                        Type = DrawableCollection.DrawableType.LineText;
                    }
                    else
                    {
                        Type = DrawableCollection.DrawableType.ArrowText;
                    }
                    Text = arrowTextItem.Text;
                    TextFont = new FontStoreObject(arrowTextItem.TextFont, arrowTextItem.TextColor);
                    // The arrow's tip (To) is stored as its location, and the Z coordinate is
                    // dropped in the 2D case.
                    LocationXY = new XYPosition(-1, arrowTextItem.To.X, arrowTextItem.To.Y);
                    Angle = arrowTextItem.Angle;
                    // PhysicalLength is kept together with Angle, so the stored item carries
                    // direction and length measured from the tip.
                    Length = arrowTextItem.PhysicalLength;
                    return;
                }
                // Any other 2D drawable keeps only its Name, with Type set to Unspecified.
                Type = DrawableCollection.DrawableType.Unspecified;
                return;
            }
            if (drawableItem is NPlotDrawable<LanvaVan.NPlot.P3D.IDrawable3D>)
            {
                // The 3D branch mirrors the 2D one, but arrow positions go into LocationXYZ.
                NPlotDrawable<LanvaVan.NPlot.P3D.IDrawable3D> npDrawableItem = drawableItem as NPlotDrawable<LanvaVan.NPlot.P3D.IDrawable3D>;
                if (npDrawableItem.InternalDrawable is TextItem)
                {   // the text item class should be the only class directly derived from the drawable object
                    // the fixed text item inherits the text item class
                    if (npDrawableItem.InternalDrawable is FixedTextItem)
                    {
                        Type = DrawableCollection.DrawableType.FixedText;
                    }
                    else
                    {
                        Type = DrawableCollection.DrawableType.Text;
                    }
                    TextItem textItem = npDrawableItem.InternalDrawable as TextItem;
                    Text = textItem.Text;
                    TextFont = new FontStoreObject(textItem.TextFont, textItem.TextColor);
                    // Even inside the 3D wrapper, a text item stores only a 2D start point in
                    // LocationXY.
                    LocationXY = new XYPosition(-1, textItem.Start.X, textItem.Start.Y);
                    return;
                }
                if (npDrawableItem.InternalDrawable is ArrowTextItem)
                {
                    if (Name == "StepThroughMarker")
                    {
                        Type = DrawableCollection.DrawableType.Unspecified;
                    }
                    ArrowTextItem arrowTextItem = npDrawableItem.InternalDrawable as ArrowTextItem;
                    // Unlike the 2D branch, a 3D arrow is always stored as ArrowText, whatever its
                    // HeadSize.
                    Type = DrawableCollection.DrawableType.ArrowText;
                    Text = arrowTextItem.Text;
                    TextFont = new FontStoreObject(arrowTextItem.TextFont, arrowTextItem.TextColor);
                    // X, Y and Z of the tip are all kept.
                    LocationXYZ = new XYZPosition(-1, arrowTextItem.To.X, arrowTextItem.To.Y, arrowTextItem.To.Z);
                    Angle = arrowTextItem.Angle;
                    Length = arrowTextItem.PhysicalLength;
                    return;
                }
                Type = DrawableCollection.DrawableType.Unspecified;
                return;
            }
            if (drawableItem != null)
            {
                // This fallback reads InternalDrawableObject and tests ArrowTextItem before
                // TextItem, which is the reverse of the wrapper branches.
                if (drawableItem.InternalDrawableObject is ArrowTextItem)
                {
                    if (Name == "StepThroughMarker")
                    {
                        Type = DrawableCollection.DrawableType.Unspecified;
                    }
                    ArrowTextItem arrowTextItem = drawableItem.InternalDrawableObject as ArrowTextItem;
                    Type = DrawableCollection.DrawableType.ArrowText;
                    Text = arrowTextItem.Text;
                    TextFont = new FontStoreObject(arrowTextItem.TextFont, arrowTextItem.TextColor);
                    LocationXYZ = new XYZPosition(-1, arrowTextItem.To.X, arrowTextItem.To.Y, arrowTextItem.To.Z);
                    Angle = arrowTextItem.Angle;
                    Length = arrowTextItem.PhysicalLength;
                    return;
                }
                else if (drawableItem.InternalDrawableObject is TextItem)
                {
                    if (drawableItem.InternalDrawableObject is FixedTextItem)
                    {
                        Type = DrawableCollection.DrawableType.FixedText;
                    }
                    else
                    {
                        Type = DrawableCollection.DrawableType.Text;
                    }
                    TextItem textItem = drawableItem.InternalDrawableObject as TextItem;
                    Text = textItem.Text;
                    TextFont = new FontStoreObject(textItem.TextFont, textItem.TextColor);
                    // This is the last step of the constructor; if the inner object is neither
                    // item class, only Name is set and Type keeps its default.
                    LocationXY = new XYPosition(-1, textItem.Start.X, textItem.Start.Y);
                }
            }
        }
    }
}

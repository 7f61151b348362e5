/*
 * Converts between a rectangle fill brush and a serializable form made of a brush kind plus two
 * colours held as ARGB integers. The constructor works out the kind from the brush's concrete
 * class, and GetBrush rebuilds a brush from the three fields through NPlotRectangleBrushes.Get.
 */
using System;
using LanvaVan.NPlot;
using LanvaVan.Utils;
using System.Xml.Serialization;
using System.Drawing;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics;

namespace LanvaVan.Graphics.Datastore
{
    [Serializable()]
    public class BrushStoreObject
    {
        #region Properties

        public BrushType Type;

        /// <summary>
        /// ARGB value from Color.ToArgb; opaque white is stored as -1 (0xFFFFFFFF).
        /// </summary>
        public int Colour;

        public int Colour2;

        #endregion

        #region Constructors and finalizers

        public BrushStoreObject()
        {
        }

        public BrushStoreObject(IRectangleBrush brush)
        {
            // A missing brush is stored as BrushType.None with both colours white.
            if (brush == null)
            {   // the PeldaDor generally assumes a background for plot background fill
                // thus make the to color white
                Type = BrushType.None;
                Colour = Color.White.ToArgb();
                Colour2 = Color.White.ToArgb();
                return;
            }
            if (brush is NPlotRectangleBrushes.Horizontal)
            {
                Type = BrushType.Horizontal;
            }
            else if (brush is NPlotRectangleBrushes.Horizontal)
            {
                Type = BrushType.Horizontal;
            }
            else if (brush is NPlotRectangleBrushes.HorizontalCenterFade)
            {
                Type = BrushType.HorizontalCenterFade;
            }
            else if (brush is NPlotRectangleBrushes.Vertical)
            {
                Type = BrushType.Vertical;
            }
            else if (brush is NPlotRectangleBrushes.VerticalCenterFade)
            {
                Type = BrushType.VerticalCenterFade;
            }
            else if (brush is NPlotRectangleBrushes.ForwardDiagonal)
            {
                Type = BrushType.ForwardDiagonal;
            }
            else if (brush is NPlotRectangleBrushes.BackwardDiagonal)
            {
                Type = BrushType.BackwardDiagonal;
            }
            // A brush that matches none of the tested classes keeps Type at its default value, but
            // its two colours are still copied.
            Colour = brush.Colour.ToArgb();
            Colour2 = brush.Colour2.ToArgb();
        }
        #endregion

        public IRectangleBrush GetBrush()
        {
            // Color.FromArgb restores the exact colours that ToArgb saved, alpha included.
            return NPlotRectangleBrushes.Get(Type, Color.FromArgb(Colour), Color.FromArgb(Colour2));
        }
    }
}

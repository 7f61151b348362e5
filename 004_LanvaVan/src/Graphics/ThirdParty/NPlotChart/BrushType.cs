using System.ComponentModel;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{

    /// <summary>
    /// Explicit values: Solid is 0 and Horizontal 1; the rest count up, so None is 7. Gradient
    /// kinds use Colour and Colour2 of IRectangleBrush.
    /// </summary>
    [TypeConverter(typeof(BrushTypeTypeConverter))]
    public enum BrushType
    {
        /// <summary>
        /// Use Colour as a solid colour.
        /// </summary>
        Solid = 0,
        /// <summary>
        /// Horizontal linear gradient.
        /// </summary>
        Horizontal = 1,
        /// <summary>
        /// Vertical linear gradient.
        /// </summary>
        Vertical,
        /// <summary>
        /// Horizontal linear gradient, fading to colour in middle of brush.
        /// </summary>
        HorizontalCenterFade,
        /// <summary>
        /// Vertical linear gradient, fading to colour in middle of brush.
        /// </summary>
        VerticalCenterFade,
        /// <summary>
        /// Forwards diagonal linear gradient, from upper left to bottom right.
        /// </summary>
        ForwardDiagonal,
        /// <summary>
        /// Backwards diagonal linear gradient, from lower left to upper right.
        /// </summary>
        BackwardDiagonal,
        /// <summary>
        /// ZERO area drawing, transparent.
        /// </summary>
        None
    }

}

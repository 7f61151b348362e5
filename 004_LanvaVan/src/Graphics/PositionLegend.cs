/*
 * Legend corners inside or outside the plot; numbering starts at 1, so zero names no member.
 */
namespace LanvaVan.Graphics
{
    public enum PositionLegend
    {
        TopLeftOut = 1,
        TopRightOut,
        BottomLeftOut,
        BottomRightOut,
        TopLeftIn,
        TopRightIn,
        BottomLeftIn,
        BottomRightIn
    }
}

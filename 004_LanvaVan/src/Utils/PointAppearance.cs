/*
 * Six ways to draw a marked point, with ArrowUpText as the zero default.
 */
namespace LanvaVan.Utils
{
    public enum PointAppearance
    {
        ArrowUpText,
        ArrowDownText,
        LineThroughText,
        LineThrough,
        Marker,
        ArrowTextVisibleText 
    }

}

/*
 * Positions an axis can take: minimum, maximum or an alternate maximum.
 */
namespace LanvaVan.Graphics
{
    public enum AxisPosition
    {
        Minimum=0,
        Maximum=1,
        MaximumAlternate=2
    }
}

/*
 * Plot axis indices. Y2 and Z share the value 2, so the two compare equal.
 */
namespace LanvaVan.Graphics
{
    public enum AxisIndex
    {
        X = 0,
        Y = 1,
        Z = 2,
        Y2 = 2,
        X2 = 3
    }
}

/*
 * Grid density for a plot: none, coarse or fine.
 */
namespace LanvaVan.Graphics
{    
    public enum GridType
    {
        None=0,
        Coarse=1,
        Fine=2
    }
}

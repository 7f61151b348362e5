/*
 * Chooses between FIR and IIR filtering; FIR is the zero default value.
 */
namespace LanvaVan.Maths.Filters
{
    public enum FilterMode
    {
        FIR,
        IIR
    }
}

/*
 * Internal contract that returns an HEIObjectBase reconstructed for the given TheRenteria
 * instance.
 */
namespace LanvaVan.Renteria
{
    internal interface IReconstructable
    {
        HEIObjectBase Reconstruct(TheRenteria autolab);
    }
}

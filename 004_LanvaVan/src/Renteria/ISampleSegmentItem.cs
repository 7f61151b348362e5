/*
 * Pairs a property with an integrator calculation type.
 */
namespace LanvaVan.Renteria
{
    public interface ISampleSegmentItem
    {
        HProperty Property { get; set; }
        HRawPropertyIntegrator.CalcTypes CalcIx { get; }
    }
}

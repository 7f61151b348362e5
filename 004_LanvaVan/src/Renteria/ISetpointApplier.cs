/*
 * Reports whether relative setpoints can be applied.
 */
namespace LanvaVan.Renteria
{
    public interface ISetpointApplier
    {
        bool CanApplyRelativeSetpoints { get; }
    }
}

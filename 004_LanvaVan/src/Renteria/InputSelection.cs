/*
 * Input source choice, which adds ECI10M to internal and external.
 */
namespace LanvaVan.Renteria
{
    public enum InputSelection
    {
        Internal = 0,
        External = 1,
        ECI10M = 2
    }
}

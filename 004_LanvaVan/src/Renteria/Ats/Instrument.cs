/*
 * Instrument kinds, numbered 0 to 7, with 0xFF reserved for Error.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum Instrument
    {
        Renteria = 0,
        µRenteria_III = 1,
        µRenteria_III_FRA = 2,
        CT797 = 3,
        UpdateBox = 4,
        Systat=5,
        ECI10M_E = 6,
        ECI10M_I = 7,
        Error = 0xFF
    }
}

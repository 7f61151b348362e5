/*
 * Vendor codes, with 0xFF marking an error.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum VendorID
    {
        LanvaVan=0,
        Velvivel=1,
        Error = 0xFF
    }
}

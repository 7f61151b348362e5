/*
 * Windows families, with Unknown as the fallback.
 */
namespace LanvaVan.Renteria
{
    public enum WindowsType
    {
        W95_98_ME = 0,
        W_2000_XP = 1,
        Unknown = 2
    }
}

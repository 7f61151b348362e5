/*
 * Readiness levels stored as single bytes; GetHighestLevel in NovaReadyDataTable ranks them by
 * name, not by these values.
 */
namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Level codes are unordered byte values; Level_3 is 0x5C, below Level_1.
    /// </summary>
    public enum NovaReady : byte
    {
        NotReady = 0x00,
        Level_1 = 0xA4,
        Level_2 = 0xB7,
        Level_3 = 0x5C,
        Unspecified = 0xFF
    }
}

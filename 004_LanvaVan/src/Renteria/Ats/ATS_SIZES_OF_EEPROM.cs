/*
 * Sizes for the revision-0 header and for the two memory types.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum ATS_SIZES_OF_EEPROM
    {
        REVISION_0 = 13,
        MEMORY_TYPE_0 = 128,
        MEMORY_TYPE_1 = 8192,
    }
}

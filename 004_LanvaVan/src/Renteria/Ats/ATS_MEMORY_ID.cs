/*
 * Memory type selectors used as defaults by the IRWAts serial block calls.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum ATS_MEMORY_ID
    {
        MEMORY_TYPE_ID_0 = 0,
        MEMORY_TYPE_ID_1 = 1,
    }
}

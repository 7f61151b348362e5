/*
 * Memory types: Type_1 is coded 0, and 0xFF marks an error.
 */
namespace LanvaVan.Renteria.Ats
{    
    public enum MemoryType
    {
        Type_1 = 0x00,
        Error = 0xFF,
    }
}

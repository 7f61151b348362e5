/*
 * Layout versions stored as single bytes. Their codes are not ascending, so numeric order does not
 * follow version order. VersionTypeConverter converts them.
 */
using System.ComponentModel;


namespace LanvaVan.Renteria.Ats
{
    [TypeConverter(typeof(VersionTypeConverter))]    
    public enum LayoutVersion : byte
    {
        Version_0 = 0x00,
        Version_1 = 0x28,
        Version_2 = 0x81,
        Version_3 = 0x34,
        Version_4 = 0x97,
        Version_5 = 0x13,
        Version_6 = 0x72,
        Version_7 = 0x49,
        Version_8 = 0x65,
        Version_9 = 0x56,
        Version_10 = 0x10,
        Version_Error = 0xFF
    }
}

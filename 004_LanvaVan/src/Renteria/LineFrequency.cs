/*
 * Mains line frequency, 50 Hz or 60 Hz, converted by LineFrequencyTypeConverter.
 */
using System.ComponentModel;


namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(LineFrequencyTypeConverter))]
    public enum LineFrequency
    {
        _50Hz = 0,
        _60Hz = 1
    }
}

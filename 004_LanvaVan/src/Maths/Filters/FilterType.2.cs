/*
 * Filter response kinds, with Other for the rest; LowPass is the zero default.
 */
using System.ComponentModel;

namespace LanvaVan.Maths.Filters
{
    [TypeConverter(typeof (FilterTypeTypeConverter))]
    public enum FilterType
    {
        LowPass,
        HighPass,
        BandPass,
        BandStop,
        Other
    }
}

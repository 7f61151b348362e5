/*
 * Axis scale kinds. AxisTypeTypeConverter handles converting them, for example to and from text.
 */
using System.ComponentModel;

namespace LanvaVan.Graphics
{
    [TypeConverter(typeof(AxisTypeTypeConverter))]
    public enum AxisType
    {
        Linear,
        LogarithmicAbsolute,
        SquareRootAbsolute,
        Pi,
        Time
    }
}

/*
 * Decimal separator choice between Dot and Comma; Dot is the zero default.
 */
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Commands.Generators
{
    [TypeConverter(typeof (DecimalSeparatorTypeConverter))]
    public enum DecimalSeparator { Dot, Comma }
}

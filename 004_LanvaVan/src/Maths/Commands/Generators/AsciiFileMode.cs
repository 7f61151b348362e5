/*
 * File write modes; Undefined is -1, so a default zero value means Overwrite.
 */
using System.ComponentModel;

namespace LanvaVan.Maths.Commands.Generators
{
    [TypeConverter(typeof (AsciiFileModeTypeConverter))]
    public enum AsciiFileMode { Overwrite, Append, Unique, Undefined = -1 }
}

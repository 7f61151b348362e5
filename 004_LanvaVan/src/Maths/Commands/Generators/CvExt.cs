/*
 * Flag set of extensions, where CV3 | CV5 combine to 3 and None is 0.
 */
using System;

namespace LanvaVan.Maths.Commands.Generators
{
    [Flags]
    public enum CvExt
    {
        None = 0x00,
        CV3 = 0x01,
        CV5 = 0x02
    }
}

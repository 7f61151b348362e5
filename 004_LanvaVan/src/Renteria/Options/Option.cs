/*
 * Option kinds, marked obsolete as an error, so any code that uses them fails to compile.
 */
using System;

namespace LanvaVan.Renteria.Options
{
    [Obsolete("", true)]
    public enum Option
    {
        AutomaticCurrentRanging,
        Counter,
        CutofOnCalculatedProperty,
        CutofOnRawProperty,
        FunctionHandler,
        Optionlist
    }
}

/*
 * Marked obsolete with the error flag set, so any code referencing this two-input function
 * interface fails to compile; it adds paired inputs and Coefficients2.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.Functions
{
    [Obsolete("some1 uses this?", true)]
    public interface IFunction3D<Tin, Tout> : IFunction<Tin, Tout>
    {
        Tout Value(Tin x1, Tin x2);
        List<Tout> Values(List<Tin> x1List, List<Tin> x2List);
        List<Tout> Values(Tin[] x1Params, Tin[] x2Params);
        System.Collections.Generic.List<double> Coefficients2 { get; set; }
    
    }
}

using System;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// The calculation function of type 1 of a calculated property (the SPR signal). It takes the
    /// same {offset, multiplier} coefficients as the polynomial of type 0; no other rule for it is
    /// given, so it maps the raw value the same way: offset + multiplier * x.
    /// </summary>
    [Serializable]
    public class ESPR<Tin> : Polynomial<Tin> where Tin : IConvertible
    {
        public ESPR() { }
        public ESPR(params double[] coefficients) : base(coefficients) { }
    }
}

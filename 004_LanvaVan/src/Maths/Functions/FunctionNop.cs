/*
 * Returns its single input converted from Tin to Tout through the base ConvertTo helper, with no
 * arithmetic applied.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using LanvaVan.Utils;

    [Serializable]
    public class FunctionNop<Tin, Tout> : Function<Tin, Tout>
        where Tin : IConvertible
        where Tout : IConvertible
    {
        public override Tout Value(Tin x)
        {
            return ConvertTo(x);
        }
    }
}

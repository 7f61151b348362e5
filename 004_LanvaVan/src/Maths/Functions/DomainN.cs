/*
 * Tests membership of the natural numbers, zero included, for many numeric types, and names the
 * set in ToString. Integer types pass when not negative. Floating values pass when their magnitude
 * equals their value rounded to a long, which rules out negatives, and NaN is rejected. The
 * generic class turns down every Complex and Fraction. The non-generic DomainN, fixed to double,
 * adds an object overload that also checks those two.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainN<Tin> : IDomain<Tin> where Tin : IComparable
    {
        public bool IsElementOf(Tin value)
        {
            if (value is Complex)
            {
                return false;
            }

            if (value is double)
            {
                if (double.IsNaN(Convert.ToDouble(value)))
                {
                    return false;
                }

                // Compares the magnitude with the rounded integer, so a negative whole number such
                // as -3 gives 3 == -3 and is rejected; infinite or huge values outside the long
                // range are rejected.
                if (Math.Abs(Convert.ToDouble(value)) < long.MaxValue && Math.Abs(Convert.ToDouble(value)) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            if (value is float)
            {
                if (float.IsNaN(Convert.ToSingle(value)))
                {
                    return false;
                }

                // There is no range check here, so an infinite float or one outside the long range
                // makes Convert.ToInt64 throw OverflowException.
                if (Math.Abs(Convert.ToSingle(value)) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            if (value is Fraction)
            {
                return false;
            }

            if (value is sbyte || value is short || value is int || value is long)
            {
                // Zero counts as natural: 0 >= 0 returns true.
                return Convert.ToInt64(value) >= 0;
            }

            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            return Symbols.MathCollectionN;
        }
    }

    public class DomainN : DomainN<double>
    {
        /// <summary>
        /// On a DomainN reference, C# prefers this derived overload to the inherited generic one
        /// for any argument, so doubles arrive here boxed.
        /// </summary>
        public bool IsElementOf(object value)
        {
            if (value is Complex)
            {
                Complex complex = (Complex)value;
                if (Complex.IsNaN(complex))
                {
                    return false;
                }

                // The cast truncates toward zero. 4+0i gives 4 == 4 and passes; 4.5+0i gives 4.5
                // == 4 and -4+0i gives 4 == -4, and both are rejected.
                if (Math.Abs(complex.Im) == 0 && Math.Abs(complex.Re) == (long)complex.Re)
                {
                    return true;
                }

                return false;
            }

            if (value is double)
            {
                if (double.IsNaN((double)value))
                {
                    return false;
                }

                // The bound check short-circuits, so a value beyond the long range returns false
                // before Convert.ToInt64 could overflow.
                if (Math.Abs((double)value) < long.MaxValue && Math.Abs((double)value) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            if (value is float)
            {
                if (float.IsNaN((float)value))
                {
                    return false;
                }

                if (Math.Abs((float)value) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            if (value is Fraction)
            {
                if (Fraction.IsNaN((Fraction)value))
                {
                    return false;
                }

                // Same magnitude test as for double, with Fraction.Value compared against the
                // fraction converted to a long.
                if (Math.Abs(((Fraction)value).Value) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            if (value is sbyte || value is short || value is int || value is long)
            {
                return Convert.ToInt64(value) >= 0;
            }

            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return true;
            }

            return false;
        }
    }
}

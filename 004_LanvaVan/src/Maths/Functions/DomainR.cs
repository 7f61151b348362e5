/*
 * Tests membership of the real numbers for many numeric types and names the set in ToString. Among
 * double and float only NaN is rejected, so infinities pass, and every built-in integer type
 * passes. The generic class rejects any Complex and accepts any Fraction. The non-generic DomainR,
 * fixed to double, adds an object overload that rejects NaN fractions and accepts a Complex with
 * zero imaginary part.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainR<Tin> : IDomain<Tin>
    {
        public virtual bool IsElementOf(Tin value)
        {
            // Rejected outright, even with a zero imaginary part; the object overload below checks
            // the imaginary part instead.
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

                return true;
            }

            if (value is float)
            {
                if (float.IsNaN(Convert.ToSingle(value)))
                {
                    return false;
                }

                return true;
            }

            if (value is Fraction)
            {
                return true;
            }

            if (value is sbyte || value is short || value is int || value is long)
            {
                return true;
            }

            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            return Symbols.MathCollectionR;
        }
    }

    public class DomainR : DomainR<double>
    {
        /// <summary>
        /// Declared in the derived class, this overload wins over the inherited generic one on a
        /// DomainR reference, so a double argument arrives here boxed.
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

                // A complex value is accepted only when it is real, e.g. 2.5+0i
                // returns true.
                if (complex.Im == 0)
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

                return true;
            }

            if (value is float)
            {
                if (float.IsNaN((float)value))
                {
                    return false;
                }

                return true;
            }

            if (value is Fraction)
            {
                // Any fraction that is not NaN is accepted.
                if (Fraction.IsNaN((Fraction)value))
                {
                    return false;
                }

                return true;
            }

            if (value is sbyte || value is short || value is int || value is long)
            {
                return true;
            }

            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return true;
            }

            return false;
        }
    }
}

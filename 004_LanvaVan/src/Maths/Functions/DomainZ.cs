/*
 * Tests membership of the integers, negatives included, for many numeric types and names the set
 * in ToString. Every built-in integer type passes. A floating or Fraction value passes when it
 * equals its value converted to a long, so NaN and fractional values fail. The generic class
 * rejects any Complex. The non-generic DomainZ, fixed to double, adds an object overload that
 * accepts a real Complex with a whole real part.
 */
namespace LanvaVan.Maths.Functions
{
    using System;
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainZ<Tin> : IDomain<Tin>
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

                // Convert.ToInt64 rounds, so equality holds only for whole values, e.g. 2.5
                // becomes 2 and fails; values outside the long range, infinity included, are rejected.
                if (Convert.ToDouble(value) >= long.MinValue && Convert.ToDouble(value) < long.MaxValue && Convert.ToDouble(value) == Convert.ToInt64(value))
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

                // Unlike the double case there is no range check, so an infinite float or one
                // outside the long range makes Convert.ToInt64 throw OverflowException.
                if (Convert.ToSingle(value) == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
            }

            // A Fraction is accepted only when it has a whole value.
            if (value is Fraction)
            {
                // The cast goes through object because generic code cannot cast Tin to the
                // Fraction class directly.
                return !Fraction.IsNaN((Fraction)(object)value) && ((Fraction)(object)value).Value == Convert.ToInt64(value);
            }

            if (value is sbyte || value is short || value is int || value is long)
            {
                // Unlike DomainN, signed values pass whatever their sign, so -5 is accepted.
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
            return Symbols.MathCollectionZ;
        }
    }

    public class DomainZ : DomainZ<double>
    {
        /// <summary>
        /// On a DomainZ reference this derived overload is chosen over the inherited generic one
        /// for any argument, so doubles arrive boxed.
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

                // The cast truncates toward zero: -3+0i gives -3 == -3 and passes, while 2.5+0i
                // gives 2.5 == 2 and fails.
                if (complex.Im == 0 && complex.Re == (long)complex.Re)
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

                // The range test runs first and short-circuits, so huge values return false before
                // Convert.ToInt64 could overflow.
                if ((double)value >= long.MinValue && (double)value < long.MaxValue && (double)value == Convert.ToInt64(value))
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

                if ((float)value == Convert.ToInt64(value))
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

                if (((Fraction)value).Value == Convert.ToInt64(value))
                {
                    return true;
                }

                return false;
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

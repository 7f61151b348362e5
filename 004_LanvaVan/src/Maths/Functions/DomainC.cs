/*
 * Models the complex numbers as a domain, and ToString gives the set's symbol. The non-generic
 * DomainC fixes the input type to Complex, overrides the virtual membership test and adds typed
 * overloads. The compiler therefore picks the test from the argument's static type. NaN values of
 * Complex, double, float and Fraction are rejected, and the object overload accepts only built-in
 * integer types.
 */
namespace LanvaVan.Maths.Functions
{
    using LanvaVan.Utils;

    [System.Serializable]
    public class DomainC<Tin> : IDomain<Tin>
    {
        public virtual bool IsElementOf(Tin value)
        {
            if (value != null)
            {
                return true;
            }

            if (value is double)
            {
                if (double.IsNaN(System.Convert.ToDouble(value)))
                {
                    return false;
                }

                return true;
            }

            if (value is float)
            {
                if (float.IsNaN(System.Convert.ToSingle(value)))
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
            return Symbols.MathCollectionC;
        }
    }

    public class DomainC : DomainC<Complex>
    {
        /// <summary>
        /// Overrides the generic test, so it also runs when the domain is used through a
        /// DomainC&lt;Complex&gt; reference.
        /// </summary>
        public override bool IsElementOf(Complex value)
        {
            if (Complex.IsNaN(value))
            {
                return false;
            }

            return true;
        }

        public bool IsElementOf(double value)
        {
            if (double.IsNaN(value))
            {
                return false;
            }

            return true;
        }

        public bool IsElementOf(float value)
        {
            if (float.IsNaN(value))
            {
                return false;
            }

            return true;
        }

        public bool IsElementOf(Fraction value)
        {
            if (Fraction.IsNaN(value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A double, float or Fraction boxed as object reaches this overload and is rejected; only
        /// the eight built-in integer types return true.
        /// </summary>
        public bool IsElementOf(object value)
        {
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

/*
 * Adds arithmetic to a real-coefficient polynomial with input type Tin, where Coefficients[i] is
 * the coefficient of x to the power i and Order is the highest index. Every operator copies its
 * left operand first, so the inputs are not changed. Sums and differences are normalized
 * afterwards, while products are built straight from a new coefficient array. Negative powers go
 * through Rational, whose instances are also Polynomial<Tin>, so Pow can return one.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.Functions
{
    [Serializable]
    public class Polynomial<Tin> : Polynomial<Tin, double> where Tin : IConvertible
    {
        public Polynomial() { }
        public Polynomial(params double[] coefficients) : base(coefficients) { }
        public Polynomial(List<double> coefficients) : base(coefficients.ToArray()) { }
        public Polynomial(Polynomial<Tin> polynomial) : this(polynomial.Coefficients) { }

        public override double Value(double x)
        {
            // NaN passes through unchanged, and a polynomial with no coefficients yields NaN.
            if (double.IsNaN(x))
                return x;

            if (this.Coefficients.Count < 1)
                return double.NaN;

            double powerOfX = 1.0D;
            double result = this.Coefficients[0];
            // Powers of x are built up term by term. Example: coefficients 1, 2, 3 at x = 2 give 1
            // + 2·2 + 3·4 = 17.
            for (int i = 1; i < this.Coefficients.Count; i++)
            {
                powerOfX *= x;
                result += this.Coefficients[i]*powerOfX;
            }
            return result;
        }

        public override double Value(IList<Tin> x)
        {
            // Only the first input is used.
            return ((Function<Tin, double>)this).Value(x[0]);
        }


        /// <summary>
        /// Turns a plain number into a constant polynomial, which lets Pow return 1 and lets
        /// doubles mix with polynomials.
        /// </summary>
        public static implicit operator Polynomial<Tin>(double d)
        {
            return new Polynomial<Tin>(d);
        }

        #region Unary operators
        
        public static Polynomial<Tin> operator +(Polynomial<Tin> polynomial)
        {
            return new Polynomial<Tin>(polynomial);
        }

        #endregion

        #region Addition
        
        public static Polynomial<Tin> operator +(Polynomial<Tin> polynomial1, Polynomial<Tin> polynomial2)
        {
            Polynomial<Tin> sum = new Polynomial<Tin>(polynomial1);

            // The copy is raised to the larger order first, so the loop below can add into every
            // coefficient of polynomial2.
            if (sum.Order < polynomial2.Order)
                sum.Order = polynomial2.Order;

            for (int i = 0; i <= Math.Min(sum.Order, polynomial2.Order); i++)
                sum.Coefficients[i] += polynomial2.Coefficients[i];

            sum.Normalize();

            return sum;
        }

        public static Polynomial<Tin> operator +(Polynomial<Tin> polynomial, double n)
        {
            Polynomial<Tin> sum = new Polynomial<Tin>(polynomial);
            sum.Coefficients[0] += n;
            return sum;
        }

        public static Polynomial<Tin> operator +(double n, Polynomial<Tin> polynomial)
        {
            return polynomial + n;
        }

        #endregion

        #region Subtraction

        /// <summary>
        /// Negation flips the sign of each coefficient of a copy.
        /// </summary>
        public static Polynomial<Tin> operator -(Polynomial<Tin> polynomial)
        {
            Polynomial<Tin> q = new Polynomial<Tin>(polynomial);
            for (int i = 0; i < q.Coefficients.Count; i++)
                q.Coefficients[i] = -q.Coefficients[i];
            return q;
        }

        
        public static Polynomial<Tin> operator -(Polynomial<Tin> polynomial1, Polynomial<Tin> polynomial2)
        {
            Polynomial<Tin> diff = new Polynomial<Tin>(polynomial1);

            if (diff.Order < polynomial2.Order)
                diff.Order = polynomial2.Order;

            for (int i = 0; i <= Math.Min(diff.Order, polynomial2.Order); i++)
                diff.Coefficients[i] -= polynomial2.Coefficients[i];

            diff.Normalize();

            return diff;
        }

        public static Polynomial<Tin> operator -(Polynomial<Tin> polynomial, double n)
        {
            return polynomial + (-n);
        }

        /// <summary>
        /// n − p is built as (−p) + n.
        /// </summary>
        public static Polynomial<Tin> operator -(double n, Polynomial<Tin> polynomial)
        {
            return  -polynomial + n;
        }

        #endregion

        #region Multiplication

        public static Polynomial<Tin> operator *(Polynomial<Tin> polynomial1, Polynomial<Tin> polynomial2)
        {
            // Coefficient i of the first and coefficient j of the second add into slot i + j.
            // Example: (1 + x)(1 − x) gives 1, 0, −1, that is 1 − x².
            double[] productCoefficients = new double[1 + polynomial1.Order + polynomial2.Order];
            for (int i = 0; i <= polynomial1.Order; i++)
                for (int j = 0; j <= polynomial2.Order; j++)
                    productCoefficients[i + j] += polynomial1.Coefficients[i] * polynomial2.Coefficients[j];
            return new Polynomial<Tin>(productCoefficients);
        }

        public static Polynomial<Tin> operator *(double n, Polynomial<Tin> polynomial)
        {
            return polynomial*n;
        }

        public static Polynomial<Tin> operator *(Polynomial<Tin> polynomial, double n)
        {
            Polynomial<Tin> product = new Polynomial<Tin>(polynomial);
            for (int i = 0; i < product.Coefficients.Count; i++)
                product.Coefficients[i] *= n;
            return product;
        }

        #endregion

        #region Division

        
        public static Polynomial<Tin> operator /(Polynomial<Tin> polynomial, double n)
        {
            Polynomial<Tin> div = new Polynomial<Tin>(polynomial);
            for (int i = 0; i < div.Coefficients.Count; i++) 
                div.Coefficients[i] /= n;
            return div;
        }

        #endregion

        public static Polynomial<Tin> Pow(Polynomial<Tin> polynomial, int power)
        {
            if (power == 0)
                return 1;

            int iPower = Math.Abs(power);
            Polynomial<Tin> temp = new Polynomial<Tin>(polynomial);

            // Multiplies the original in repeatedly: power 3 gives p·p·p.
            for (int i = 2; i <= iPower; i++)
                temp *= polynomial;

            if (power < 0)
                return (Rational<Tin>)1.0 / temp;

            return temp;
        }
    }
}

/*
 * Represents a ratio of two polynomials in one input: the numerator lives in the inherited
 * Coefficients and the denominator in a separate polynomial. Each constructor ends with Normalize,
 * which divides a constant-over-constant pair by a common divisor and cancels a power of x from a
 * single-term denominator. All operators build their results through those constructors, so their
 * results are normalized too. Operators combine rationals, polynomials and doubles by the usual
 * fraction rules, and Value divides the two evaluated polynomials.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.Functions
{
    [Serializable]
    public class Rational<Tin> : Polynomial<Tin> where Tin : IConvertible
    {
        /// <summary>
        /// Stays null after the parameterless constructor, which is why Normalize checks it.
        /// </summary>
        private Polynomial<Tin> _denominator;

        #region Constructors
        
        public Rational() { }
        
        public Rational(Polynomial<Tin> numerator)
            : base(numerator.Coefficients)
        {
            this.Denominator = new Polynomial<Tin>(1);
            Normalize();
        }
        
        /// <summary>
        /// The numerator's coefficients are copied, but the denominator object is kept as given and
        /// Normalize may change it in place, so the operators pass fresh products or clones.
        /// </summary>
        public Rational(Polynomial<Tin> numerator, Polynomial<Tin> denominator)
            : base(numerator.Coefficients)
        {
            this.Denominator = denominator;
            Normalize();
        }
        
        public Rational(Rational<Tin> rational)
            : base(rational.Coefficients)
        {
            this.Denominator = rational.Denominator.Clone();
            Normalize();
        }
        
        /// <summary>
        /// Both constants are divided by the common divisor that Fraction returns, unless that
        /// divisor is 1.
        /// </summary>
        public Rational(double numerator, double denominator) : base(numerator)
        {
            this.Denominator = new Polynomial<Tin>(denominator);
            Normalize();
        }

        #endregion

        #region Properties

        public Polynomial<Tin> Numerator
        {
            // Returns a copy, so changing it leaves this rational untouched; that is why Normalize
            // edits this.Coefficients directly.
            get { return new Polynomial<Tin>(this); }
        }

        public Polynomial<Tin> Denominator
        {
            get { return _denominator; }
            private set { _denominator = value; }
        }

        /// <summary>
        /// Gives direct access to the denominator's coefficient list, so edits made through it
        /// change this rational.
        /// </summary>
        public List<double> Coefficients2
        {
            get { return _denominator.Coefficients; }
            set { _denominator.Coefficients = value; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// A denominator that evaluates to zero gives an infinity or NaN from the division.
        /// </summary>
        public override double Value(double x)
        {
            double numerator = base.Value(x);
            double denominator = _denominator.Value(x);
            return numerator/denominator;
        }
        
        #endregion

        public override void Normalize()
        {
            base.Normalize();

            if (_denominator != null)
            {
                _denominator.Normalize();

                if ((this.Numerator.Coefficients.Count == 1) && (this.Denominator.Coefficients.Count == 1))
                {
                    double gcd = Fraction.GreatestCommonDivisor(this.Coefficients[0], this.Denominator.Coefficients[0]);
                    if (gcd != 1)
                    {
                        this.Coefficients[0] /= gcd;
                        this.Denominator.Coefficients[0] /= gcd;
                    }
                }
                else
                {
                    // Cancels x^m when the denominator is k·x^m, the numerator's first m
                    // coefficients are zero, and the numerator's order is at least m. Example:
                    // (2x² + 4x³)/(2x) has m = 1 and k = 2, giving coefficients 0, 1, 2 over 1,
                    // that is x + 2x². In any other case the rational is left unchanged.
                    if ((Numerator.Order >= Denominator.Order) && (Denominator.Order > -1))
                    {
                        for (int i = 0; i < Denominator.Order; i++)
                            if (Denominator.Coefficients[i] != 0) return;

                        for (int i = 0; i < Denominator.Order; i++)
                            if (Numerator.Coefficients[i] != 0) return;

                        for (int i = 0; i < Numerator.Coefficients.Count; i++)
                            this.Coefficients[i] /= Denominator.Coefficients[Denominator.Order];

                        Coefficients.RemoveRange(0, Denominator.Order);

                        this.Denominator = 1;
                    }
                }
            }
        }


        /// <summary>
        /// Makes a deep copy: the numerator coefficients are copied and the denominator is cloned.
        /// </summary>
        public Rational<Tin> Clone()
        {
            return new Rational<Tin>(this);
        }

        #region Operators
        #region Unary operators

        /// <summary>
        /// n becomes n over the constant 1.
        /// </summary>
        public static implicit operator Rational<Tin>(double n)
        {
            return new Rational<Tin>(new Polynomial<Tin>(n), new Polynomial<Tin>(1));
        }

        public static Rational<Tin> operator +(Rational<Tin> rational)
        {
            return new Rational<Tin>(rational);            
        }
        #endregion

        #region Addition
        
        public static Rational<Tin> operator +(Polynomial<Tin> polynomial, Rational<Tin> rational)
        {
            return rational + polynomial;
        }

        public static Rational<Tin> operator +(Rational<Tin> rational, Polynomial<Tin> polynomial)
        {
            // Brings p over the same denominator: (N + p·D)/D.
            return new Rational<Tin>(rational.Numerator + polynomial*rational.Denominator,
                                     rational.Denominator.Clone());
        }


        public static Rational<Tin> operator +(Rational<Tin> rational1, Rational<Tin> rational2)
        {

            // When Equals reports equal denominators, the numerators are added over a clone of the
            // shared denominator. Otherwise cross-multiplication gives (N1·D2 + N2·D1)/(D1·D2),
            // for example 1/x + 1/(x + 1) = (2x + 1)/(x² + x).
            if (rational1.Denominator.Equals(rational2.Denominator))
                return new Rational<Tin>(rational1.Numerator + rational2.Numerator,
                                         rational1.Denominator.Clone());

            Polynomial<Tin> numerator = rational1.Numerator*rational2.Denominator + 
                                        rational2.Numerator*rational1.Denominator;
            Polynomial<Tin> denominator = rational1.Denominator*rational2.Denominator;
            return new Rational<Tin>(numerator, denominator);
        }

        public static Rational<Tin> operator +(double n, Rational<Tin> rational)
        {
            return rational + n;
        }

        public static Rational<Tin> operator +(Rational<Tin> rational, double n)
        {
            return new Rational<Tin>(rational.Numerator + n*rational.Denominator, rational.Denominator.Clone());
        }

        #endregion

        #region Subtraction

        /// <summary>
        /// Only the numerator changes sign; the denominator is copied unchanged.
        /// </summary>
        public static Rational<Tin> operator -(Rational<Tin> rational)
        {
            Rational<Tin> q = new Rational<Tin>(rational);
            for (int i = 0; i < q.Coefficients.Count; i++)
                q.Coefficients[i] = -q.Coefficients[i];

            q.Normalize();
            return q;
        }
        
        public static Rational<Tin> operator -(Polynomial<Tin> polynomial, Rational<Tin> rational)
        {
            return -rational + polynomial;
        }

        public static Rational<Tin> operator -(Rational<Tin> rational, Polynomial<Tin> polynomial)
        {
            // r − p is built as (−p) + r, reusing the polynomial-plus-rational operator.
            return -polynomial + rational;
        }

        public static Rational<Tin> operator -(Rational<Tin> rational1, Rational<Tin> rational2)
        {

            if (rational1.Denominator.Equals(rational2.Denominator))
                return new Rational<Tin>(rational1.Numerator - rational2.Numerator,
                                         rational1.Denominator.Clone());


            Polynomial<Tin> numerator = rational1.Numerator*rational2.Denominator - rational2.Numerator*rational1.Denominator;
            Polynomial<Tin> denominator = rational1.Denominator*rational2.Denominator;
            return new Rational<Tin>(numerator, denominator);
        }

        public static Rational<Tin> operator -(double n, Rational<Tin> rational)
        {
            return -rational + n;
        }

        public static Rational<Tin> operator -(Rational<Tin> rational, double n)
        {
            // r − n is built as (−n) + r.
            return -n + rational;
        }

        #endregion

        #region Multiplication

        /// <summary>
        /// Numerators and denominators multiply separately, and no common factor is removed beyond
        /// what Normalize does.
        /// </summary>
        public static Rational<Tin> operator *(Rational<Tin> rational1, Rational<Tin> rational2)
        {
            Polynomial<Tin> numerator = rational1.Numerator*rational2.Numerator;
            Polynomial<Tin> denominator = rational1.Denominator*rational2.Denominator;
            return new Rational<Tin>(numerator, denominator);

        }

        public static Rational<Tin> operator *(Rational<Tin> rational, Polynomial<Tin> polynomial)
        {
            return new Rational<Tin>(rational.Numerator*polynomial, rational.Denominator.Clone());
        }

        public static Rational<Tin> operator *(Polynomial<Tin> polynomial, Rational<Tin> rational)
        {
            return rational*polynomial;
        }

        public static Rational<Tin> operator *(Rational<Tin> rational, double n)
        {
            return new Rational<Tin>(rational.Numerator*n, rational.Denominator.Clone());
        }

        public static Rational<Tin> operator *(double n, Rational<Tin> rational)
        {
            return rational*n;
        }

        #endregion

        #region Division

        /// <summary>
        /// Divides by multiplying with the reciprocal: (N1·D2)/(D1·N2). A divisor whose numerator
        /// is zero leaves a zero denominator.
        /// </summary>
        public static Rational<Tin> operator /(Rational<Tin> rational1, Rational<Tin> rational2)
        {
            Polynomial<Tin> numerator = rational1.Numerator * rational2.Denominator;
            Polynomial<Tin> denominator = rational1.Denominator * rational2.Numerator;
            return new Rational<Tin>(numerator, denominator);
        }

        
        public static Rational<Tin> operator /(Rational<Tin> rational,Polynomial<Tin> polynomial)
        {
            return new Rational<Tin>(rational.Numerator.Clone(), rational.Denominator*polynomial);
        }


        public static Rational<Tin> operator /(Polynomial<Tin> polynomial, Rational<Tin> rational)
        {
            return new Rational<Tin>(polynomial*rational.Denominator, rational.Numerator.Clone());
        }

        public static Rational<Tin> operator /(Rational<Tin> rational,double n)
        {
            return new Rational<Tin>(rational.Numerator.Clone(),rational.Denominator*n);
        }

        public static Rational<Tin> operator /(double n, Rational<Tin> rational)
        {
            // n/r swaps the parts of r, giving n·D/N; Pow uses this for negative powers.
            return new Rational<Tin>(n*rational.Denominator,rational.Numerator.Clone());
        }

        #endregion

        #endregion

        public static Rational<Tin> Pow(Rational<Tin> rational, int power)
        {
            if (power == 0)
                return 1;

            // Example: power −2 builds r·r and then returns 1/(r·r), while power 0 returns the
            // constant 1.
            int iPower = Math.Abs(power);
            Rational<Tin> product = new Rational<Tin>(rational);
            for (int i = 2; i <= iPower; i++)
                product *= rational;

            if (power < 0)
                return 1/product;

            return product;
        }

        public override string ToString()
        {
            // Strips the first four characters of each polynomial's text and puts "y = " back in
            // front. A denominator reading "1" falls back to the numerator's own text, and one
            // reading "0" gives "NaN". Any side containing x is bracketed so the slash covers the
            // whole expression.
            string numerator = base.ToString().Remove(0, 4);
            string denominator = _denominator.ToString().Remove(0, 4);

            if (denominator == "1") return Numerator.ToString();
            if (denominator == "0") return "NaN";

            if (numerator.Contains("x"))
                numerator = string.Format("({0})", numerator);

            if (denominator.Contains("x"))
                denominator = string.Format("({0})", denominator);

            return string.Format("y = {0}/{1}",numerator, denominator);
        }

        #region Integrate and differentials
        public Rational<Tin> GetDerivative()
        {
            // Applies the quotient rule (N′D − ND′)/D². Example: for 1/x this gives (x·0 −
            // 1·1)/x², that is −1/x².
            Polynomial<Tin> numerator = Denominator * Numerator.GetDerivative() - Numerator * Denominator.GetDerivative();
            Polynomial<Tin> denominator = Denominator * Denominator;

            return new Rational<Tin>(numerator, denominator);
        }

        public Rational<Tin> GetPrimitive()
        {
            throw new Exception("Not supported yet.");
        }
        #endregion
    }
}

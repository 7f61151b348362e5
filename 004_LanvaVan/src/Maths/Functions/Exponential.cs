/*
 * Models f(x) = a + b·e^(c·x), with the three coefficients held in the list as [a, b, c]. The
 * two-parameter class converts its result to Tout through ConvertTo. The one-parameter class fixes
 * the output to double and adds arithmetic operators. Every setter call on Coefficients goes
 * through CheckCoefficients, so the stored list always holds exactly three entries. Each operator
 * builds a new instance from a copy of the coefficient list and changes only that copy, so the
 * operand is left unchanged.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// Represents an exponential function
    /// </summary>
    [Serializable]
    public class Exponential<Tin, Tout> : Function<Tin, Tout>
        where Tin : IConvertible
        where Tout : IConvertible
    {
        /// <summary>
        /// At least three coefficients need to be specified:
        /// coefficients[0];   a
        /// coefficients[1];   b
        /// coefficients[2];   c
        /// Function: f(x) = a + b*e^(c*x)
        /// </summary>
        public Exponential(params double[] coefficients)
        {
            // A null array, or one with fewer than three values, is rejected before anything is
            // stored. Extra values pass this check and are cut off later by CheckCoefficients.
            if (coefficients == null || coefficients.Length 
                < 3)
            {
                throw new Exception("Number of coefficients must be at least 3.");
            }

            // Goes through the overridden setter, so { 1, 2, 3, 4 } is stored as [1, 2, 3].
            this.Coefficients = new List<double>(coefficients);
        }

        public override Tout Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        }

        /// <summary>
        /// Builds the result in place: x is scaled by c, exponentiated, scaled by b, then shifted
        /// by a. For a=1, b=2, c=0.5 and x=2: x becomes 1, e^1 ≈ 2.718, times 2 ≈ 5.437, plus 1 ≈
        /// 6.437.
        /// </summary>
        public virtual Tout Value(double x)
        {
            x *= this.Coefficients[2];
            double y = Math.Exp(x);
            y *= this.Coefficients[1];
            y += this.Coefficients[0];

            return ConvertTo(y);
        } //   Value

        public override List<double> Coefficients
        {
            get
            {
                return base.Coefficients;
            }
            set
            {
                // The list that is passed in is copied rather than stored, so later changes to the
                // caller's list do not affect this function.
                base.Coefficients = CheckCoefficients(value);
            }
        } //   Coefficients

        /// <summary>
        /// Checks the validity of the coefficients
        /// </summary>
        protected virtual List<double> CheckCoefficients(List<double> coefList)
        {
            // Works on a fresh copy and forces the length to three: [5] becomes [5, 0, 0] and [1,
            // 2, 3, 4] becomes [1, 2, 3].
            List<double> coefs = new List<double>(coefList);
            
            // remove/add coefficients as needed
            while (coefs.Count < 3)
            {
                coefs.Add(0);
            }

            while (coefs.Count > 3)
            {
                coefs.RemoveAt(coefs.Count - 1);
            }
            
            return coefs;
        } //   CheckCoefficients

        #region ToString Members

        /// <summary>
        /// Coverts the associated function to string, using the specified format
        /// </summary>
        public override string ToString(string format)
        {

            // An empty string stands for "cannot be printed". This happens when there are too few
            // coefficients or any coefficient is NaN.
            if (this.Coefficients == null 
                || this.Coefficients.Count < 3)
            {
                return string.Empty;
            }

            foreach (double c in this.Coefficients)
            {
                if (double.IsNaN(c))
                {
                    return string.Empty;
                }
            }
            
            // e^(c*x)
            string eExponent = "e^(" + this.Coefficients[2].ToString(format)+ "x)";
            // Simplifies common cases. c=1 prints e^x, c=-1 prints e^(-x), and c=0 drops the
            // exponential term because e^0 is 1.
            if (this.Coefficients[2] == 1)
            {
                eExponent = "e^x";
            }
            else if (this.Coefficients[2] == -1)
            {
                eExponent = "e^(-x)";
            }
            else if (this.Coefficients[2] == 0)
            {
                eExponent = string.Empty;
            }

            // b*
            string b = this.Coefficients[1].ToString(format);
            // A factor of 1 is hidden in front of e, but printed as "1" when no exponential term
            // follows it. b=0 prints "0" and removes the exponential term.
            if (this.Coefficients[1] == 1)
            {
                if (string.IsNullOrEmpty(eExponent))
                {
                    b = "1";
                }
                else
                {
                    b = string.Empty;
                }
            }
            else if (this.Coefficients[1] == 0)
            {
                b = "0";
                eExponent = string.Empty;
            }

            // a +
            string a = this.Coefficients[0].ToString(format) + " + ";
            // A zero constant is left out, so a=0, b=1, c=1 prints "y = e^x" and a=2, b=1, c=-1
            // prints "y = 2 + e^(-x)".
            if (this.Coefficients[0] == 0)
            {
                a = string.Empty;
            }

            return String.Format("y = {0}{1}{2}", a, b, eExponent);
        } //   ToString

        /// <summary>
        /// Coverts the associated function to string, using the specified number of significant Digits
        /// </summary>
        public override string ToString(int nrOfSignificantDigits)
        {
            if (this.Coefficients == null || this.Coefficients.Count < 3)
            {
                return string.Empty;
            }
            
            foreach (Double c in this.Coefficients)
            {
                if (Double.IsNaN(c))
                {
                    return string.Empty;
                }
            }
            // Only the printed numbers are rounded. The special-case tests below still compare the
            // unrounded coefficients, so a c that merely rounds to 1 is printed as e^(1x), not as
            // e^x.
            Double a = Round.RoundSignificant(this.Coefficients[0], nrOfSignificantDigits);
            Double b = Round.RoundSignificant(this.Coefficients[1], nrOfSignificantDigits);
            Double c1 = Round.RoundSignificant(this.Coefficients[2], nrOfSignificantDigits);

            // e^(c*x)
            string eExponent = "e^(" + c1 + "x)";
            if (this.Coefficients[2] == 1)
            {
                eExponent = "e^x";
            }
            else if (this.Coefficients[2] == -1)
            {
                eExponent = "e^(-x)";
            }
            else if (this.Coefficients[2] == 0)
            {
                eExponent = string.Empty;
            }

            // b*
            string bString = b.ToString();
            if (this.Coefficients[1] == 1)
            {
                if (string.IsNullOrEmpty(eExponent))
                {
                    bString = "1";
                }
                else
                {
                    bString= string.Empty;
                }
            }
            else if (this.Coefficients[1] == 0)
            {
                bString = "0";
                eExponent = string.Empty;
            }

            // a +
            string aString = a + " + ";
            if (this.Coefficients[0] == 0)
            {
                aString = string.Empty;
            }

            return String.Format("y = {0}{1}{2}", aString, bString, eExponent);
        } //   ToString
        #endregion

        /// <summary>
        /// Returns a deep copy of the function
        /// </summary>
        public virtual Exponential<Tin> Clone()
        {
            // Goes through the list constructor and then the array constructor, so the clone owns
            // a new coefficient list. The clone is always an Exponential<Tin> with double output,
            // whatever Tout is.
            return new Exponential<Tin>(this.Coefficients);
        } //   Clone

        /// <summary>
        /// By the derivative rule, a + b·e^(cx) becomes b·c·e^(cx). So a is set to 0 and b is
        /// multiplied by c, for example [1, 2, 3] becomes [0, 6, 3]. The exponent c is unchanged.
        /// </summary>
        public Exponential<Tin> GetDerivative()
        {
            Exponential<Tin> returnFunction = Clone(); 
            if (returnFunction.Coefficients == null
              || returnFunction.Coefficients.Count == 0)
            {
                return returnFunction;
            }
            returnFunction.Coefficients[0] = 0;
            returnFunction.Coefficients[1] *= returnFunction.Coefficients[2];
            return returnFunction;
        }
    } //   class Exponential

    /// <summary>
    /// Represents an exponential function in which Tin and Tout is double
    /// </summary>
    [Serializable]
    public class Exponential<Tin> : Exponential<Tin, double>
        where Tin : IConvertible

    {
        #region ctor

        /// <summary>
        /// At least three coefficients need to be specified:
        /// coefficients[0];   a
        /// coefficients[1];   b
        /// coefficients[2];   c
        /// Function: f(x) = a + b*e^(c*x)
        /// </summary>
        public Exponential(params double[] coefficients)
            : base(coefficients)
        {
        }

        public Exponential(List<double> coefficients)
            : base(coefficients.ToArray())
        {
        }

        public Exponential(Exponential<Tin> exponential)
            : base(exponential.Coefficients.ToArray())
        {
        }
        #endregion ctor

        #region Abstract Members

        public override double Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        } //   Value

        /// <summary>
        /// A NaN input is returned as it is, without evaluating the formula. Otherwise this
        /// computes the same a + b·e^(cx) as the base class, without converting the result.
        /// </summary>
        public override double Value(double x)
        {
            if (double.IsNaN(x))
            {
                return x;
            }
            if (this.Coefficients.Count < 1)
            {
                throw new InvalidOperationException("Exponential.Function not specified");
            }

            x *= this.Coefficients[2];
            return (Math.Exp(x) * this.Coefficients[1]) + this.Coefficients[0];
        } //   Value

        #endregion Abstract Members

        #region Arithematic Operators

        /// <summary>
        /// A plain number d becomes the constant function [d, 0, 0], since d + 0·e^0 equals d for
        /// every x.
        /// </summary>
        public static implicit operator Exponential<Tin>(double d)
        {
            return new Exponential<Tin>(d, 0, 0);
        }

        #region Unary Operators

        /// <summary>
        /// Plus operator, keepSign operator
        /// </summary>
        public static Exponential<Tin> operator +(Exponential<Tin> exponential)
        {
            return new Exponential<Tin>(exponential);
        }

        /// <summary>
        /// Plus operator, add operator
        /// </summary>
        public static Exponential<Tin> operator +(
                    Exponential<Tin> exponential, double n)
        {
            Exponential<Tin> translatedExponential = new Exponential<Tin>(exponential);
            // Adding a number shifts only the constant a. For example, [1, 2, 3] + 4 gives [5, 2,
            // 3].
            translatedExponential.Coefficients[0] += n;

            return translatedExponential;
        }

        /// <summary>
        /// Plus operator, add operator
        /// </summary>
        public static Exponential<Tin> operator +(double n, Exponential<Tin> exponential)
        {
            return exponential + n;
        }

        /// <summary>
        /// Minus operator, invert operator (sign)
        /// </summary>
        public static Exponential<Tin> operator -(Exponential<Tin> exponential)
        {
            // Negation flips the signs of a and b, because -(a + b·e^(cx)) = -a + (-b)·e^(cx). The
            // exponent c keeps its sign.
            Exponential<Tin> returnFunction = new Exponential<Tin>(exponential);
            returnFunction.Coefficients[0] = -returnFunction.Coefficients[0];
            returnFunction.Coefficients[1] = -returnFunction.Coefficients[1];
            return returnFunction;
        }

        /// <summary>
        /// Minus operator, subtract operator
        /// </summary>
        public static Exponential<Tin> operator -(Exponential<Tin> exponential,
                    double n)
        {
            return exponential + -n;
        }

        /// <summary>
        /// Minus operator, subtract operator
        /// </summary>
        public static Exponential<Tin> operator -(double n,
                    Exponential<Tin> exponential)
        {
            // n - f is built as n + (-f), so [1, 2, 3] subtracted from 10 gives [9, -2, 3].
            return n + -exponential;
        }
        #endregion UnaryOperators

        #region  BinaryOperator
        /// <summary>
        /// Times operator, multiplication Operator
        /// </summary>
        public static Exponential<Tin> operator *(Exponential<Tin> exponential,
                    double n)
        {
          Exponential<Tin> returnFunction = new Exponential<Tin>(exponential);
          // Scaling multiplies both a and b, because n·(a + b·e^(cx)) = n·a + n·b·e^(cx).
          returnFunction.Coefficients[0] *= n;
          returnFunction.Coefficients[1] *= n;
          return returnFunction;
        }

        /// <summary>
        /// Times operator, multiplication Operator
        /// </summary>
        public static Exponential<Tin> operator *(double n,
                  Exponential<Tin> exponential)
        {
            return exponential * n;
        }

        #endregion BinaryOperator

        #region CompareDivideOperator

        /// <summary>
        /// Divide operation, multiplication with invert
        /// </summary>
        public static Exponential<Tin> operator /(Exponential<Tin> exponential, double n)
        {
            Exponential<Tin> returnFunction = new Exponential<Tin>(exponential);
            // Dividing by n divides a and b. With n = 0, IEEE double division turns these into
            // ±Infinity, or NaN when the coefficient is 0.
            returnFunction.Coefficients[0] /= n;
            returnFunction.Coefficients[1] /= n;
            return returnFunction;
        }
        #endregion CompareDivideOperator

        #endregion Arithematic Operators

    } //   Class Exponential<Tin>
} //   LanvaVan.Maths.Functions

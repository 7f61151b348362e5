using System;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// Represents a function with a circle implementation
    /// </summary>
    /// <remarks>
    ///     Circle lower half
    ///     y = -sqrt(r² - (x-x0)²) + y0
    ///     where:
    ///     x0 is coefficients[1]
    ///     y0 is coefficients[2]
    ///     r is coefficients[0]
    ///
    ///     See http://mathworld.wolfram.com/Circle.html
    /// </remarks>
    [Serializable]
    public class CircleLowHalf<Tin, Tout> : CircleTopHalf<Tin, Tout>
        where Tin : IConvertible, IComparable
        where Tout : IConvertible, IComparable
    {
        /// <summary>
        /// Initializes a new CircleLowHalf
        /// </summary>
        public CircleLowHalf(params double[] coefficients)
            : base(coefficients)
        {
        }

        /// <summary>
        /// Copies the coefficient list into a new array, so the new circle never shares its list
        /// with the source and later edits to one leave the other unchanged.
        /// </summary>
        public CircleLowHalf(CircleLowHalf<Tin> circle)
            : base(circle.Coefficients.ToArray())
        {
        }

        #region Abstract Members

        /// <summary>
        /// See Base class
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override Tout Value(double x)
        {
            // NaN input is passed straight through the output conversion, so a missing x gives a
            // missing y instead of a computed value.
            if (double.IsNaN(x))
            {
                return ConvertTo(x);
            }
            // y = -sqrt(r² - (x-x0)²) + y0
            double value = Coefficients[0] * Coefficients[0] - (x - Coefficients[1]) * (x - Coefficients[1]);
            // A negative radicand means x lies more than r away from x0. For r = 2, x0 = 0 and x =
            // 3 this is 4 - 9 = -5, and the result is NaN instead of an exception from the square
            // root.
            if (value < 0)
            {
                return ConvertTo(double.NaN);
            }
            // The minus sign picks the lower half of the circle. For r = 5, x0 = 0, y0 = 1 and x =
            // 3 this gives -sqrt(25 - 9) + 1 = -3.
            double y = -Math.Sqrt(value) + Coefficients[2];

            return ConvertTo(y);
        } //   Value

        #region ToString Members

        /// <summary>
        /// Coverts the circle function to string,  using the specified format
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public override string ToString(string format)
        {
            // Coefficient 0 is printed as r, not r², so the text shows the radius followed by the
            // square symbol. For r = 2 and x0 = 1 the output starts "y = -√(2² - (x-1)²)".
            return String.Format("y = -{0}({1}{2} - (x-{3}){2}) + {4}",
              Symbols.SquareRoot,
              Coefficients[0].ToString(format),
              Symbols.Power2,
              Coefficients[1].ToString(format),
              Coefficients[2].ToString(format));
        } //   ToString

        /// <summary>
        /// Coverts the circle function to string, using the specified number of significant Digits
        /// </summary>
        /// <returns></returns>
        public override string ToString(Int32 nrOfSignificantDigits)
        {
            // Each coefficient is rounded only for display; the stored coefficients keep their
            // full precision.
            Double r = Round.RoundSignificant(Coefficients[0], nrOfSignificantDigits);
            Double x0 = Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits);
            Double y0 = Round.RoundSignificant(Coefficients[2], nrOfSignificantDigits);
            return String.Format("y = -{0}({1}{2} - (x-{3}){2}) + {4}",
              Symbols.SquareRoot,
              r,
              Symbols.Power2,
              x0,
              y0);
        } //  ToString

        #endregion

        #endregion
    }

    /// <summary>
    /// Represents a function with a circle implementation
    /// </summary>
    /// <remarks>
    ///     Circle lower half
    ///     y = -sqrt(r² - (x-x0)²) + y0
    ///     where:
    ///     x0 is coefficients[1]
    ///     y0 is coefficients[2]
    ///     r is coefficients[0]
    ///
    ///     See http://mathworld.wolfram.com/Circle.html
    /// </remarks>
    [Serializable]
    public class CircleLowHalf<Tin> : CircleLowHalf<Tin, double>
        where Tin : IConvertible, IComparable
    {
        /// <summary>
        /// Initializes a new CircleLowHalf
        /// </summary>
        public CircleLowHalf(params double[] coefficients)
            : base(coefficients)
        {
        }

        /// <summary>
        /// Clone ctor
        /// </summary>
        /// <param name="circle"></param>
        public CircleLowHalf(CircleLowHalf<Tin> circle)
            : base(circle.Coefficients.ToArray())
        {
        }

        /// <summary>
        /// CircleTopHalf -> CircleLowHalf, cast ctor
        /// </summary>
        /// <param name="circle"></param>
        public CircleLowHalf(CircleTopHalf<Tin> circle)
            : base(circle.Coefficients.ToArray())
        {
        }

        #region Abstract Members

        /// <summary>
        /// See Base class
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double Value(Tin x)
        {
            // Tin is widened to double so that every input type shares the one evaluation path
            // below.
            return Value(Convert.ToDouble(x));
        }

        /// <summary>
        /// See Base class
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double Value(double x)
        {
            if (double.IsNaN(x))
            {
                return x;
            }
            // y = -sqrt(r² - (x-x0)²) + y0
            x = x - Coefficients[1];
            // x now holds (x - x0)², reusing the parameter so no extra local is needed.
            x *= x;
            double value = Coefficients[0] * Coefficients[0] - x;
            // Outside the interval [x0 - r, x0 + r] the curve is undefined, and NaN is returned.
            if (value < 0)
            {
                return double.NaN;
            }
            double y = -Math.Sqrt(value) + Coefficients[2];

            return y;
        } //   Value

        #endregion

        #region Arithematic Operators

        /// <summary>
        /// Un-plus, keepSign operator
        /// </summary>
        public static CircleLowHalf<Tin> operator +(CircleLowHalf<Tin> circle)
        {
            return new CircleLowHalf<Tin>(circle);
        }

        /// <summary>
        /// Plus operator, add operator
        /// </summary>
        public static CircleLowHalf<Tin> operator +(
                    CircleLowHalf<Tin> circle, double n)
        {
            // The copy constructor gives a fresh list, so shifting the copy never moves the
            // operand.
            CircleLowHalf<Tin> translatedCircle = new CircleLowHalf<Tin>(circle);
            // Adding n to y0 shifts the whole curve up by n and leaves the centre's x and the
            // radius unchanged.
            translatedCircle.Coefficients[2] += n;
            return translatedCircle;
        }

        /// <summary>
        /// Plus operator, add operator
        /// </summary>
        public static CircleLowHalf<Tin> operator +(double n,
                    CircleLowHalf<Tin> circle)
        {
            return circle + n;
        }

        /// <summary>
        /// Unary Minus operator, invert operator (sign)
        /// </summary>
        public static CircleTopHalf<Tin> operator -(CircleLowHalf<Tin> circle)
        {
            // Negating a lower half gives an upper half. The centre's y changes sign, and x0 and r
            // stay the same.
            CircleTopHalf<Tin> result = new CircleTopHalf<Tin>(circle);
            result.Coefficients[2] = -result.Coefficients[2];
            return result;
        }

        /// <summary>
        /// Minus Operator
        /// </summary>
        public static CircleLowHalf<Tin> operator -(
                    CircleLowHalf<Tin> circle, double n)
        {
            // Written as -n + circle so that it reuses the shift operator instead of repeating the
            // copy-and-adjust steps.
            return -n + circle;
        }

        /// <summary>
        /// Minus Operator
        /// </summary>
        public static CircleTopHalf<Tin> operator -(double n,
                    CircleLowHalf<Tin> circle)
        {
            // n - circle equals (-circle) + n, so the result is an upper half whose centre y is n
            // - y0.
            return -circle + n;
        }
        #endregion
    }
}

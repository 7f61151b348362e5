using System;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// Represents a function with a circle implementation
    /// </summary>
    /// <remarks>
    ///     Circle top half
    ///     y = sqrt(r² - (x-x0)²) + y0
    ///     where:
    ///     x0 is coefficients[1]
    ///     y0 is coefficients[2]
    ///     r is coefficients[0]
    /// </remarks>
    [Serializable]
    public class CircleTopHalf<Tin, Tout> : Function<Tin, Tout>
        where Tin : IConvertible, IComparable
        where Tout : IConvertible, IComparable
    {
        /// <summary>
        /// Initializes a new CircleTopHalf with r, x0 and y0.
        /// </summary>
        public CircleTopHalf(params double[] coefficients)
        {
            Coefficients = new System.Collections.Generic.List<double>(coefficients);
        }

        public override Tout Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        }

        /// <summary>
        /// y = sqrt(r² - (x-x0)²) + y0; NaN outside [x0 - r, x0 + r] and for a NaN x.
        /// </summary>
        public virtual Tout Value(double x)
        {
            if (double.IsNaN(x))
            {
                return ConvertTo(x);
            }
            double value = Coefficients[0] * Coefficients[0] - (x - Coefficients[1]) * (x - Coefficients[1]);
            if (value < 0)
            {
                return ConvertTo(double.NaN);
            }
            return ConvertTo(Math.Sqrt(value) + Coefficients[2]);
        }

        public override string ToString(string format)
        {
            return String.Format("y = {0}({1}{2} - (x-{3}){2}) + {4}",
              Symbols.SquareRoot,
              Coefficients[0].ToString(format),
              Symbols.Power2,
              Coefficients[1].ToString(format),
              Coefficients[2].ToString(format));
        }

        public override string ToString(Int32 nrOfSignificantDigits)
        {
            return String.Format("y = {0}({1}{2} - (x-{3}){2}) + {4}",
              Symbols.SquareRoot,
              Round.RoundSignificant(Coefficients[0], nrOfSignificantDigits),
              Symbols.Power2,
              Round.RoundSignificant(Coefficients[1], nrOfSignificantDigits),
              Round.RoundSignificant(Coefficients[2], nrOfSignificantDigits));
        }
    }

    /// <summary>
    /// Circle top half y = sqrt(r² - (x-x0)²) + y0 with double output; coefficients r, x0, y0.
    /// </summary>
    [Serializable]
    public class CircleTopHalf<Tin> : CircleTopHalf<Tin, double>
        where Tin : IConvertible, IComparable
    {
        public CircleTopHalf(params double[] coefficients)
            : base(coefficients)
        {
        }

        /// <summary>
        /// Clone ctor
        /// </summary>
        public CircleTopHalf(CircleTopHalf<Tin> circle)
            : base(circle.Coefficients.ToArray())
        {
        }

        /// <summary>
        /// CircleLowHalf -> CircleTopHalf, cast ctor
        /// </summary>
        public CircleTopHalf(CircleLowHalf<Tin> circle)
            : base(circle.Coefficients.ToArray())
        {
        }

        public override double Value(Tin x)
        {
            return Value(Convert.ToDouble(x));
        }

        public override double Value(double x)
        {
            if (double.IsNaN(x))
            {
                return x;
            }
            double value = Coefficients[0] * Coefficients[0] - (x - Coefficients[1]) * (x - Coefficients[1]);
            if (value < 0)
            {
                return double.NaN;
            }
            return Math.Sqrt(value) + Coefficients[2];
        }

        public static CircleTopHalf<Tin> operator +(CircleTopHalf<Tin> circle)
        {
            return new CircleTopHalf<Tin>(circle);
        }

        /// <summary>
        /// Shifts the circle up by n.
        /// </summary>
        public static CircleTopHalf<Tin> operator +(CircleTopHalf<Tin> circle, double n)
        {
            CircleTopHalf<Tin> translatedCircle = new CircleTopHalf<Tin>(circle);
            translatedCircle.Coefficients[2] += n;
            return translatedCircle;
        }

        public static CircleTopHalf<Tin> operator +(double n, CircleTopHalf<Tin> circle)
        {
            return circle + n;
        }

        /// <summary>
        /// Mirrors the circle in the x axis, which makes it a lower half.
        /// </summary>
        public static CircleLowHalf<Tin> operator -(CircleTopHalf<Tin> circle)
        {
            CircleLowHalf<Tin> result = new CircleLowHalf<Tin>(circle);
            result.Coefficients[2] = -result.Coefficients[2];
            return result;
        }

        public static CircleTopHalf<Tin> operator -(CircleTopHalf<Tin> circle, double n)
        {
            return -n + circle;
        }

        public static CircleLowHalf<Tin> operator -(double n, CircleTopHalf<Tin> circle)
        {
            return -circle + n;
        }
    }
}

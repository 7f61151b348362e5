/*
 * Evaluates one Chebyshev polynomial of the first kind of a set degree, reading either the x or
 * the y argument as UseX selects (x by default), by the three-term recurrence rather than the
 * cosine form.
 */
using System;

namespace LanvaVan.Maths.Fit3D.Chebyshev
{
    public class ChebyshevPolynomial
    {
        public ChebyshevPolynomial(int degree)
        {
            Degree = degree;
            UseX = true;
        }

        public ChebyshevPolynomial(int degree, bool useX)
        {
            Degree = degree;
            UseX = useX;
        }

        public Boolean UseX { get; set; }

        public int Degree { get; set; }

        public double Value(double x, double y)
        {
            double xx = UseX ? x : y;
            return CalculateRecursive(Degree, xx);
        }

        private double CalculateScaled(double input)
        {
            return Math.Cos(Degree*Math.Acos(input));
        }

        // Avoid Cos, based on recurrence Cn(x) = 2*x*Cn-1(x)-Cn-2(x)
        // with initial values C0(x) = 1 and C1(x) = x
        private double CalculateRecursive(int n, double input)
        {
            if (n == 0)
                return 1;
            if (n == 1)
                return input;

            // Example: degree 2 at 0.5 gives 2·0.5·0.5 − 1 = −0.5. Each call makes two
            // lower-degree calls, so the work grows quickly with degree.
            return 2 * input * CalculateRecursive(n - 1, input) - CalculateRecursive(n - 2, input);
        }
    }
}

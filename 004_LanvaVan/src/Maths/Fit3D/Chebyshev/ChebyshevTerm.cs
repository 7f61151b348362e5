/*
 * Represents one product term of a series: a coefficient variable times the product of its
 * Chebyshev polynomials, each evaluated at x or y. Value includes the coefficient, while
 * Derivative leaves it out, which gives the partial derivative of Value with respect to that
 * coefficient.
 */
using System.Collections.Generic;




namespace LanvaVan.Maths.Fit3D.Chebyshev
{
    public class ChebyshevTerm
    {
        public ChebyshevTerm() 
        {
            Polynomials = new List<ChebyshevPolynomial>();
        }

        public ChebyshevTerm(string variableName, params ChebyshevPolynomial[] polynomials)
        {
            Variable = new ChebyshevVariable(variableName);
            Polynomials = new List<ChebyshevPolynomial>();
            foreach (ChebyshevPolynomial poly in polynomials)
                Polynomials.Add(poly);
        }

        public List<ChebyshevPolynomial> Polynomials { get; set; } 
        public ChebyshevVariable Variable { get; set; }

        public double Derivative(double x, double y)
        {
            // With no polynomials the product stays 1, so a constant term's derivative is 1.
            double result = 1f;

            foreach (ChebyshevPolynomial polynomial in Polynomials)
                result *= polynomial.Value(x, y);

            return result;
        }

        public double Value(double x, double y)
        {
            double result = Variable.Value;
            foreach (ChebyshevPolynomial polynomial in Polynomials)
                result *= polynomial.Value(x, y);

            return result;
        }
    }
}

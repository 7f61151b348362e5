/*
 * Sums product terms of Chebyshev polynomials, each weighted by an adjustable coefficient, as a
 * function of x and y for the 3D fitter. The series is parsed from text such as "aT0(x)T2(y)+b".
 * It can take the natural log of x and/or y and, when Scaled is set, maps each input onto [-1, 1]
 * using the mean and range of its bounds. InitializeData sets those bounds from the data, so it
 * must run before Value or Derivative if scaling is on. ParameterValues, ApplyDelta and Derivative
 * all index the coefficients in Terms order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanvaVan.Maths.Fit3D.Chebyshev
{

    /// <summary>
    /// Final result of fitting is a Chebyshev-series consisting of:
    /// * Sum of terms
    /// * Each term consists of:
    ///   * Variable
    ///   * Series of Chebyshev-polynomials (in x and/or y variable)
    /// </summary>
    public class ChebyshevSeries : IFittingFunction3D
    {
        /// <summary>
        /// Midpoints and widths of the x and y bounds. UpdateScalingFactors keeps them in step with
        /// the min and max, and they are used only for scaling. The defaults describe [-1, 1], so
        /// scaling leaves inputs unchanged until bounds are set.
        /// </summary>
        private double _xMean = 0;
        private double _yMean = 0;

        private double _xMin = -1;
        private double _xMax = 1;
        private double _xRange = 2;

        private double _yMin = -1;
        private double _yMax = 1;
        private double _yRange = 2;

        public List<ChebyshevTerm> Terms { get; }

        public ChebyshevSeries() 
        {
            Terms = new List<ChebyshevTerm>();
        }
           
        public ChebyshevSeries(string fromText)
        {
            Terms = new List<ChebyshevTerm>();
            Parse(fromText);
        }

        public Boolean LnY { get; set; }
        public Boolean LnX { get; set; }
        public Boolean Scaled { get; set; }

        /// <summary>
        /// Holds one value per term, in Terms order; the setter rejects an array of any other
        /// length.
        /// </summary>
        public double[] ParameterValues
        {
            get
            {
                double[] values = new double[Terms.Count];
                for (int i = 0; i < Terms.Count; i++)
                    values[i] = Terms[i].Variable.Value;
                return values;
            }
            set
            {
                if (value.Length != Terms.Count)
                    throw new ArgumentException("Invalid number of parameter values.");

                for (int i = 0; i < Terms.Count; i++)
                    Terms[i].Variable.Value = value[i];
            }
        }

        public double XMin
        {
            get { return _xMin; }
            // Each bound setter recomputes mean and range at once, so the bounds can be set in any
            // order.
            set { _xMin = value; UpdateScalingFactors(); }
        }

        public double XMax
        {
            get { return _xMax; }
            set { _xMax = value; UpdateScalingFactors(); }
        }
        public double YMin
        {
            get { return _yMin; }
            set { _yMin = value; UpdateScalingFactors(); }
        }

        public double YMax
        {
            get { return _yMax; }
            set { _yMax = value; UpdateScalingFactors(); }
        }



        /// <summary>
        ///  Load from string
        ///  Variable:                         (a, b, c, ...)
        ///  Chebyshev polynomial:             (T0(x), T1(x), T2(y), ...)
        ///  Single term:                      a(T0(x)T2(y)T3(x))
        ///  Chebyshev series:                 a(T0(x)T2(y)T3(x))+b(T0(x))+c(T3(x))
        /// </summary>
        private void Parse(string text)
        {
            // The text must be one or more lowercase names, each followed by zero or more
            // T<degree>(x|y) factors, joined by '+' with no spaces. Splitting on '+' below depends
            // on this check having passed.
            Regex re = new Regex("^[a-z]+(T[0-9]+\\((x|y)\\))*(\\+[a-z]+(T[0-9]+\\((x|y)\\))*)*$");
            if (!re.IsMatch(text))
                throw new ArgumentException("Not a valid Chebyshev-series.");

            Terms.Clear();
            string[] strTerms = text.Split(new char[] { '+' });

            foreach (string strTerm in strTerms)
            {
                ChebyshevTerm newTerm = new ChebyshevTerm();

                if (strTerm.IndexOf('T') < 0)
                    newTerm.Variable = new ChebyshevVariable(strTerm);
                else
                {
                    int start = strTerm.IndexOf('T');
                    newTerm.Variable = new ChebyshevVariable(strTerm.Substring(0, start));

                    // The name has at least one letter, so the first 'T' is at index 1 or later;
                    // IndexOf returns -1 after the last factor, which ends the loop. Example
                    // "abT3(x)T1(y)": name "ab", then degree 3 in x, then degree 1 in y.
                    while (start > 0)
                    {
                        // The degree is the digits between 'T' and the next '(', and the variable
                        // is the single letter after that '('.
                        int idegree = int.Parse(strTerm.Substring(start + 1,
                            strTerm.IndexOf('(', start) - start - 1));
                        string c = strTerm.Substring(strTerm.IndexOf('(', start) + 1, 1);
                        newTerm.Polynomials.Add(new ChebyshevPolynomial(idegree, c == "x"));
                        start = strTerm.IndexOf('T', start + 1);
                    }
                }
                Terms.Add(newTerm);

            }
        }

        private void UpdateScalingFactors()
        {
            _xRange = _xMax - _xMin;
            _xMean = (_xMax + _xMin) / 2;
            _yRange = _yMax - _yMin;
            _yMean = (_yMax + _yMin) / 2;
        }

        #region Implementation of IFittingFunction3D

        public int NrOfFitParameters
        {
            get { return Terms.Count; }
        }

        public void InitializeData(XYZ[] data)
        {
            // Bounds are taken in log space when LnX or LnY is set, matching the transform Value
            // applies; an empty array fails on data[0].
            _xMin = _xMax = LnX ? Math.Log(data[0].X) : data[0].X;
            _yMin = _yMax = LnY ? Math.Log(data[0].Y) : data[0].Y;

            foreach (XYZ d in data)
            {
                double newX = LnX ? Math.Log(d.X) : d.X;
                double newY = LnY ? Math.Log(d.Y) : d.Y;

                if (newX < _xMin) _xMin = newX;
                if (newX > _xMax) _xMax = newX;
                if (newY < _yMin) _yMin = newY;
                if (newY > _yMax) _yMax = newY;
            }

            UpdateScalingFactors();
        }


        public double Derivative(int parameter, double x, double y)
        {
            // Only the upper bound is checked here; a negative index fails in the list access.
            if (parameter >= Terms.Count)
                throw new ArgumentException("Parameter with given index does not exist.");

            if (LnX)
                x = Math.Log(x);
            if (LnY)
                y = Math.Log(y);

            if (Scaled)
            {
                // Example: bounds 2 and 6 give mean 4 and range 4, so 6 maps to 1 and 2 maps to
                // -1. A zero range, as when all points share one x, divides by zero.
                x = (x - _xMean) / (_xRange / 2);
                y = (y - _yMean) / (_yRange / 2);
            }
            // The series is linear in each coefficient, so its partial derivative is that term's
            // polynomial product without the coefficient.
            return Terms[parameter].Derivative(x, y);

        }

        public virtual double Value(double x, double y)
        {
            if (LnX)
                x = Math.Log(x);
            if (LnY)
                y = Math.Log(y);

            if (Scaled)
            {
                x = (x - _xMean) / (_xRange / 2);
                y = (y - _yMean) / (_yRange / 2);
            }

            double value = 0;
            foreach (ChebyshevTerm term in Terms)
                value += term.Value(x, y);

            return value;
        }

        public void ApplyDelta(double[] delta)
        {
            if (Terms.Count != delta.Length)
                throw new ArgumentException("Wrong size delta");

            for (int i = 0; i < Terms.Count; i++)
                Terms[i].Variable.Value += delta[i];
        }
        #endregion
    }
}

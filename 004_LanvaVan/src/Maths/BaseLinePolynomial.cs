using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A base line which represents a polynomial function.
    /// </summary>
    [Serializable]
    public class BaseLinePolynomial : BaseLine 
    {
        private XYPosition[] _basepointList;
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLinePolynomial"/> class.
        /// </summary>
        public BaseLinePolynomial()
        {
            PlotFunction = new ResultFunction<double>(new Polynomial<double>(new[] { Double.NaN }));
        }


        public override void SetBasePoints(XYPosition[] basepointList)
        {
            // The full list is kept because the polynomial fits through every base point, not only
            // the two ends.
            _basepointList = basepointList;
            base.SetBasePoints(basepointList);
        }

        /// <summary>
        /// Finds the coefficients for this polynomial function.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            var polynomialOrder = 2;
            // The order is capped at one less than the number of points: 2 points give a straight
            // line, 1 point a constant.
            if (_basepointList.Length < polynomialOrder + 1)
            {
                polynomialOrder = _basepointList.Length - 1;
            }
            double difference;
            PlotFunction.Function = Regression.PolynomialRegression(_basepointList, polynomialOrder, out difference);
        }
    }
}

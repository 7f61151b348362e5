/*
 * Fits a polynomial of fixed order. SetAndValidateFittingData requires PolynomialOrder + 1 points,
 * DetermineFunction hands them to Regression.PolynomialRegression, and ValidArguments accepts
 * every x unchanged.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Maths.LinearAlgebra;

namespace LanvaVan.Maths.CurveFitting
{
    [Serializable]
    public class PolynomialKnownOrder : FunctionBase
    {
        private int _polynomialOrder;

        public PolynomialKnownOrder(int polynomialOrder)
        {
            PolynomialOrder = polynomialOrder;
        }

        public int PolynomialOrder
        {
            get { return _polynomialOrder; }
            set { _polynomialOrder = value; }
        }

        public override void DetermineFunction()
        {
            FittingSuccessful = false;
            double rsquared;
            try
            {
                // On SingularMatrixException the flag stays false and Function keeps whatever it
                // held before.
                Function = Regression.PolynomialRegression(_userData.ToArray(), PolynomialOrder, out rsquared);
            }
            catch (SingularMatrixException)
            {
                return;
            }
            FittingSuccessful = true;
        }

        public override bool SetAndValidateFittingData(List<XYPosition> userSelectedData)
        {
            FittingSuccessful = false;
            // A polynomial of order n has n + 1 coefficients, so order 2 needs at least three
            // points.
            if (userSelectedData.Count < (PolynomialOrder + 1))
            {
                return false;
            }
            _userData = userSelectedData;
            return true;
        }

        public override List<double> ValidArguments(List<double> xValues, bool includeNaN)
        {
            return xValues;
        }
    }
}

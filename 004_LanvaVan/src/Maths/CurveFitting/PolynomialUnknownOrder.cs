/*
 * Fits polynomials of orders 1 up to PolynomialMaxOrder through a single
 * Regression.PolynomialRegression call, whose result becomes Function. The point count is checked
 * both when storing data and again before fitting.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.CurveFitting
{
    [Serializable]
    public class PolynomialUnknownOrder : FunctionBase
    {
        private int _polynomialMaxOrder;

        public PolynomialUnknownOrder(int polynomialMaxOrder)
        {
            PolynomialMaxOrder = polynomialMaxOrder;
        }

        public int PolynomialMaxOrder
        {
            get { return _polynomialMaxOrder; }
            set { _polynomialMaxOrder = value; }
        }

        public override void DetermineFunction()
        {
            int minOrder = 1;
            int maxOrder = PolynomialMaxOrder;
            FittingSuccessful = false;

            var minRsquared = double.MaxValue;
            // The check is repeated here because the base UserData setter can replace the list
            // without SetAndValidateFittingData. For example, max order 3 with three points clears
            // Function and returns.
            if (_userData.Count < (maxOrder + 1))
            {
                Function = null;
                return;
            }
            try
            {
                // Which order is kept is decided inside the regression; the out value is not read
                // afterward.
                Function = Regression.PolynomialRegression(_userData.ToArray(), minOrder, maxOrder, out minRsquared);
            }
            catch (SingularMatrixException)
            {
                // A singular matrix also clears Function, so no earlier fit stays visible.
                Function = null;
                return;
            }
            FittingSuccessful = true;
        }

        public override bool SetAndValidateFittingData(List<XYPosition> userSelectedData)
        {
            FittingSuccessful = false;
            // The check uses the highest order, so data that would be enough for a lower order
            // alone is still refused.
            if (userSelectedData.Count < (PolynomialMaxOrder + 1))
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

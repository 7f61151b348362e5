/*
 * Fits a circle to user-selected points. SetAndValidateFittingData stores at least three points,
 * and DetermineFunction passes them to Regression.CircleRegression and copies its coefficients
 * into the radius and center fields. ValidArguments and ToString then read those fields. When
 * storing or fitting fails, the fields go back to NaN so that no earlier circle is still reported.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using System;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.CurveFitting
{
    [Serializable]
    public class Circle : FunctionBase
    {
        private double _centerX = double.NaN;
        private double _centerY = double.NaN;
        private double _radius = double.NaN;

        public double CenterX
        {
            get { return _centerX; }
        }

        public double CenterY
        {
            get { return _centerY; }
        }

        public double Radius
        {
            get { return _radius; }
        }

        /// <summary>
        /// Keeps only x values strictly inside the circle's horizontal extent. With center x 5 and
        /// radius 2, only x in (3, 7) pass, so 3 and 7 themselves are rejected. With includeNaN
        /// each rejected value becomes NaN, which keeps the output aligned index by index with
        /// xValues. Before a successful fit every comparison with NaN is false, so nothing passes.
        /// </summary>
        public override List<double> ValidArguments(List<double> xValues, bool includeNaN)
        {
            var minValue = _centerX - _radius;
            var maxValue = _centerX + _radius;
            var tmpList = new List<double>();
            foreach (var d in xValues)
            {
                if (d < maxValue && d > minValue)
                {
                    tmpList.Add(d);
                }
                else if (includeNaN)
                {
                    tmpList.Add(double.NaN);
                }
            }
            return tmpList;
        }

        public override void DetermineFunction()
        {
            FittingSuccessful = false;
            Function = Regression.CircleRegression(_userData);
            if (Function == null)
            {
                _centerX = _centerY = _radius = double.NaN;
                return;
            }
            // The regression returns its coefficients in the order radius, center x, center y.
            _radius = Function.Coefficients[0];
            _centerX = Function.Coefficients[1];
            _centerY = Function.Coefficients[2];
            FittingSuccessful = true;
        }

        public override bool SetAndValidateFittingData(List<XYPosition> userSelectedData)
        {
            FittingSuccessful = false;
            if (userSelectedData.Count < 3)
            {
                _centerX = _centerY = _radius = double.NaN;
                Function = null;
                return false;
            }
            // The caller's list itself is kept, not a copy.
            _userData = userSelectedData;
            return true;
        }

        public override string ToString()
        {
            if (!FittingSuccessful)
            {
                return string.Empty;
            }
            // The same symbol argument {2} follows both brackets and the radius.
            return string.Format("({0} - {1}){2} + ({3} - {4}){2} = {5}{2}", "x", _centerX, Symbols.Power2, "y", _centerY, _radius);
        }
    }
}

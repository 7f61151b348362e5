using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.CurveFitting
{
    /// <summary>
    /// Exponential fit, optionally with an additive offset. Every x value counts as a valid
    /// argument.
    /// </summary>
    [Serializable]
    public class Exponential : FunctionBase
    {
        private bool _useOffset = true;

        public override List<double> ValidArguments(List<double> xValues, bool includeNaN)
        {
            return xValues;
        }

        public override void DetermineFunction()
        {
            FittingSuccessful = false;
            var minY = double.MaxValue;
            var maxY = double.MinValue;
            foreach (var point in _userData)
            {
                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
            }
            var pointsToUseOffset = new List<XYPosition>();
            var offset = 0d;
            // When the data spans both signs, every value is shifted up by -minY so the fit sees
            // values of one sign only. The offset is added back to the resulting function.
            if (minY < 0 && maxY > 0 && UseOffset)
            {
                //If the raw data has values of both signs it might be a good idea to let the resulting activities get automatically negative
                //rather than going up asypmtotically towards the zero level. Therefore move the data down until we have all y values <= 0
                offset = minY;
                foreach (var point in _userData)
                {
                    pointsToUseOffset.Add(new XYPosition(-1, point.X, point.Y - offset));
                }
            }
            else
            {
                //If the raw data has only one sign or the offset is not used (not recommended unless you want to do a log fitting)
                //we leave the data as it is
                pointsToUseOffset.AddRange(_userData);
            }

            Exponential<double> function;
            try
            {
                if (UseOffset)
                {
                    function = Regression.ExponentialRegression(pointsToUseOffset);
                }
                else
                {
                    function = Regression.ExponentialRegressionNoOffset(pointsToUseOffset);
                }
            }
            catch (SingularMatrixException)
            {
                FittingSuccessful = false;
                // On failure the function holds NaN coefficients and not null, so callers can
                // still evaluate it.
                Function = new Exponential<double>(new[] { double.NaN, double.NaN, double.NaN });
                return;
            }
            catch (ArithmeticException)
            {
                FittingSuccessful = false;
                Function = new Exponential<double>(new[] { double.NaN, double.NaN, double.NaN });
                return;
            }
            // A null result leaves the previous Function in place with FittingSuccessful false.
            if (function == null)
            {
                return;
            }
            FittingSuccessful = true;
            Function = function + offset;
        }

        public bool UseOffset
        {
            get { return _useOffset; }
            set { _useOffset = value; }
        }

        /// <summary>
        /// Copies the points into its own list. The offset model needs 3 points and the model
        /// without offset needs 2.
        /// </summary>
        public override bool SetAndValidateFittingData(List<XYPosition> userSelectedData)
        {
            FittingSuccessful = false;
            _userData.Clear();
            _userData.AddRange(userSelectedData);
            if (UseOffset)
            {
                return _userData.Count >= 3;
            }
            return _userData.Count >= 2;
        }
    }
}

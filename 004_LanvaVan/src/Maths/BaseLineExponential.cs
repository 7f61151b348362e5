using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A base line which represents a exponential function.
    /// </summary>
    [Serializable]
    public class BaseLineExponential : BaseLine 
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLineExponential"/> class.
        /// </summary>
        public BaseLineExponential()
        {
            PlotFunction = new ResultFunction<double>(new Exponential<double>(new[] { Double.NaN, Double.NaN, Double.NaN }));
        }

        /// <summary>
        /// Finds the coefficients for this exponential function.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            // Slopes at both base points are taken with a filter width of 9, so the exponential
            // meets the signal with matching gradients at each end.
            double grad1 = Differentiation.DifferentiateFiltered(Left.Index, functionY, functionX, 9);
            double grad2 = Differentiation.DifferentiateFiltered(Right.Index, functionY, functionX, 9);

            // The three coefficients from the regression replace the NaN placeholders set in the
            // constructor.
            PlotFunction.Function.Coefficients = new List<double>(Regression.ExponentialRegression(Left, Right, grad1, grad2));
        }
    }
}

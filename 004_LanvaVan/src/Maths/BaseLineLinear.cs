using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A base line which represents a line.
    /// </summary>
    [Serializable]
    public class BaseLineLinear : BaseLine
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLineLinear"/> class.
        /// </summary>
        public BaseLineLinear()
        {
            // The NaN coefficients mark the line as unfitted until FindCoefficients replaces the
            // function with a fit through the base points.
            PlotFunction = new ResultFunction<double>(new Polynomial<double>(new[] { Double.NaN, Double.NaN }));
        }

        /// <summary>
        /// Finds the coefficients for this line.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            // The line passes through the Left and Right base points only; the signal arrays and
            // the peak are not read here.
            PlotFunction.Function = Regression.LinearRegression(
                Left,
                Right);
        }

    }
}

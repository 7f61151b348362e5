using System;

using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Commands;

namespace LanvaVan.Maths.Commands.Functions
{
    /// <summary>
    /// Helper class to store a regression line
    /// </summary>
    [Serializable]
    public class RegressionLine
    {
        private ResultFunction<double> _plotFunction = null;
        private bool _isDrawn = false;
        /// <summary>
        /// Stays 0 until the regression sets it.
        /// </summary>
        private int _nrPoints = 0;	// nr of points used
        /// <summary>
        /// The statistics start as NaN so an unset value can be told apart from a computed zero.
        /// </summary>
        private double _chiSquare = Double.NaN;
        private double _sigmaIntercept = Double.NaN;
        private double _sigmaSlope = Double.NaN;
        private double _correlationCoefficient = Double.NaN;

        /// <summary>
        /// The regression result function.
        /// </summary>
        public ResultFunction<double> PlotFunction
        {
            get { return _plotFunction; }
            set { _plotFunction = value; }
        }

        /// <summary>
        /// Specifies whether or not the line is drawn on a graph.
        /// </summary>
        public bool IsDrawn
        {
            get { return _isDrawn; }
            set { _isDrawn = value; }
        }

        /// <summary>
        /// The number of points accepted by the regression.
        /// </summary>
        public int NumberOfPointsUsed
        {
            get { return _nrPoints; }
            set { _nrPoints = value; }
        }

		public double ChiSquare {
			get { return _chiSquare; }
			set { _chiSquare = value; }
		}

		public double SigmaIntercept {
			get { return _sigmaIntercept; }
			set { _sigmaIntercept = value; }
		}

		public double SigmaSlope {
			get { return _sigmaSlope; }
			set { _sigmaSlope = value; }
		}
	
		public double CorrelationCoefficient {
			get { return _correlationCoefficient; }
			set { _correlationCoefficient = value; }
		}
	
        /// <summary>
        /// Compares the coefficients, input start, input end and input count of this regression line to the given regression line
        /// and returns true or false
        /// </summary>
        /// <param name="regressionLine">The regression line to compare with.</param>
        /// <returns>Returns true if the comparison was successfull, false otherwise.</returns>
        public bool IsEqual(RegressionLine regressionLine)
        {
            // Two lines count as equal only when their coefficients, input range and input count
            // all match. Chi-square, sigmas, correlation and point count are not compared, so
            // lines that differ only in statistics are treated as duplicates.
            if (PlotFunction.Function.Coefficients != regressionLine.PlotFunction.Function.Coefficients)
                return false;
            if (PlotFunction.InputStart != regressionLine.PlotFunction.InputStart)
                return false;
            if (PlotFunction.InputEnd != regressionLine.PlotFunction.InputEnd)
                return false;
            if (PlotFunction.InputCount != regressionLine.PlotFunction.InputCount)
                return false;
            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// Base class of all baselines.
    /// </summary>
    [Serializable]
    public abstract class BaseLine
    {
        private ResultFunction<double> _plotFunction;
        
        /// <summary>
        /// Gets and sets how this baseline determines its top point towards the peak.
        /// </summary>
        protected TopRule _toprule = TopRule.TopBaseRelative;

        /// <summary>
        /// Middle base point.
        /// </summary>
        public XYPosition Middle = XYPosition.NaN;

        /// <summary>
        /// Left base point.
        /// </summary>
        public XYPosition Left = XYPosition.NaN;

        /// <summary>
        /// Right base point.
        /// </summary>
        public XYPosition Right = XYPosition.NaN;

        /// <summary>
        /// Is this a tangent base line?
        /// </summary>
        public bool Tangent;
 
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLine"/> class.
        /// </summary>
        protected BaseLine()
        {

        }

        /// <summary>
        /// Finds the coefficients, mean, left and right for this baseline.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public abstract void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak);

        /// <summary>
        /// Set the left, middle and right point of the baseline.
        /// </summary>
        /// <param name="basepointList"></param>
        public virtual void SetBasePoints(XYPosition[] basepointList)
        {
            // The first and last entries become the ends; any points between are ignored here, and
            // an empty array throws.
            Left = basepointList[0];
            Right = basepointList[basepointList.Length - 1];
        }

        public ResultFunction<double> PlotFunction
        {
            get { return _plotFunction; }
            set
            {
                _plotFunction = value;
            }
        }

        /// <summary>
        /// Determines how to find the index which belongs to the peak with respect to the Baseline.
        /// </summary>
        protected enum TopRule : short
        {
            /// <summary>
            /// Absolute signal rule.
            /// </summary>
            TopAbsolute=0,

            /// <summary>
            /// Baseline relative signal rule.
            /// </summary>
            TopBaseRelative=1,
        }

        /// <summary>
        /// Gets the point at which the signal level is greatest relative to the baseline.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        /// <returns></returns>
        public virtual XYPosition GetTopPoint(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            var result = XYPosition.NaN;
            
            // Without both base points no top can be found, so NaN is returned instead of indexing
            // the signal.
            if (XYPosition.IsNaN(Left) || XYPosition.IsNaN(Right))
            {
               return result;
            }

            else if (_toprule == TopRule.TopAbsolute)
            {
                int leftIndex = Left.Index;
                int rightIndex = Right.Index;
                int minIndex = Statistics.GetMinIndex(functionY, leftIndex, rightIndex, true);
                int maxIndex = Statistics.GetMaxIndex(functionY, leftIndex, rightIndex, true);
                // Of the raw minimum and maximum, the one nearer the midpoint of the base range is
                // taken as the top; on a tie the maximum wins.
                int mediumIndex = (leftIndex + rightIndex)/2;

                int topIndex;
                if (Math.Abs(mediumIndex - minIndex) < Math.Abs(mediumIndex - maxIndex))
                {
                    topIndex = minIndex;
                }
                else
                {
                    topIndex = maxIndex;
                }

                return new XYPosition(topIndex,
                                      functionX[topIndex],
                                      functionY[topIndex]);
            }
      
            else if (_toprule == TopRule.TopBaseRelative)
            {
                int leftIndex = Left.Index;
                int rightIndex = Right.Index;


                // A range reversed by more than one sample or an unset index yields NaN.
                if (leftIndex - 1 > rightIndex || leftIndex == -1 || rightIndex == -1)
                {
                    return result;
                }

                IList<double> distanceToBase = new double[rightIndex - leftIndex + 1];
                // The loop stops before rightIndex, so the last slot of distanceToBase stays 0.
                for (int j = leftIndex; j < rightIndex; j++)
                {
                    double baseLineY = PlotFunction.Value(functionX[j]);
                    distanceToBase[j - leftIndex] = functionY[j] - baseLineY;
                }

                int topIndex;
                if (peak.PeakType == Maths.Sign.NaN) // Sign not known...
                {
                    // With an unknown sign, the largest distance either side of the line is taken.
                    topIndex = leftIndex + Statistics.GetMaxAbsIndex(distanceToBase, 0, rightIndex - leftIndex, false);
                }

                else if ((peak.PeakType == Maths.Sign.Positive && !peak.ReversedScan) ||
                         (peak.PeakType == Maths.Sign.Negative && peak.ReversedScan))
                // standard peaks
                {
                    // Index found in distanceToBase is offset by leftIndex to map it back onto the
                    // signal arrays.
                    topIndex = leftIndex + Statistics.GetMaxIndex(distanceToBase, 0, rightIndex - leftIndex, false);
                }

                else // timeOfMin for negative peaks and timeOfMax for negative reversed peaks
                { 
                    topIndex = leftIndex + Statistics.GetMinIndex(distanceToBase, 0, rightIndex - leftIndex, false);
                }
                
                return new XYPosition(topIndex, functionX[topIndex], functionY[topIndex]);
                
            }
            // Reached only if _toprule holds a value outside the two defined rules.
            throw new ArgumentOutOfRangeException("Unknown rule to determine top");
        }
    }
}

using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A linear base line which represents a front (before the peak) position.
    /// </summary>
    [Serializable]
    public class BaseLineLinearFront : BaseLineLinear
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLineLinearFront"/> class.
        /// </summary>
        public BaseLineLinearFront()
            : base()
        {            
        }

        /// <summary>
        /// Finds the coefficients for this linear front baseline.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            // A first fit is needed so the tangent search can work from the current line; the
            // second fit uses the base points it may have moved.
            base.FindCoefficients(functionY, functionX, peak);

            if (Tangent)
            {
                PeakCalculator.GetTangentFrontRearBaseline(functionY, functionX, this);
            }

            base.FindCoefficients(functionY, functionX, peak);
        }

        /// <summary>
        /// Gets the point at which the signal level is greatest relative to the baseline.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="dummy"></param>
        /// <returns></returns>
        public override XYPosition GetTopPoint(IList<double> functionY, IList<double> functionX, Peak dummy)
        {
            XYPosition result = XYPosition.NaN;

            if (XYPosition.IsNaN(Left) || XYPosition.IsNaN(Right))
            {
                return result;
            }

            // The peak sign follows the slope of the line: rising from Left to Right counts as a
            // positive peak.
            var signPeak = Maths.GetSign(Right.Y - Left.Y);
            var autoPeakindices = PeakCalculator.GetAutoPeakIndices(functionY, functionX, 5, signPeak);
            // The first detected peak after the right base point is taken, as the front line lies
            // before the peak.
            foreach (var index in autoPeakindices)
            {
                if (index > Right.Index)
                {
                    result = new XYPosition(index, functionX[index], functionY[index]);
                    break;
                }
            }

            if (_toprule == TopRule.TopAbsolute)
            {
                return result;
            }
            else if (_toprule == TopRule.TopBaseRelative)
            {
                // The search runs from the right base point to the detected peak; if no peak
                // follows, result stays NaN and its index is used as it stands.
                int leftIndex = Right.Index;
                int rightIndex = result.Index;

                IList<double> distanceToBase = new double[Math.Abs(rightIndex - leftIndex) + 1];
                for (int j = leftIndex; j < rightIndex; j++)
                {
                    double baseLineY = PlotFunction.Value(functionX[j]);
                    distanceToBase[j - leftIndex] = functionY[j] - baseLineY;
                }
                int topIndex = leftIndex + Statistics.GetMaxAbsIndex(distanceToBase, 0, Math.Abs(rightIndex - leftIndex), false);
                // The computed index can fall outside the signal, in which case NaN is returned.
                if (topIndex < 0 || topIndex > (functionX.Count - 1))
                {
                    return XYPosition.NaN;
                }
                return new XYPosition(topIndex, functionX[topIndex], functionY[topIndex]);

            }
            throw new ArgumentOutOfRangeException("Unknown rule for top determination");
        }
   
    }
}

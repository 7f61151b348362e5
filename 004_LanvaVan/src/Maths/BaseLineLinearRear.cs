using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A linear base line which represents a rear (after the peak) position.
    /// </summary>
    [Serializable]
    public class BaseLineLinearRear : BaseLineLinear
    {


        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLineLinearRear"/> class.
        /// </summary>
        public BaseLineLinearRear()
            : base()
        {            
        }

        /// <summary>
        /// Finds the coefficients for this linear rear baseline.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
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
            // The sign comes from Left.Y minus Right.Y, the reverse of the front line, since the
            // peak lies before the line.
            var signPeak = Maths.GetSign(Left.Y - Right.Y);
            var autoPeakindices = PeakCalculator.GetAutoPeakIndices(functionY, functionX, 5, signPeak);
            // The last detected peak before the left base point is kept, as the rear line lies
            // after the peak.
            foreach (var index in autoPeakindices)
            {
                if (index >= Left.Index)
                {
                    break;
                }
                result = new XYPosition(index, functionX[index], functionY[index]);
            }

            if (_toprule == TopRule.TopAbsolute)
            {
                return result; ;
            }
            else if (_toprule == TopRule.TopBaseRelative)
            {
                // The span runs from the detected peak up to the left base point, clamped to the
                // signal range.
                int leftIndex = Math.Max(0, result.Index);
                int rightIndex = Math.Min(functionX.Count, Left.Index);

                IList<double> distanceToBase = new double[Math.Abs(rightIndex - leftIndex) + 1];
                for (int j = leftIndex; j < rightIndex; j++)
                {
                    double baseLineY = PlotFunction.Value(functionX[j]);
                    distanceToBase[j - leftIndex] = functionY[j] - baseLineY;
                }
                int topIndex = leftIndex + Statistics.GetMaxAbsIndex(distanceToBase, 0, Math.Abs(rightIndex - leftIndex), false);
                if(topIndex < 0 || topIndex > (functionX.Count - 1))
                {
                    return XYPosition.NaN;
                }
                return new XYPosition(topIndex, functionX[topIndex], functionY[topIndex]);

            }
            throw new ArgumentOutOfRangeException("Unknown rule for top determination");
        }
    }
}

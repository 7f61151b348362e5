using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A base line which represents a tangent line.
    /// </summary>
    [Serializable]
    public class BaseLineLinearTangent : BaseLineLinear
    {
        private bool _isTangentBaseLine = true;

        /// <summary>
        /// Gets or sets a value indicating whether this baseline is a tangent line adjacent to a peak.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this baseline is a tangent line adjacent to a peak; otherwise, <c>false</c>.
        /// </value>
        public bool IsTangentBaseLine
        {
            get { return _isTangentBaseLine;}
            set { _isTangentBaseLine = value;}
        }

        /// <summary>
        /// Finds the coefficients for this tangent line.
        /// </summary>
        /// <param name="functionY"></param>
        /// <param name="functionX"></param>
        /// <param name="peak"></param>
        public override void FindCoefficients(IList<double> functionY, IList<double> functionX, Peak peak)
        {
            base.FindCoefficients(functionY, functionX, peak);

            if (IsTangentBaseLine)
            {
                // The tangent search needs a top index, so a provisional top is taken from the
                // straight line through the current base points.
                peak.Top = peak.BaseLine.GetTopPoint(functionY, functionX, peak);

                int leftIndex, rightIndex;
                // On a reversed scan the peak sign is flipped before the tangent search, so a
                // negative reversed peak is searched like a positive one.
                Maths.Sign peakType = peak.PeakType;
                if(peak.ReversedScan) 
                    peakType = peakType == Maths.Sign.Positive ? Maths.Sign.Negative : Maths.Sign.Positive;
                
                PeakCalculator.GetTangentBaseline(functionY, functionX, peak.BaseLine, peak.Top.Index, peakType,
                                                    out leftIndex, out rightIndex);

                // The tangent search returns new base indices; Left and Right are rebuilt from the
                // signal at those indices, replacing the given base points.
                Left = new XYPosition(leftIndex, functionX[leftIndex], functionY[leftIndex]);
                Right = new XYPosition(rightIndex, functionX[rightIndex], functionY[rightIndex]); 

                // The line is fitted again through the tangent points, and the top is then
                // recomputed against this final line.
                base.FindCoefficients(functionY, functionX, peak);
                peak.Top = peak.BaseLine.GetTopPoint(functionY, functionX, peak);            
            }
        }
    }
}

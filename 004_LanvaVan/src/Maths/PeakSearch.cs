/*
 * Locates features of sampled curves: tangent baseline ends for a peak, and sign changes in a
 * series. The list-based TangentBaseline turns its inputs into arrays, gets lpDeriv from
 * Differentiation.Differentiate and passes everything to the array overload. That overload moves
 * one baseline end to the point whose slope best matches a line from the other end, then moves the
 * other end the same way from that new point. Crossover rejects any candidate line that cuts
 * through the data between its two points. FindZeroCrossings works on its own and returns indices
 * where a run of one sign turns into a run of another.
 */
namespace LanvaVan.Maths
{
    using LanvaVan.Maths.Functions;
    using LanvaVan.Utils;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Peak search and baseline routines.
    /// </summary>
    public static class PeakSearch
    {
        /// <summary>
        /// Relative tolerance for Crossover: a sample may sit on the wrong side of a line by up to
        /// 0.5% of its absolute value, e.g. 1.0 for y = 200.
        /// </summary>
        private const double CrosspointSearchEps = 0.005;

        #region methods

        public static void TangentBaseline(IList<double> lpYData, IList<double> lpXData,
                                            int iBegin, int iEnd, Maths.Sign iDirection,
                                            int iPeak, ref int iLeft, ref int iRight)
        {
            double[] lpxData;
            double[] lpyData;

            // A List is copied with ToArray, but a double[] is passed on as the caller's own
            // array; any other IList is converted element by element.
            if (lpXData is List<double>)
                lpxData = (lpXData as List<double>).ToArray();
            else if (lpXData is double[])
                lpxData = lpXData as double[];
            else
            {
                lpxData = new double[lpXData.Count];
                for (int i = 0; i < lpXData.Count; i++)
                    lpxData[i] = Convert.ToDouble(lpXData[i]);
            }

            if (lpYData is List<double>)
                lpyData = (lpYData as List<double>).ToArray();
            else if (lpYData is double[])
                lpyData = lpYData as double[];
            else
            {
                lpyData = new double[lpYData.Count];
                for (int i = 0; i < lpYData.Count; i++)
                    lpyData[i] = Convert.ToDouble(lpYData[i]);
            }

            // lpDeriv is indexed with the same indices as lpYData in the array overload.
            double[] lpDeriv = Differentiation.Differentiate(lpyData, lpxData, 1);

            TangentBaseline(lpyData, lpxData, lpDeriv, iBegin, iEnd, iDirection,
                iPeak, ref iLeft, ref iRight);
        }

        /// <summary>
        /// iLeft and iRight are the baseline ends around iPeak on entry and the new ends on return;
        /// iBegin and iEnd bound the second pass, and an end whose pass finds no valid candidate
        /// keeps its entry value.
        /// </summary>
        public static void TangentBaseline(double[] lpYData, double[] lpXData, double[] lpDeriv,
                                           int iBegin, int iEnd, Maths.Sign iDirection,
                                           int iPeak, ref int iLeft, ref int iRight)
        {
            if (iDirection != Maths.Sign.Positive && iDirection != Maths.Sign.Negative)
                throw new ArgumentOutOfRangeException("Must search for positive or negative peak");

            int i, iIndex, iSubStart, iStart, iStop, iNextIndex, iSubBegin, iSubEnd;
            bool bLeft;
            double dMaxError;

            // For a positive peak the higher end is the fixed anchor (iSubStart) and the lower end
            // moves first. Its range is cut where the data first reaches the anchor's height, e.g.
            // y[iLeft]=2 and y[iRight]=5 search from iLeft up to the first index with y at least
            // 5, or iPeak.
            if (iDirection == Maths.Sign.Positive)
            {
                if (lpYData[iLeft] < lpYData[iRight])
                {
                    iSubStart = iRight;
                    iStart = iLeft;
                    iIndex = iLeft;
                    bLeft = true;
                    iSubBegin = iSubStart;
                    iSubEnd = iEnd;
                    iNextIndex = iSubStart;
                    iStop = iStart;
                    while (iStop < iPeak && lpYData[iStop] < lpYData[iSubStart])
                        iStop++;
                }
                else
                {
                    iSubStart = iLeft;
                    iStop = iRight;
                    iIndex = iRight;
                    bLeft = false;
                    iSubBegin = iBegin;
                    iSubEnd = iSubStart;
                    iNextIndex = iSubStart;
                    iStart = iPeak;
                    while (iStop > iStart && lpYData[iStart] > lpYData[iSubStart])
                        iStart++;
                }
            }
            else
            {
                // For a negative peak the roles mirror: the lower end is the anchor and the higher
                // end moves first; on equal heights the right end is the anchor.
                if (lpYData[iLeft] < lpYData[iRight])
                {
                    iSubStart = iLeft;
                    iStop = iRight;
                    iIndex = iRight;
                    bLeft = false;
                    iSubBegin = iBegin;
                    iSubEnd = iSubStart;
                    iNextIndex = iSubStart;
                    iStart = iPeak;
                    while (iStop < iStart && lpYData[iStart] < lpYData[iSubStart] && iStart < iEnd)
                        iStart++;
                }
                else
                {
                    iSubStart = iRight;
                    iStart = iLeft;
                    iIndex = iLeft;
                    bLeft = true;
                    iSubBegin = iSubStart;
                    iSubEnd = iEnd;
                    iNextIndex = iSubStart;
                    iStop = iStart;
                    while (iStop < iPeak && lpYData[iStop] > lpYData[iSubStart] && iStop < iEnd)
                        iStop++;
                }
            }

            // Each candidate i gives a line through the anchor and sample i; it counts only if the
            // line's slope has the sign of lpDeriv[i] and the line does not cut the data, and the
            // slope closest to lpDeriv[i] wins.
            double dMinError = double.MaxValue;
            double dNewSlope;
            XYPosition pos1 = new XYPosition(0, lpXData[iSubStart], lpYData[iSubStart]);
            Polynomial<double> linear;
            for (i = iStart; i < iStop; i++)
            {
                XYPosition pos2 = new XYPosition(0, lpXData[i], lpYData[i]);

                linear = Regression.LinearRegression(pos1, pos2);
                // The two-point fit is read as intercept then slope; fewer than two coefficients
                // gives slope 0.
                if (linear.Coefficients.Count >= 2)
                    dNewSlope = linear.Coefficients[1];
                else
                    dNewSlope = 0.0;

                if (Maths.GetSign(dNewSlope) != Maths.GetSign(lpDeriv[i]))
                    continue;
                if (Crossover(lpYData, lpXData, iSubStart, i, linear, iDirection, CrosspointSearchEps))
                    continue;

                dMaxError = Math.Abs(dNewSlope - lpDeriv[i]);
                if (dMaxError < dMinError)
                {
                    dMinError = dMaxError;
                    iIndex = i;
                }
            }

            // bLeft records which end moved first, so the found index goes to that end now and the
            // other end is set after the second pass.
            if (bLeft)
                iLeft = iIndex;
            else
                iRight = iIndex;

            // The point just found becomes the anchor and the old anchor is the fallback result;
            // the range is the old anchor's side, from it to iEnd when the left end moved, else
            // from iBegin to it.
            iSubStart = iIndex;
            iIndex = iNextIndex;
            iStart = iSubBegin;
            iStop = iSubEnd;

            // One slope, from the new anchor to iStart, is compared with every candidate's
            // derivative; the per-candidate line serves only the crossover test. dMinError starts
            // at the match at iStart, so a candidate must match more closely than that.
            double dSlope = (lpYData[iSubStart] - lpYData[iStart]) / (lpXData[iSubStart] - lpXData[iStart]);
            dMinError = Math.Abs(dSlope - lpDeriv[iStart]);

            pos1 = new XYPosition(0, lpXData[iSubStart], lpYData[iSubStart]);
            for (i = iStart; i < iStop; i++)
            {
                XYPosition pos2 = new XYPosition(0, lpXData[i], lpYData[i]);

                linear = Regression.LinearRegression(pos1, pos2);

                if (Maths.GetSign(dSlope) != Maths.GetSign(lpDeriv[i]))
                    continue;
                if (Crossover(lpYData, lpXData, iSubStart, i, linear, iDirection, CrosspointSearchEps))
                    continue;

                dMaxError = Math.Abs(dSlope - lpDeriv[i]);
                if (dMaxError < dMinError)
                {
                    dMinError = dMaxError;
                    iIndex = i;
                }
            }

            if (bLeft)
                iRight = iIndex;
            else
                iLeft = iIndex;
        }

        /// <summary>
        /// True once a sample from the lower index up to, not including, the higher one lies beyond
        /// the line by more than the tolerance: below it for Positive, above it for Negative.
        /// Example: y = 100 gives 0.5, so a line value of 100.6 is a crossing for Positive. Other
        /// directions never return true.
        /// </summary>
        private static bool Crossover(double[] lpYData, double[] lpXData,
                                      int iBegin, int iEnd, Polynomial<double> linear, Maths.Sign iDirection,
                                      double crosspointSearchEps)
        {
            int i = 0;
            int iHigh;
            int iLow;

            iHigh = Math.Max(iBegin, iEnd);
            iLow = Math.Min(iBegin, iEnd);
            i = iLow;
            while (i < iHigh)
            {
                double yValue = lpYData[i];
                double xValue = lpXData[i];

                double estimatedYValue = linear.Value(xValue);

                double eps = Math.Abs(crosspointSearchEps * yValue);

                if (iDirection == Maths.Sign.Positive)
                {
                    if (yValue + eps < estimatedYValue)
                        return true;
                }
                else if (iDirection == Maths.Sign.Negative)
                {
                    if (yValue - eps > estimatedYValue)
                        return true;
                }
                ++i;
            }

            return false;
        }

        /// <summary>
        /// Returns indices where a run of iDirection's sign changes to a run of another non-zero
        /// sign, judged by three probe samples on each side of i.
        /// </summary>
        public static List<int> FindZeroCrossings(Double[] lpData, int iWindow, Maths.Sign iDirection)
        {
            List<int> lpZero = new List<int>();
            int[] lpIndex = new int[3];
            Maths.Sign iLeft1, iRight1;
            int iWindow2;
            int iStep;

            // The middle offset is iWindow/2 but at least 2, the outer adds half of it and the
            // inner subtracts half. Example: iWindow 8 gives 2, 4 and 6; iWindow 3 gives 1, 2 and
            // 3.
            lpIndex[1] = iWindow / 2;
            if (lpIndex[1] < 2)
                lpIndex[1] = 2;
            lpIndex[2] = lpIndex[1] + (lpIndex[1] / 2);
            lpIndex[0] = lpIndex[1] - (lpIndex[1] / 2);
            if (lpIndex[2] == lpIndex[1])
                lpIndex[2] += 1;
            if (lpIndex[0] == lpIndex[1])
                lpIndex[0] -= 1;
            iWindow2 = lpIndex[2];

            iStep = (lpIndex[2] > 2) ? 2 : 1;
            // i stays where i plus or minus the outer offset is inside lpData; a series shorter
            // than twice that offset yields an empty list.
            int iStart = iWindow2;
            int iEnd = lpData.Length - iWindow2;
            if (iStart > iEnd)
                return lpZero;

            // iIndex tracks lpZero.Count.
            int iIndex = 0;
            int i = iStart;
            while (i < iEnd)
            {
                iLeft1 = iRight1 = Maths.Sign.Zero;

                // A side takes a sign only if its three probes agree; otherwise it stays Zero, and
                // a Zero right side is rejected below.
                if (Maths.GetSign(lpData[i - lpIndex[2]]) == Maths.GetSign(lpData[i - lpIndex[1]]) &&
                    Maths.GetSign(lpData[i - lpIndex[1]]) == Maths.GetSign(lpData[i - lpIndex[0]]))
                    iLeft1 = Maths.GetSign(lpData[i - lpIndex[0]]);


                if (Maths.GetSign(lpData[i + lpIndex[2]]) == Maths.GetSign(lpData[i + lpIndex[1]]) &&
                    Maths.GetSign(lpData[i + lpIndex[1]]) == Maths.GetSign(lpData[i + lpIndex[0]]))
                    iRight1 = Maths.GetSign(lpData[i + lpIndex[0]]);

                if (iRight1 != Maths.Sign.Zero && iLeft1 == iDirection && iRight1 != iLeft1)
                {
                    // A crossing more than the outer offset past the last recorded one is new;
                    // nearer ones count as the same crossing.
                    if (iIndex == 0 || i - lpZero[iIndex - 1] > lpIndex[2])
                    {
                        // The recorded index is whichever of i-1, i, i+1 has the smallest
                        // magnitude. Example: 3, -1, -4 keep i; 0.5, -1, -0.2 give i+1.
                        int j = i;
                        double dMax1 = Math.Abs(lpData[i]);
                        double dMax4 = Math.Abs(lpData[i - 1]);
                        if (iStep > 1)
                        {
                            double dMax3 = Math.Abs(lpData[i + 1]);
                            if (dMax4 < dMax1) // preferred is a left hand side crossing
                            {
                                if (dMax3 < dMax4)
                                    ++j;
                                else
                                    --j;
                            }
                            else if (dMax3 < dMax1)
                                ++j;
                        }
                        else
                        { // choose the smaller of 2 values.
                            if (dMax1 > dMax4)
                                --j;
                        }

                        lpZero.Add(j);

                        ++iIndex;
                    }
                    else if (Math.Abs(lpData[lpZero[iIndex - 1]]) > Math.Abs(lpData[i]))
                    {
                        // A nearer repeat replaces the previous entry with i, unrefined, when its
                        // magnitude is smaller.
                        lpZero[iIndex - 1] = i;
                    }
                }

                i += iStep;
            }

            return lpZero;
        }

        #endregion methods
    }
}

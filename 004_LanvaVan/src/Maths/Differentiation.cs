/*
 * Computes numerical derivatives of sampled data with finite-difference stencils. The public
 * overloads accept non-generic IList, IList<double> or double[] input. They derive one step h from
 * the x endpoints, pick a stencil size, and build a central and a one-sided coefficient array.
 * They then wrap these in FilterCoefficients for OfflineConvolution, which evaluates either every
 * sample or a single position. DifferentiateFiltered instead uses a symmetric straight-line slope
 * window that is clipped to fit around the position. DifferentiateFast divides neighbouring
 * differences by the actual x gaps, after trimming trailing zero pairs and checking that x keeps
 * one direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths.Filters;

namespace LanvaVan.Maths
{
    /// <summary>
    /// This class calculates the 1st order and second-order derivative of a list of values
    /// The first order derivative is the differential and represents the slope of a tangent
    /// to the values at a certain position
    /// </summary>
    public sealed class Differentiation
    {
        
        #region DifferentiateFiltered
        /// <summary>
        /// Derivative at one position for non-generic lists. The step h is the x span divided by
        /// the number of intervals; for example, x from 0 to 2 over 5 samples gives h = 0.5, which
        /// matches the real spacing only when x is evenly spaced. The stencil size is fixed at 5
        /// here, whatever the list length.
        /// </summary>
        public static double Differentiate(int position, IList y, IList x, int order)
        {
            double deltaX = (Convert.ToDouble(x[x.Count - 1]) - Convert.ToDouble(x[0])) / (x.Count - 1);
            return Differentiate(y, order, 5, deltaX, position);
        }

        /// <summary>
        /// Same as the non-generic version but reads x directly as doubles; order must be 1 to 4 or
        /// the coefficient builders throw.
        /// </summary>
        public static double Differentiate(int position, IList<double> y, IList<double> x, int order)
        {
            double deltaX = (x[x.Count - 1] - x[0]) / (x.Count - 1);
            return Differentiate(y, order, 5, deltaX, position);
        }

        public static double DifferentiateFiltered(int position, IList y, IList x, int nrOfPoints)
        {
            double deltaX = (Convert.ToDouble(x[x.Count - 1]) - Convert.ToDouble(x[0])) / (x.Count - 1);
            return DifferentiateFiltered(y, nrOfPoints, deltaX, position);
        }

        public static double DifferentiateFiltered(int position, IList<double> y, IList<double> x, int nrOfPoints)
        {
            double deltaX = (x[x.Count - 1] - x[0]) / (x.Count - 1);
            return DifferentiateFiltered(y, nrOfPoints, deltaX, position);
        }
        #endregion

        #region Differentiate()
        /// <summary>
        /// Chooses the stencil size from the sample count: below 5 samples every output is NaN,
        /// with the input's length; 5 to 8 samples use 3 points; 9 or more use 5 points. For
        /// example, 7 samples give nrOfVals = 3.
        /// </summary>
        public static List<double> Differentiate(IList<double> y, IList<double> x, int order)
        {
            if (y.Count < 5)
            {
                List<double> res = new List<double>(y.Count);
                for (int i = 0; i < y.Count; i++)
                    res.Add(double.NaN);

                return res;
            }
            else
            {
                int nrOfVals = 5;
                if (y.Count < 9)
                    nrOfVals = 3;

                return Differentiate(y, x, order, nrOfVals);
            }
        }

        public static List<double> Differentiate(IList y, IList x, int order)
        {
            if (y.Count < 5)
            {
                List<double> res = new List<double>(y.Count);
                for (int i = 0; i < y.Count; i++)
                    res.Add(double.NaN);

                return res;
            }
            else
            {
                int nrOfVals = 5;
                if (y.Count < 9)
                    nrOfVals = 3;

                return Differentiate(y, x, order, nrOfVals);
            }
        }

        /// <summary>
        /// Whole-list derivative with an explicit stencil size; h comes from the x endpoints in the
        /// same way as the single-position overloads.
        /// </summary>
        public static List<double> Differentiate(IList<double> y, IList<double> x, int order, int nrOfPoints)
        {
            double deltaX = (x[x.Count - 1] - x[0]) / (x.Count - 1);
            return Differentiate(y, order, nrOfPoints, deltaX);
        }

        public static List<double> Differentiate(IList y, IList x, int order, int nrOfPoints)
        {
            double deltaX = (Convert.ToDouble(x[x.Count - 1]) - Convert.ToDouble(x[0])) / (x.Count - 1);
            return Differentiate(y, order, nrOfPoints, deltaX);
        }

        /// <summary>
        /// Passing h = 1 gives the derivative per sample index rather than per x unit.
        /// </summary>
        public static List<double> Differentiate(IList y, int order, int nrOfPoints)
        {
            return Differentiate(y, order, nrOfPoints, 1);
        }

        public static List<double> Differentiate(IList<double> y, int order, int nrOfPoints)
        {
            return Differentiate(y, order, nrOfPoints, 1);
        }


        /// <summary>
        /// Builds both stencils for the order: the central one for interior samples and the
        /// one-sided one for samples near the ends. OfflineConvolution then applies them to every
        /// sample. The flag from EdgeDerivativeCoefficients travels with the coefficients so the
        /// filter can treat the trailing edge.
        /// </summary>
        public static List<double> Differentiate(IList valList, int order, int nrOfPoints, double h)
        {
            // For order 1 and nrOfPoints 3, gx is [-1, 0, 1] / 2h; any other nrOfPoints for order
            // 1 gives the 5-point stencil.
            double[] gx = CentralDerivativeCoefficients(nrOfPoints, order, h);
            bool negateBackwardValue;
            // With order 2 and nrOfPoints 3 there is no 3-point edge case, so the 5-coefficient
            // edge stencil is returned alongside the 3-point central one.
            double[] negx = EdgeDerivativeCoefficients(nrOfPoints, order, h, out negateBackwardValue);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, negx, negateBackwardValue));

            return filter.ProcessSamples(valList);
        }

        public static List<double> Differentiate(IList<double> valList, int order, int nrOfPoints, double h)
        {
            double[] gx = CentralDerivativeCoefficients(nrOfPoints, order, h);
            bool negateBackwardValue;
            double[] negx = EdgeDerivativeCoefficients(nrOfPoints, order, h, out negateBackwardValue);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, negx, negateBackwardValue));

            return filter.ProcessSamples(valList);
        }

        public static double[] Differentiate(double[] y, double[] x, int order)
        {
            if (y.Length < 5)
            {
                double[] res = new double[y.Length];
                for (int i = 0; i < y.Length; i++)
                    res[i] = double.NaN;

                return res;
            }
            else
            {
                int nrOfVals = 5;
                if (y.Length < 9)
                    nrOfVals = 3;

                return Differentiate(y, x, order, nrOfVals);
            }
        }

        public static double[] Differentiate(double[] y, double[] x, int order, int nrOfPoints)
        {
            double deltaX = (x[x.Length - 1] - x[0]) / (x.Length - 1);
            return Differentiate(y, order, nrOfPoints, deltaX);
        }

        /// <summary>
        /// Declared as Array, but the value is the double[] from the four-argument overload,
        /// computed with h = 1.
        /// </summary>
        public static Array Differentiate(double[] y, int order, int nrOfPoints)
        {
            return Differentiate(y, order, nrOfPoints, 1);
        }

        public static double[] Differentiate(double[] valList, int order, int nrOfPoints, double h)
        {
            double[] gx = CentralDerivativeCoefficients(nrOfPoints, order, h);
            bool negateBackwardValue;
            double[] negx = EdgeDerivativeCoefficients(nrOfPoints, order, h, out negateBackwardValue);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, negx, negateBackwardValue));

            return filter.ProcessSamples(valList);
        }

        /// <summary>
        /// Same coefficient setup as the list overloads, but the filter evaluates only the sample
        /// at position, so a new filter is built on each call.
        /// </summary>
        public static double Differentiate(IList valList, int order, int nrOfPoints, double h, int position)
        {
            double[] gx = CentralDerivativeCoefficients(nrOfPoints, order, h);
            bool negateBackwardValue;
            double[] negx = EdgeDerivativeCoefficients(nrOfPoints, order, h, out negateBackwardValue);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, negx, negateBackwardValue));

            return filter.ProcessSample(valList, position);
        }

        public static double Differentiate(IList<double> valList, int order, int nrOfPoints, double h, int position)
        {
            double[] gx = CentralDerivativeCoefficients(nrOfPoints, order, h);
            bool negateBackwardValue;
            double[] negx = EdgeDerivativeCoefficients(nrOfPoints, order, h, out negateBackwardValue);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, negx, negateBackwardValue));

            return filter.ProcessSample(valList, position);
        }
        #endregion

        #region DifferentiateFiltered
        /// <summary>
        /// Narrows the window so it fits on both sides of position: it cannot exceed twice the
        /// samples to the left or twice those to the right. Example: 10 samples, position 2 and
        /// nrOfPoints 9 give min(9, 4, 14) = 4, which selects the 5-coefficient stencil covering
        /// indices 0 to 4.
        /// </summary>
        public static double DifferentiateFiltered(IList valList, int nrOfPoints, double h, int position)
        {
            if (nrOfPoints > position * 2)
                nrOfPoints = position * 2;
            if (nrOfPoints > (valList.Count - 1 - position) * 2)
                nrOfPoints = (valList.Count - 1 - position) * 2;

            // At the first or last sample one of the caps is 0, and next to an end it is 2, the
            // two-point difference. A value below 2 means no window fits, so NaN is returned.
            if (nrOfPoints < 2)
                return double.NaN;

            double[] gx = FilteredDerivativeCoefficients(nrOfPoints, h);

            // No edge stencil is supplied (null, flag false) because the window has already been
            // clipped to lie inside the list.
            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, null, false));

            return filter.ProcessSample(valList, position);
        }

        public static double DifferentiateFiltered(IList<double> valList, int nrOfPoints, double h, int position)
        {
            if (nrOfPoints > position * 2)
                nrOfPoints = position * 2;
            if (nrOfPoints > (valList.Count - 1 - position) * 2)
                nrOfPoints = (valList.Count - 1 - position) * 2;

            if (nrOfPoints < 2)
                return double.NaN;

            double[] gx = FilteredDerivativeCoefficients(nrOfPoints, h);

            IOfflineFilter filter = new OfflineConvolution(new FilterCoefficients(gx, null, false));

            return filter.ProcessSample(valList, position);
        }
        #endregion

        #region DifferentiateFast
        /// <summary>
        /// Finds the last index worth using and refuses x data whose step direction changes. It
        /// then computes neighbour difference quotients with the real x gaps, so uneven spacing is
        /// allowed here.
        /// </summary>
        public static List<double> DifferentiateFast(IList yList, IList xList)
        {
            int xUpper = GetHighestPossibleIndexToDifferentiate(xList, yList);

            // CheckLinearityXData returns true when x has fewer than 2 entries or its steps change
            // sign, and that raises the exception.
            if (CheckLinearityXData(xList, xUpper))
                throw new ArithmeticException("Cannot differentiate against current X values. The delta between X-values is not constant enough");

            return DifferentiateFast(xList, yList, xUpper);
        }

        public static List<double> DifferentiateFast(IList<double> yList, IList<double> xList)
        {
            int xUpper = GetHighestPossibleIndexToDifferentiate(xList, yList);

            if (CheckLinearityXData(xList, xUpper))
                throw new ArithmeticException("Cannot differentiate against current X values. The delta between X-values don't have all the same sign.");

            return DifferentiateFast(xList, yList, xUpper);
        }

        /// <summary>
        /// The output has one entry per y sample. Index 0 is NaN because it has no left neighbour,
        /// indices 1 to xUpper hold (y[i] - y[i-1]) / (x[i] - x[i-1]), and the trailing indices are
        /// NaN. Example: x = [0, 1, 3] and y = [0, 2, 6] give [NaN, 2, 2].
        /// </summary>
        private static List<double> DifferentiateFast(IList xList, IList yList, int xUpper)
        {
            List<double> deriv_y = new List<double>(yList.Count);
            deriv_y.Add(double.NaN);
            for (int i = 1; i <= xUpper; i++)
            {
                double xl = Convert.ToDouble(xList[i - 1]);
                double xu = Convert.ToDouble(xList[i]);
                double yl = Convert.ToDouble(yList[i - 1]);
                double yu = Convert.ToDouble(yList[i]);

                // Equal neighbouring x values make the divisor zero, which in double arithmetic
                // yields infinity or NaN rather than an exception.
                deriv_y.Add((yu - yl) / (xu - xl));
            }
            for (int i = xUpper + 1; i < yList.Count; i++)
            {
                deriv_y.Add(double.NaN);
            }

            return deriv_y;
        }

        /// <summary>
        /// Same output layout as the non-generic version, without per-element conversion.
        /// </summary>
        private static List<double> DifferentiateFast(IList<double> xList, IList<double> yList, int xUpper)
        {
            var derivY = new List<double>(yList.Count) { double.NaN };
            for (int i = 1; i <= xUpper; i++)
            {
                derivY.Add((yList[i] - yList[i - 1]) / (xList[i] - xList[i - 1]));
            }
            for (int i = xUpper + 1; i < yList.Count; i++)
            {
                derivY.Add(double.NaN);
            }

            return derivY;
        }
        #endregion

        #region Coefficients
        /// <summary>
        /// n is the total amount of points to total amount of points to calculate
        /// This equation searches for an even distribution around the point
        /// If an even amount is supplied, the odd number above that is used instead
        /// </summary>
        private static double[] FilteredDerivativeCoefficients(int n, double h)
        {
            double h_; // to replace h*h calculations and to save some repetitions
            double[] g = null;

            // The coefficients are the slope of a least-squares straight line through the window:
            // g[i] = (i - c) / (h * sum of (i - c)^2), with c the centre index. For 5 points the
            // squares sum to 4 + 1 + 0 + 1 + 4 = 10, so with h = 0.5, g becomes [-0.4, -0.2, 0,
            // 0.2, 0.4].
            switch (n)
            {
                // Two points give the plain difference (y1 - y0) / h, which is not centred on a
                // sample.
                case 2:
                    g = new double[2];

                    h_ = h;

                    g[0] = -1 / h_;
                    g[1] = 1 / h_;
                    break;
                case 3:
                    g = new double[3];
                    h_ = 2 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 1) / h_;

                    break;
                case 4:
                case 5:
                    g = new double[5];
                    h_ = 10 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 2) / h_;

                    break;
                case 6:
                case 7:
                    g = new double[7];
                    h_ = 28 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 3) / h_;

                    break;
                // The default label catches 8 and 9 as well as any value not listed, such as 16 or
                // above, so those all get the 9-point window; values below 2 never reach here from
                // DifferentiateFiltered.
                default:
                    g = new double[9];
                    h_ = 60 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 4) / h_;

                    break;
                case 10:
                case 11:
                    g = new double[11];
                    h_ = 110 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 5) / h_;

                    break;
                case 12:
                case 13:
                    g = new double[13];
                    h_ = 182 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 6) / h_;

                    break;
                case 14:
                case 15:
                    g = new double[15];
                    h_ = 280 * h;

                    for (int i = 0; i < g.Length; i++)
                        g[i] = (i - 7) / h_;

                    break;
            }

            return g;
        }

        /// <summary>
        /// Central stencils for orders 1 to 4, with index 0 being the leftmost sample. Orders 3 and
        /// 4 always use 5 points whatever n is, and orders outside 1 to 4 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static double[] CentralDerivativeCoefficients(int n, int order, double h)
        {
            double h_;
            double[] g = null;
            if (order == 1)
            {
                switch (n)
                {
                    case 3:
                        g = new double[3];
                        h_ = 2 * h;
                        // The coefficients are stored in sample order: index 0 multiplies
                        // the oldest sample. For example, 3 points give (y[i+1] - y[i-1]) / 2h
                        // directly.
                        g[0] = -1 / h_;
                        g[1] = 0;
                        g[2] = 1 / h_;
                        break;
                    // Every n other than 3 lands here, giving (y[i-2] - 8y[i-1] + 8y[i+1] -
                    // y[i+2]) / 12h.
                    default:
                        g = new double[5];
                        h_ = 12 * h;
                        g[0] = 1 / h_;
                        g[1] = -8 / h_;
                        g[2] = 0;
                        g[3] = 8 / h_;
                        g[4] = -1 / h_;
                        break;
                }
            }
            else if (order == 2)
            {
                switch (n)
                {
                    // Example with y = x^2 at 0, 1, 2 and h = 1: (0 - 2 + 4) / 1 = 2, the exact
                    // second derivative.
                    case 3:
                        g = new double[3];
                        h_ = h * h;
                        g[0] = 1 / h_;
                        g[1] = -2 / h_;
                        g[2] = 1 / h_;
                        break;
                    default:
                        g = new double[5];
                        h_ = 12 * h * h;
                        g[0] = -1 / h_;
                        g[1] = 16 / h_;
                        g[2] = -30 / h_;
                        g[3] = 16 / h_;
                        g[4] = -1 / h_;
                        break;
                }
            }
            else if (order == 3)
            {
                g = new double[5];
                h_ = 2 * h * h * h;
                g[0] = -1 / h_;
                g[1] = 2 / h_;
                g[2] = 0;
                g[3] = -2 / h_;
                g[4] = 1 / h_;
            }
            else if (order == 4)
            {
                g = new double[5];
                h_ = h * h * h * h;
                g[0] = 1 / h_;
                g[1] = -4 / h_;
                g[2] = 6 / h_;
                g[3] = -4 / h_;
                g[4] = 1 / h_;
            }
            else
            {
                throw new ArgumentOutOfRangeException(String.Format("Order of differentiation is not supported", order));
            }
            return g;
        }

        /// <summary>
        /// One-sided stencils that use the sample itself and the samples after it, for points too
        /// close to an end for the central stencil. negateBackwardValue is true for odd orders,
        /// where mirroring a one-sided stencil to the other end flips the sign of the result, and
        /// false for even orders, where it does not.
        /// </summary>
        private static double[] EdgeDerivativeCoefficients(int n, int order, double h, out bool negateBackwardValue)
        {
            double h_;
            double[] g = null;
            if (order == 1)
            {
                switch (n)
                {
                    // With 3 points, this is the one-sided stencil -3 4 -1 over 2h.
                    case 3:
                        // Example with y = x^2 at 0, 1, 2 and h = 1: (-3*0 + 4*1 - 1*4) / 2 = 0,
                        // the slope at x = 0.
                        g = new double[3];
                        h_ = 2 * h;
                        g[0] = -3 / h_;
                        g[1] = 4 / h_;
                        g[2] = -1 / h_;
                        break;
                    case 4:
                        g = new double[4];
                        h_ = 6 * h;
                        g[0] = -11 / h_;
                        g[1] = 18 / h_;
                        g[2] = -9 / h_;
                        g[3] = 2 / h_;
                        break;
                    default:
                        g = new double[5];
                        h_ = 12 * h;
                        g[0] = -25 / h_;
                        g[1] = 48 / h_;
                        g[2] = -36 / h_;
                        g[3] = 16 / h_;
                        g[4] = -3 / h_;
                        break;
                }
                negateBackwardValue = true;
                return g;
            }
            else if (order == 2)
            {
                // Order 2 has no 3-point case, so n = 3 falls to the 5-point default here.
                switch (n)
                {
                    case 4:
                        g = new double[4];
                        h_ = h * h;
                        g[0] = 2 / h_;
                        g[1] = -5 / h_;
                        g[2] = 4 / h_;
                        g[3] = -1 / h_;
                        break;
                    default:
                        g = new double[5];
                        h_ = 12 * h * h;
                        g[0] = 35 / h_;
                        g[1] = -104 / h_;
                        g[2] = 114 / h_;
                        g[3] = -56 / h_;
                        g[4] = 11 / h_;
                        break;
                }
                negateBackwardValue = false;
                return g;
            }
            else if (order == 3)
            {
                switch (n)
                {
                    case 4:
                        g = new double[4];
                        h_ = h * h * h;
                        g[0] = -1 / h_;
                        g[1] = 3 / h_;
                        g[2] = -3 / h_;
                        g[3] = 1 / h_;
                        break;
                    default:
                        g = new double[5];
                        h_ = 2 * h * h * h;
                        g[0] = -5 / h_;
                        g[1] = 18 / h_;
                        g[2] = -24 / h_;
                        g[3] = 14 / h_;
                        g[4] = -3 / h_;
                        break;
                }
                negateBackwardValue = true;
                return g;
            }
            else if (order == 4)
            {
                // Uses the same coefficients as the central fourth-order stencil, and as an even
                // order it needs no sign change.
                g = new double[5];
                h_ = h * h * h * h;
                g[0] = 1 / h_;
                g[1] = -4 / h_;
                g[2] = 6 / h_;
                g[3] = -4 / h_;
                g[4] = 1 / h_;
                negateBackwardValue = false;
                return g;
            }
            else
            {
                throw new ArgumentOutOfRangeException(String.Format("Order of differentiation is not supported", order));
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Scans from the last index down to 1 and returns the first index where x or y is
        /// non-zero, so trailing pairs that are both zero are left out. For example, x = [0, 1, 2,
        /// 0, 0] and y = [5, 6, 7, 0, 0] give 2. If every pair from index 1 up is zero, it returns
        /// 0.
        /// </summary>
        private static int GetHighestPossibleIndexToDifferentiate(Array xList, Array yList)
        {
            for (int xUpper = xList.Length - 1; xUpper > 0; xUpper--)
            {
                if (Convert.ToDouble(xList.GetValue(xUpper)) != 0 || Convert.ToDouble(yList.GetValue(xUpper)) != 0)
                    return xUpper;
            }
            return 0;
        }

        private static int GetHighestPossibleIndexToDifferentiate(IList xList, IList yList)
        {
            for (int xUpper = xList.Count - 1; xUpper > 0; xUpper--)
            {
                if (Convert.ToDouble(xList[xUpper]) != 0 || Convert.ToDouble(yList[xUpper]) != 0)
                    return xUpper;
            }
            return 0;
        }

        /// <summary>
        /// Same scan as the overloads above, comparing the doubles directly.
        /// </summary>
        private static int GetHighestPossibleIndexToDifferentiate(IList<double> xList, IList<double> yList)
        {
            for (int xUpper = xList.Count - 1; xUpper > 0; xUpper--)
            {
                if (xList[xUpper] != 0 || yList[xUpper] != 0)
                    return xUpper;
            }
            return 0;
        }
        
        /// <summary>
        /// Takes the sign of the first step as the direction, then compares the steps ending at
        /// indices 2 through maxIndex - 1 and returns true on the first mismatch. A zero step
        /// counts as not increasing, so a flat step after rising ones yields true.
        /// </summary>
        private static bool CheckLinearityXData(IList xList, int maxIndex)
        {
            // Fewer than two x values leave no step to judge, so the method reports true and the
            // caller throws.
            if (xList.Count < 2)
                return true;

            bool currentDirection = (Convert.ToDouble(xList[1]) - Convert.ToDouble(xList[0])) > 0;
            for (int i = 2; i < maxIndex; i++)
            {
                bool posDir = (Convert.ToDouble(xList[i]) - Convert.ToDouble(xList[i - 1])) > 0;

                if (currentDirection != posDir)
                    return true;
            }

            return false;
        }

        private static bool CheckLinearityXData(IList<double> xList, int maxIndex)
        {
            if (xList.Count < 2)
                return true;

            bool currentDirection = (Convert.ToDouble(xList[1]) - Convert.ToDouble(xList[0])) > 0;
            for (int i = 2; i < maxIndex; i++)
            {
                bool posDir = (Convert.ToDouble(xList[i]) - Convert.ToDouble(xList[i - 1])) > 0;

                if (currentDirection != posDir)
                    return true;
            }

            return false;
        }
        #endregion
    }
}

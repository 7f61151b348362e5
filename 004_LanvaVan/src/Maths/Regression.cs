using System;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Utils;
using LanvaVan.Maths;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.Maths
{
    /// <summary>
    /// An helper class for performing a(non)linear regression of
    /// combinations of EvalFunctions and Lists.
    /// </summary>
    public sealed class Regression
    {

        public Regression()
        {
        }

        #region public methods

        public static double[] ExponentialRegression(XYPosition pointA,
                                                     XYPosition pointB,
                                                     double slopeA,
                                                     double slopeB)
        {
            double[] parameters = new double[] { double.NaN, double.NaN, double.NaN };

            // Equal x values would divide by zero below, and slopes of opposite sign would give a
            // negative ratio, which has no real logarithm; both cases return all three parameters
            // as NaN.
            if (pointA.X == pointB.X || Maths.GetSign(slopeA) != Maths.GetSign(slopeB))
            {
                return parameters;
            }

            // For y = p0 + p1*exp(p2*x) the slope is p1*p2*exp(p2*x), so the ratio of two slopes
            // is exp(p2*(xA - xB)) and p2 follows from its logarithm. Example: xA = 1, xB = 0,
            // slopeA = e, slopeB = 1 gives p2 = 1.
            parameters[2] = Math.Log(slopeA / slopeB);
            parameters[2] /= pointA.X - pointB.X;
            double expA = Math.Exp(parameters[2] * pointA.X);
            double expB = Math.Exp(parameters[2] * pointB.X);
            // With p2 known, p1 is the only value that makes the curve rise by yA - yB between the
            // two x values. In the example above, p1 = (yA - yB) / (e - 1).
            parameters[1] = (pointA.Y - pointB.Y) / (expA - expB);
            // The offset is the average of what each point still needs after the exponential term,
            // so the curve passes through both points exactly.
            parameters[0] = (pointA.Y + pointB.Y - parameters[1] * (expA + expB)) / 2.0;

            return parameters;
        }

        /// <summary>
        /// Fits a straight line using two points. <c>y = k + mx.</c>
        /// Using this algorithm, y will be equal to <c>a_point_A.Y</c> and
        /// <c>b_point_B.Y</c> at <c>a_point_A.X</c> and <c>a_point_B.X</c> respectively.
        /// </summary>
        public static Polynomial<double> LinearRegression(XYPosition pointA, XYPosition pointB)
        {
            double[] parameters = new double[] { double.NaN, double.NaN };
            double deltaX = pointB.X - pointA.X;

            if (deltaX != 0)
            {
                parameters[1] = (pointB.Y - pointA.Y) / deltaX;
                parameters[0] = pointA.Y - parameters[1] * pointA.X;
            }

            return new Polynomial<double>(parameters);
        }

        /// <summary>
        /// Fits exponential function to xyList, forcing the offset to be zero.
        /// Minimises the error on the logarithm of y, unless y is negative.
        /// </summary>
        /// <remarks>
        /// NOTE: The list must contain at least two points.
        /// </remarks>
        public static Exponential<double> ExponentialRegressionNoOffset(List<XYPosition> xyList)
        {
            Matrix mX = new Matrix(xyList.Count, 2);
            Vector vecY = new Vector(xyList.Count);
            int positiveData = 0, negativeData = 0;

            int i = 0;

            foreach (XYPosition item in xyList)
            {
                mX[i, 0] = item.X;
                mX[i, 1] = 1.0;
                // Fitting ln|y| = b*x + ln(a) turns the exponential into a straight line. Column 0
                // holds x and column 1 holds 1, so parameters[0] is the exponent and parameters[1]
                // is ln of the amplitude's magnitude. A y of zero gives Math.Log(0), which is
                // negative infinity.
                vecY[i] = Math.Log(Math.Abs(item.Y));

                // The sign is lost by Math.Abs, so it is counted here and restored by majority
                // vote when the result is built. Zeros count on neither side.
                if (item.Y > 0)
                {
                    positiveData++;
                }
                else if (item.Y < 0)
                {
                    negativeData++;
                }

                i++;
            }

            Vector parameters;

            try
            {
                // Any exception from Solve, such as a singular matrix when all x are equal, is
                // turned into a null result for the caller.
                parameters = mX.Solve(vecY);
            }
            catch
            {
                return null;
            }

            // The offset is forced to 0. On a tie between positive and negative points the
            // amplitude becomes negative.
            return new Exponential<double>(new[]{0.0,
                                                 (positiveData > negativeData ? 1 : -1) *
                                                 Math.Exp(parameters[1]), 
                                                 parameters[0]});
        }

        /// <summary>
        /// Fits exponential function to xyList, forcing the offset to be zero.
        /// Minimises the error on the logarithm of y, unless y is negative.
        /// </summary>
        public static Exponential<double> ExponentialRegressionNoOffset(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints)
        {
            List<ForwardReverseDataset> listOfSets;

            // All keeps all data as one set tagged All, so the direction filter below
            // still matches it. Other directions split the data into scans, and only scans with
            // exactly that direction are used.
            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            // The range is inclusive at both ends after this swap, so x1 and x2 may be given in
            // either order.
            if (x2 < x1)  // swap order because x can run from high to low
            {
                double temp = x1; // in some methods too
                x1 = x2; // e.g. DcCyclicVoltammetry
                x2 = temp;
            }

            List<XYPosition> xyList = new List<XYPosition>();

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];
                            xyList.Add(new XYPosition(-1, x, y));
                        }
                    }
                }
            }

            nrOfPoints = xyList.Count;

            return ExponentialRegressionNoOffset(xyList);
        }

        /// <summary>
        /// Fits exponential function including an offset to xyList.
        /// The exponent and amplitude are estimated from the derivative of the data.
        /// </summary>
        /// <remarks>
        /// NOTE: The list must contain at least three points.
        /// </remarks>
        public static Exponential<double> ExponentialRegression(IList<XYPosition> xyList)
        {
            List<XYPosition> tempList = new List<XYPosition>();
            IList<double> xs = new List<double>();
            IList<double> ys = new List<double>();

            foreach (XYPosition item in xyList)
            {
                xs.Add(item.X);
                ys.Add(item.Y);
            }

            // Above 5000 points ShellSort is used, otherwise QuickSort. Both receive x and y by
            // reference. Sorting runs before the three-point check, so it also runs on lists that
            // are then rejected.
            if (Math.Max(xs.Count, ys.Count) > 5000)
            {
                Sort.ShellSort(ref xs, ref ys);
            }
            else
            {
                Sort.QuickSort(ref xs, ref ys);
            }

            // Fewer than 3 points return null without trying a fit.
            if (ys.Count < 3)
            {
                return null;
            }

            bool differentiationOk = true;

            // Up to 10 points always use the fast differentiation. An exception from Differentiate
            // also falls back to it.
            if (ys.Count > 10)
            {
                try
                {
                    List<double> derivatives = Differentiation.Differentiate(ys, xs, 1);

                    for (int i = 0; i < derivatives.Count; i++)
                    {
                        tempList.Add(new XYPosition(-1, xs[i], derivatives[i]));
                    }
                }
                catch
                {
                    differentiationOk = false;
                }
            }
            else
            {
                differentiationOk = false;
            }

            if (!differentiationOk) // for very small signals
            {
                List<double> derivatives = Differentiation.DifferentiateFast(ys, xs);

                // The first and last fast derivatives are skipped, so this path gives two fewer
                // points than there are data points. With exactly 3 points, only one derivative
                // point reaches the fit.
                for (int i = 1; i < derivatives.Count - 1; i++)
                {
                    tempList.Add(new XYPosition(-1, xs[i], derivatives[i]));
                }
            }

            // The derivative of d + A*exp(b*x) is A*b*exp(b*x), which has no offset. Fitting it
            // without an offset gives b directly and A*b as the amplitude, so A is found by
            // dividing coefficient 1 by coefficient 2. Example: a derivative fit of 6*exp(2x)
            // gives b = 2 and A = 3.
            Exponential<double> initialGuess = ExponentialRegressionNoOffset(tempList);

            if (initialGuess == null)
            {
                return null;
            }

            // calculate an initial guess for the offset

            double amplitude = (initialGuess.Coefficients[1] / initialGuess.Coefficients[2]);
            double beta = initialGuess.Coefficients[2]; // beta
            double d0 = 0;

            // Once A and b are fixed, the offset estimate is the mean of y - A*exp(b*x) over all
            // the sorted points, not only those that received a derivative.
            for (int i = 0; i < xs.Count; i++)
            {
                double tempY = amplitude * Math.Exp(beta * xs[i]);
                d0 += (ys[i] - tempY);
            }

            double initialD0 = d0 / xs.Count;

            return new Exponential<double>(new[] { initialD0, amplitude, beta });
        }

        /// <summary>
        /// Fits exponential function including an offset to the data within a selected region.
        /// Also takes forward and reverse scans into account when choosing data.
        /// </summary>
        public static Exponential<double> ExponentialRegression(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints)
        {
            List<ForwardReverseDataset> listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            if (x2 < x1)  // x can run from high to low
            {
                double temp = x1;
                x1 = x2;
                x2 = temp;
            }

            List<XYPosition> derivativeList = new List<XYPosition>();
            IList<double> xs = new List<double>();
            IList<double> ys = new List<double>();

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = set.Abscissa[i];

                        if (x >= x1 && x <= x2)
                        {
                            xs.Add(x);
                            ys.Add(set.Ordinate[i]);
                        }
                    }
                }
            }

            if (Math.Max(xs.Count, ys.Count) > 5000)
            {
                Sort.ShellSort(ref xs, ref ys);
            }
            else
            {
                Sort.QuickSort(ref xs, ref ys);
            }

            if (ys.Count < 3)
            {
                nrOfPoints = 0;
                return null;
            }

            bool differentiationOk = true;

            if (ys.Count > 10)
            {
                try
                {
                    List<double> derivatives = Differentiation.Differentiate(ys, xs, 1);

                    for (int i = 0; i < derivatives.Count; i++)
                    {
                        derivativeList.Add(new XYPosition(-1, xs[i], derivatives[i]));
                    }
                }
                catch
                {
                    differentiationOk = false;
                }
            }
            else
            {
                differentiationOk = false;
            }

            if (!differentiationOk) // for very small signals
            {
                List<double> derivatives = Differentiation.DifferentiateFast(ys, xs);

                for (int i = 1; i < derivatives.Count - 1; i++)
                {
                    derivativeList.Add(new XYPosition(-1, xs[i], derivatives[i]));
                }
            }

            // The count reported is the number of derivative points used in the fit, which can be
            // two fewer than the points selected in the range.
            nrOfPoints = derivativeList.Count;

            // A null here leaves nrOfPoints at the derivative count even though no function is
            // returned.
            Exponential<double> initialGuess = ExponentialRegressionNoOffset(derivativeList);

            if (initialGuess == null)
            {
                return null;
            }

            // estimate the offset from the remaining difference
            double amplitude = initialGuess.Coefficients[1] / initialGuess.Coefficients[2];
            double beta = initialGuess.Coefficients[2];
            double sumDifference = 0;

            // The offset is the mean remaining difference between the data and A*exp(b*x), as in
            // the list-based overload.
            for (int i = 0; i < xs.Count; i++)
            {
                double fittedY = amplitude * Math.Exp(beta * xs[i]);
                sumDifference += ys[i] - fittedY;
            }

            double offset = sumDifference / xs.Count;

            return new Exponential<double>(new[] { offset, amplitude, beta });
        }

        /// <summary>
        /// Linear regression through the origin.
        /// </summary>
        public static Polynomial<double> LinearRegressionOrigin(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints, out double chiSquare, out double deviationSlope, out double correlationCoefficient)
        {
            double beta = double.NaN;

            nrOfPoints = 0;
            chiSquare = double.NaN;
            deviationSlope = double.NaN;
            correlationCoefficient = double.NaN;

            List<ForwardReverseDataset> listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            if (x2 < x1)  // swap order because x can run from high to low
            {
                double temp = x1; // in some methods too
                x1 = x2; // e.g. DcCyclicVoltammetry
                x2 = temp;
            }

            double sumX = 0, sumY = 0;
            double sumXX = 0;
            double sumYY = 0;
            int negativeData = 0;
            int positiveData = 0;

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    // Any matching scan with 0 or 1 points returns null, even when other scans
                    // have enough points and before the x-range is applied.
                    if (set.Abscissa.Count <= 1)
                    {
                        return null;
                    }

                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];

                            nrOfPoints++;
                            sumX += x;
                            sumY += y;
                            // The slope magnitude is the ratio of summed |y| to summed |x|, not a
                            // least-squares slope. Example: (1,2) and (2,4) give 6/3 = 2.
                            sumXX += Math.Abs(x);
                            sumYY += Math.Abs(y);

                            // The sign comes from a majority of points whose x and y differ in
                            // sign. A point with x = 0 gives 0 or NaN here and counts as positive.
                            if (x / y < 0)
                            {
                                negativeData++;
                            }
                            else
                            {
                                positiveData++;
                            }
                        }
                    }
                }
            }

            // With no points in range, beta stays NaN, and negating it below keeps it NaN.
            if (nrOfPoints != 0)
            {
                beta = sumYY / sumXX;
            }

            // A tie between negative and positive points keeps the slope positive.
            if (negativeData > positiveData)
            {
                beta = -beta;
            }

            return new Polynomial<double>(new[] { 0, beta });
        }

        /// <summary>
        /// Linear regression (through the origin) for data in List.
        /// <para> Returns slope.</para>
        /// </summary>
        public static Polynomial<double> LinearRegressionOrigin(IList lpX, IList lpY, out double chiSquare, out double deviationIntercept, out double deviationSlope, out double correlationCoefficient)
        {
            double beta = double.NaN;

            chiSquare = double.NaN;
            deviationIntercept = double.NaN;
            deviationSlope = double.NaN;
            correlationCoefficient = double.NaN;

            int nrOfPoints = lpX.Count;

            if (nrOfPoints > 0)
            {
                double sumX = 0, sumY = 0;
                double sumXX = 0;
                double sumXY = 0, sumYY = 0;
                double sumAbsoluteX = 0, sumAbsoluteY = 0;
                int negativeData = 0, positiveData = 0;

                for (int i = 0; i < lpX.Count; i++)
                {
                    double x = Convert.ToDouble(lpX[i]);
                    double y = Convert.ToDouble(lpY[i]);

                    sumX += x;
                    sumY += y;

                    // Ties, and points with x = 0, count toward a positive slope, as in the range
                    // overload.
                    if (x / y < 0)
                    {
                        negativeData++;
                    }
                    else
                    {
                        positiveData++;
                    }

                    // for determining the magnitude of the slope
                    sumAbsoluteX += Math.Abs(x);
                    sumAbsoluteY += Math.Abs(y);

                    sumXY += x * y;
                    sumXX += x * x;
                    sumYY += y * y;
                }

                // If every x is zero the ratio is undefined, so beta is left as NaN.
                if (sumAbsoluteX != 0)
                {
                    beta = sumAbsoluteY / sumAbsoluteX;
                }

                if (negativeData > positiveData)
                {
                    beta = -beta;
                }

                double averageX = sumX / lpX.Count;
                double averageY = sumY / lpY.Count;
                double sumCrossproducts = 0.0;
                double sumXmXaver = 0.0;
                double sumYmYaver = 0.0;
                chiSquare = 0.0;

                for (int i = 0; i < lpX.Count; i++)
                {
                    double x = Convert.ToDouble(lpX[i]);
                    double y = Convert.ToDouble(lpY[i]);
                    double tempXm = x - averageX;
                    sumXmXaver += tempXm * tempXm;
                    sumCrossproducts += tempXm * y;
                    double tempYm = y - averageY;
                    sumYmYaver += tempYm * tempYm;
                    // Residuals are measured against the line through the origin, while the spread
                    // terms below use the means. chiSquare can therefore exceed sumYmYaver, and
                    // the square root then gives NaN.
                    double smallChisqr = y - beta * x;
                    chiSquare += smallChisqr * smallChisqr;
                }

                deviationIntercept = Math.Sqrt((1 + (sumX * sumX / (lpX.Count * sumXmXaver))) / lpX.Count);
                deviationSlope = Math.Sqrt(1.0 / sumXmXaver);
                // Both deviations are scaled by sigma = sqrt(chi²/(n - 2)). With two points the
                // divisor is zero, and sigma becomes NaN for a perfect fit and infinity otherwise.
                double sigma = Math.Sqrt(chiSquare / (lpX.Count - 2));
                deviationSlope *= sigma;
                deviationIntercept *= sigma;

                // A constant y has no spread, and 1.0 is reported for it. Otherwise the sign of
                // the coefficient follows the sign of the slope.
                correlationCoefficient = 1.0;

                if (sumYmYaver != 0)
                {
                    correlationCoefficient = Math.Sqrt(1.0 - (chiSquare / sumYmYaver));
                }

                if (beta < 0.0)
                {
                    correlationCoefficient = -correlationCoefficient;
                }
            }

            return new Polynomial<double>(new[] { 0, beta });
        }

        /// <summary>
        /// Linear regression for data in List.
        /// <para>Returns slope in array position [1], and y-intercept in [0]</para>
        /// </summary>
        public static Polynomial<double> LinearRegression(IList lpX, IList lpY)
        {
            double[] parameters = new double[] { double.NaN, double.NaN };
            int nrOfPoints = lpX.Count;

            if (nrOfPoints > 1)
            {
                double sumX = 0, sumY = 0;
                double sumXX = 0;
                double sumXY = 0, sumYY = 0;

                for (int i = 0; i < lpX.Count; i++)
                {
                    double x = Convert.ToDouble(lpX[i]);
                    double y = Convert.ToDouble(lpY[i]);

                    sumX += x;
                    sumY += y;

                    sumXY += x * y;
                    sumXX += x * x;
                    sumYY += y * y;
                }

                // The closed-form normal equations are used. D is zero only when all x are equal,
                // and both parameters then stay NaN. Example: (0,1), (1,3), (2,5) give D = 15 - 9
                // = 6 and E = 39 - 27 = 12, so the slope is 2 and the intercept is 3 - 2*1 = 1.
                double D = nrOfPoints * sumXX - sumX * sumX;
                double E = nrOfPoints * sumXY - sumX * sumY;

                if (D != 0)
                {
                    parameters[1] = E / D;
                    parameters[0] = sumY / nrOfPoints - parameters[1] * sumX / nrOfPoints;
                }
            }

            return new Polynomial<double>(parameters);
        }

        /// <summary>
        /// Linear regression with optional fixed intercept (zero) for data in List.
        /// </summary>
        public static RegressionResults LinearRegression(IList lpX, IList lpY, bool noOffset)
        {
            RegressionResults result = new RegressionResults();

            double chiSquare, deviationIntercept, deviationSlope, correlationCoefficient;

            Polynomial<double> fit = LinearRegression(lpX, lpY, noOffset, out chiSquare, out deviationIntercept, out deviationSlope, out correlationCoefficient);

            result.Function = fit;
            result.ChiSquare = chiSquare;
            result.DeviationIntercept = deviationIntercept;
            result.DeviationSlope = deviationSlope;
            result.CorrelationCoefficient = correlationCoefficient;

            return result;
        }

        /// <summary>
        /// Linear regression (with optional fixed intercept (zero)) for data in List.
        /// <para>Returns slope.</para>
        /// </summary>
        public static Polynomial<double> LinearRegression(IList lpX, IList lpY, bool noOffset, out double chiSquare, out double deviationIntercept, out double deviationSlope, out double correlationCoefficient)
        {
            Polynomial<double> function;

            if (noOffset)
            {
                function = LinearRegressionOrigin(lpX, lpY, out chiSquare, out deviationIntercept, out deviationSlope, out correlationCoefficient);
            }
            else
            {
                function = LinearRegression(lpX, lpY, out chiSquare, out deviationIntercept, out deviationSlope, out correlationCoefficient);
            }

            return function;
        }

        /// <summary>
        /// Linear regression for data in List.
        /// <para>Returns slope.</para>
        /// </summary>
        public static Polynomial<double> LinearRegression(IList lpX, IList lpY, out double chiSquare, out double deviationIntercept, out double deviationSlope, out double correlationCoefficient)
        {
            double[] parameters = new double[] { double.NaN, double.NaN };
            chiSquare = double.NaN;
            deviationIntercept = double.NaN;
            deviationSlope = double.NaN;
            correlationCoefficient = double.NaN;

            int nrOfPoints = lpX.Count;

            // With 0 or 1 points, every output stays NaN.
            if (nrOfPoints > 1)
            {
                double sumX = 0, sumY = 0;
                double sumXX = 0;
                double sumXY = 0, sumYY = 0;

                for (int i = 0; i < lpX.Count; i++)
                {
                    double x = Convert.ToDouble(lpX[i]);
                    double y = Convert.ToDouble(lpY[i]);

                    sumX += x;
                    sumY += y;

                    sumXY += x * y;
                    sumXX += x * x;
                    sumYY += y * y;
                }

                double D = nrOfPoints * sumXX - sumX * sumX;
                double E = nrOfPoints * sumXY - sumX * sumY;

                if (D != 0)
                {
                    parameters[1] = E / D;
                    parameters[0] = sumY / nrOfPoints - parameters[1] * sumX / nrOfPoints;
                }

                double averageX = sumX / lpX.Count;
                double averageY = sumY / lpY.Count;
                double sumCrossproducts = 0.0;
                double sumXmXaver = 0.0;
                double sumYmYaver = 0.0;
                chiSquare = 0.0;

                for (int i = 0; i < lpX.Count; i++)
                {
                    double x = Convert.ToDouble(lpX[i]);
                    double y = Convert.ToDouble(lpY[i]);
                    double tempXm = x - averageX;
                    sumXmXaver += tempXm * tempXm;
                    sumCrossproducts += tempXm * y;
                    double tempYm = y - averageY;
                    sumYmYaver += tempYm * tempYm;
                    // chiSquare is the sum of squared residuals around the fitted line. It is used
                    // unweighted for both sigma and the correlation coefficient.
                    double smallChisqr = y - (parameters[0] + parameters[1] * x);
                    chiSquare += smallChisqr * smallChisqr;
                }

                deviationIntercept = Math.Sqrt((1 + (sumX * sumX / (lpX.Count * sumXmXaver))) / lpX.Count);
                deviationSlope = Math.Sqrt(1.0 / sumXmXaver);
                double sigma = Math.Sqrt(chiSquare / (lpX.Count - 2));
                deviationSlope *= sigma;
                deviationIntercept *= sigma;

                correlationCoefficient = 1.0;

                if (sumYmYaver != 0)
                {
                    correlationCoefficient = Math.Sqrt(1.0 - (chiSquare / sumYmYaver));
                }

                if (parameters[1] < 0.0)
                {
                    correlationCoefficient = -correlationCoefficient;
                }
            }

            return new Polynomial<double>(parameters);
        }

        /// <summary>
        /// Linear regression for data in List.
        /// <para>Returns slope in array position [1], and y-intercept in [0]</para>
        /// </summary>
        public static Polynomial<double> LinearRegression(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints)
        {
            double[] parameters = new double[] { double.NaN, double.NaN };
            nrOfPoints = 0;
            List<ForwardReverseDataset> listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            if (x2 < x1)  // swap order because x can run from high to low
            {
                double temp = x1; // in some methods too
                x1 = x2; // e.g. DcCyclicVoltammetry
                x2 = temp;
            }

            double sumX = 0, sumY = 0;
            double sumXX = 0;
            double sumXY = 0, sumYY = 0;

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    // As in the origin fit, a matching scan with at most one point ends the fit
                    // with null before any range filtering.
                    if (set.Abscissa.Count <= 1)
                    {
                        return null;
                    }

                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];

                            sumX += x;
                            sumY += y;

                            sumXY += x * y;
                            sumXX += x * x;
                            sumYY += y * y;

                            nrOfPoints++;
                        }
                    }
                }
            }

            // With no points in range, D is 0 and both parameters stay NaN.
            double D = nrOfPoints * sumXX - sumX * sumX;
            double E = nrOfPoints * sumXY - sumX * sumY;

            if (D != 0)
            {
                parameters[1] = E / D;
                parameters[0] = sumY / nrOfPoints - parameters[1] * sumX / nrOfPoints;
            }

            return new Polynomial<double>(parameters);
        }

        /// <summary>
        /// Linear regression for data in List.
        /// Also takes forward and reverse scans into account when choosing data.
        /// </summary>
        public static Polynomial<double> LinearRegression(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints, out double chiSquare, out double deviationIntercept, out double deviationSlope, out double correlationCoefficient)
        {
            double[] parameters = new double[] { double.NaN, double.NaN };
            nrOfPoints = 0;
            chiSquare = double.NaN;
            deviationIntercept = double.NaN;
            deviationSlope = double.NaN;
            correlationCoefficient = double.NaN;

            List<ForwardReverseDataset> listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            if (x2 < x1)  // swap order because x can run from high to low
            {
                double temp = x1; // in some methods too
                x1 = x2; // e.g. DcCyclicVoltammetry
                x2 = temp;
            }

            double sumX = 0, sumY = 0;

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    if (set.Abscissa.Count <= 1)
                    {
                        return null;
                    }

                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];

                            sumX += x;
                            sumY += y;

                            nrOfPoints++;
                        }
                    }
                }
            }

            // The three loops over the scans must use the same direction and range test. Otherwise
            // the sums, the means and chiSquare would describe different points. With no points in
            // range, the means are NaN.
            double averageX = sumX / nrOfPoints;
            double averageY = sumY / nrOfPoints;
            double sumCrossproducts = 0.0;
            double sumXmXaver = 0.0;
            double sumYmYaver = 0.0;

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];
                            double tempXm = x - averageX;
                            sumXmXaver += tempXm * tempXm;
                            sumCrossproducts += tempXm * y;
                            double tempYm = y - averageY;
                            sumYmYaver += tempYm * tempYm;
                        }
                    }
                }
            }

            // This is the centred form of the least-squares slope, Σ(x - x̄)·y / Σ(x - x̄)². It is
            // equivalent to E/D in the other overloads.
            parameters[1] = sumCrossproducts / sumXmXaver;

            // This is the same intercept as ȳ - slope·x̄.
            parameters[0] = (sumY - sumX * parameters[1]) / nrOfPoints;

            // Chi^2:
            chiSquare = 0.0;

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = set.Abscissa[i];

                        if (x >= x1 && x <= x2)
                        {
                            double smallChisqr = set.Ordinate[i] - (parameters[0] + parameters[1] * x);
                            chiSquare += smallChisqr * smallChisqr;
                        }
                    }
                }
            }

            // Estimations of standard deviations:
            // Please refer to Numerical Recipes in Pascal, D.4
            deviationIntercept = Math.Sqrt((1 + (sumX * sumX / (nrOfPoints * sumXmXaver))) / nrOfPoints);
            deviationSlope = Math.Sqrt(1.0 / sumXmXaver);
            // As in the other overloads, two points make the divisor zero.
            double sigma = Math.Sqrt(chiSquare / (nrOfPoints - 2));
            deviationSlope *= sigma;
            deviationIntercept *= sigma;

            correlationCoefficient = 1.0;

            if (sumYmYaver != 0.0)
            {
                correlationCoefficient = Math.Sqrt(1.0 - (chiSquare / sumYmYaver));
            }

            if (parameters[1] < 0.0)
            {
                correlationCoefficient = -correlationCoefficient;
            }

            return new Polynomial<double>(parameters);
        }

        /// <summary>
        /// Constructs a polynomial function for a given order
        /// which best fits the specified set of X and Y 
        /// signals.
        /// </summary>
        /// <param name="fX">List of double x-values</param>
        /// <param name="fY">List of double y-values</param>
        /// <param name="order">Polynomial order, for instance 2 for quadratic</param>
        /// <param name="x1">First x-value.</param>
        /// <param name="x2">Last x-value.</param>
        /// <param name="direction">Forward or reverse for CV data</param>
        /// <param name="nrOfPointsUsed">Number of points used in the calculation.</param>
        /// <returns>The regressed polynomial function, or null when the range holds no points.</returns>
        /// <example>
        /// fitFunction = PolynomialRegression(xData, yData, 2, -2.0, 2.0, Direction.All, out numUsed);
        /// </example>
        public static Polynomial<double> PolynomialRegression(IList fX, IList fY, int order, double x1, double x2, Direction direction, out int nrOfPointsUsed)
        {
            double lowestX = Math.Min(x1, x2);
            double highestX = Math.Max(x1, x2);

            nrOfPointsUsed = 0;

            IList listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(fX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(fY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(fX, fY);
            }

            List<double> xData = new List<double>();
            List<double> yData = new List<double>();

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        if (set.Abscissa[i] >= lowestX && set.Abscissa[i] <= highestX)
                        {
                            xData.Add(set.Abscissa[i]);
                            yData.Add(set.Ordinate[i]);
                        }
                    }
                }
            }

            int n = xData.Count;

            // A range without points leaves nothing to fit.
            if (n == 0)
            {
                return null;
            }

            // The order is capped at n - 1 so that the design matrix never has more columns than
            // rows. For example, 3 points limit a request for order 5 to a quadratic.
            if (order > (n - 1))
            {
                order = n - 1;
            }

            // Column j holds x^j, so the solved parameters[j] is the coefficient of x^j, and the
            // constant term comes first.
            Matrix mX = new Matrix(n, order + 1);

            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j <= order; j++)
                {
                    mX[i, j] = Math.Pow(Convert.ToDouble(xData[i]), j);
                }
            }

            // Unlike the exponential and circle fits, an exception from Solve is not caught here
            // and reaches the caller. nrOfPointsUsed is only set after a successful solve.
            Vector parameters = mX.Solve(new Vector(yData));
            nrOfPointsUsed = n;

            return new Polynomial<double>((double[])parameters);
        }

        /// <summary>
        /// Constructs a polynomial function for a given order
        /// which best fits the specified set of X and Y 
        /// signals.
        /// </summary>
        /// <param name="points">Points to regress onto.</param>
        /// <param name="order">Polynomial order, for instance 2 for quadratic</param>
        /// <param name="sqrtSumSquares">Output: Square root of the sum of squares.</param>
        /// <returns>The regressed polynomial function.</returns>
        public static Polynomial<double> PolynomialRegression(XYPosition[] points, int order, out double sqrtSumSquares)
        {
            int n = points.Length;

            // The same cap applies here: at most n - 1 as the order for n points.
            if (order > (n - 1))
            {
                order = n - 1;
            }

            Matrix mX = new Matrix(n, order + 1);

            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j <= order; j++)
                {
                    mX[i, j] = Math.Pow(points[i].X, j);
                }
            }

            // create a Y vector of the y-datapoints
            Vector vY = new Vector(n);

            for (int i = 0; i < n; ++i)
            {
                vY[i] = points[i].Y;
            }

            // solve: for instance mX * parameters = vY  (x^2 + bx + c = y)
            Vector parameters = mX.Solve(vY);

            // calculate how well the function fits
            Vector result = mX * parameters;
            Vector error = vY - result;
            sqrtSumSquares = error.NormF();

            // return the parameters, a_0, a_1,... a_n of the
            // polynomial function:
            // f = a_0  + a_1 x + a_2 x^2 + ... + a_n x^n
            return new Polynomial<double>((double[])parameters);
        }

        /// <summary>
        /// Constructs a polynomial function whose order
        /// varies (smallestOrder ... largestOrder)
        /// which best fits the specified set of X and Y 
        /// signals.
        /// <para>When using the ComboBox to show the caclulated
        /// equation as text, remember to remove the intercep
        /// through calling Trim(Zero).
        /// </para>
        /// </summary>
        /// <param name="fX">List of data with double x-values</param>
        /// <param name="fY">List of data with double y-values</param>
        /// <param name="smallestOrder">Lowest order allowed for
        /// the polynomial - recommend 1.</param>
        /// <param name="largestOrder">Largest order allowed for
        /// the polynomial - think twice before using a large number
        /// because the calculations will take too long.</param>
        /// <param name="x1">First x-value.</param>
        /// <param name="x2">Last x-value.</param>
        /// <param name="direction">Forward or reverse for CV data</param>
        /// <param name="nrOfPointsUsed">Number of points used in the evaluation.</param>
        /// <returns>The chosen polynomial function, or null when the range holds too few points for smallestOrder.</returns>
        /// <example>
        /// fitFunction = PolynomialRegression(xData, yData, 1, 5, -2.0, 2.0, Direction.All, out numUsed);
        /// </example>
        public static Polynomial<double> PolynomialRegression(IList fX, IList fY, int smallestOrder, int largestOrder, double x1, double x2, Direction direction, out int nrOfPointsUsed)
        {
            double lowestX = Math.Min(x1, x2);
            double highestX = Math.Max(x1, x2);

            nrOfPointsUsed = 0;

            IList tempList;

            if (direction == Direction.All)
            {
                tempList = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(fX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(fY);
                tempList.Add(dataSet);
            }
            else
            {
                tempList = ForwardReverseDataset.SplitData(fX, fY);
            }

            List<double> xData = new List<double>();
            List<double> yData = new List<double>();

            foreach (ForwardReverseDataset set in tempList)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        if (set.Abscissa[i] >= lowestX && set.Abscissa[i] <= highestX)
                        {
                            xData.Add(set.Abscissa[i]);
                            yData.Add(set.Ordinate[i]);
                        }
                    }
                }
            }

            int n = xData.Count;

            if (smallestOrder < 1)
            {
                smallestOrder = 1;
            }

            if (largestOrder > (n - 1))
            {
                largestOrder = n - 1;
            }

            Vector parameters = null;
            Vector vY = new Vector(yData);
            double smallestError = double.MaxValue;

            // Each order is fitted from scratch. Because a higher order contains every lower-order
            // polynomial, its least-squares residual is normally no larger, so the largest allowed
            // order usually wins.
            for (int order = smallestOrder; order <= largestOrder; order++)
            {
                Matrix mX = new Matrix(n, order + 1);

                for (int i = 0; i < n; ++i)
                {
                    for (int j = 0; j <= order; j++)
                    {
                        mX[i, j] = Math.Pow(Convert.ToDouble(xData[i]), j);
                    }
                }

                Vector tempParameters = mX.Solve(vY); // solve: for instance mX * parameters = vY  
                // calculate how well the function fits
                Vector result = mX * tempParameters;
                Vector error = vY - result;
                double tempError = error.NormF(); // NOTE: if using 0 as order, then NaN is returned as error

                // A strict comparison means that on equal error the lower order is kept.
                if (tempError < smallestError)
                {
                    smallestError = tempError;
                    parameters = tempParameters;
                }
            }

            // Too few points for the smallest order: no order was fitted.
            if (parameters == null)
            {
                return null;
            }

            nrOfPointsUsed = n;
            return new Polynomial<double>((double[])parameters);
        }

        /// <summary>
        /// Constructs a polynomial function whose order
        /// varies (smallestOrder ... largestOrder)
        /// which best fits the specified set of X and Y 
        /// signals.
        /// <para>When using the ComboBox to show the caclulated
        /// equation as text, remember to remove the intercep
        /// through calling Trim(Zero).
        /// </para>
        /// </summary>
        /// <param name="points">Datapoints to fit to.</param>
        /// <param name="smallestOrder">Lowest order allowed for
        /// the polynomial - recommend 1.</param>
        /// <param name="largestOrder">Largest order allowed for
        /// the polynomial - think twice before using a large number
        /// because the calculations will take too long.</param>
        /// <param name="sqrtSumSquares">Output: Square root of the sum of squares.</param>
        /// <returns>The chosen polynomial function, or null when there are too few points for smallestOrder.</returns>
        public static Polynomial<double> PolynomialRegression(XYPosition[] points, int smallestOrder, int largestOrder, out double sqrtSumSquares)
        {
            int n = points.Length;

            if (smallestOrder < 1)
            {
                smallestOrder = 1;
            }

            // largestOrder is capped at n - 1. If this drops it below smallestOrder, the loop does
            // not run, no order is fitted and null is returned.
            if (largestOrder > (n - 1))
            {
                largestOrder = n - 1;
            }

            Vector parameters = null;

            // create a Y vector of the y-datapoints
            Vector vY = new Vector(n);

            for (int i = 0; i < n; ++i)
            {
                vY[i] = points[i].Y;
            }

            sqrtSumSquares = double.MaxValue;

            for (int order = smallestOrder; order <= largestOrder; order++)
            {
                Matrix mX = new Matrix(n, order + 1);

                for (int i = 0; i < n; ++i)
                {
                    for (int j = 0; j <= order; j++)
                    {
                        mX[i, j] = Math.Pow(points[i].X, j);
                    }
                }
                // solve: for instance mX * parameters = vY  (x^2 + bx + c = y)
                Vector tempParameters = mX.Solve(vY);

                // calculate how well the function fits
                Vector result = mX * tempParameters;

                Vector error = (Vector)vY - result;

                double tempError = error.NormF(); // NOTE: if using 0 as order, then NaN is returned as error

                if (tempError < sqrtSumSquares)
                {
                    sqrtSumSquares = tempError;
                    parameters = tempParameters;
                }
            }

            if (parameters == null)
            {
                return null;
            }

            return new Polynomial<double>((double[])parameters);
        }

        /// <summary>
        /// Performs a least squares circle regression of the points in xyList.
        /// </summary>
        /// <param name="xyList">List of data values</param>
        public static Function<double, double> CircleRegression(List<XYPosition> xyList)
        {
            // find least squares of (1) and solve for coefficients c,d,e
            // x**2 + y**2 = c * x + d * y + e                         (1)

            // This is equivalent to equation (2), in which the columns
            // of the matrix A correspond to x, y and 1 respectively
            // x**2 + y**2 = A * c_d_e                                 (2)

            Matrix A = new Matrix(xyList.Count, 3);
            Vector y = new Vector(xyList.Count);

            int i = 0;

            foreach (XYPosition item in xyList)
            {
                A[i, 0] = item.X;
                A[i, 1] = item.Y;
                A[i, 2] = 1.0;
                y[i] = item.X * item.X + item.Y * item.Y;

                i++;
            }

            Vector parameters;

            try
            {
                // A failed solve, for example with fewer than three points not on a line, returns
                // null.
                parameters = A.Solve(y);
            }
            catch
            {
                return null;
            }

            double[] result = new[] { 0.0, 0.0, 0.0 };

            // From x² + y² = c·x + d·y + e, the centre is (c/2, d/2) and the radius is sqrt(e +
            // (c/2)² + (d/2)²). Example: centre (1,2) with radius 3 gives c = 2, d = 4, e = 4, and
            // sqrt(4 + 1 + 4) = 3. Index 0 holds the radius and indices 1 and 2 hold the centre.
            result[1] = parameters[0] * 0.5;
            result[2] = parameters[1] * 0.5;
            result[0] = Math.Sqrt(parameters[2] + result[1] * result[1] + result[2] * result[2]);

            // A circle is not a single-valued function of x, so one half is returned. The upper
            // half is chosen when the mean y is at or above the centre's y.
            if (xyList.Sum(item => item.Y) / xyList.Count >= result[2])
            {
                return new CircleTopHalf<double>(result);
            }
            else
            {
                return new CircleLowHalf<double>(result);
            }
        }

        /// <summary>
        /// Performs a least squares circle regression of data within a selected region.
        /// </summary>
        public static Function<double, double> CircleRegression(IList lpX, IList lpY, double x1, double x2, Direction direction, out int nrOfPoints)
        {
            List<ForwardReverseDataset> listOfSets;

            if (direction == Direction.All)
            {
                listOfSets = new List<ForwardReverseDataset>();
                ForwardReverseDataset dataSet = new ForwardReverseDataset(direction);
                dataSet.Abscissa = SignalGenerator.ConvertToListDoubles(lpX);
                dataSet.Ordinate = SignalGenerator.ConvertToListDoubles(lpY);
                listOfSets.Add(dataSet);
            }
            else
            {
                listOfSets = ForwardReverseDataset.SplitData(lpX, lpY);
            }

            if (x2 < x1)  // swap order because x can run from high to low
            {
                double temp = x1; // in some methods too
                x1 = x2; // e.g. DcCyclicVoltammetry
                x2 = temp;
            }

            List<XYPosition> xyList = new List<XYPosition>();

            foreach (ForwardReverseDataset set in listOfSets)
            {
                if (direction == set.Direction)
                {
                    for (int i = 0; i < set.Abscissa.Count; i++)
                    {
                        double x = (set.Abscissa)[i];

                        if (x >= x1 && x <= x2)
                        {
                            double y = set.Ordinate[i];
                            xyList.Add(new XYPosition(-1, x, y));
                        }
                    }
                }
            }

            nrOfPoints = xyList.Count;

            return CircleRegression(xyList);
        }

        public static double CalculateRSquare(IList<double> xs, IList<double> ys, Function<double, double> function)
        {
            // A missing function scores 0 rather than throwing.
            if (function == null)
            {
                return 0;
            }

            double ssErr = 0;

            for (int i = 0; i < xs.Count; ++i)
            {
                double err = ys[i] - function.Value(xs[i]);

                // Where the function gives NaN, for example outside the x-range of a circle half,
                // the whole y² counts as error for that point.
                if (double.IsNaN(err))
                {
                    ssErr += ys[i] * ys[i];
                }
                else
                {
                    ssErr += err * err;
                }
            }

            double ySTO = 0;
            // Average throws on an empty list, so at least one y value is required.
            double yAv = ys.Average();

            foreach (double item in ys)
            {
                ySTO += (item - yAv) * (item - yAv);
            }

            // The result is clamped at 0 for fits worse than the mean. A constant y makes ySTO
            // zero: any error then gives negative infinity and 0, while a perfect fit gives 0/0,
            // and Math.Max passes that NaN through.
            return Math.Max(0, 1.0 - ssErr / ySTO);
        }

        public static double CalculateRSquare(IList xs, IList ys, Function<double, double> function)
        {
            // Cast<double> only unboxes values that are already double. Boxed int or float values
            // throw an InvalidCastException.
            List<double> xx = new List<double>(xs.Cast<double>());
            IList<double> yy = new List<double>(ys.Cast<double>());
            return CalculateRSquare(xx, yy, function);
        }

        public static double CalculateRSquare(IList xs, IList ys, double startX, double endX, Function<double, double> function)
        {
            IList<double> xx = new List<double>();
            IList<double> yy = new List<double>();

            for (int i = 0; i < xs.Count; ++i)
            {
                // These bounds are not swapped, so startX must not exceed endX, or no points are
                // kept and Average throws. The direct casts need boxed doubles.
                if ((double)xs[i] >= startX && (double)xs[i] <= endX)
                {
                    xx.Add((double)xs[i]);
                    yy.Add((double)ys[i]);
                }
            }

            return CalculateRSquare(xx, yy, function);
        }

        #endregion public methods

        /// <summary>
        /// The ExpandableObjectConverter lets a PropertyGrid show the results as an expandable
        /// node.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class RegressionResults
        {
            private double _chiSquare;
            private double _correlationCoefficient;
            public Function<double, double> _function;
            private double _deviationIntercept;
            private double _deviationSlope;

            /// <summary>
            /// This holds the fitted line: the origin fit when noOffset is set, otherwise the
            /// ordinary line.
            /// </summary>
            public Function<double,double> Function
            { get { return _function; } set { _function = value; } }

            public double ChiSquare
            { get { return _chiSquare; } set { _chiSquare = value; } }

            public double DeviationIntercept
            { get { return _deviationIntercept; } set { _deviationIntercept = value; } }

            public double DeviationSlope
            { get { return _deviationSlope; } set { _deviationSlope = value; } }

            public double CorrelationCoefficient
            { get { return _correlationCoefficient; } set { _correlationCoefficient = value; } }

        }
    }
}

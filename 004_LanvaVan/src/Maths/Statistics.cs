using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Maths
{

    /// <summary>
    /// A class with very basic Statistical functions
    /// </summary>
    public sealed class Statistics
    {

        #region Array handling functions

        #region Basic functions

        /// <summary>
        /// Calculates the integer sum over an array of longs
        /// </summary>
        public static long Sum(long[] array)
        {
            // Overflow wraps around unless the code is compiled in a checked context. An empty
            // array gives 0.
            var res = (long)0;
            foreach (var v in array)
            {
                res += v;
            }
            return res;
        }

        /// <summary>
        /// Sum over an array of double entries
        /// </summary>
        public static double Sum(IList list)
        {
            var res = 0.0;
            foreach (var o in list)
            {
                res += Convert.ToDouble(o);
            }
            return res;
        }

        /// <summary>
        /// Sum over an array of double entries
        /// </summary>
        public static double Sum(IList<double> list)
        {
            var res = 0.0;
            foreach (double v in list)
            {
                res += v;
            }
            return res;
        }

        /// <summary>
        /// Sum over an array of Complex entries
        /// </summary>
        public static Complex Sum(Complex[] array)
        {
            var res = Complex.Zero;
            foreach (var v in array)
            {
                res += v;
            }
            return res;
        }

        /// <summary>
        /// Sum of absolute values over an array of longs entries
        /// </summary>
        public static long SumAbs(long[] array)
        {
            var sum = (long)0;
            foreach (var v in array)
            {
                // Math.Abs throws OverflowException for an Int64.MinValue entry.
                sum += Math.Abs(v);
            }
            return sum;
        }

        /// <summary>
        /// Sum of absolute values over an array of double entries
        /// </summary>
        public static double SumAbs(double[] array)
        {
            var sum = 0.0;
            foreach (var v in array)
            {
                 sum += Math.Abs(v);
            }
            return sum;
        }

        /// <summary>
        /// Sum of absolute values over an array of double entries
        /// </summary>
        public static double SumAbs(IList array)
        {
            var sum = 0.0;
            foreach (var o in array)
            {
                sum += Math.Abs(Convert.ToDouble(o));
            }
            return sum;
        }

        /// <summary>
        /// Sum of absolute values over an array of double entries
        /// </summary>
        public static double SumAbs(IList<double> array)
        {
            var sum = 0.0;
            foreach (double v in array)
            {
                sum += Math.Abs(v);
            }
            return sum;
        }

        #region Min functions

        /// <summary>
        /// Returns the minimum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Min<T>(params T[] args) where T : IComparable
        {
            // Throws on an empty argument list. Ties keep the earlier element because the
            // comparison is strict.
            var res = args[0];
            foreach (var v in args)
            {
                if (v.CompareTo(res) < 0)
                {
                    res = v;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the minimum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Min<T>(List<T> arg) where T : IComparable
        {
            // Throws ArgumentOutOfRangeException on an empty list.
            var res = arg[0];
            foreach (var v in arg)
            {
                if (v.CompareTo(res) < 0)
                {
                    res = v;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the minimum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Min<T>(List<T> arg, T ignore) where T : IComparable
        {
            // When the first entry equals ignore, the search starts from the second. If every
            // entry equals ignore, an ignored value is returned.
            var res = (arg[0].CompareTo(ignore) == 0 && arg.Count > 1) ? arg[1] : arg[0];
            foreach (var v in arg)
            {
                // Entries equal to ignore never become the result.
                if (v.CompareTo(ignore) != 0 && (res.CompareTo(ignore) == 0 || v.CompareTo(res) < 0))
                {
                    res = v;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the minimum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Min<T>(List<T> arg, out int index) where T : IComparable
        {
            // Strict comparison keeps the index of the first minimum among equal entries. Throws
            // on an empty list.
            var res = arg[0];
            index = 0;
            var ii = 0;
            foreach (var v in arg)
            {
                if (v.CompareTo(res) < 0)
                {
                    res = v;
                    index = ii;
                }
                ii++;
            }
            return res;
        }

        /// <summary>
        /// Minimum value of an object array
        /// </summary>
        public static double Min(IList arg)
        {
            if (arg.Count == 0)
            {
                return Double.NaN;
            }
            // Starts above every finite value. NaN entries never compare lower and are skipped, so
            // an all-NaN list returns Double.MaxValue.
            var min = Double.MaxValue;
            foreach (var v in arg)
            {
                if (Convert.ToDouble(v) < min)
                {
                    min = Convert.ToDouble(v);
                }
            }
            return min;
        }

        /// <summary>
        /// Minimum value of an array
        /// </summary>
        public static double Min(IList<double> arg)
        {
            if (arg.Count == 0)
            {
                return Double.NaN;
            }
            // NaN entries are skipped; an all-NaN list returns Double.MaxValue.
            var min = Double.MaxValue;
            foreach (var v in arg)
            {
                if (v < min)
                {
                    min = v;
                }
            }
            return min;
        }

        /// <summary>
        /// Minimum value of an array
        /// </summary>
        public static double Min(double[] inArray)
        {
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            double minimum = Double.MaxValue;
            foreach (double d in inArray)
            {
                if (d < minimum)
                {
                    minimum = d;
                }
            }
            return minimum;
        }

        /// <summary>
        /// Minimum value of an array
        /// </summary>
        public static long Min(long[] inArray)
        {
            // An empty array returns Int64.MaxValue rather than NaN.
            var minimum = Int64.MaxValue;
            foreach (var i in inArray)
            {
                if (i < minimum)
                {
                    minimum = i;
                }
            }
            return minimum;
        }

        /// <summary>
        /// Minimum value of an absolute values
        /// </summary>
        public static double MinAbs(IList inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var minimum = Double.MaxValue;
            foreach (var o in inArray)
            {
                if (Math.Abs(Convert.ToDouble(o)) < minimum)
                {
                    minimum = Math.Abs(Convert.ToDouble(o));
                }
            }
            return minimum;
        }

        /// <summary>
        /// Minimum value of an absolute values
        /// </summary>
        public static double MinAbs(IList<double> inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var minimum = Double.MaxValue;
            foreach (double d in inArray)
            {
                if (Math.Abs(d) < minimum)
                {
                    minimum = Math.Abs(d);
                }
            }
            return minimum;
        }

        /// <summary>
        /// Minimum value of an absolute values
        /// </summary>
        public static double MinAbs(double[] inArray)
        {
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            double minimum = Double.MaxValue;
            foreach (double d in inArray)
            {
                if (Math.Abs(d) < minimum)
                {
                    minimum = Math.Abs(d);
                }
            }
            return minimum;
        }

        /// <summary>
        /// Minimum value of an absolute value
        /// </summary>
        public static long MinAbs(long[] inArray)
        {
            // Math.Abs throws OverflowException for Int64.MinValue, which has no positive
            // counterpart. An empty array returns Int64.MaxValue.
            var minimum = Int64.MaxValue;
            foreach (var i in inArray)
            {
                if (Math.Abs(i) < minimum)
                {
                    minimum = Math.Abs(i);
                }
            }
            return minimum;
        }

        #endregion

        #region Max functions

        /// <summary>
        /// Returns the maximum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Max<T>(params T[] args) where T : IComparable
        {
            // Throws on an empty argument list. Ties keep the earlier element.
            var res = args[0];
            foreach (var v in args)
            {
                if (v.CompareTo(res) > 0)
                {
                    res = v;
                }
            }
            return res;
        }
        /// <summary>
        /// Returns the maximum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Max<T>(List<T> arg) where T : IComparable
        {
            // Throws ArgumentOutOfRangeException on an empty list.
            var res = arg[0];
            foreach (var v in arg)
            {
                if (v.CompareTo(res) > 0)
                {
                    res = v;
                }
            }
            return res;
        }

        /// <summary>
        /// Maximum value of an object array
        /// </summary>
        public static double Max(IList inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            // Double.MinValue is the most negative finite double, not the smallest positive one.
            // An all-NaN list returns it, as does a list holding only negative infinity.
            var max = Double.MinValue;
            foreach (var o in inArray)
            {
                if (Convert.ToDouble(o) > max)
                {
                    max = Convert.ToDouble(o);
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum value of an object array and its index, if the array is empty, NaN is returned
        /// </summary>
        public static double Max(IList inArray, out int index)
        {
            // index stays -1 for an empty list and also when no entry exceeds Double.MinValue, for
            // example all NaN.
            index = -1;
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            for (var i = 0; i < inArray.Count; i++)
            {
                // Strict comparison keeps the first index among equal maxima.
                if (Convert.ToDouble(inArray[i]) > max)
                {
                    index = i;
                    max = Convert.ToDouble(inArray[i]);
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum value of an double array
        /// </summary>
        public static double Max(IList<double> inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            foreach (var v in inArray)
            {
                if (v > max)
                {
                    max = v;
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum value of a double array and its index, if the array is empty, NaN is returned
        /// </summary>
        public static double Max(IList<double> inArray, out int index)
        {
            index = -1;
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            for (var i = 0; i < inArray.Count; i++)
            {
                if (inArray[i] > max)
                {
                    index = i;
                    max = inArray[i];
                }
            }
            return max;
        }

        /// <summary>
        /// Returns the maximum value of an array of objects that can be compared with the CompareTo() method
        /// </summary>
        public static T Max<T>(List<T> arg, out int index) where T : IComparable
        {
            // Strict comparison keeps the index of the first maximum among equal entries. Throws
            // on an empty list.
            var res = arg[0];
            index = 0;
            var ii = 0;
            foreach (var v in arg)
            {
                if (v.CompareTo(res) > 0)
                {
                    res = v;
                    index = ii;
                }
                ii++;
            }
            return res;
        }

        /// <summary>
        /// Maximum value of an array
        /// </summary>
        public static double Max(params double[] inArray)
        {
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            double maximum = Double.MinValue;
            foreach (double d in inArray)
            {
                if (d > maximum)
                {
                    maximum = d;
                }
            }
            return maximum;
        }

        /// <summary>
        /// Maximum double value of an array 
        /// </summary>
        public static double Max(double[] inArray, out int index)
        {
            index = -1;
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            double maximum = Double.MinValue;
            for (var i = 0; i < inArray.Length; i++)
            {
                if (inArray[i] > maximum)
                {
                    index = i;
                    maximum = inArray[i];
                }
            }
            return maximum;
        }

        /// <summary>
        /// Maximum integer value of an array
        /// </summary>
        public static long Max(params long[] inArray)
        {
            // An empty array returns Int64.MinValue rather than NaN.
            var maximum = Int64.MinValue;
            foreach (var i in inArray)
            {
                if (i > maximum)
                {
                    maximum = i;
                }
            }
            return maximum;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(IList inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            // Every absolute value is at least 0 and beats the start, so only NaN entries are
            // skipped.
            var max = Double.MinValue;
            foreach (var o in inArray)
            {
                double absTest = Math.Abs(Convert.ToDouble(o));
                if (absTest > max)
                {
                    max = absTest;
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(IList inArray, out int index)
        {
            index = -1;
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            for (var i = 0; i < inArray.Count; i++)
            {
                double absTest = Math.Abs(Convert.ToDouble(inArray[i]));
                if (absTest > max)
                {
                    index = i;
                    max = absTest;
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(IList<double> inArray)
        {
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            foreach (var v in inArray)
            {
                if (Math.Abs(v) > max)
                {
                    max = Math.Abs(v);
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(IList<double> inArray, out int index)
        {
            index = -1;
            if (inArray.Count == 0)
            {
                return Double.NaN;
            }
            var max = Double.MinValue;
            for (var i = 0; i < inArray.Count; i++)
            {
                if (Math.Abs(inArray[i]) > max)
                {
                    index = i;
                    max = Math.Abs(inArray[i]);
                }
            }
            return max;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(params double[] inArray)
        {
            double maximum = Double.MinValue;
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            foreach (double d in inArray)
            {
                if (Math.Abs(d) > maximum)
                {
                    maximum = Math.Abs(d);
                }
            }
            return maximum;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static double MaxAbs(double[] inArray, out int index)
        {
            index = -1;
            if (inArray.Length == 0)
            {
                return Double.NaN;
            }
            var maximum = Double.MinValue;
            for (var i = 0; i < inArray.Length; i++)
            {
                if (Math.Abs(inArray[i]) > maximum)
                {
                    index = i;
                    maximum = Math.Abs(inArray[i]);
                }
            }
            return maximum;
        }

        /// <summary>
        /// Maximum of the absolute values
        /// </summary>
        public static long MaxAbs(params long[] inArray)
        {
            // Math.Abs throws OverflowException for Int64.MinValue. An empty array returns
            // Int64.MinValue.
            var maximum = Int64.MinValue;
            foreach (var d in inArray)
            {
                if (Math.Abs(d) > maximum)
                {
                    maximum = Math.Abs(d);
                }
            }
            return maximum;
        }

        #endregion

        #region Mean functions

        /// <summary>
        /// Mean value of two objects
        /// </summary>
        public static double Mean(object a, object b)
        {
            // Any conversion failure becomes NaN, unlike the IConvertible overload, which lets the
            // exception through.
            try
            {
                return (Convert.ToDouble(a) + Convert.ToDouble(b)) / 2;
            }
            catch
            {
                return Double.NaN;
            }
        }
        /// <summary>
        /// Mean value of two objects
        /// </summary>
        public static double Mean(IConvertible a, IConvertible b)
        {
            // Conversion exceptions reach the caller.
            return (Convert.ToDouble(a) + Convert.ToDouble(b)) / 2;
        }

        /// <summary>
        /// Mean value of two double values
        /// </summary>
        public static double Mean(double a, double b)
        {
            return (a + b) / 2;
        }

        /// <summary>
        /// Mean value of an object array
        /// </summary>
        public static double Mean(IList inArray)
        {
            if (inArray.Count <= 0)
            {
                return Double.NaN;
            }
            return Sum(inArray) / inArray.Count;
        }

        /// <summary>
        /// Mean value over an array of values
        /// </summary>
        public static double Mean(params double[] inArray)
        {
            // The values are copied into a new list and handled by the List<double> overload. An
            // empty call returns NaN.
            return Mean(new List<double>(inArray));
        }

        /// <summary>
        /// Mean value over an list of values
        /// </summary>
        public static double Mean(List<double> inArray)
        {
            if (inArray.Count <= 0)
            {
                return Double.NaN;
            }
            // The cast is needed because List<double> implements both IList and IList<double>,
            // which would make the Sum call ambiguous.
            return Sum((IList<double>)inArray) / inArray.Count;
        }

        /// <summary>
        /// Mean value over an list of values
        /// </summary>
        public static double Mean(IList<double> inArray)
        {
            if (inArray.Count <= 0)
            {
                return Double.NaN;
            }
            return Sum(inArray) / inArray.Count;
        }

        /// <summary>
        /// Mean value over a part of an array
        /// </summary>
        public static double Mean(IList inArray, int startPosition, int endPosition)
        {
            // Both bounds are inclusive and must lie inside the list. Only endPosition is checked,
            // and before the swap, so a negative or too large startPosition is not caught here.
            if (inArray.Count <= 0 || endPosition >= inArray.Count)
            {
                return Double.NaN;
            }
            // Reversed bounds are swapped, so (4, 2) averages the same three elements as (2, 4).
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            var res = 0.0;
            for (var k = startPosition; k <= endPosition; k++)
            {
                res += Convert.ToDouble(inArray[k]);
            }
            // Number of elements in the inclusive range, for example 3 for positions 2 to 4.
            return res / (1 + endPosition - startPosition);
        }

        /// <summary>
        /// Mean value of absolute values of two objects
        /// </summary>
        public static double MeanAbs(object a, object b)
        {
            // Conversion failures give NaN rather than an exception.
            try
            {
                return (Math.Abs(Convert.ToDouble(a)) + Math.Abs(Convert.ToDouble(b))) / 2;
            }
            catch
            {
                return Double.NaN;
            }
        }

        /// <summary>
        /// Mean value of absolute values
        /// </summary>
        public static double MeanAbs(double a, double b)
        {
            return (Math.Abs(a) + Math.Abs(b)) / 2;
        }

        /// <summary>
        /// Mean value of absolute values
        /// </summary>
        public static double MeanAbs(IList inArray)
        {
            if (inArray.Count <= 0)
            {
                return Double.NaN;
            }
            return SumAbs(inArray) / inArray.Count;
        }

        /// <summary>
        /// Mean value of absolute values
        /// </summary>
        public static double MeanAbs(params double[] inArray)
        {
            if (inArray.Length <= 0)
            {
                return Double.NaN;
            }
            return SumAbs(inArray) / inArray.Length;
        }

        /// <summary>
        /// Mean value of an part of absolute values
        /// </summary>
        public static double MeanAbs(IList inArray, int startPosition, int endPosition)
        {
            // Same inclusive bounds, check and swap as the ranged Mean.
            if (inArray.Count <= 0 || endPosition >= inArray.Count)
            {
                return Double.NaN;
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            var res = 0.0;
            for (var k = startPosition; k <= endPosition; k++)
            {
                res += Math.Abs(Convert.ToDouble(inArray[k]));
            }
            return res / (1 + endPosition - startPosition);
        }

        /// <summary>
        /// Statistic Variance over an object array
        /// </summary>
        public static double Variance(IList inArray)
        {
            double sigma = 0;
            double deviation;
            double meanvalue = Mean(inArray);
            for (var i = 0; i < inArray.Count; i++)
            {
                deviation = Convert.ToDouble(inArray[i]) - meanvalue;
                // Running mean of the squared deviations: after element i, sigma holds the mean of
                // the first i+1 squares, so the result divides by n, not n-1. For 1 and 3 the mean
                // is 2, both squares are 1, and sigma stays 1.
                sigma += (deviation * deviation - sigma) / ((double)i + 1);
            }
            return sigma;
        }
        /// <summary>
        /// Statistic Variance over an array
        /// </summary>
        public static double Variance(IList<double> inArray)
        {
            double sigma = 0;
            double deviation;
            double meanvalue = Mean(inArray);
            for (var i = 0; i < inArray.Count; i++)
            {
                deviation = inArray[i] - meanvalue;
                // Same running update as the object overload; the result is the population
                // variance, and an empty list gives 0.
                sigma += (deviation * deviation - sigma) / ((double)i + 1);
            }
            return sigma;
        }
        
        /// <summary>
        /// Average and standard deviation of the values.
        /// </summary>
        /// <param name="values"></param>
        public static Tuple<double, double, double> StdDev2(IEnumerable<double> values)
        {
            var sd = .0;
            var rstd = .0;
            var avg = .0;
            // Count, Average and Sum each enumerate values, so a lazy sequence is evaluated three
            // times and must yield the same items each time.
            var len = values.Count();
            // With fewer than two values all three results stay 0.
            if (len > 1)
            {
                avg = values.Average();
                // Divides by len, giving the population deviation. For 2 and 4 the average is 3,
                // the deviation 1 and the relative value 33.33.
                sd = Math.Sqrt(values.Sum(d => (d - avg) * (d - avg)) / len);
                // rstd is a percentage of the average. It stays 0 when the average is zero and is
                // negative for a negative average.
                if (Math.Abs(avg) > Double.Epsilon)
                    rstd = 100 * sd / avg;
            }
            return Tuple.Create(avg, sd, rstd);
        }
        public static Tuple<double, double, double> StdDev2<T>(IEnumerable<T> data)
        {
            return StdDev2(data.Select(d => Convert.ToDouble(d)));
        }

        /// <summary>
        /// Effective Value of an array
        /// </summary>
        public static double EffectiveValue(IList<double> inArray)
        {
            // Root mean square. For 3 and 4 it is sqrt((9 + 16) / 2), about 3.54. An empty list
            // gives 0 / 0, so NaN.
            double res = 0;
            for (var i = 0; i < inArray.Count; i++)
            {
                res += inArray[i] * inArray[i];
            }
            return Math.Sqrt(res / inArray.Count);
        }

        /// <summary>
        /// calculates the standard deviation on a given variance
        /// </summary>
        public static double StdDev(double variance)
        {
            // Non-positive variance and NaN both map to 0, since NaN > 0 is false.
            return variance > 0 ? Math.Sqrt(variance) : 0;
        }

        /// <summary>
        /// Statistical standard deviation over an array
        /// </summary>
        public static double StdDev(IList inArray)
        {
            // Empty input yields 0 here, because Variance returns 0 for an empty list.
            return StdDev(Variance(inArray));
        }

        /// <summary>
        /// Statistical standard deviation over a double array
        /// </summary>
        public static double StdDev(IList<double> inArray)
        {
            return StdDev(Variance(inArray));
        }

        /// <summary>
        /// Statistical standard deviation over a double list
        /// </summary>
        public static double StdDev(List<double> inArray)
        {
            // The cast picks the IList<double> overload. Without it this call would resolve to
            // this same method and recurse.
            return StdDev((IList<double>) inArray);
        }

        /// <summary>
        /// Statistical standard deviation over an array of value types
        /// </summary>
        public static double StdDev<T>(IList<T> inArray) where T : struct
        {
            // The cast routes through the non-generic IList path. inArray must also implement
            // IList, as arrays and List<T> do, or the cast throws InvalidCastException.
            return StdDev((IList)inArray);
        }

        /// <summary>
        /// Statistical standard deviation over a series of objects
        /// </summary>
        public static double StdDev(params object[] values)
        {
            return StdDev(Variance(new List<object>(values)));
        }

        /// <summary>
        /// Relative standard deviation over an array
        /// </summary>
        public static double StdDev_Relative(IList value)
        {
            // Percentage of the mean. A zero mean gives infinity or NaN, and an empty list gives
            // NaN because the mean is NaN.
            return StdDev(value) / Mean(value) * 100.0;
        }

        /// <summary>
        /// Relative standard deviation over an array of value types
        /// </summary>
        public static double StdDevRelative<T>(IList<T> inArray) where T : struct
        {
            return StdDev_Relative((IList)inArray);
        }

        #endregion

        #region probability functions

        /// <summary>
        /// Gausssche Glockenkurve bei den Parametern
        /// </summary>
        public static double GaussianDistribution1D(double x, double mu, double sigma)
        {
            // Normalised so the area under the curve is 1. At x = mu with sigma = 1 the value is 1
            // / sqrt(2π), about 0.399. sigma must be positive: zero divides by zero and a negative
            // value flips the sign.
            return Math.Exp(-(x - mu) * (x - mu) / (2 * sigma * sigma)) / (Math.Sqrt(Trigonometry.PiTimes2) * sigma);
        }

        /// <summary>
        /// Gaussian distribution in 2D
        /// </summary>
        public static double GaussianDistribution2D(double x, double y, double xMu, double yMu, double xSigma, double ySigma)
        {
            // Product of two independent 1D curves with no correlation term. Both sigmas must be
            // positive.
            return Math.Exp(-((x - xMu) * (x - xMu) / (2 * xSigma * xSigma) + (y - yMu) * (y - yMu) / (2 * ySigma * ySigma))) / (Trigonometry.PiTimes2 * xSigma * ySigma);
        }

        #endregion

        #region Range Members

        /// <summary>
        /// Retrieves the maximum and minimum values in an object array
        /// </summary>
        public static void GetMinMax(IList inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                min = max = Double.NaN;
                return;
            }
            // These starting values lose to any finite element. NaN elements never replace them.
            max = Double.MinValue;
            min = Double.MaxValue;
            // Both tests run for every element rather than as else-if, so the first element sets
            // min and max alike.
            foreach (var o in inArray)
            {
                double val = Convert.ToDouble(o);
                if (val > max)
                {
                    max = val;
                }
                if (val < min)
                {
                    min = val;
                }
            }
        }

        /// <summary>
        /// Retrieves the maximum and minimum values in a double array
        /// </summary>
        public static void GetMinMax(IList<double> inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                min = max = Double.NaN;
                return;
            }
            max = Double.MinValue;
            min = Double.MaxValue;
            foreach (double v in inArray)
            {
                if (v > max)
                {
                    max = v;
                }
                if (v < min)
                {
                    min = v;
                }
            }
        }

        /// <summary>
        /// Retrieves the maximum and minimum absolute values in an object array
        /// </summary>
        public static void GetMinMaxAbs(IList inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                min = max = Double.NaN;
                return;
            }
            max = Double.MinValue;
            min = Double.MaxValue;
            foreach (var o in inArray)
            {
                double val = Math.Abs(Convert.ToDouble(o));
                if (val > max)
                {
                    max = val;
                }
                if (val < min)
                {
                    min = val;
                }
            }
        }

        /// <summary>
        /// Retrieves the maximum and minimum absolute values in a double array, NaN for an empty array
        /// </summary>
        public static void GetMinMaxAbs(IList<double> inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                min = max = Double.NaN;
                return;
            }
            max = Double.MinValue;
            min = Double.MaxValue;
            foreach (double v in inArray)
            {
                var val = Math.Abs(v);
                if (val > max)
                {
                    max = val;
                }
                if (val < min)
                {
                    min = val;
                }
            }
        }

        /// <summary>
        /// Retrieves the maximum and minimum as well as the maximum and minimum absolute values in a list of doubles, NaN for an empty list;
        /// the minimum absolute value is the least other than zero, as a logarithmic axis starts there
        /// </summary>
        public static void GetMinMaxAndAbsMinMax(IList<double> array, out double min, out double max, out double minabs, out double maxabs)
        {
            if (array.Count == 0)
            {
                min = max = minabs = maxabs = Double.NaN;
                return;
            }
            // All four results start from values that any finite element replaces. Every element
            // is tested against all four, a zero not against the minimum absolute value.
            max = Double.MinValue;
            min = Double.MaxValue;
            maxabs = Double.MinValue;
            minabs = Double.MaxValue;
            foreach (double v in array)
            {
                var val = Math.Abs(v);
                if (v > max)
                {
                    max = v;
                }
                if (v < min)
                {
                    min = v;
                }
                if (val > maxabs)
                {
                    maxabs = val;
                }
                if (val < minabs && val != 0)
                {
                    minabs = val;
                }
            }
        }

        /// <summary>
        /// Returns the mean value with the corresponding minimum and maximum values in a double array
        /// </summary>
        public static double GetMinMaxMean(IList<double> inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                // The chained assignment sets both outs to NaN and returns NaN as the mean.
                return min = max = Double.NaN;
            }
            max = Double.MinValue;
            min = Double.MaxValue;
            var res = 0.0;
            foreach (double v in inArray)
            {
                if (v > max)
                {
                    max = v;
                }
                if (v < min)
                {
                    min = v;
                }
                res += v;
            }
            return (res / inArray.Count);
        }

        /// <summary>
        /// Returns the mean value with the corresponding minimum and maximum values in an object array
        /// </summary>
        public static double GetMinMaxMean(IList inArray, out double min, out double max)
        {
            if (inArray.Count == 0)
            {
                return min = max = Double.NaN;
            }
            max = Double.MinValue;
            min = Double.MaxValue;
            var res = 0.0;
            foreach (var o in inArray)
            {
                double val = Convert.ToDouble(o);
                if (val > max)
                {
                    max = val;
                }
                if (val < min)
                {
                    min = val;
                }
                res += val;
            }
            return (res / inArray.Count);
        }

        /// <summary>
        /// Returns the mean value with the corresponding minimum and maximum values in a long (64-bit) integer array
        /// </summary>
        public static double GetMinMaxMean(long[] inArray, out long min, out long max)
        {
            // long has no NaN, so an empty array throws instead.
            if (inArray.Length == 0)
            {
                throw new ArithmeticException("Array has no members, cannot determine mean value");
            }
            max = Int64.MinValue;
            min = Int64.MaxValue;
            // Summing in double avoids long overflow, though values beyond 2^53 lose precision.
            double res = 0;
            foreach (long l in inArray)
            {
                long val = l;
                if (val > max)
                {
                    max = val;
                }
                if (val < min)
                {
                    min = val;
                }
                res += val;
            }
            return (res / inArray.Length);
        }

        #endregion

        #region index functions

        /// <summary>
        /// Returns the index of the minimum value in a double array.
        /// If firstOccur is true, the first occurence of the minimum is found otherwise the last occurence.
        /// </summary>
        public static int GetMinIndex(IList<double> inArray, int startPosition, int endPosition, bool firstOccur)
        {
            // The exception is also thrown for a negative start or an end past the list. The check
            // runs before the swap, so a reversed pair whose startPosition is past the end is not
            // caught here.
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of minimum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double min = Double.MaxValue;
            // If no element in the range is below Double.MaxValue, for example all NaN,
            // startPosition is returned.
            var minIndex = startPosition;

            // Strict < keeps the first of equal minima; <= lets later ties replace it. For 3, 1, 1
            // the result is index 1 or index 2.
            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (inArray[k] < min)
                    {
                        min = inArray[k];
                        minIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (inArray[k] <= min)
                    {
                        min = inArray[k];
                        minIndex = k;
                    }
                }
            }
            return minIndex;
        }

        /// <summary>
        /// Returns the index of the minimum value in an object array.
        /// If firstOccur is true, the first occurence of the minimum is found otherwise the last occurence.
        /// </summary>
        public static int GetMinIndex(IList inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of minimum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double min = Double.MaxValue;
            var minIndex = startPosition;

            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (Convert.ToDouble(inArray[k]) < min)
                    {
                        min = Convert.ToDouble(inArray[k]);
                        minIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (Convert.ToDouble(inArray[k]) <= min)
                    {
                        min = Convert.ToDouble(inArray[k]);
                        minIndex = k;
                    }
                }
            }
            return minIndex;
        }

        /// <summary>
        /// Returns the index of the maximum value in a double array.
        /// If firstOccur is true, the first occurence of the maximum is found otherwise the last occurence.
        /// </summary>
        public static int GetMaxIndex(IList<double> inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of maximum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double max = Double.MinValue;
            var maxIndex = startPosition;

            // Strict > keeps the first of equal maxima; >= moves to the last. For 1, 5, 5 the
            // result is index 1 or index 2.
            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (inArray[k] > max)
                    {
                        max = inArray[k];
                        maxIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (inArray[k] >= max)
                    {
                        max = inArray[k];
                        maxIndex = k;
                    }
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Returns the index of the maximum value in an object array.
        /// If firstOccur is true, the first occurence of the maximum is found otherwise the last occurence.
        /// </summary>
        public static int GetMaxIndex(IList inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of maximum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double max = Double.MinValue;
            var maxIndex = startPosition;

            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (Convert.ToDouble(inArray[k]) > max)
                    {
                        max = Convert.ToDouble(inArray[k]);
                        maxIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    if (Convert.ToDouble(inArray[k]) >= max)
                    {
                        max = Convert.ToDouble(inArray[k]);
                        maxIndex = k;
                    }
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Returns the index of the minimum value (absolute values) in an object array.
        /// If firstOccur is true, the first occurence of the minimum is found otherwise the last occurence.
        /// </summary>
        public static int GetMinAbsIndex(IList inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of minimum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double min = Double.MaxValue;
            // Ranking uses absolute values, so -2 and 2 tie and firstOccur decides between them.
            var minIndex = startPosition;

            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(Convert.ToDouble(inArray[k]));
                    if (absValue < min)
                    {
                        min = absValue;
                        minIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(Convert.ToDouble(inArray[k]));
                    if (absValue <= min)
                    {
                        min = absValue;
                        minIndex = k;
                    }
                }
            }
            return minIndex;
        }

        /// <summary>
        /// Returns the index of the maximum value (absolute values) of an object array.
        /// If firstOccur is true, the first occurence of the maximum is found otherwise the last occurence.
        /// </summary>
        public static int GetMaxAbsIndex(IList inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of maximum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double max = Double.MinValue;
            // Any absolute value beats the start, so only NaN elements are passed over. An all-NaN
            // range returns startPosition.
            var maxIndex = startPosition;

            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(Convert.ToDouble(inArray[k]));
                    if (absValue > max)
                    {
                        max = absValue;
                        maxIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(Convert.ToDouble(inArray[k]));
                    if (absValue >= max)
                    {
                        max = absValue;
                        maxIndex = k;
                    }
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Returns the index of the maximum value (absolute values) in an array of type double.
        /// If firstOccur is true, the first occurence of the maximum is found otherwise the last occurence.
        /// </summary>
        public static int GetMaxAbsIndex(IList<double> inArray, int startPosition, int endPosition, bool firstOccur)
        {
            if (inArray.Count == 0 || startPosition < 0 || endPosition >= inArray.Count)
            {
                throw new ArithmeticException("Array has no members, cannot determine index of maximum value");
            }
            if (startPosition > endPosition)
            {
                var oldStart = startPosition;
                startPosition = endPosition;
                endPosition = oldStart;
            }
            double max = Double.MinValue;
            var maxIndex = startPosition;

            if (firstOccur)
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(inArray[k]);
                    if (absValue > max)
                    {
                        max = absValue;
                        maxIndex = k;
                    }
                }
            }
            else
            {
                for (var k = startPosition; k <= endPosition; k++)
                {
                    var absValue = Math.Abs(inArray[k]);
                    if (absValue >= max)
                    {
                        max = absValue;
                        maxIndex = k;
                    }
                }
            }
            return maxIndex;
        }

        #endregion

        #region Pascal triangle

        /// <summary>
        /// Calculates the norming factors for a Savitzky-Golay filter
        /// </summary>
        public static double[] GetBinomialCoefficients(int n)
        {
            // Needs n >= 0. Returns row n of Pascal's triangle divided by 2^n, so the weights sum
            // to 1. For n = 4, 1 4 6 4 1 over 16 gives 0.0625, 0.25, 0.375, 0.25, 0.0625.
            var inArray = new double[n + 1];

            inArray[0] = 1;

            for (var i = 1; i <= n; i++)
            {
                inArray[i] = 1;
                // Walking j downward keeps inArray[j - 1] at its previous-row value while
                // inArray[j] is updated, so one array holds each Pascal row in place.
                for (var j = i - 1; j > 0; j--)
                {
                    inArray[j] = inArray[j] + inArray[j - 1];
                }
            }

            // Row n sums to 2^n. The shifted long stays positive only for n up to 62.
            long fac = (long) 1 << n;
            for (var i = 0; i < inArray.Length; i++)
            {
                inArray[i] /= fac;
            }
            return inArray;
        }

        /// <summary>
        /// Calculates the norming factors for a Savitzky-Golay filter as fractions
        /// </summary>
        public static Fraction[] GetBinomialCoefficientsAsFractions(int n)
        {
            // Same recurrence and normalisation as GetBinomialCoefficients, with Fraction entries.
            // n must be non-negative.
            var inArray = new Fraction[n + 1];

            inArray[0] = (Fraction)1L;

            for (var i = 1; i <= n; i++)
            {
                inArray[i] = (Fraction)1L;
                // Downward order, so the lower neighbour still holds its previous-row value when
                // it is added.
                for (var j = i - 1; j > 0; j--)
                {
                    inArray[j] = inArray[j] + inArray[j - 1];
                }
            }

            // Dividing by the row sum 2^n makes the entries add up to 1.
            long fac = (long)1 << n;
            for (var i = 0; i < inArray.Length; i++)
            {
                inArray[i] /= fac;
            }
            return inArray;
        }

        #endregion

        #endregion

        #endregion

    }
}

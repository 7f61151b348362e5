/*
 * Reduces sampled series to fewer points. ShrinkingStandard picks evenly spaced positions by
 * rounding i * (Count - 1) / (newSize - 1), and ShrinkingMean averages a window around each such
 * position through Statistics.Mean. The ShrinkingDifferential overloads rank the absolute values
 * of the series returned by Differentiation.Differentiate. They keep the points above a rank-based
 * limit and fill flatter stretches with regularly spaced points, with variants carrying an
 * abscissa list, a second series Z, or both, through the same selected positions. One overload
 * instead joins the steepest points with a ShrinkingStandard pass over the rest. When the
 * requested size exceeds the input count, each method hands the input back, either as the same
 * list object or as a copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Maths
{
    /// <summary>
    /// Shrinks data. 
    /// </summary>
    public class Shrink
    {
        /// <summary>
        /// Shrinking data with standard algorithm Aw[i*(n-1/N-1)], N is the maximum new size
        /// </summary>
        public static List<T> ShrinkingStandard<T>(List<T> list, int newSize)
        {
            // The same list object is returned, not a copy, so changes to the result also reach
            // the input. A newSize equal to Count passes this check and yields a full copy with
            // distance 1.
            if (newSize > list.Count)
            {
                return list;
            }

            // newSize must be at least 2: with 1 the distance is infinite, i * distance at i = 0
            // is NaN, and Convert.ToInt32 throws an OverflowException.
            double distance = (Convert.ToDouble(list.Count) - 1) / (newSize - 1);
            List<T> result = new List<T>(newSize);
            for (int i = 0; i < newSize; i++)
            {
                // Convert.ToInt32 rounds to nearest with ties to even. Example: 10 items and
                // newSize 5 give distance 2.25 and products 0, 2.25, 4.5, 6.75 and 9, so indices
                // 0, 2, 4, 7 and 9 are taken, including the first and last items.
                result.Add(list[Convert.ToInt32(i * distance)]);
            }
            return result;
        }

        /// <summary>
        /// Shrinking data with standard algorithm Aw[i*(n-1/N-1)], N is the maximum new size
        /// </summary>
        public static System.Collections.IList ShrinkingStandard(System.Collections.IList list, int newSize)
        {
            if (newSize > list.Count)
            {
                return list;
            }

            double distance = (Convert.ToDouble(list.Count) - 1) / (newSize - 1);
            List<object> result = new List<object>(newSize);
            for (int i = 0; i < newSize; i++)
            {
                // Elements are stored as objects, so the result is a List<object> regardless of
                // the input's element type.
                result.Add(list[Convert.ToInt32(i * distance)]);
            }
            return result;
        }

        /// <summary>
        /// Shrinks data with mean algorithm
        /// </summary>
        public static System.Collections.IList ShrinkingMean(System.Collections.IList list, int newSize)
        {
            if (newSize > list.Count)
            {
                return list;
            }

            double distance = (Convert.ToDouble(list.Count - 1) / (newSize - 1));
            // interval is distance truncated, and it sets how many positions each window spans
            // from start to end.
            int interval = (int)distance;

            List<double> result = new List<double>(newSize);
            for (int i = 0; i < newSize; i++)
            {
                // Windows begin half a step before each evenly spaced position, and the cast
                // truncates toward zero. Example: 10 items and newSize 4 give distance 3 and
                // interval 3. At i = 0 the start is -1.5, truncated to -1; at i = 1 the window
                // runs from 1 to 3, and at i = 3 from 7 to 9.
                int start = (int)(distance * (i - 0.5));
                int end = start + interval - 1;
                // Out-of-range windows add NaN instead of a mean, so the result still has exactly
                // newSize entries. In the example above, the first entry is NaN. When distance is
                // below 2, -0.5 * distance truncates to 0 and the first window is kept.
                if (start < 0 || end > list.Count - 1)
                {
                    result.Add(double.NaN);
                }
                else
                {
                    result.Add(Statistics.Mean(list, start, end));
                }
            }

            return result;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor
        /// </summary>
        public static void ShrinkingDifferential(IList<double> listY, int maxNewSize,
            out IList<double> resultY)
        {
            // counter is how many non-steep points are passed over before one is kept as a filler.
            // It is computed before the size check, so a maxNewSize of 0 makes the quotient
            // infinite and Convert.ToInt32 throws. Example: 1000 points and maxNewSize 100 give
            // counter 20.
            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                // The input list itself is handed back as resultY.
                resultY = listY;
                return;
            }
            IList differential = Differentiation.Differentiate(listY, 2, 3);
            double[] sortedDifferential = new Double[differential.Count];
            differential.CopyTo(sortedDifferential, 0);
            sortedDifferential = sortedDifferential.Select(d => Math.Abs(d)).ToArray();
            // Magnitudes are sorted ascending so the limit can be read by rank.
            Array.Sort(sortedDifferential);
            // Integer division makes the limit the (maxNewSize / 2)-th largest magnitude. The test
            // below uses strictly greater, so at most maxNewSize / 2 - 1 points count as steep.
            // Example: 1000 values and maxNewSize 100 give index 950, leaving at most 49 steep
            // points.
            int index = sortedDifferential.Length - maxNewSize / 2;
            double limit = Convert.ToDouble(sortedDifferential[index]);

            resultY = new List<double>();
            // The first point is kept whatever its differential value.
            resultY.Add(Convert.ToDouble(listY[0]));

            int otherCounter = 0;
            // i stops at Count - 3, so index Count - 2 is never examined or kept; only the last
            // point is appended after the loop.
            for (int i = 1; i < listY.Count - 2; i++)
            {
                // The || short-circuits, so otherCounter advances only on points that are not
                // steep, and a steep point is kept without touching it. With counter 20, the 21st
                // non-steep point since the last reset is kept.
                if ((Math.Abs(Convert.ToDouble(differential[i])) > limit) || (++otherCounter > counter))
                {
                    resultY.Add(Convert.ToDouble(listY[i]));
                    if (otherCounter > counter)
                    {
                        // The count restarts only after a filler point is taken, so fillers fall
                        // every counter + 1 non-steep points.
                        otherCounter = 0;
                    }
                }
            }
            resultY.Add(Convert.ToDouble(listY[listY.Count - 1]));
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor
        /// </summary>
        public static IList ShrinkingDifferential(IList listY, IList listX, int newSize, out IList resultY)
        {
            if (listY.Count != listX.Count)
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}", listX.Count, listY.Count));
            }

            // With newSize at least 3 and at most newSize / 2 steep points, the ShrinkingStandard
            // call below always receives a size of at least 2, which its distance formula needs.
            if (newSize < 3)
            {
                throw new ArgumentException("New size too small.");
            }

            // Both inputs are returned as the same list objects, with listX as the return value.
            if (newSize > listY.Count)
            {
                resultY = listY;
                return listX;
            }

            List<double> f2ndDerivative = Differentiation.Differentiate(listY, listX, 2, 3);
            List<double> abs = f2ndDerivative.Select(d => Math.Abs(d)).ToList();
            abs.Sort();
            int index = abs.Count - newSize / 2;
            double limit = abs[index];

            List<int> indices = Enumerable.Range(0, listY.Count).ToList();

            // Unlike the other overloads, this one accepts magnitudes equal to the limit, then
            // keeps only the first newSize / 2 matches in index order. f2ndDerivative is read at
            // every index of listY, so it must hold one value per point.
            List<int> differential = indices.Where(i => Math.Abs(f2ndDerivative[i]) >= limit).Take(newSize / 2).ToList();
            indices.RemoveAll(i => differential.Contains(i));
            // The remaining indices are thinned by rank, so spacing is even among non-steep
            // positions. Example: 20 points, newSize 6 and steep indices 4, 9 and 15 leave 17
            // indices. ShrinkingStandard then picks ranks 0, 8 and 16, which are indices 0, 10 and
            // 19.
            indices = ShrinkingStandard(indices, newSize - differential.Count);


            resultY = new List<double>();
            List<double> listXresult = new List<double>();
            // Scanning original positions keeps input order. The two index sets are disjoint, and
            // evenly spaced picks with distance at least 1 are distinct, so the output holds
            // exactly newSize points. In the example above these are indices 0, 4, 9, 10, 15 and
            // 19.
            for (int i = 0; i < listY.Count; i++)
            {
                if (indices.Contains(i) || differential.Contains(i))
                {
                    resultY.Add(Convert.ToDouble(listY[i]));
                    listXresult.Add(Convert.ToDouble(listX[i]));
                }
            }

            return listXresult;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor for both dimensions
        /// </summary>
        public static IList ShrinkingDifferential(IList listY, IList listZ, IList listAbscissa, int maxNewSize, out IList resultY, out IList resultZ)
        {
            if ((listY.Count != listAbscissa.Count) || (listZ.Count != listAbscissa.Count))
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}, {2}",
                        listAbscissa.Count, listY.Count, listZ.Count));
            }
            // As in the single-series form, counter sets the spacing of filler points and is
            // computed before the size check.
            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                resultY = listY;
                resultZ = listZ;
                return listAbscissa;
            }
            List<double> differential = Differentiation.Differentiate(listY, listAbscissa, 2, 3);
            Double[] sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            List<double> differentialZ = Differentiation.Differentiate(listZ, listAbscissa, 2, 3);
            Double[] sortedDifferentialZ = differentialZ.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferentialZ);

            // With two series, the steep budget is split into thirds. Example: maxNewSize 90 lets
            // each series contribute at most 29 points above its limit. The same index reads Z's
            // sorted magnitudes, relying on both differential arrays having the same length.
            int index = sortedDifferential.Length - maxNewSize / 3;
            double limit = sortedDifferential[index];

            double limitZ = sortedDifferentialZ[index];

            resultY = new List<double>();
            resultZ = new List<double>();
            List<double> resultAbscissa = new List<double>();

            resultY.Add(Convert.ToDouble(listY[0]));
            resultZ.Add(Convert.ToDouble(listZ[0]));
            resultAbscissa.Add(Convert.ToDouble(listAbscissa[0]));

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                // A point is kept when either series is steep there, and otherCounter advances
                // only when both are flat. Y, Z and the abscissa are added together, so they stay
                // aligned at the same selected indices.
                if ((Math.Abs(Convert.ToDouble(differential[i])) > limit) ||
                    (Math.Abs(Convert.ToDouble(differentialZ[i])) > limitZ) || (++otherCounter > counter))
                {
                    resultY.Add(Convert.ToDouble(listY[i]));
                    resultZ.Add(Convert.ToDouble(listZ[i]));
                    resultAbscissa.Add(Convert.ToDouble(listAbscissa[i]));

                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }

            resultY.Add(Convert.ToDouble(listY[listY.Count - 1]));
            // Z and the abscissa are read at listY.Count - 1, which the count check at the top
            // keeps in range.
            resultZ.Add(Convert.ToDouble(listZ[listY.Count - 1]));
            resultAbscissa.Add(Convert.ToDouble(listAbscissa[listY.Count - 1]));

            return resultAbscissa;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor for both dimensions
        /// </summary>
        public static void ShrinkingDifferential(IList listY, IList listZ, int maxNewSize, out IList resultY, out IList resultZ)
        {
            if (listY.Count != listZ.Count)
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}",
                        listY.Count, listZ.Count));
            }
            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                resultY = listY;
                resultZ = listZ;
                return;
            }
            // Without an abscissa, each series is differentiated on its own values.
            List<double> differential = Differentiation.Differentiate(listY, 2, 3);
            Double[] sortedDifferential = new Double[differential.Count];
            sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            List<double> differentialZ = Differentiation.Differentiate(listZ, 2, 3);
            Double[] sortedDifferentialZ = differentialZ.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferentialZ);

            // The budget is split into thirds as in the abscissa form; Z's limit uses the same
            // rank.
            int index = sortedDifferential.Length - maxNewSize / 3;
            double limit = sortedDifferential[index];

            double limitZ = sortedDifferentialZ[index];

            resultY = new List<double>();
            resultZ = new List<double>();

            resultY.Add(Convert.ToDouble(listY[0]));
            resultZ.Add(Convert.ToDouble(listZ[0]));

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                if ((Math.Abs(Convert.ToDouble(differential[i])) > limit) ||
                    (Math.Abs(Convert.ToDouble(differentialZ[i])) > limitZ) || (++otherCounter > counter))
                {
                    resultY.Add(Convert.ToDouble(listY[i]));
                    resultZ.Add(Convert.ToDouble(listZ[i]));
                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }

            resultY.Add(Convert.ToDouble(listY[listY.Count - 1]));
            resultZ.Add(Convert.ToDouble(listZ[listY.Count - 1]));

            return;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor
        /// </summary>
        public static void ShrinkingDifferential(IList<double> listY, int maxNewSize, out List<double> resultY)
        {
            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                // Unlike the IList forms, this overload returns a copy, so the caller gets a list
                // independent of the input.
                resultY = new List<double>(listY);
                return;
            }
            List<double> differential = Differentiation.Differentiate(listY, 2, 3);
            double[] sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            // Same rule as the other single-series forms: the limit is the (maxNewSize / 2)-th
            // largest magnitude, and points must exceed it strictly.
            int index = sortedDifferential.Length - maxNewSize / 2;
            double limit = sortedDifferential[index];

            resultY = new List<double>();
            resultY.Add(listY[0]);

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                if ((Math.Abs(differential[i]) > limit) || (++otherCounter > counter))
                {
                    resultY.Add(listY[i]);
                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }
            resultY.Add(listY[listY.Count - 1]);
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor
        /// </summary>
        public static List<double> ShrinkingDifferential(IList<double> listY, IList<double> listAbscissa,
             int maxNewSize, out IList<double> resultY)
        {
            if (listY.Count != listAbscissa.Count)
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}", listAbscissa.Count, listY.Count));
            }

            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                // resultY is the input list itself, while the returned abscissa is a new copy.
                resultY = listY;
                return new List<double>(listAbscissa);
            }
            List<double> differential = Differentiation.Differentiate(listY, listAbscissa, 2, 3);
            double[] sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            int index = sortedDifferential.Length - maxNewSize / 2;
            double limit = sortedDifferential[index];

            resultY = new List<double>();
            List<double> resultAbscissa = new List<double>();
            resultY.Add(listY[0]);
            resultAbscissa.Add(listAbscissa[0]);

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                // Each selected point also adds its abscissa at the same index, so the two outputs
                // stay paired.
                if ((Math.Abs(differential[i]) > limit) || (++otherCounter > counter))
                {
                    resultY.Add(listY[i]);
                    resultAbscissa.Add(listAbscissa[i]);

                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }

            resultY.Add(listY[listY.Count - 1]);
            resultAbscissa.Add(listAbscissa[listY.Count - 1]);

            return resultAbscissa;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor for both dimensions
        /// </summary>
        public static List<double> ShrinkingDifferential(IList<double> listY, IList<double> listZ, IList<double> listAbscissa, int maxNewSize,
            out List<double> resultY, out List<double> resultZ)
        {
            if ((listY.Count != listAbscissa.Count) || (listZ.Count != listAbscissa.Count))
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}, {2}", listAbscissa.Count, listY.Count, listZ.Count));
            }

            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                // All three outputs here are new copies, independent of the inputs.
                resultY = new List<double>(listY);
                resultZ = new List<double>(listZ);
                return new List<double>(listAbscissa);
            }
            List<double> differential = Differentiation.Differentiate(listY, listAbscissa, 2, 3);
            double[] sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            List<double> differentialZ = Differentiation.Differentiate(listZ, listAbscissa, 2, 3);
            double[] sortedDifferentialZ = differentialZ.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferentialZ);

            int index = sortedDifferential.Length - maxNewSize / 3;
            double limit = sortedDifferential[index];

            double limitZ = sortedDifferentialZ[index];

            resultY = new List<double>();
            resultZ = new List<double>();
            List<double> resultAbscissa = new List<double>();

            resultY.Add(listY[0]);
            resultZ.Add(listZ[0]);
            resultAbscissa.Add(listAbscissa[0]);

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                // Either series exceeding its own limit keeps the point for all three outputs;
                // fillers are counted only across points flat in both.
                if ((Math.Abs(differential[i]) > limit) ||
                    (Math.Abs(differentialZ[i]) > limitZ) || (++otherCounter > counter))
                {
                    resultY.Add(listY[i]);
                    resultZ.Add(listZ[i]);
                    resultAbscissa.Add(listAbscissa[i]);

                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }

            resultY.Add(listY[listY.Count - 1]);
            resultZ.Add(listZ[listY.Count - 1]);
            resultAbscissa.Add(listAbscissa[listY.Count - 1]);

            return resultAbscissa;
        }

        /// <summary>
        /// Shrinks data with differential algorithm by weighted 2. differentiation factor for both dimensions
        /// </summary>
        public static void ShrinkingDifferential(IList<double> listY, IList<double> listZ, int maxNewSize,
            out List<double> resultY, out List<double> resultZ)
        {
            if (listY.Count != listZ.Count)
            {
                throw new ArgumentException(
                    string.Format("Item count of arrays are not the the same: {0}, {1}", listY.Count, listZ.Count));
            }
            int counter = Convert.ToInt32(2.0 * listY.Count / maxNewSize);
            if (maxNewSize > listY.Count)
            {
                // Both outputs are new copies rather than the input lists.
                resultY = new List<double>(listY);
                resultZ = new List<double>(listZ);
                return;
            }
            List<double> differential = Differentiation.Differentiate(listY, 2, 3);
            double[] sortedDifferential = differential.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferential);

            List<double> differentialZ = Differentiation.Differentiate(listZ, 2, 3);
            double[] sortedDifferentialZ = differentialZ.Select(d => Math.Abs(d)).ToArray();
            Array.Sort(sortedDifferentialZ);

            int index = sortedDifferential.Length - maxNewSize / 3;
            double limit = sortedDifferential[index];

            double limitZ = sortedDifferentialZ[index];

            resultY = new List<double>();
            resultZ = new List<double>();

            resultY.Add(listY[0]);
            resultZ.Add(listZ[0]);

            int otherCounter = 0;
            for (int i = 1; i < listY.Count - 2; i++)
            {
                // Selection matches the abscissa form, with one shared filler counter for both
                // series.
                if ((Math.Abs(differential[i]) > limit) ||
                    (Math.Abs(differentialZ[i]) > limitZ) || (++otherCounter > counter))
                {
                    resultY.Add(listY[i]);
                    resultZ.Add(listZ[i]);

                    if (otherCounter > counter)
                    {
                        otherCounter = 0;
                    }
                }
            }

            resultY.Add(listY[listY.Count - 1]);
            resultZ.Add(listZ[listY.Count - 1]);

            return;
        }
    }
}

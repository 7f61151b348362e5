using System;
using System.Collections.Generic;

namespace LanvaVan.Maths.Generators
{
    using System;
    using System.Collections.Generic;

    public class RangeGenerator
    {

        /// <summary>
        /// The type of the range:
        /// - Linear: The values in the range have a constant increasement between the values.
        /// - Sqrt: Each value in the range has the square root of its previous number plus the increasement to get a linear difference.
        /// - Log: Each values in the range is the returned value by the logarithmic function.
        /// - Decade: This type will create a range filled with &quot;first&quot; until a value in the range is smaller than &quot;last&quot; the following value in the range is greater than &quot;last&quot;.
        /// </summary>
        public enum RangeType : int
        {
            Linear,
            Sqrt,
            Log,
            Decade
        };

        /// <summary>
        /// Static method that gets a range with different possible ranges starting from &quot;first&quot; until you reach a value smaller than &quot;last&quot;. 
        /// </summary>
        /// <param name="first">The first (or, commonly, the greatest) value of the range.</param>
        /// <param name="last">The last (or, commonly, the lowest) value of the range.</param>
        /// <param name="nrOfValues">The number of values of the range.</param>
        /// <param name="type">The type of the values in the scale.</param>
        /// <returns>A double[] filled with double values defined by &quot;first&quot;, &quot;last&quot;, &quot;nrOfValues&quot; and &quot;type&quot;.</returns>
        public static double[] GetRange(double first, double last, int nrOfValues, RangeType type = RangeType.Linear)
        {
            // Zero or negative counts give an empty array rather than throwing.
            if (nrOfValues < 1)
            {
                return new double[0];
            }
            double[] range = new double[nrOfValues];
            // A single value is just first, because the step formulas divide by nrOfValues - 1;
            // Decade works out its own length.
            if (nrOfValues == 1 && type != RangeType.Decade)
            {
                range[0] = first;
                return range;
            }
            bool invert = false;
            switch (type)
            {
                case RangeType.Linear:
                    double stepLin = (last - first) / (nrOfValues - 1);
                    // When the span is smaller than the step count, the step is computed as the
                    // reciprocal of the inverse ratio; for example first 0, last 1 and 5 values
                    // give a step of 1/(4/1) = 0.25.
                    if (Math.Abs(last - first) < (nrOfValues - 1))
                    {
                        stepLin = 1.0 / ((nrOfValues - 1) / (last - first));
                    }
                    int i = 0;
                    // The first half counts up from first and the second half counts back from
                    // last, so both ends are hit exactly; for example 0..10 with 5 values gives 0,
                    // 2.5, 5, 7.5, 10.
                    for (; i < (nrOfValues / 2); i++)
                    {
                        range[i] = first + (stepLin * i);
                    }
                    for (; i < nrOfValues; i++) { 
                        range[i] = last - (stepLin * (nrOfValues - 1 - i));
                    }
                    break;
                case RangeType.Sqrt:
                    if (first < 0 && last > 0)
                    {
                        throw new Exception("Range not possible with both negative and positive values");
                    }
                    // Two negative ends are mirrored to positive and negated again at the end,
                    // because Sqrt and Log need positive input.
                    if (first < 0 && last < 0)
                    {
                        first = -first;
                        last = -last;
                        invert = true;
                    }
                    // Points are evenly spaced in square-root space; for example 0..16 with 3
                    // values gives 0, 4, 16.
                    double stepSqrt = (Math.Sqrt(last) - Math.Sqrt(first)) / (nrOfValues - 1);
                    double diffSqrt = Math.Sqrt(first);
                    for (int sqrtIndex = 0; sqrtIndex < (nrOfValues - 1); sqrtIndex++)
                    {
                        range[sqrtIndex] = (diffSqrt * diffSqrt);
                        diffSqrt += stepSqrt;
                    }
                    // Set the last element to last directly so it is exact and free of accumulated
                    // rounding.
                    if (nrOfValues > 0)
                    {
                        range[nrOfValues - 1] = last;
                    }
                    break;
                case RangeType.Log:
                    if (first == 0 || last == 0)
                    {
                        throw new Exception("Range not possible with value 0.");
                    }
                    if (first < 0 && last > 0)
                    {
                        throw new Exception("Range not possible with both negative and positive values");
                    }
                    if (first < 0 && last < 0)
                    {
                        first = -first;
                        last = -last;
                        invert = true;
                    }
                    // Points are evenly spaced in log10; for example 1..100 with 3 values gives 1,
                    // 10, 100.
                    double stepLog = (Math.Log10(last) - Math.Log10(first)) / (nrOfValues - 1);
                    double diffLog = Math.Log10(first);
                    for (int logIndex = 0; logIndex < (nrOfValues - 1); logIndex++)
                    {
                        range[logIndex] = Math.Pow(10, diffLog);
                        diffLog += stepLog;
                    }
                    if (nrOfValues > 0)
                    {
                        range[nrOfValues - 1] = last;
                    }
                    break;
                case RangeType.Decade:
                    // Here nrOfValues means steps per decade, and c is the number of decades from
                    // first down to last; for example 1000 to 1 with 2 steps per decade gives c =
                    // 3, floor = 6, s = 10^(1/2) and 7 values.
                    double c = Math.Log10(first / last);
                    double floor = Math.Floor(Math.Abs(nrOfValues * c));
                    double stepsPerDecade = floor / c;
                    double s = Math.Pow(10, 1.0 / stepsPerDecade);
                    int valueCount = Convert.ToInt32(floor) + 1;
                    List<double> elements = new List<double>();
                    // The count of values comes from floor + 1, not from nrOfValues, so the array
                    // is replaced.
                    while (valueCount-- > 0)
                    {
                        elements.Add(first);
                        first /= s;
                    }
                    range = elements.ToArray();
                    break;
            }
            if (invert)
            {
                for (int i = 0; i < range.Length; i++)
                {
                    range[i] = -range[i];
                }
            }
            return range;
        }

    }
}

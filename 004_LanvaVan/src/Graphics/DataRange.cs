/*
 * Fills a DataArray with values from RangeGenerator.GetRange using the Linear range type. One
 * constructor takes the start, end and count from a function's InputStart, InputEnd and
 * InputCount; the other takes them directly.
 */
using System.Collections.Generic;

namespace LanvaVan.Graphics
{
    public class DataRange: DataArray
    {
        public DataRange(LanvaVan.Maths.ResultFunction<double> function)
        {
            var range = LanvaVan.Maths.Generators.RangeGenerator.GetRange(
                function.InputStart, function.InputEnd, function.InputCount,
                LanvaVan.Maths.Generators.RangeGenerator.RangeType.Linear);
            // The cast picks the generic AddRange overload. It throws InvalidCastException if
            // GetRange returns something that is not an IList<double>.
            this.AddRange((IList<double>)range);

            return;
        }
        
        public DataRange(double start, double end, int count)
        {
            var range = LanvaVan.Maths.Generators.RangeGenerator.GetRange(
                start, end, count,
                LanvaVan.Maths.Generators.RangeGenerator.RangeType.Linear);
            this.AddRange((IList<double>)range);

            return;
        }
    }
}

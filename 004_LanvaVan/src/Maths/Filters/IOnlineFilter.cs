/*
 * Streaming filter contract: besides the batch overloads it accepts a single Complex sample per
 * call, and Reset is the only member that takes no samples.
 */
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Filters
{
    public interface IOnlineFilter
    {
        #region Public methods and properties

        Complex ProcessSamples(Complex sample);

        Complex[] ProcessSamples(Complex[] samples);

        List<double> ProcessSamples(IList samples);

        List<double> ProcessSamples(List<double> samples);

        double[] ProcessSamples(double[] samples);

        void Reset();

        #endregion
    }
}

/*
 * Batch filter contract: each ProcessSamples overload takes a whole sequence of samples as Complex
 * or double arrays or lists, and ProcessSample returns one filtered value for a given position
 * within a list.
 */
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Filters
{
    public interface IOfflineFilter
    {
        #region Public methods and properties

        Complex[] ProcessSamples(Complex[] samples);

        List<double> ProcessSamples(IList samples);

        List<double> ProcessSamples(IList<double> samples);

        double[] ProcessSamples(double[] samples);

        double ProcessSample(IList samples, int position);

        double ProcessSample(IList<double> samples, int position);

        #endregion
    }
}

/*
 * Applies a coefficient kernel to a whole sample sequence at once. When EdgeCoefficients is set,
 * the output has three parts. The first CentralCoefficients.Length values apply EdgeCoefficients
 * to samples ahead of the position. The middle applies CentralCoefficients centered on the
 * position, and the last values apply EdgeCoefficients to samples behind it. Without
 * EdgeCoefficients the centered kernel covers every position. Where a window leaves the data, the
 * Complex overload writes NaN and the other overloads repeat the first or last sample.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Filters
{
    /// <summary>
    /// The interface members are implemented explicitly, so they can be reached only through an
    /// IOfflineFilter reference.
    /// </summary>
    public class OfflineConvolution : IOfflineFilter
    {
        readonly FilterCoefficients _coefficients;

        public OfflineConvolution(FilterCoefficients coefficients)
        {
            _coefficients = coefficients;
        }

        Complex[] IOfflineFilter.ProcessSamples(Complex[] samples)
        {
            if (samples == null)
            {
                // Null input returns null here instead of being indexed.
                return null;
            }
            var transformSamples = new Complex[samples.Length];
            var i = 0;
            if (_coefficients.EdgeCoefficients != null)
            {
                // The leading edge reads samples[i + k] for i below CentralCoefficients.Length and
                // k below EdgeCoefficients.Length. The input therefore needs at least
                // CentralCoefficients.Length + EdgeCoefficients.Length − 1 samples.
                for (; i < _coefficients.CentralCoefficients.Length; i++)
                {
                    double acc = 0;
                    for (var k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                    {
                        // Only the real part of each product is summed, so the stored outputs have
                        // no imaginary part.
                        acc += (_coefficients.EdgeCoefficients[k] * samples[i + k]).Real;
                    }
                    transformSamples[i] = acc;
                }
            }
            var end = samples.Length;
            if (_coefficients.EdgeCoefficients != null)
                end -= 1 + _coefficients.CentralCoefficients.Length / 2;
            while (i < end)
            {
                int maxIndexValue = samples.Length - 1;
                // Window start chosen so that coefficient j meets sample i − Length/2 + j. With 5
                // coefficients, output 5 uses samples 3 to 7.
                int arrayIndex = i - _coefficients.CentralCoefficients.Length / 2;
                double acc = 0;
                int count = _coefficients.CentralCoefficients.Length;
                {
                    for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                    {
                        int k = arrayIndex + j;
                        if (k < 0 || k > maxIndexValue)
                        {
                            // Once acc is NaN, later additions keep it NaN, so any window that
                            // leaves the data yields NaN.
                            acc = double.NaN;
                        }
                        else
                        {
                            acc += (_coefficients.CentralCoefficients[j] * samples[k]).Real;
                        }
                    }
                }
                transformSamples[i] = acc;
                i++;
            }

            // The trailing edge reads samples[i − k], which needs i ≥ EdgeCoefficients.Length − 1.
            for (; i < samples.Length; i++)
            {
                double acc = 0d;
                for (int k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                {
                    acc += (_coefficients.EdgeCoefficients[k] * samples[i - k]).Real;
                }
                transformSamples[i] = acc;
            }
            return transformSamples;
        }

        /// <summary>
        /// Same three regions as the Complex overload, but only the real parts of the coefficients
        /// are used, and window positions outside the data are clamped.
        /// </summary>
        double[] IOfflineFilter.ProcessSamples(double[] samples)
        {
            var transformSamples = new double[samples.Length];
            var i = 0;
            if (_coefficients.EdgeCoefficients != null)
            {
                for (; i < _coefficients.CentralCoefficients.Length; i++)
                {
                    double acc = 0;
                    for (var k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                    {
                        acc += (_coefficients.EdgeCoefficients[k] * samples[i + k]).Real;
                    }
                    transformSamples[i] = acc;
                }
            }
            var end = samples.Length;
            if (_coefficients.EdgeCoefficients != null)
                end -= 1 + _coefficients.CentralCoefficients.Length / 2;
            while (i < end)
            {
                int maxIndexValue = samples.Length - 1;
                int arrayIndex = i - _coefficients.CentralCoefficients.Length / 2;
                double acc = 0;
                int count = _coefficients.CentralCoefficients.Length;
                {
                    for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                    {
                        int k = arrayIndex + j;
                        if (k < 0)
                        {
                            // Clamping repeats the first sample before the start and the last
                            // sample after the end. For example, a 5-tap window at output 0 reads
                            // samples 0, 0, 0, 1, 2.
                            k = 0;
                        }
                        if (k > maxIndexValue)
                        {
                            k = maxIndexValue;
                        }
                        acc += _coefficients.CentralCoefficients[j].Real * samples[k];
                    }
                }
                transformSamples[i] = acc;
                i++;
            }

            for (; i < samples.Length; i++)
            {
                double acc = 0d;
                for (int k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                {
                    acc += _coefficients.EdgeCoefficients[k].Real * samples[i - k];
                }
                transformSamples[i] = acc;
            }
            return transformSamples;
        }

        List<double> IOfflineFilter.ProcessSamples(IList samples)
        {
            var tmpList = new List<double>();
            var i = 0;
            if (_coefficients.EdgeCoefficients != null)
            {
                for (; i < _coefficients.CentralCoefficients.Length; i++)
                {
                    double acc = 0;
                    for (var k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                    {
                        acc += _coefficients.EdgeCoefficients[k].Real * Convert.ToDouble(samples[i + k]);
                    }
                    tmpList.Add(acc);
                }
            }
            var end = samples.Count;
            if (_coefficients.EdgeCoefficients != null)
                end -= 1 + _coefficients.CentralCoefficients.Length / 2;
            while (i < end)
            {
                int maxIndexValue = samples.Count - 1;
                int arrayIndex = i - _coefficients.CentralCoefficients.Length / 2;
                double acc = 0;
                int count = _coefficients.CentralCoefficients.Length;
                {
                    for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                    {
                        int k = arrayIndex + j;
                        if (k < 0)
                        {
                            k = 0;
                        }
                        if (k > maxIndexValue)
                        {
                            k = maxIndexValue;
                        }
                        acc += _coefficients.CentralCoefficients[j].Real * Convert.ToDouble(samples[k]);
                    }
                }
                tmpList.Add(acc);
                i++;
            }

            for (; i < samples.Count; i++)
            {
                double acc = 0d;
                for (int k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                {
                    acc += _coefficients.EdgeCoefficients[k].Real * Convert.ToDouble(samples[i - k]);
                }
                // When NegateBackwardValue is set, every trailing-edge value changes sign, while
                // leading and central values keep theirs.
                if (_coefficients.NegateBackwardValue)
                {
                    acc = -acc;
                }
                tmpList.Add(acc);
            }
            return tmpList;
        }

        /// <summary>
        /// Same computation as the IList overload, for a typed list.
        /// </summary>
        List<double> IOfflineFilter.ProcessSamples(IList<double> samples)
        {
            var tmpList = new List<double>();
            var i = 0;
            if (_coefficients.EdgeCoefficients != null)
            {
                for (; i < _coefficients.CentralCoefficients.Length; i++)
                {
                    double acc = 0;
                    for (var k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                    {
                        acc += _coefficients.EdgeCoefficients[k].Real * samples[i + k];
                    }
                    tmpList.Add(acc);
                }
            }
            var end = samples.Count;
            if (_coefficients.EdgeCoefficients != null)
                end -= 1 + _coefficients.CentralCoefficients.Length / 2;
            while (i < end)
            {
                int maxIndexValue = samples.Count - 1;
                int arrayIndex = i - _coefficients.CentralCoefficients.Length / 2;
                double acc = 0;
                int count = _coefficients.CentralCoefficients.Length;
                {
                    for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                    {
                        int k = arrayIndex + j;
                        if (k < 0)
                        {
                            k = 0;
                        }
                        if (k > maxIndexValue)
                        {
                            k = maxIndexValue;
                        }
                        acc += _coefficients.CentralCoefficients[j].Real * Convert.ToDouble(samples[k]);
                    }
                }
                tmpList.Add(acc);
                i++;
            }

            for (; i < samples.Count; i++)
            {
                double acc = 0d;
                for (int k = 0; k < _coefficients.EdgeCoefficients.Length; k++)
                {
                    acc += _coefficients.EdgeCoefficients[k].Real * Convert.ToDouble(samples[i - k]);
                }
                if (_coefficients.NegateBackwardValue)
                {
                    acc = -acc;
                }
                tmpList.Add(acc);
            }
            return tmpList;
        }

        /// <summary>
        /// Computes one centered, clamped output at position, with no edge-coefficient handling.
        /// Near the ends it can differ from the value the whole-sequence overloads write when
        /// EdgeCoefficients is set.
        /// </summary>
        double IOfflineFilter.ProcessSample(IList samples, int position)
        {
            int maxIndexValue = samples.Count - 1;
            int arrayIndex = position - _coefficients.CentralCoefficients.Length / 2;
            double acc = 0;
            int count = _coefficients.CentralCoefficients.Length;
            {
                for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                {
                    int k = arrayIndex + j;
                    if (k < 0)
                    {
                        k = 0;
                    }
                    if (k > maxIndexValue)
                    {
                        k = maxIndexValue;
                    }
                    acc += _coefficients.CentralCoefficients[j].Real * Convert.ToDouble(samples[k]);
                }
            }
            return acc;
        }

        /// <summary>
        /// Typed-list counterpart of the single-position method above.
        /// </summary>
        double IOfflineFilter.ProcessSample(IList<double> samples, int position)
        {
            int maxIndexValue = samples.Count - 1;
            int arrayIndex = position - _coefficients.CentralCoefficients.Length / 2;
            double acc = 0;
            int count = _coefficients.CentralCoefficients.Length;
            {
                for (int j = 0; j < _coefficients.CentralCoefficients.Length; j++)
                {
                    int k = arrayIndex + j;
                    if (k < 0)
                    {
                        k = 0;
                    }
                    if (k > maxIndexValue)
                    {
                        k = maxIndexValue;
                    }
                    acc += _coefficients.CentralCoefficients[j].Real * samples[k];
                }
            }
            return acc;
        }
    }
}

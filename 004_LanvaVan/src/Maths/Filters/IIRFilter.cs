/*
 * Runs a recursive filter over samples one at a time, keeping its state in a ShiftBuffer between
 * calls. The coefficient array is split in halves. _coefficients[0] scales the new input and the
 * rest of the first half weight earlier state values. The second half weights the current and
 * earlier state values to form the output. Every overload feeds the single-sample method, so
 * consecutive calls continue one stream until Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Filters
{
    public class IirFilter : IOnlineFilter
    {
        private readonly Complex[] _coefficients;
        private readonly ShiftBuffer _buffer;
        private readonly int _offset;

        public IirFilter(FilterCoefficients coefficients)
        {
            _coefficients = coefficients.CentralCoefficients;
            if ((_coefficients.Length & 0x01) != 0)
            {
                throw new ArgumentException("Even number of coefficients required", "coefficients");
            }
            _buffer = new ShiftBuffer(_coefficients.Length);
            // Half the coefficient count; four coefficients give _offset 2.
            _offset = _coefficients.Length >> 1;
        }

        public IirFilter(Complex[] coefficients)
        {
            _coefficients = coefficients;
            if ((_coefficients.Length & 0x01) != 0)
            {
                throw new ArgumentException("Even number of coefficients required", "coefficients");
            }
            _buffer = new ShiftBuffer(_coefficients.Length);
            _offset = _coefficients.Length >> 1;
        }

        public Complex ProcessSamples(Complex sample)
        {
            // With four coefficients, w = c0·x + c1·w[n−1] is stored as the newest buffer entry,
            // then output = c2·w + c3·w[n−1]. This works because both MultiplyAccumulate calls
            // start at the buffer's newest entry.
            var accu = _coefficients[0] * sample + _buffer.MultiplyAccumulate(_coefficients, 1, _offset - 1);
            _buffer.ShiftAddHead(accu);
            return _buffer.MultiplyAccumulate(_coefficients, _offset, _offset);
        }

        public Complex[] ProcessSamples(Complex[] samples)
        {
            var transformSamples = new Complex[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                transformSamples[i] = ProcessSamples(samples[i]);
            }
            return transformSamples;
        }

        public double[] ProcessSamples(Array samples)
        {
            var transformSamples = new double[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                transformSamples[i] = ProcessSamples((Complex)Convert.ToDouble(samples.GetValue(i))).Re;
            }
            return transformSamples;
        }

        public double[] ProcessSamples(double[] samples)
        {
            var transformSamples = new double[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                transformSamples[i] = ProcessSamples((Complex)samples[i]).Re;
            }
            return transformSamples;
        }

        public List<double> ProcessSamples(IList samples)
        {
            var tmpList = new List<double>();
            foreach (var curSample in samples)
            {
                tmpList.Add(ProcessSamples((Complex)Convert.ToDouble(curSample)).Re);
            }                
            return tmpList;
        }

        public List<double> ProcessSamples(List<double> samples)
        {
            var tmpList = new List<double>();
            foreach (var d in samples)
                tmpList.Add(ProcessSamples((Complex)d).Re);
            return tmpList;
        }

        /// <summary>
        /// Zeroes the state so that the next sample starts a new stream.
        /// </summary>
        public void Reset()
        {
            _buffer.Reset();
        }
    }
}

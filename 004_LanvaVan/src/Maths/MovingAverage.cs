/*
 * Abstract sample buffer built on Pipe<T> and sized by the constructor, exposed as a function
 * whose value is an average of the buffered samples. Each Value call first pushes its input into
 * the pipe and then asks the subclass's CalculateAverage for the result, so every call changes
 * state. Optional coefficients weight the samples and must match the pipe size.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

using LanvaVan.Utils.Collections;

namespace LanvaVan.Maths
{
    [Serializable]
    public abstract class MovingAverage<T> : Pipe<T>, Functions.IFunction<T, double>, Functions.IFunction
    {
        private double[] _coefficients;

        /// <summary>
        /// Chains to the size-only constructor first, so Size is set before the Coefficients setter
        /// checks the length against it.
        /// </summary>
        public MovingAverage(int size, params double[] coefficients)
            : this(size)
        {
            Coefficients = coefficients;
        }

        public MovingAverage(int size)
            : base(size)
        { }

        protected abstract double CalculateAverage();

        /// <summary>
        /// Recomputed on each read; nothing is cached.
        /// </summary>
        public double Average { get { return CalculateAverage(); } }

        public double[] Coefficients
        {
            get { return _coefficients; }
            set
            {
                // Null is allowed and means unweighted; a non-null array must have one coefficient
                // per slot, so size 3 needs three.
                if (value != null && value.Length != Size)
                    throw new ArgumentException("Size does not match");

                _coefficients = value;
            }
        }

        List<double> Functions.IFunction<T, double>.Coefficients
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public double Value(T x)
        {
            Add(x);
            return Average;
        }

        public double Value(params T[] x)
        {
            AddRange(x);
            return Average;
        }

        public double Value(IList<T> x)
        {
            AddRange(x);
            return Average;
        }

        public List<double> Values(IList<T> xList)
        {
            throw new Exception("The method or operation is not supported.");
        }

        public List<double> Values(params T[] xParams)
        {
            throw new Exception("The method or operation is not supported.");
        }

        public string ToString(string format)
        {
            return String.Empty;
        }

        public double Reverse(T x)
        {
            throw new NotSupportedException();
        }
    }
}

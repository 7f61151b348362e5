/*
 * Turns a stream of samples into a queue of rates of change. Each value after the first enqueues
 * (value − previous) / DeltaT, so n samples give n − 1 entries. The previous sample is kept apart
 * from the queue, so Dequeue and Peek act only on computed rates and never forget it; only Clear
 * does. The copy constructors feed each source item through Enqueue during construction, so they
 * divide by whatever DeltaT holds at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Utils.Collections
{
    public class DerivativeQueue : ICollection, IEnumerable
    {
        private Queue<double> _derivativeQueue;
        private Nullable<double> _lastItemEnqueued = null;

        public DerivativeQueue()
        {
            Derivative = new Queue<double>();
        }

        public DerivativeQueue(Queue<double> queue)
        {
            Derivative = new Queue<double>();
            foreach (double item in queue.ToArray())
                Enqueue(item);
        }

        public DerivativeQueue(System.Collections.Queue queue)
        {
            Derivative = new Queue<double>();
            foreach (object item in queue.ToArray())
                Enqueue(item);
        }

        public double DeltaT
        {
            get;
            set;
        }

        #region ICollection Members

        private Queue<double> Derivative
        {
            get
            {
                return _derivativeQueue;
            }
            set
            {
                _derivativeQueue = value;
            }

        }

        public void Enqueue(object item)
        {
            double itemDouble = Convert.ToDouble(item);

            if (_lastItemEnqueued.HasValue)
            {
                // Example: with DeltaT 0.5, enqueueing 2 then 3 stores (3 − 2) / 0.5 = 2. Double
                // division never throws, so a DeltaT of 0 yields ±Infinity, or NaN when two equal
                // samples arrive.
                double computedDerivative = (itemDouble - Convert.ToDouble(_lastItemEnqueued)) / this.DeltaT;
                this.Derivative.Enqueue(computedDerivative);
            }
            _lastItemEnqueued = itemDouble;
        }

        public void Dequeue()
        {
            // Throws InvalidOperationException from Queue<double> when no rate is queued; the same
            // holds for Peek.
            this.Derivative.Dequeue();
        }

        public double Peek()
        {
            return this.Derivative.Peek();
        }

        public double[] ToArray()
        {
            return this.Derivative.ToArray();
        }

        public void CopyTo(Array array, int index)
        {
            double[] derivativeArray = array as double[];
            // Only a double[] is accepted; any other array type, even object[], throws here before
            // anything is copied.
            if (derivativeArray == null)
                throw new Exception("Cannot cast parameter Array to double[], incompatible types.");
            this.Derivative.CopyTo(derivativeArray, index);
        }

        public void Clear()
        {
            this.Derivative.Clear();
            // Forgetting the last sample means the next Enqueue starts a new series and produces
            // no rate.
            _lastItemEnqueued = null;
        }

        public int Count
        {
            get { return Derivative.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion

        #region IEnumerable Members
        public IEnumerator GetEnumerator()
        {
            return Derivative.GetEnumerator() as IEnumerator;
        }
        #endregion
    }
}

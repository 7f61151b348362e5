/*
 * Keeps a sliding window of the latest valueCount (x, y) points and recomputes their least-squares
 * slope on every enqueue, so readers get a smoothed rate of change. One lock guards both the queue
 * and the cached slope, covering EnqueueValue and Reset alike.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRILATO.MicrocellHC.Stability
{
    internal class RollingDerivative
    {
        private readonly object sync;

        private readonly int maxLength;

        private readonly Queue<PointD> values;

        private struct PointD
        {
            public double X { get; }
            public double Y { get; }

            public PointD(double x, double y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// Stays NaN until the window holds at least two points, and returns to NaN after Reset.
        /// </summary>
        private double currentDerivative = double.NaN;

        public RollingDerivative(int valueCount)
        {
            this.sync = new object();

            this.values = new Queue<PointD>();

            this.maxLength = valueCount;
        }

        public double Derivative { get { return this.currentDerivative; } }

        public void EnqueueValue(double x, double y)
        {
            lock (this.sync)
            {
                this.values.Enqueue(new PointD(x, y));

                // Points arrive one at a time, so a single dequeue keeps the window at maxLength.
                if (this.values.Count > this.maxLength) this.values.Dequeue();

                this.currentDerivative = CalculateDerivative();
            }
        }

        public void Reset()
        {
            lock (this.sync)
            {
                this.values.Clear();
                this.currentDerivative = double.NaN;
            }
        }

        private double CalculateDerivative()
        {
            // A slope needs at least two points, so fewer than two give NaN.
            if (this.values.Count < 2) return double.NaN;

            var values = this.values.ToList();

            var avgX = values.Average(p => p.X);
            var avgY = values.Average(p => p.Y);

            var numer = 0.0;
            var denom = 0.0;
            for (var i = 0; i < values.Count; i++)
            {
                var dx = values[i].X - avgX; // just a temporary result which is used twice
                var dy = values[i].Y - avgY;

                numer += dx * dy;
                denom += dx * dx;
            }

            // Example: points (0,1), (1,3), (2,5) average to (1,3), giving numer 2+0+2 = 4 and
            // denom 1+0+1 = 2, so the slope is 2. If all x are equal, both sums are zero and the
            // result is positive infinity.
            if (denom != 0) return numer / denom; // this is where the magic happens
            else if (numer != 0) return 0; // numer is non-zero, so to speak "0 / 0"
            else return double.PositiveInfinity; // there is no time difference, but there should be. this could only happen if Enqueue changes, and is just a safeguard.
        }
    }
}

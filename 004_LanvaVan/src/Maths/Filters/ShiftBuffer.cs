/*
 * Fixed-size circular buffer whose logical index 0 is the newest entry. ShiftAddHead moves the
 * head one slot back and writes there. The indexer and MultiplyAccumulate read forward from the
 * head, wrapping at size.
 */
using System;

namespace LanvaVan.Maths.Filters
{
    public class ShiftBuffer
    {
        /// <summary>
        /// Physical slot of the newest entry.
        /// </summary>
        int offset;
        private readonly int size;
        private readonly Complex[] buffer;

        public ShiftBuffer(int size)
        {
            this.size = size;
            buffer = new Complex[size];
        }

        /// <summary>
        /// Uses the given array itself as storage, so changes made through either are seen by both.
        /// </summary>
        public ShiftBuffer(Complex[] buffer)
        {
            size = buffer.Length;
            this.buffer = buffer;
        }

        public void ShiftAddHead(Complex sample)
        {
            // From slot 0 the head wraps to size − 1. With size 4 the first sample lands in slot
            // 3, and this[1] then reads slot 0.
            offset = offset != 0 ? offset - 1 : size - 1;
            buffer[offset] = sample;
        }

        public Complex this[int index]
        {
            get
            {
                return buffer[(offset + index) % size];
            }
            set
            {
                buffer[(offset + index) % size] = value;
            }
        }

        public Complex MultiplyAccumulate(Complex[] samples)
        {
            int count = Math.Min(samples.Length, size);
            Complex accu = Complex.Zero;
            int i = offset;
            for (int k = 0; k < count; k++)
            {
                accu += samples[k] * buffer[i];
                i = (i + 1) % size;
            }
            return accu;
        }

        public Complex MultiplyAccumulate(Complex[] samples, int sampleOffset, int count)
        {
            // Stops at whichever comes first: the end of samples, size entries or count entries.
            // samples[sampleOffset] pairs with the newest entry.
            int end = Math.Min(Math.Min(samples.Length, size + sampleOffset), count + sampleOffset);
            Complex accu = Complex.Zero;
            int i = offset;
            for (int k = sampleOffset; k < end; k++)
            {
                accu += samples[k] * buffer[i];
                i = (i + 1) % size;
            }
            return accu;
        }

        public void Reset()
        {
            // Offset is left unchanged; only the stored values become zero.
            for (int i = 0; i < size; i++)
            {
                buffer[i] = Complex.Zero;
            }
        }
    }
}

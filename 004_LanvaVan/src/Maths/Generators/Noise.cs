using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Generators
{
    /// <summary>
    /// Noise with a fixed seed, so the same input and amplitude always give the same output. Test
    /// signals can be compared across runs.
    /// </summary>
    public class Noise
    {
        /// <summary>
        /// Adds random value noise to inputed signal
        /// </summary>
        /// <param name="input">Inputed signal</param>
        /// <param name="noiseAmplitude">Amplitude of the added random error</param>
        public static System.Collections.IList AddRandom(System.Collections.IList input, double noiseAmplitude)
        {
            double noise = 0.0;
            List<double> result = new List<double>(input.Count);

            // A new generator with the same seed per call, so repeated calls add identical noise
            // rather than continuing the sequence.
            Random rnd = new Random(453786);

            for (int i = 0; i < input.Count; i++)
            {
                // Next excludes its upper bound, so the noise lies in [-amplitude/2, amplitude/2).
                // Example: amplitude 4 gives values from -2 up to just under 2.
                noise = rnd.Next(-1000000, 1000000) * noiseAmplitude / 2000000.0;
                result.Add(Convert.ToDouble(input[i]) + noise);
            }

            return result;
        }

        /// <summary>
        /// Adds random value noise to inputed signal
        /// </summary>
        /// <param name="input">Inputed signal</param>
        /// <param name="noiseAmplitude">Amplitude of the added random error</param>
        public static List<double> AddRandom(List<double> input, double noiseAmplitude)
        {
            double noise = 0.0;
            List<double> result = new List<double>(input.Count);

            // Same seed as the non-generic overload, so both overloads add the same noise for the
            // same input.
            Random rnd = new Random(453786);

            for (int i = 0; i < input.Count; i++)
            {
                noise = rnd.Next(-1000000, 1000000) * noiseAmplitude / 2000000.0;
                result.Add(input[i] + noise);
            }

            return result;
        }
    }
}

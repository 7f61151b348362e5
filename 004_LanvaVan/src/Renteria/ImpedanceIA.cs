/*
 * Provides shared impedance helpers: an abstract offset measurement, an exception for impedance
 * failures, and static routines that relate the applied frequency, the sampling frequency and the
 * FFT bin index. When the applied frequency reaches the sampling frequency the signal folds back.
 * FrequencyToFAlias gives the folded frequency, FrequencyToIndex turns that into a bin, and
 * IndexToFrequency goes back by adding whole multiples of the sampling frequency. The remaining
 * helpers compute acquisition and settling times and pick list entries by index.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FIA.IA;
using LanvaVan.Maths.Functions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;

namespace LanvaVan.Renteria
{
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public abstract class ImpedanceOffsetMeasurement
    {
        public double SampledMeanX { get; set; }
        public double SampledMeanY { get; set; }

        protected ImpedanceOffsetMeasurement()
        {
        }

        /// <summary>
        /// Subclasses implement the measurement itself; the two means are public settable
        /// properties.
        /// </summary>
        public abstract void Sample();
    }

    [Serializable]
    public class ImpedanceException : Exception
    {
        public ImpedanceException(string message)
            : base(message)
        { }
    }

    class Impedance
    {
        internal const string CategoryAttribute_FIA = " F.I.A. - output ";

        internal const string Description_Amplitude = "Get or Set the amplitude (=Vpp/2) in V.";
        internal const string Description_CustomFrequency = "Multiply factor for wave type custom-frequency";
        internal const string Description_LineFrequencyFilter = "Lowpass filter (switch on f<1 Hz)";
        internal const string Description_Frequency = "Get or set the frequency of the DSG";
        internal const string Description_CyclesInRawData = "The number of cycles of Falias frequency using the current settings";
        internal const string Description_MinPointsPerSinus = "Minimum points per sinus-period/cycle to sample";
        internal const string Description_AcquisitionTime = "Duration of the acquisition of the signal";
        internal const string Description_CyclesInAveragedData = "Number of cycles in averaged(=fft) data";

        internal const string Cat_FIA_Calc_Channel_MinMaxMean = "Min max mean";

        /// <summary>
        /// Gives the duration of rawDataCycles periods. For example, 50 Hz and 10 cycles give 0.2
        /// s, and a frequencyApplied of 0 gives positive infinity.
        /// </summary>
        public static double Calculate_AcquisitionTime(double frequencyApplied, int rawDataCycles)
        {
            return (1.0 / frequencyApplied) * Convert.ToDouble(rawDataCycles);
        }

        /// <summary>
        /// A is a minimum fraction of a period and B is the requested number of periods. If
        /// maximumTime is below A, A is returned even though it exceeds the maximum; otherwise B is
        /// capped at maximumTime. For example, at 10 Hz with fraction 0.5, a maximum of 1 s and 20
        /// cycles, A is 0.05, B is 2 and the result is 1 s; with 5 cycles, B is 0.5 and is
        /// returned.
        /// </summary>
        public static double WaitForSteadyStateTime(double frequency, double waitSteadyStateMinCycleFraction, double maximumTime, int waitSteadyStateNrCycles)
        {
            double criticalSteadyState_A = waitSteadyStateMinCycleFraction / frequency;

            double waitSteadyStateNrCycles_B = (double)waitSteadyStateNrCycles / frequency;

            double waitSteadyState_time;

            if (maximumTime < criticalSteadyState_A)
                waitSteadyState_time = criticalSteadyState_A;

            else if (waitSteadyStateNrCycles_B > maximumTime)
                waitSteadyState_time = maximumTime;

            else
                waitSteadyState_time = waitSteadyStateNrCycles_B;

            return waitSteadyState_time;
        }

        /// <summary>
        /// Index 0 is the DC bin and always maps to 0 Hz. Other bins are scaled by binFrequency and
        /// then moved up into the band of the applied frequency.
        /// </summary>
        public static double IndexToFrequency(int index, double frequencyApplied, double samplingFrequency, double binFrequency)
        {
            if (index == 0) return 0;
            return Impedance.FAliasToFrequency(IndexToFrequency(index, binFrequency), frequencyApplied, samplingFrequency);
        }

        private static double IndexToFrequency(int index, double binFrequency)
        {
            return index * binFrequency;
        }

        private static double FAliasToFrequency(double fftFrequency, double appliedFrequency, double samplingFrequency)
        {
            // Below the sampling frequency the bin frequency is returned unchanged. At equal
            // frequencies the factor is 1, so one sampling frequency is added.
            if (samplingFrequency > appliedFrequency)
            {
                return fftFrequency;
            }

            // Math.Floor rounds down to whole sampling periods. For example, 2500 Hz
            // applied at 1000 Hz sampling gives 2, so bin frequency f maps to 2000 + f.
            int minimum_FrequencyMultiplyFactor = Convert.ToInt32(Math.Floor(appliedFrequency / samplingFrequency));
            return samplingFrequency * Convert.ToDouble(minimum_FrequencyMultiplyFactor) + fftFrequency;
        }

        /// <summary>
        /// Takes the phase advance per sample modulo 2π and scales the frequency by the remainder.
        /// For example, 2500 Hz at 1000 Hz sampling gives wt_lo 5π and foldback π, so the result is
        /// 500 Hz; a frequency equal to the sampling rate folds to 0.
        /// </summary>
        public static double FrequencyToFAlias(double frequencyOfInterest, double samplingFrequency)
        {
            if (samplingFrequency > frequencyOfInterest)
            {
                return frequencyOfInterest;
            }

            double wt = 2 * Math.PI * frequencyOfInterest;
            double wt_lo = wt / samplingFrequency;
            double wt_foldback = wt_lo % (2 * Math.PI);
            return frequencyOfInterest * wt_foldback / wt_lo;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even neighbour.
        /// For example, 500 Hz with 30 Hz bins is about 16.67 and becomes bin 17.
        /// </summary>
        public static int FrequencyToIndex(double frequency, double samplingFrequency, double binFrequency)
        {
            return Convert.ToInt32(FrequencyToFAlias(frequency, samplingFrequency) / binFrequency);
        }

        /// <summary>
        /// Indices at or beyond h.Count are skipped, so the result can be shorter than indices.
        /// Order and repeats follow indices.
        /// </summary>
        public static List<T> FilterResultsOfInterest<T>(IList<T> h, IList<int> indices)
        {
            List<T> result = new List<T>();
            foreach (int index in indices)
            {
                if (index < h.Count)
                {
                    result.Add(h[index]);
                }
            }
            return result;
        }

    }
}

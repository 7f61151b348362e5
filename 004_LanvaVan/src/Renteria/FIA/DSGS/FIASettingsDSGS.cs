/*
 * Holds the signal setup that ImpedanceAnalyzerDSGS.ApplyFIASettings copies into the analyzer: a
 * SinusCalculator plus a requested amplitude. The first constructor builds the calculator from a
 * frequency, a points-per-cycle count and a minimum time step. The second wraps an existing
 * calculator and leaves Amplitude at 0, and ApplyFIASettings still passes that 0 through the
 * analyzer's Amplitude setter.
 */
using System;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.DSGS;

namespace LanvaVan.Renteria.FIA.DSGS
{
    class FIASettingsDSGS : FIASettings
    {
        public FIASettingsDSGS(double frequencyApplied, double amplitude, int nrOfPointsPerCycle, int tStepMin)
        {
            // The points-per-cycle count is first turned into a sample count, and that count, not
            // the raw argument, sizes the calculator.
            int nsamples = SinusCalculator.Points2ToN(nrOfPointsPerCycle);
            SinusCalculator = SinusCalculator.FromN2Sample(frequencyApplied, tStepMin, nsamples);
            Amplitude = amplitude;
        }

        public FIASettingsDSGS(SinusCalculator s)
        {
            SinusCalculator = s;
        }

        public SinusCalculator SinusCalculator { get; set; }

        public double Amplitude {get;set;}

        protected override bool IsUnderSampled()
        {
            return false;
        }
        public override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData, int additionsPerPoint)
        {
            throw new NotImplementedException();
        }
        [Obsolete("Calculation (1) old fashion, with prime problem",false)]
        internal override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int pointsInAveragedData, double minPointsPerCycleInAverageData)
        {
            throw new NotImplementedException();
        }
        public override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignores this instance's state and returns a fresh settings object built from the
        /// arguments; it is a separate overload, not an override of the base versions.
        /// </summary>
        public FIASettings CalculateSettings(double frequencyApplied, double amplitude, int nrOfPointsPerCycle, int tStepMin)
        {
            return new FIASettingsDSGS(frequencyApplied, amplitude, nrOfPointsPerCycle, tStepMin);
        }

        public override string ToString()
        {
            return SinusCalculator.ToString();
        }

    }
}

using System;
using System.Collections.Generic;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Simulation.Analyzers
{
    /// <summary>
    /// This class is used to analyze automatic current range settings after experiment
    /// was performed. Analyzer detects if underload has occured and makes suggestion
    /// for new current range settings.
    /// </summary>
    public class UnderloadAnalyzer
    {
        /// <summary>
        /// Three outcomes: no underload, underload with no better range available, or underload
        /// where a more sensitive range is suggested.
        /// </summary>
        public enum UnderloadStatus
        {
            NoUnderload, UnderloadNotImprovable, UnderloadImproveCr
        }

        /// <summary>
        /// Upper limit for the duration factor in the raw-sample overload; zero after the
        /// parameterless constructor.
        /// </summary>
        private readonly double _maxTime;
        private readonly HEI _hei;

        /// <summary>
        /// This constructor sets no HEI; only the analysis of plain current values can be used with it.
        /// </summary>
        public UnderloadAnalyzer()
        {
            // With a zero limit any positive duration factor exceeds it, so the raw-sample
            // overload could never suggest a change.
            _maxTime = 0;
            _hei = null;
        }
        public UnderloadAnalyzer(double maxTime, HEI hei)
        {
            _maxTime = maxTime;
            _hei = hei;
        }

        /// <summary>
        /// Analyzes current samples and checks if they are eligible for
        /// underload. Underload is suggested if all samples are
        /// smaller than five percent of currently selected range.
        /// </summary>
        /// <param name="samples">Current samples as raw ADC values.</param>
        /// <returns>Underload status.</returns>
        public UnderloadStatus Analyze(IList<Adc164RawCrSample> samples)
        {
            // A null list counts as no underload; an empty list reaches the end of the loop with
            // no range and also returns no underload.
            if (samples == null)
            {
                return UnderloadStatus.NoUnderload;
            }
            // The null check on samples runs first, so a null list returns even when no HEI was
            // set.
            if (_hei == null)
            {
                throw new InvalidOperationException("Wrong constructor used, no HEI set");
            }
            bool noUnderload = true;
            CurrentRange? selectedRange = null;
            bool ecd = false;
            foreach (Adc164RawCrSample sample in samples)
            {
                // Tracks the lowest enum value of CurrentRange seen, and the ECD flag of the
                // sample that set it.
                if (!selectedRange.HasValue || selectedRange > sample.CurrentRange)
                {
                    selectedRange = sample.CurrentRange;
                    ecd = sample.adc164RawSample.EcdOn;
                }
                // The raw ADC value is taken as a fraction of full scale, so 0.05 means five
                // percent of the range; one sample at or above it ends the search.
                if (Math.Abs(sample.adc164RawSample.ToDouble()) >= UnderloadTrigger)
                {
                    noUnderload = false;
                    break;
                }
            }
            if (noUnderload && selectedRange.HasValue)
            {
                CurrentRange? newCR = null;
                CurrentRangeProperties cr = null;
                foreach (CurrentRange candidateRange in Enum.GetValues(typeof(CurrentRange)))
                {
                    // Candidates are chosen by comparing enum names as strings, not by their
                    // multipliers, so this relies on how the range names sort.
                    if (string.Compare(candidateRange.ToString(), selectedRange.ToString(), StringComparison.InvariantCulture) > 0)
                    {
                        // Among the candidates, the one with the largest multiplier that the
                        // hardware supports wins.
                        if (!newCR.HasValue || (CurrentRangeConverter.ConvertToMultiplier(newCR.Value) < CurrentRangeConverter.ConvertToMultiplier(candidateRange)))
                        {
                            CurrentRangeProperties props = null;
                            if (ecd)
                            {
                                // With ECD on, the range properties come from the HECD module
                                // instead of the main signal module.
                                var signalModuleProps = _hei.AdditionalRenteriaModules.FindModule<HECD>().GetRenteriaModuleProperties() as SignalModuleProperties;
                                if (signalModuleProps != null)
                                {
                                    props = signalModuleProps.FindCurrentRangeProperties(candidateRange);
                                }
                            }
                            else
                            {
                                props = _hei.FindSignalModuleCurrentRangeProperties(candidateRange);
                            }
                            // A range counts only if the active module reports properties for it.
                            if (props != null)
                            {
                                newCR = candidateRange;
                                cr = props;
                            }
                        }
                    }
                }
                if (!newCR.HasValue)
                {
                    return UnderloadStatus.UnderloadNotImprovable;
                }
                // cr holds the properties of newCR, the range that was chosen.
                if (cr == null)
                {
                    return UnderloadStatus.UnderloadNotImprovable;
                }
                //change in duration after current range change is calculated based
                //on the first five seconds
                double durationFactor = FirstFewSeconds / cr.BandWidth.DblValue;
                //Changing current range is not possible if the duration factor is greater
                //than maximal time
                if (durationFactor > _maxTime)
                {
                    return UnderloadStatus.UnderloadNotImprovable;
                }
                return UnderloadStatus.UnderloadImproveCr;
            }

            return UnderloadStatus.NoUnderload;
        }

        /// <summary>
        /// Analyzes current samples from pXnnn modules and checks if they are eligible for
        /// underload. Underload is suggested if all samples are
        /// smaller than five percent of currently selected range.
        /// </summary>
        /// <param name="samples">Current samples</param>
        /// <param name="currentRange">Currently selected current range</param>
        /// <returns></returns>
        public UnderloadStatus Analyze(IList<double> samples, CurrentRange currentRange)
        {
            if (samples == null)
            {
                return UnderloadStatus.NoUnderload;
            }
            bool noUnderload = true;
            foreach (double sample in samples)
            {
                // The multiplier turns each current into a fraction of the selected range before
                // it is compared with the trigger.
                var multiplier = CurrentRangeConverter.ConvertToMultiplier(currentRange);
                if (Math.Abs(sample / multiplier) >= UnderloadTrigger)
                {
                    noUnderload = false;
                    break;
                }
            }
            if (noUnderload)
            {
                CurrentRange? newCR = null;
                foreach (CurrentRange candidateRange in Enum.GetValues(typeof(CurrentRange)))
                {
                    var newMultiplier = CurrentRangeConverter.ConvertToMultiplier(candidateRange);
                    var currentMultiplier = CurrentRangeConverter.ConvertToMultiplier(currentRange);
                    // In this overload a more sensitive range has a smaller multiplier; the
                    // largest one below the current multiplier is chosen.
                    if (newMultiplier < currentMultiplier)
                    {
                        if (!newCR.HasValue || (CurrentRangeConverter.ConvertToMultiplier(newCR.Value) < newMultiplier))
                        {
                            newCR = candidateRange;
                        }
                    }
                }
                if (!newCR.HasValue)
                {
                    return UnderloadStatus.UnderloadNotImprovable;
                }
                // No hardware check is made here, so any smaller range in the enum makes the
                // underload improvable.
                return UnderloadStatus.UnderloadImproveCr;
            }

            return UnderloadStatus.NoUnderload;
        }

        /// <summary>
        /// Analyzes current samples of a Frequency response measurement and checks if they are eligible for
        /// underload.
        /// </summary>
        /// <param name="baseCurrent">BaseCurrent measurements</param>
        /// <param name="acCurrent">Ac current measurements</param>
        /// <param name="frequency">Frequency</param>
        /// <returns></returns>
        public UnderloadStatus Analyze(List<Adc164RawCrSample> baseCurrent, List<double> acCurrent, double frequency)
        {
            // Unlike the raw-sample overload, this one needs the HEI before it checks its inputs.
            if (_hei == null)
            {
                throw new InvalidOperationException("Wrong constructor used, no HEI set");
            }
            if (baseCurrent == null || acCurrent == null || baseCurrent.Count <= 0 || acCurrent.Count <= 0)
            {
                return UnderloadStatus.NoUnderload;
            }
            CurrentRange? selectedRange = null;
            bool ecdOn = false;
            // Only the pairs present in both lists are checked; extra entries in the longer list
            // are ignored.
            for (int i = 0; i < baseCurrent.Count && i < acCurrent.Count; i++)
            {//each sample "converted" to IAc+IDc form
                var sample = baseCurrent[i];
                var dcCurr = sample.ToDouble();
                // The AC value is divided by the sine effective-value factor and added to the DC
                // value with the same sign, giving a rough peak magnitude.
                var converted = Math.Abs(dcCurr + (dcCurr < 0 ? -1 : 1) * Math.Abs(acCurrent[i] / SignalGenerator.EffectiveValueFactor_Sine));
                // Here the trigger is scaled by each sample's own range multiplier, not applied to
                // a normalized value.
                if (converted >= UnderloadTrigger * CurrentRangeConverter.ConvertToMultiplier(baseCurrent[i].CurrentRange))
                {//if one sample is greater than underload trigger, than there is no underload
                    return UnderloadStatus.NoUnderload;
                }
                if (selectedRange.HasValue && selectedRange <= baseCurrent[i].CurrentRange)
                {//the smallest current range of all samples, ECD on|off flag
                    continue;
                }
                selectedRange = baseCurrent[i].CurrentRange;
                ecdOn = baseCurrent[i].adc164RawSample.EcdOn;
            }
            // Both lists are non-empty and the loop ran at least once without returning, so
            // selectedRange has a value here.
            var selectedRangeMulti = CurrentRangeConverter.ConvertToMultiplier(selectedRange.Value);//With selected range as small as possible
            // Find smaller ranges to the selected one from a global collection of range types
            CurrentRange? newCR = null;
            foreach (CurrentRange cr in Enum.GetValues(typeof(CurrentRange)))
            {
                var newCRMulti = CurrentRangeConverter.ConvertToMultiplier(cr);
                if (newCRMulti < selectedRangeMulti)
                {
                    if (!newCR.HasValue || CurrentRangeConverter.ConvertToMultiplier(newCR.Value) < newCRMulti)
                    {
                        newCR = cr;
                    }
                }
            }
            if (!newCR.HasValue)
            {//no smaller range than the selected one -> not improvable
                return UnderloadStatus.UnderloadNotImprovable;
            }
            // Find the properties of the selected range
            CurrentRangeProperties selectedCrProperties = null;
            if (ecdOn)
            {
                var signalModuleProps = _hei.AdditionalRenteriaModules.FindModule<HECD>().GetRenteriaModuleProperties() as SignalModuleProperties;
                if (signalModuleProps != null)
                {
                    selectedCrProperties = signalModuleProps.FindCurrentRangeProperties(newCR.Value);
                }
            }
            else
            {
                selectedCrProperties = _hei.FindSignalModuleCurrentRangeProperties(newCR.Value);                
            }
            // If neither the signal module nor ECD knows the range, a booster module is tried as a
            // last resort.
            if (selectedCrProperties == null)
            {//search for a booster
                if (_hei.HBooster != null)
                {
                    var signalModuleProps = _hei.AdditionalRenteriaModules.FindModule<HBooster>().GetRenteriaModuleProperties() as SignalModuleProperties;
                    if (signalModuleProps != null)
                    {
                        selectedCrProperties = signalModuleProps.FindCurrentRangeProperties(newCR.Value);
                    }
                }
            }
            if (selectedCrProperties == null)
            {
                return UnderloadStatus.UnderloadNotImprovable;
            }
            //maximal frequency after current range change is calculated based
            //on the bandwidth of our "low pass filter"
            var maxDur = FreqUnderloadFactor * selectedCrProperties.BandWidth.DblValue;
            // Changing current range is not possible if the frequency is greater
            //than the maximal frequency.
            if (frequency > maxDur)
            {//there would be underload by using of a different CR
                return UnderloadStatus.UnderloadNotImprovable;
            }

            return UnderloadStatus.UnderloadImproveCr;
        }

        #region Constants
        private const double UnderloadTrigger = 0.05;
        private const double FirstFewSeconds = 5;
        //Frequency underload factor
        private const double FreqUnderloadFactor = 0.176; 
        #endregion
    }
}

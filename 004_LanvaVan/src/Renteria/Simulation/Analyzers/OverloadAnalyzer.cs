/*
 * Classifies measured current samples as having no overload, exceeding the current range's
 * linearity limit, or clipping the ADC. It uses separate "improvable" statuses when the gain is
 * above Gain_1 or the range is below the highest one. The constructor reads the current ranges and
 * their linearity limits from the electrochemical interface; without an interface, only the ADC
 * checks apply. Each public method maps its input to one status per sample through an
 * AnalyzeSample or AnalyzeValue overload. It then returns that array directly or passes it to
 * ProcessResults, which reduces it to at most one warning per status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Maths.Generators;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Simulation.Analyzers
{
    internal class OverloadAnalyzer
    {
        /// <summary>
        /// The numeric values rank severity, because two checks are combined by taking the larger
        /// value. An improvable status outranks a plain one, and an ADC status outranks the current
        /// range status of the same kind. Example: AdcOverload (2) combined with
        /// CrOverloadImprovable (3) gives CrOverloadImprovable.
        /// </summary>
        public enum OverloadStatus
        {
            NoOverload = 0,
            CrOverload = 1,
            AdcOverload = 2,
            CrOverloadImprovable = 3,
            AdcOverloadImprovable = 4,
        }

        /// <summary>
        /// Number of consecutive equal statuses ProcessResults needs before it reports one; never
        /// below 1.
        /// </summary>
        private readonly int _nrOfOccurrences;
        private readonly ICommand _command;
        /// <summary>
        /// Linearity properties per current range. The dictionary stays empty when no interface is
        /// given, and then every current range check is skipped.
        /// </summary>
        private readonly Dictionary<CurrentRange, CurrentRangeProperties> _crProperties = new Dictionary<CurrentRange, CurrentRangeProperties>();
        /// <summary>
        /// Highest range the interface offers, and a range below it makes an overload improvable.
        /// It stays CR00_1000A when no interface is given.
        /// </summary>
        private readonly CurrentRange _highestCR = CurrentRange.CR00_1000A;

        /// <summary>
        /// Dictionary.Add throws if the interface reports the same current range twice.
        /// </summary>
        public OverloadAnalyzer(HEI hei, int nrOfOccurrences, ICommand command)
        {
            _nrOfOccurrences = nrOfOccurrences;
            if (_nrOfOccurrences <= 1)
            {
                _nrOfOccurrences = 1;
            }

            _command = command;

            if (hei != null)
            {
                _highestCR = hei.CurrentRanges.Max();
                foreach (CurrentRangeProperties currentRangeProperties in hei.FindSignalModuleCurrentRangeProperties())
                {
                    _crProperties.Add(currentRangeProperties.CurrentRange, currentRangeProperties);
                }
            }
        }

        /// <summary>
        /// Checks raw ADC samples, each of which carries its own gain and current range, and
        /// reduces the statuses to warnings.
        /// </summary>
        public List<ResultInfo> Analyze(Adc164RawCrSample[] samples)
        {
            var statusList = new OverloadStatus[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                Adc164RawCrSample sample = samples[i];
                statusList[i] = AnalyzeSample(sample);
            }
            return ProcessResults(statusList);
        }

        /// <summary>
        /// High-speed version that tests every value at one fixed current range and gain, then
        /// reduces the statuses to warnings.
        /// </summary>
        public List<ResultInfo> Analyze(List<double> values, HighSpeedVoltageConverter converter, CurrentRange currentRange, GainChannelSelector.GainSelectUser gain, ushort maxAdWord)
        {
            var statusList = new OverloadStatus[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                statusList[i] = AnalyzeValue(values[i], converter, currentRange, gain, maxAdWord);
            }
            return ProcessResults(statusList);
        }

        /// <summary>
        /// Same check as the high-speed Analyze overload, but returns the per-value statuses
        /// instead of warnings.
        /// </summary>
        public OverloadStatus[] AnalyzeHsCurrent(List<double> values, HighSpeedVoltageConverter converter, CurrentRange currentRange, GainChannelSelector.GainSelectUser gain, ushort maxAdWord)
        {
            var statusList = new OverloadStatus[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                statusList[i] = AnalyzeValue(values[i], converter, currentRange, gain, maxAdWord);
            }
            return statusList;
        }

        /// <summary>
        /// Version with no current range, so only ADC clipping can be detected and no current range
        /// status can occur.
        /// </summary>
        public List<ResultInfo> Analyze(List<double> values, HighSpeedVoltageConverter converter, GainChannelSelector.GainSelectUser gain, ushort maxAdWord)
        {
            var statusList = new OverloadStatus[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                statusList[i] = AnalyzeValue(values[i], converter, gain, maxAdWord);
            }
            return ProcessResults(statusList);
        }

        /// <summary>
        /// Checks base and AC current pairwise; items past the end of the shorter input are
        /// ignored.
        /// </summary>
        public List<ResultInfo> Analyze(Adc164RawCrSample[] baseCurrent, List<double> acCurrent)
        {
            int count = Math.Min(baseCurrent.Length, acCurrent.Count);
            var statusList = new OverloadStatus[count];
            for (int i = 0; i < baseCurrent.Length && i < acCurrent.Count; i++)
            {
                statusList[i] = AnalyzeValue(baseCurrent[i], acCurrent[i]);
            }
            return ProcessResults(statusList);
        }

        public OverloadStatus[] AnalyzeAcCurrent(Adc164RawCrSample[] baseCurrent, List<double> acCurrent)
        {
            int count = Math.Min(baseCurrent.Length, acCurrent.Count);
            var statusList = new OverloadStatus[count];
            for (int i = 0; i < baseCurrent.Length && i < acCurrent.Count; i++)
            {
                statusList[i] = AnalyzeValue(baseCurrent[i], acCurrent[i]);
            }
            return statusList;
        }

        /// <summary>
        /// Low 16 bits of all zeros or all ones count as clipping at either end of the scale. A
        /// clipped sample gives AdcOverloadImprovable at a gain above Gain_1. At Gain_1 it gives
        /// CrOverloadImprovable on a range below the highest, and AdcOverload on the highest range.
        /// </summary>
        private OverloadStatus AnalyzeSample(Adc164RawCrSample sample)
        {
            var adcOverload = OverloadStatus.NoOverload;
            if ((sample.adc164RawSample.AdWord & 0xFFFF) == 0 || (sample.adc164RawSample.AdWord & 0xFFFF) == 0xFFFF)
            {
                if (sample.adc164RawSample.Gain > ADCGain.Gain_1)
                {
                    adcOverload = OverloadStatus.AdcOverloadImprovable;
                }
                else if (sample.CurrentRange < _highestCR)
                {
                    adcOverload = OverloadStatus.CrOverloadImprovable;
                }
                else
                {
                    adcOverload = OverloadStatus.AdcOverload;
                }
            }

            var crOverload = OverloadStatus.NoOverload;
            if (_crProperties.ContainsKey(sample.CurrentRange))
            {
                // Linearity limits of 3 and 4 are replaced by 3.6 and 5; any other value is used
                // unchanged.
                double limit = _crProperties[sample.CurrentRange].Linearity.DblValue;
                if (limit == 3)
                {
                    limit = 3.6;
                }
                if (limit == 4)
                {
                    limit = 5;
                }

                // The sample's voltage is compared in absolute value, so negative readings are
                // treated the same as positive ones.
                if (Math.Abs(Adc164RawSample.ToVoltage(sample.adc164RawSample)) > limit)
                {
                    if (sample.CurrentRange < _highestCR)
                    {
                        crOverload = OverloadStatus.CrOverloadImprovable;
                    }
                    else
                    {
                        crOverload = OverloadStatus.CrOverload;
                    }
                }
            }

            return (OverloadStatus)Math.Max((int)adcOverload, (int)crOverload);
        }

        /// <summary>
        /// Divides the value by the range multiplier to express it relative to the range, and
        /// converts that result back to a raw word for the ADC test. Example: a value of 0.002 on a
        /// range with multiplier 0.001 gives 2, which is then compared with the linearity limit.
        /// </summary>
        private OverloadStatus AnalyzeValue(double value, HighSpeedVoltageConverter converter, CurrentRange currentRange, GainChannelSelector.GainSelectUser gain, ushort maxAdWord)
        {
            double multiplier = CurrentRangeConverter.ConvertToMultiplier(currentRange);
            double realCurrent = value / multiplier;
            ushort rawValue = converter.ToRawValue(realCurrent);

            var adcOverload = OverloadStatus.NoOverload;
            // Clipping here is a word of 0 or of at least maxAdWord, because the caller supplies
            // the high-speed ADC's full-scale word.
            if ((rawValue & 0xFFFF) == 0 || (rawValue & 0xFFFF) >= maxAdWord)
            {
                if (gain > GainChannelSelector.GainSelectUser.Gain1)
                {
                    adcOverload = OverloadStatus.AdcOverloadImprovable;
                }
                else if (currentRange < _highestCR)
                {
                    adcOverload = OverloadStatus.CrOverloadImprovable;
                }
                else
                {
                    adcOverload = OverloadStatus.AdcOverload;
                }
            }

            var crOverload = OverloadStatus.NoOverload;
            if (_crProperties.ContainsKey(currentRange))
            {
                double limit = _crProperties[currentRange].Linearity.DblValue;
                if (limit == 3)
                {
                    limit = 3.6;
                }
                if (limit == 4)
                {
                    limit = 5;
                }

                if (Math.Abs(realCurrent) > limit)
                {
                    if (currentRange < _highestCR)
                    {
                        crOverload = OverloadStatus.CrOverloadImprovable;
                    }
                    else
                    {
                        crOverload = OverloadStatus.CrOverload;
                    }
                }
            }

            return (OverloadStatus)Math.Max((int)adcOverload, (int)crOverload);
        }

        private OverloadStatus AnalyzeValue(double value, HighSpeedVoltageConverter converter, GainChannelSelector.GainSelectUser gain, ushort maxAdWord)
        {
            ushort rawValue = converter.ToRawValue(value);
            var adcOverload = OverloadStatus.NoOverload;
            if ((rawValue & 0xFFFF) == 0 || (rawValue & 0xFFFF) >= maxAdWord)
            {
                if (gain > GainChannelSelector.GainSelectUser.Gain1)
                {
                    adcOverload = OverloadStatus.AdcOverloadImprovable;
                }
                else
                {
                    adcOverload = OverloadStatus.AdcOverload;
                }
            }

            return adcOverload;
        }

        /// <summary>
        /// Adds the AC value divided by SignalGenerator.EffectiveValueFactor_Sine to the base
        /// current, in the direction of the base current; a zero base current counts as positive.
        /// The magnitude is then compared with the linearity limit times the range multiplier.
        /// Example: base 4, scaled AC 1.5, limit 5 and multiplier 1 give 5.5, which is over the
        /// limit. A range without linearity data always gives NoOverload.
        /// </summary>
        private OverloadStatus AnalyzeValue(Adc164RawCrSample baseCurrent, double acCurrent)
        {
            if (_crProperties.ContainsKey(baseCurrent.CurrentRange))
            {
                double currentValue = baseCurrent.ToDouble();
                double sum = currentValue + ((currentValue < 0 ? -1 : 1) * Math.Abs(acCurrent / SignalGenerator.EffectiveValueFactor_Sine));

                double limit = _crProperties[baseCurrent.CurrentRange].Linearity.DblValue;
                if (limit == 3)
                {
                    limit = 3.6;
                }
                if (limit == 4)
                {
                    limit = 5;
                }
                if (Math.Abs(sum) > limit * CurrentRangeConverter.ConvertToMultiplier(baseCurrent.CurrentRange))
                {
                    if (baseCurrent.CurrentRange < _highestCR)
                    {
                        return OverloadStatus.CrOverloadImprovable;
                    }
                    return OverloadStatus.CrOverload;
                }
            }
            return OverloadStatus.NoOverload;
        }

        /// <summary>
        /// Walks the statuses as runs of equal values and adds a warning when a run of any status
        /// other than NoOverload reaches _nrOfOccurrences. Each status is reported at most once,
        /// and both plain statuses share the not-improvable prompt. Example with _nrOfOccurrences 2
        /// and [3, 3, 2]: the run of 3 reaches 2 at index 1 and yields the improve-current-range
        /// warning, while the single 2 yields nothing.
        /// </summary>
        private List<ResultInfo> ProcessResults(OverloadStatus[] statusList)
        {
            var outputResults = new Dictionary<OverloadStatus, ResultInfo>();
            OverloadStatus lastStatus = OverloadStatus.NoOverload;
            int count = 1;

            for (int i = 0; i < statusList.Length; i++)
            {
                OverloadStatus status = statusList[i];
                if (status == lastStatus)
                {
                    count++;
                }
                else
                {
                    lastStatus = status;
                    count = 1;
                }

                // Testing count for equality means a run adds at most one warning even while it
                // keeps growing.
                if (count == _nrOfOccurrences && lastStatus != OverloadStatus.NoOverload && !outputResults.ContainsKey(status))
                {
                    var prompt = string.Empty;
                    switch (status)
                    {
                        case OverloadStatus.CrOverload:
                        case OverloadStatus.AdcOverload:
                            prompt = Resource.ValidationStringOverload_NotImprovable;
                            break;
                        case OverloadStatus.CrOverloadImprovable:
                            prompt = Resource.ValidationStringOverload_ImproveCR;
                            break;
                        case OverloadStatus.AdcOverloadImprovable:
                            prompt = Resource.ValidationStringOverload_ImproveGain;
                            break;
                    }
                    outputResults.Add(status, new ResultInfo(ResultInfo.ResultLevel.Warning, prompt, _command));
                }
            }
            return new List<ResultInfo>(outputResults.Values);
        }
    }
}

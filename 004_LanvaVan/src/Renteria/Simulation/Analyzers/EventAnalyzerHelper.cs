/*
 * Builds extra per-point result columns for a finished command: overload flags, current ranges,
 * cutoff and counter events, and logged user events. Each public Create method returns null when
 * the static Enabled switch is off or the command lacks the data it needs. Otherwise it returns an
 * output CommandParameter whose value is a List<string> with one entry per data point. Overload
 * columns come from OverloadAnalyzer or from property buffer checks, chosen by the command's
 * concrete type. Event columns start as empty strings sized to the CalcTime signal, and
 * FindClosestTimestamp maps each event time to a row by scanning forward, so later events in one
 * pass never land on an earlier row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Maths.Generators;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Simulation.Analyzers
{
    public static class EventAnalyzerHelper
    {
        public static readonly string OverloadParameterName = Resource.Overload;
        /// <summary>
        /// Global switch read first by every public Create method; when it is false each of them
        /// returns null without looking at the command.
        /// </summary>
        public static bool Enabled = true;

        /// <summary>
        /// Tries four cases in a fixed order and returns the first match's overload column, or null
        /// if none applies. A command whose type matches a case but fails that case's data test
        /// falls through to the later cases. For example, a CVLinearScanAdcHs without an external
        /// channel 2 can still be handled by the property buffer case if it implements
        /// IPropertyBufferSupport.
        /// </summary>
        public static ICommandParameter CreateOverloadParameter(IExecCommand command, Instrument instrument)
        {
            if (!Enabled)
            {
                return null;
            }

            // Cyclic voltammetry: check highspeed channel 2 with current range parameter
            var scanHs = command as CVLinearScanAdcHs;
            if (scanHs != null)
            {
                // The high-speed path is taken only when channel 2 is set to the external user
                // channel; any other selection moves on to the next case.
                if (scanHs.HighSpeedAdcSettings.GetGainChannel2Selector().UserChannel == GainChannelSelector.Channel2SelectUser.External)
                {
                    return CreateOverloadParameterCvLinearScan(scanHs);
                }
            }

            // Levels: check highspeed channel 2 with current range parameter
            var levelContainer = command as HighspeedLevelsContainer;
            if (levelContainer != null)
            {
                if (levelContainer.HighSpeedAdcSettings.GetGainChannel2Selector().UserChannel == GainChannelSelector.Channel2SelectUser.External)
                {
                    return CreateOverloadParameterLevelContainer(levelContainer, instrument);
                }
            }

            // AcVoltammetry: check highspeed channel 1 with calculated parameter
            var acVoltammetry = command as FHACVoltammetry;
            if (acVoltammetry != null)
            {
                // Both signals are required because the AC check combines the raw base current
                // with the calculated AC modulus.
                if (acVoltammetry.CommandParameters13.Contains("EI_0.Rawacvpulse0.Current") && acVoltammetry.CommandParameters13.Contains("Calcacvpulse1.IModulus"))
                {
                    return CreateOverloadParameterAcVoltammetry(acVoltammetry);
                }
            }

            // FH : check all property buffers for match with parameter
            var support = command as IPropertyBufferSupport;
            if (support != null)
            {
                // Property buffer commands are analysed only when the raw current signal is
                // present.
                if (command.CommandParameters13.Contains("EI_0.RawCurrent"))
                {
                    return CreateOverloadParameterFhBase(support, command);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the high-speed overload check on channel 2 and turns each status into text. Any
        /// status above NoOverload becomes the current overload message, or an empty string if that
        /// resource is null. NoOverload becomes an empty string, so the column has one entry per
        /// channel 2 value.
        /// </summary>
        private static ICommandParameter CreateOverloadParameterCvLinearScan(CVLinearScanAdcHs scanHs)
        {
            ICommandParameter parameter = scanHs.CommandParameters13["Channel2"];
            var gain = scanHs.HighSpeedAdcSettings.GetGainChannel2Selector().UserGain;
            // The converter is built from the channel 2 gain and selection, so the analyzer can
            // turn each current back into a raw ADC word and compare it with MaxAdWord.
            var voltageConverter = scanHs.HighSpeedAdc.GetSettingsConverter().HighSpeedVoltageConverter_Channel2(scanHs.HighSpeedAdcSettings.Channel2Gain, scanHs.HighSpeedAdcSettings.Channel2Selection);
            var currentRange = scanHs.MeasuredAtCurrentRange;

            // AnalyzeHsCurrent returns per-sample statuses without going through ProcessResults,
            // so the occurrence count passed here does not affect this column.
            var analyzer = new OverloadAnalyzer(scanHs.HEI, 1, scanHs);
            var analyzerResult = analyzer.AnalyzeHsCurrent(parameter.Value as List<double>, voltageConverter, currentRange, gain, scanHs.HighSpeedAdc.MaxAdWord);
            // The result column is a result-type output parameter whose value is a new
            // List<string>, filled by the loop below.
            var outParameter = new CommandParameter(Resource.Overload, "Overload", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>()), IParameterDirection.Out, "", ParameterType.Result);
            var outValue = outParameter.Value as List<string>;
            foreach (OverloadAnalyzer.OverloadStatus status in analyzerResult)
            {
                outValue.Add(status > OverloadAnalyzer.OverloadStatus.NoOverload ? Resource.CurrentOverload ?? "" : String.Empty);
            }
            return outParameter;
        }

        private static ICommandParameter CreateOverloadParameterLevelContainer(HighspeedLevelsContainer levelContainer, Instrument instrument)
        {
            ICommandParameter parameter = levelContainer.CommandParameters13["Channel2"];
            var gain = levelContainer.HighSpeedAdcSettings.GetGainChannel2Selector().UserGain;
            var voltageConverter = levelContainer.HighSpeedAdc.GetSettingsConverter().HighSpeedVoltageConverter_Channel2(levelContainer.HighSpeedAdcSettings.Channel2Gain, levelContainer.HighSpeedAdcSettings.Channel2Selection);
            var currentRange = levelContainer.MeasuredAtCurrentRange;

            // Same steps as the linear scan case, except that the interface supplying current
            // ranges and linearity limits is looked up from the instrument rather than taken from
            // the command.
            var analyzer = new OverloadAnalyzer(TheRenteria.FindInstance(instrument).GetMainElectrochemicalInterface(), 1, levelContainer);
            var analyzerResult = analyzer.AnalyzeHsCurrent(parameter.Value as List<double>, voltageConverter, currentRange, gain, levelContainer.HighSpeedAdc.MaxAdWord);
            var outParameter = new CommandParameter(Resource.Overload, "Overload", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>()), IParameterDirection.Out, "", ParameterType.Result);
            var outValue = outParameter.Value as List<string>;
            foreach (OverloadAnalyzer.OverloadStatus status in analyzerResult)
            {
                outValue.Add(status > OverloadAnalyzer.OverloadStatus.NoOverload ? Resource.CurrentOverload ?? "" : String.Empty);
            }
            return outParameter;
        }

        /// <summary>
        /// Builds the AC voltammetry overload column from the raw base current samples and the
        /// calculated AC modulus. The column is as long as the shorter input, because
        /// AnalyzeAcCurrent stops at the end of either one.
        /// </summary>
        private static ICommandParameter CreateOverloadParameterAcVoltammetry(FHACVoltammetry acVoltammetry)
        {
            Adc164RawCrSample[] baseCurrent = (Adc164RawCrSample[])acVoltammetry.CommandParameters13["EI_0.Rawacvpulse0.Current"].Value;
            var acCurrent = (List<double>)acVoltammetry.CommandParameters13["Calcacvpulse1.IModulus"].Value;

            var analyzer = new OverloadAnalyzer(acVoltammetry.HEI, 1, acVoltammetry);
            OverloadAnalyzer.OverloadStatus[] analyzerResult = analyzer.AnalyzeAcCurrent(baseCurrent, acCurrent);
            var outParameter = new CommandParameter(Resource.Overload, "Overload", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>()), IParameterDirection.Out, "", ParameterType.Result);
            var outValue = outParameter.Value as List<string>;
            for (int i = 0; i < analyzerResult.Length; i++)
            {
                outValue.Add(analyzerResult[i] > OverloadAnalyzer.OverloadStatus.NoOverload ? Resource.CurrentOverload ?? "" : String.Empty);
            }
            return outParameter;
        }

        /// <summary>
        /// Uses the first property buffer container that has a property associated with the raw
        /// current parameter while that parameter holds data. That property's CheckValues gives one
        /// int per value, and any positive int marks an overload. Returns null when no container
        /// matches or the value is null.
        /// </summary>
        private static ICommandParameter CreateOverloadParameterFhBase(IPropertyBufferSupport support, IExecCommand command)
        {
            foreach (HPropertyBufferContainer buffer in support.PropertyBufferContainers)
            {
                ICommandParameter parameter = command.CommandParameters13["EI_0.RawCurrent"];
                HProperty hProperty = buffer.FindAssosiatedProperty(parameter);
                if (hProperty != null && parameter.Value != null)
                {
                    int[] oloads = hProperty.CheckValues((IList)parameter.Value);
                    var outParameter = new CommandParameter(Resource.Overload, "Overload", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>()), IParameterDirection.Out, "", ParameterType.Result);
                    var outValue = outParameter.Value as List<string>;
                    foreach (int oload in oloads)
                    {
                        outValue.Add(oload > 0 ? (Resource.CurrentOverload ?? "") : String.Empty);
                    }
                    return outParameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Produces a column with the current range of each raw current sample as text. Returns
        /// null when disabled, when the command is not a property buffer command with a raw current
        /// signal, or when that signal has no value.
        /// </summary>
        public static ICommandParameter CreateCurrentRangeParameter(IExecCommand command)
        {
            if (!Enabled)
            {
                return null;
            }

            if (!(command is IPropertyBufferSupport && command.CommandParameters13.Contains("EI_0.RawCurrent")))
            {
                return null;
            }

            ICommandParameter param = command.CommandParameters13["EI_0.RawCurrent"];
            if (param.Value != null)
            {
                var list = (IList)param.Value;
                var dataParameter = new CommandParameter(Resource.CurrentRange, "CurrentRange", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>(list.Count)), IParameterDirection.Out, "", ParameterType.Result);
                var dataParameterValue = dataParameter.Value as List<string>;
                // The foreach casts every element to Adc164RawCrSample, so the raw current list
                // must hold those samples; a null conversion result is stored as an empty string.
                foreach (Adc164RawCrSample sample in list)
                {
                    dataParameterValue.Add(EcoConvert.ConvertToString(sample.CurrentRange) ?? "");
                }
                return dataParameter;
            }

            return null;
        }

        /// <summary>
        /// Returns the index at or after startIndex whose time is closest to timestamp. On equal
        /// distances the earlier index wins, because only a strictly smaller difference replaces
        /// the minimum. Example: times [0, 0.1, 0.2, 0.3], timestamp 0.14 and startIndex 1 give
        /// differences 0.04, 0.06 and 0.16, so the result is 1. The callers here return early on an
        /// empty list, so times[startIndex] exists.
        /// </summary>
        private static int FindClosestTimestamp(double timestamp, int startIndex, IList times)
        {
            // A start past the end is clamped to the last index, which then becomes the only
            // candidate.
            if (startIndex >= times.Count)
            {
                startIndex = times.Count - 1;
            }

            double minimum = Math.Abs((timestamp - (double)times[startIndex]));
            int minimumIndex = startIndex;

            for (int i = startIndex; i < times.Count; ++i)
            {
                double diff = Math.Abs((timestamp - (double)times[i]));
                if (diff < minimum)
                {
                    minimum = diff;
                    minimumIndex = i;
                }
            }

            return minimumIndex;
        }

        /// <summary>
        /// Builds a Cutoffs column aligned with CalcTime, writing on each matching row which
        /// calculated-property cutoff fired and its condition. Returns null when disabled, when the
        /// command has no options or no CalcTime values, or when CalcTime is empty.
        /// </summary>
        public static ICommandParameter CreateCutoffParameter(IExecCommand command)
        {
            if (!Enabled)
            {
                return null;
            }

            IOptionSupport support = command as IOptionSupport;
            ICommandParameter calcTime = command.CommandParameters13.FindSignal("CalcTime");

            if (support?.Options == null || calcTime == null || calcTime.Value == null)
            {
                return null;
            }

            IList times = (IList)calcTime.Value;
            if (times.Count == 0)
            {
                return null;
            }

            // Every row starts empty, so the code below can index any row and append to it.
            var dataParameter = new CommandParameter("Cutoffs", "Cutoffs", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>(times.Count)), IParameterDirection.Out, "", ParameterType.Result);
            var dataParameterValue = (List<string>)dataParameter.Value;
            for (int i = 0; i < times.Count; i++)
            {
                dataParameterValue.Add(string.Empty);
            }

            // Each cutoff option of this type adds its own entries, so one row can collect text
            // from several options.
            foreach (HOptionCutoffOnCalculatedProperty cutoff in support.Options.Find<HOptionCutoffOnCalculatedProperty>())
            {
                // Only cutoffs that acted at least once are written; each one keeps its own buffer
                // of trigger times.
                if (cutoff.OnActionCounter > 0)
                {
                    double[] timestamps = cutoff.TimestampBuffer.ValueAsDoubleArray;
                    if (timestamps != null)
                    {
                        // Reset for each cutoff, so every option's search starts at the first row;
                        // within one option, the search continues forward from the previous match.
                        int lastFoundIndex = 0;
                        for (int i = 0; i < timestamps.Length; i++)
                        {
                            // A timestamp below 1e-16 ends this option's list, and no later buffer
                            // entries are mapped.
                            if (timestamps[i] < 1e-16)
                            {
                                break;
                            }

                            lastFoundIndex = FindClosestTimestamp(timestamps[i], lastFoundIndex, times);
                            // Several entries on the same row are joined with " , ".
                            if (!String.IsNullOrEmpty(dataParameterValue[lastFoundIndex]))
                            {
                                dataParameterValue[lastFoundIndex] += " , ";
                            }

                            // The text is the display name, then " > " when ActionWhen is
                            // ValueGreaterThenCheckValue and " < " for any other setting, then the
                            // limit and the unit. For example, a limit of 5 gives the name, " >
                            // 5", and the unit.
                            dataParameterValue[lastFoundIndex] += ResourceText.GetDisplayName(cutoff.CalculatedProperty);
                            dataParameterValue[lastFoundIndex] += (cutoff.ActionWhen == ActionConfiguration.ValueGreaterThenCheckValue ? " > " : " < ");
                            dataParameterValue[lastFoundIndex] += cutoff.LimitValue;
                            dataParameterValue[lastFoundIndex] += " " + cutoff.CalculatedProperty.Unit;
                        }
                    }
                }
            }
            return dataParameter;
        }

        /// <summary>
        /// Builds a Counters column aligned with CalcTime that names every action run by each fired
        /// counter option. It follows the cutoff column's steps, except that each event goes on the
        /// row after the closest time, and all of the counter's actions are listed there.
        /// </summary>
        public static ICommandParameter CreateCounterParameter(IExecCommand command)
        {
            if (!Enabled)
            {
                return null;
            }

            IOptionSupport support = command as IOptionSupport;
            ICommandParameter calcTime = command.CommandParameters13.FindSignal("CalcTime");

            if (support?.Options == null || calcTime == null || calcTime.Value == null)
            {
                return null;
            }

            IList times = (IList)calcTime.Value;
            if (times.Count == 0)
            {
                return null;
            }

            var dataParameter = new CommandParameter("Counters", "Counters", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>(times.Count)), IParameterDirection.Out, "", ParameterType.Result);

            var dataParameterValue = (List<string>)dataParameter.Value;
            for (int i = 0; i < times.Count; i++)
            {
                dataParameterValue.Add(string.Empty);
            }

            var counters = support.Options.Find<HOptionCounter>();
            foreach (HOptionCounter counter in counters)
            {
                if (counter.OnActionCounter > 0)
                {
                    double[] timestamps = counter.TimestampBuffer.ValueAsDoubleArray;
                    if (timestamps != null)
                    {
                        int lastFoundIndex = 0;
                        for (int i = 0; i < timestamps.Length; i++)
                        {
                            if (timestamps[i] < 1e-16)
                            {
                                break;
                            }

                            // The +1 puts the entry on the row after the closest time, and it also
                            // becomes the next search start. Example: with 4 rows and closest
                            // index 1, the text goes to row 2. If the closest row is the last one,
                            // the index equals Count and the check below skips it; later searches
                            // are then clamped to the last row and skipped as well.
                            lastFoundIndex = FindClosestTimestamp(timestamps[i], lastFoundIndex, times) + 1;
                            if (lastFoundIndex < dataParameterValue.Count)
                            {
                                foreach (object action in counter.OnAction)
                                {
                                    // Actions of a type not tested below get this fixed label; a
                                    // shutter action also gets the Open or Closed text chosen by
                                    // ShutterOpen.
                                    string name = "Renteria control";
                                    if (action is HOptionGetSpectrum)
                                    {
                                        name = Resource.GetSpectrum;
                                    }
                                    else if (action is HOptionShutterControl)
                                    {
                                        name = Resource.ShutterControl + " " + (((HOptionShutterControl)action).ShutterOpen ? Resource.Open : Resource.Closed);
                                    }
                                    else if (action is HOptionGetSetValuesPulse)
                                    {
                                        name = "Pulse";
                                    }

                                    if (!String.IsNullOrEmpty(dataParameterValue[lastFoundIndex]))
                                    {
                                        dataParameterValue[lastFoundIndex] += " , ";
                                    }

                                    dataParameterValue[lastFoundIndex] += name;
                                }
                            }
                        }
                    }
                }
            }
            return dataParameter;
        }

        /// <summary>
        /// Builds a UserEvents column aligned with CalcTime from the command's logged events,
        /// putting each description on its closest row and joining several with " , ". Returns null
        /// when disabled, when the command is not a FunctionHandler, or when it has no events or no
        /// CalcTime values.
        /// </summary>
        public static ICommandParameter CreateUserEventParameter(IExecCommand command)
        {
            if (!Enabled)
            {
                return null;
            }

            FunctionHandler support = command as FunctionHandler;
            ICommandParameter calcTime = support?.CommandParameters13.FindSignal("CalcTime");

            if (support?.Events == null || support.Events.Count == 0 || calcTime == null || calcTime.Value == null)
            {
                return null;
            }

            IList times = (IList)calcTime.Value;
            if (times.Count == 0)
            {
                return null;
            }

            var dataParameter = new CommandParameter("User events", "UserEvents", new LanvaVan.Utils.Sequencer.ParameterObject(new List<string>(times.Count)), IParameterDirection.Out, "", ParameterType.Result);

            var dataParameterValue = (List<string>)dataParameter.Value;
            for (int i = 0; i < times.Count; i++)
            {
                dataParameterValue.Add(string.Empty);
            }

            // One search position is shared by all events, so each event is matched at or after
            // the previous event's row and cannot be placed before it.
            int lastFoundIndex = 0;
            foreach (LogEvent e in support.Events)
            {
                lastFoundIndex = FindClosestTimestamp(e.TimeStamp, lastFoundIndex, times);
                if (!String.IsNullOrEmpty(dataParameterValue[lastFoundIndex]))
                {
                    dataParameterValue[lastFoundIndex] += " , ";
                }

                dataParameterValue[lastFoundIndex] += e.Description;
            }

            return dataParameter;
        }
    }
}

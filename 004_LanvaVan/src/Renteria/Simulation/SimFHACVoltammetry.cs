/*
 * Checks an AC voltammetry command against a simulated instrument, then checks the recorded
 * currents after simulation. Validate runs the base checks first. It then checks module support
 * for AC, the frequency range, current range bandwidth, the modulation and interval times taken
 * from a sine calculator, the amplitude, the harmonic and the start and stop setpoints. Each
 * problem is added to simulatorData.ResultInfoList, and corrected start and stop values are
 * written back to the command when fix is set. PostValidate runs the underload check, then the
 * overload check on the same two recorded parameters, then the base. An OCP-referenced setpoint
 * needs the "FHRefDetermination" entry that SimFHLevelOcp.OnSimulate stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Renteria.DSGS;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHACVoltammetry : SimPulseMeasurement
    {
        /// <summary>
        /// Significant digits used when rounding the derived times and the amplitude limit that
        /// appear in messages.
        /// </summary>
        private const int NumberOfSignificants = 5;
        private const double FrequencyMin = 0.2;
        private const double FrequencyMax = 250.0;
        /// <summary>
        /// Added to the longer of the requested and achievable modulation time to give the smallest
        /// accepted interval time.
        /// </summary>
        private const double IntervalTimeMinDiffWithModulation = 0.4;
        private const int HarmonicMin = 1;
        private const int HarmonicMax = 2;

        // Only valid for current range of max 1 mA
        private static readonly double AmplitudeMin = 0.0;
        /// <summary>
        /// Upper amplitude limit: 0.5 scaled by the sine effective-value factor, rounded to
        /// NumberOfSignificants digits.
        /// </summary>
        private static readonly double AmplitudeMax = Round.RoundSignificant(0.5 * SignalGenerator.EffectiveValueFactor_Sine, NumberOfSignificants);

        public SimFHACVoltammetry(FHACVoltammetry fh) : base(fh) { }

        #region ValidationFunctions

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);

            FHACVoltammetry fh = ExecCommand as FHACVoltammetry;
            InstrumentSimulator insSimulator = GetInstrumentSimulator(simulatorData);
            Instrument instrument = insSimulator.Instrument;

            // Without an ACSetpoint raw signal, the first available main module sets the severity:
            // PGSTAT204 gives a warning, M204 and RENTERIA_IMP give nothing, and any other module
            // gives an error. With no main module, PGSTAT101 is assumed, so the result is an
            // error.
            if (!instrument.Signals.RawProperties.Contains(SystemSignal.ACSetpoint.ToString()))
            {
                // ACSetpoint does not exists, see which module does not support AC voltammetry
                RenteriaModule mainModule = instrument.RenteriaModules.AvailableMainModules.FirstOrDefault()?.RenteriaModule ?? RenteriaModule.PGSTAT101;
                switch (mainModule)
                {
                    case RenteriaModule.PGSTAT204:

                        // AC is not supported on PGSTAT204, therefore generate a warning
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringVA_ACVoltammetrySupportedWarning, fh));
                        break;

                    case RenteriaModule.M204:
                    case RenteriaModule.RENTERIA_IMP:
                        break;

                    default:
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringVA_ACVoltammetryNotSupported, fh));
                        break;
                }
            }

            // Cleared when the frequency is outside [FrequencyMin, FrequencyMax]. It then skips
            // the bandwidth check, the modulation and interval time checks and the harmonic index
            // check, since these need a usable sine calculator.
            bool canCalculateAc = true;

            // Check frequency
            double frequency = fh.Frequency;
            if (frequency > FrequencyMax)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_FrequencyTooLarge, FrequencyMax), fh));
                canCalculateAc = false;
            }
            if (frequency < FrequencyMin)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_FrequencyTooSmall, FrequencyMin), fh));
                canCalculateAc = false;
            }

            if (canCalculateAc && fh.HEI != null)
            {
                // Ranges the measurement may use: the range currently set on the interface, plus
                // every range from highest to lowest when automatic current ranging options are
                // present.
                List<CurrentRange> allCurrentRanges = new List<CurrentRange>() { insSimulator.GetSetValue_Get<CurrentRange>(fh.HEI, "CurrentRange").ValueT };

                if (fh.OptionAcr != null)
                {
                    allCurrentRanges.AddRange(CurrentRangeConverter.CreateRange(fh.OptionAcr.HighestCurrentRange, fh.OptionAcr.LowestCurrentRange));
                }

                // True only when the interface supports OperationMode and it is set to ECD; it
                // selects which set of signal module range properties is read.
                bool signalModuleSupportsEcd = insSimulator.GetSetValue_Supported<OperationMode>(fh.HEI, "OperationMode") &&
                    insSimulator.GetSetValue_Check<OperationMode>(fh.HEI, "OperationMode", OperationMode.Mode_ECD);

                List<CurrentRangeProperties> currentRangePropertiesList = new List<CurrentRangeProperties>(GetSignalModuleProperties(fh.HEI, signalModuleSupportsEcd).CurrentRangeProperties);
                // A booster's ranges are checked too, so its bandwidth can also limit the
                // frequency.
                if (fh.HEI.HBooster != null)
                {
                    currentRangePropertiesList.AddRange(GetSignalModuleProperties(fh.HEI.HBooster, signalModuleSupportsEcd).CurrentRangeProperties);
                }

                // Use a frequency that can be applied to all of the available (and selected) current ranges
                double optimalFrequency = frequency;
                // Ends as the smallest enum value among the ranges whose bandwidth accepts the
                // frequency. It stays CR00_1000A if none is smaller. Because the loop runs in
                // ascending order, the first passing range wins.
                CurrentRange highestAvailableCurrentRange = CurrentRange.CR00_1000A;
                List<string> currentRangesWithTooLowBW = new List<string>();
                foreach (CurrentRangeProperties cal in currentRangePropertiesList.OrderBy(crp => crp.CurrentRange))
                {
                    // Acts as an upper frequency limit of 0.176 times the bandwidth. A bandwidth
                    // of 1000 gives 176: a frequency of 200 fails that range and 150 passes it.
                    double minFrequency = 0.176 * cal.BandWidth.DblValue;

                    // A failing range that the method does not select is ignored. Only selected
                    // ranges add to the message and lower optimalFrequency.
                    if (frequency > minFrequency)
                    {
                        // The frequency is too high for this range, update the optimal frequency so that the frequency will work
                        if (allCurrentRanges.Contains(cal.CurrentRange))
                        {
                            // This range was selected in the method so display an error message
                            currentRangesWithTooLowBW.Add(EcoConvert.ConvertToString(cal.CurrentRange));
                            // optimalFrequency ends as the smallest limit among the failing
                            // selected ranges, and the message suggests it. For example, limits of
                            // 176 and 17.6 with a frequency of 200 give 17.6.
                            optimalFrequency = Math.Min(optimalFrequency, minFrequency);
                        }
                    }
                    else if (cal.CurrentRange < highestAvailableCurrentRange)
                    {
                        // The frequency worked, update the highest current range
                        highestAvailableCurrentRange = cal.CurrentRange;
                    }
                }

                // One error is added either way: the plural form lists all failing ranges, and the
                // singular form names the one.
                if (currentRangesWithTooLowBW.Count > 1)
                {
                    string errorMessage = string.Format(Resource.ValidationStringVA_CurrentRangeBandwidthTooSmallMultiple, string.Join(", ", currentRangesWithTooLowBW), EcoConvert.ConvertToString(highestAvailableCurrentRange), optimalFrequency);
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, fh));
                }
                else if (currentRangesWithTooLowBW.Count == 1)
                {
                    string errorMessage = string.Format(Resource.ValidationStringVA_CurrentRangeBandwidthTooSmall, currentRangesWithTooLowBW[0], EcoConvert.ConvertToString(highestAvailableCurrentRange), optimalFrequency);
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, fh));
                }
            }

            SinusCalculator sinusCalculator = null;
            // Calculations use the user input
            if (canCalculateAc)
            {
                // Calculated from the user's frequency. The cycle count from CalculateLoopCycles
                // with 0.0 gives the achievable modulation time, rounded to NumberOfSignificants
                // digits, and a requested time below it is an error.
                sinusCalculator = FHACVoltammetry.CreateSinusCalculator(frequency);
                int totalCycles = FHACVoltammetry.CalculateLoopCycles(sinusCalculator, 0.0);
                double actualModulationTime = Round.RoundSignificant(FHACVoltammetry.CalculateActualModulationTime(sinusCalculator, totalCycles), NumberOfSignificants);
                double modulationTime = fh.ModulationTime;
                if (modulationTime < actualModulationTime)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_CannotApplyModulationTimeWithFrequency, actualModulationTime), fh));
                }

                // The largest modulation time expressible as int.MaxValue calculator periods. The
                // message shows it floored.
                double maxModulationTime = (double)int.MaxValue * sinusCalculator.ModulationTime;
                if (modulationTime > maxModulationTime)
                {
                    string message = string.Format(Resource.ValidationStringVA_ModulationTimeTooLarge, Math.Floor(maxModulationTime));
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, fh));
                }

                // Example: a requested time of 0.1 and an achievable time of 0.2 give 0.4 + 0.2 =
                // 0.6, so an interval time of 0.5 is rejected.
                double minIntervalTime = Round.RoundSignificant(IntervalTimeMinDiffWithModulation + Math.Max(modulationTime, actualModulationTime), NumberOfSignificants);
                if (fh.IntervalTime < minIntervalTime)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_IntervalTooSmallWithModulation, minIntervalTime), fh));
                }
            }

            // Modulation amplitude
            double amplitude = fh.ModulationAmplitude;
            // The amplitude must lie in (AmplitudeMin, AmplitudeMax]: zero and negative values
            // fail the second check.
            if (amplitude > AmplitudeMax)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_AmplitudeTooLarge, AmplitudeMax), fh));
            }
            if (amplitude <= AmplitudeMin)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_AmplitudeTooSmall, AmplitudeMin), fh));
            }

            // Check harmonic
            int harmonic = fh.Harmonic;
            // Only 1 and 2 are accepted. The third branch runs only for a valid harmonic with a
            // usable sine calculator. There, the index of interest must stay below Npts / 2,
            // otherwise the same too-large message is shown with 1 as the limit.
            if (harmonic > HarmonicMax)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_HarmonicTooLarge, HarmonicMax), fh));
            }
            else if (harmonic < HarmonicMin)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_HarmonicTooSmall, HarmonicMin), fh));
            }
            else if (canCalculateAc && FHACVoltammetry.CalculateIndexOfInterest(sinusCalculator, frequency, fh.Harmonic) >= sinusCalculator.Npts / 2)
            {
                // This won't change for a pulse measurement because the measured and sampling frequency is defined by the wave.
                // For the AC voltammetry this is the ModulationTime
                // Therefore don't need to check resonable.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringVA_HarmonicTooLarge, 1), fh));
            }

            var setpointSimulator = GetSetpointSimulator(simulatorData);
            // Setpoints are looked up in potentiostatic mode, so start and stop are treated as
            // potentials.
            setpointSimulator.Mode = Mode.Potentiostatic;

            Setpoint heiSetpoint = setpointSimulator.FindHEISetpoint(this.PulseMeasurement.HEISetpoint);
            bool potentialIsInRange = true;

            // For a start value that cannot be applied, a fixable value is corrected and written
            // back only when fix is set, and no message is added in either case. An unfixable
            // value adds its own range error, unless the setpoint range could be extended to reach
            // it.
            var startvalue = GetSetpointParameter("Start value");
            var startvalueOcpReference = startvalue.RelativeTo == SetpointReference.OpenCircuitPotential;
            if (!setpointSimulator.CanApply(heiSetpoint, startvalue))
            {
                // See if we can fix the setpoint
                if (setpointSimulator.CanFix(heiSetpoint, startvalue, 0.00229, 3))
                {
                    double setpointFix = setpointSimulator.Fix(heiSetpoint, startvalue);
                    if (fix)
                    {
                        fh.StartValue = setpointFix;
                    }
                }
                else
                {
                    // Instead of a per-value error, an extendable range produces the single
                    // combination error below.
                    if (setpointSimulator.CanReach(startvalue))
                    {
                        // Suppress current command dependent errors when Setpoints range can be extended by new setpoint.
                        potentialIsInRange = false;
                    }
                    else
                    {
                        string message = string.Format(Resource.ValidationStringVA_CannotApplyStartValue, SI.GetSIString(setpointSimulator.GetMinimumSetpoint(startvalue.RelativeTo), "V", 1, 3), SI.GetSIString(setpointSimulator.GetMaximumSetpoint(startvalue.RelativeTo), "V", 1, 3));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, fh));
                    }
                }
            }

            var stopvalue = GetSetpointParameter("Stop value");
            // An OCP reference on either value means a reference determination must have run
            // earlier.
            var hasReferenceOcp = startvalueOcpReference || stopvalue.RelativeTo == SetpointReference.OpenCircuitPotential;
            if (!setpointSimulator.CanApply(heiSetpoint, stopvalue))
            {
                // See if we can fix the setpoint
                if (setpointSimulator.CanFix(heiSetpoint, stopvalue, 0.00229, 3))
                {
                    double setpointFix = setpointSimulator.Fix(heiSetpoint, stopvalue);
                    if (fix)
                    {
                        fh.StopValue = setpointFix;
                    }
                }
                else
                {
                    if (setpointSimulator.CanReach(stopvalue))
                    {
                        // Suppress current command dependent errors when Setpoints range can be extended by new setpoint.
                        potentialIsInRange = false;
                    }
                    else
                    {
                        string message = string.Format(Resource.ValidationStringVA_CannotApplyStopValue, SI.GetSIString(setpointSimulator.GetMinimumSetpoint(stopvalue.RelativeTo), "V", 1, 3), SI.GetSIString(setpointSimulator.GetMaximumSetpoint(stopvalue.RelativeTo), "V", 1, 3));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, fh));
                    }
                }
            }

            // Added once, even when both the start and stop values are only extendable. It reports
            // the setpoint's maximum voltage range in the current mode's unit.
            if (!potentialIsInRange)
            {
                string message = string.Format(Resource.ValidationString_SetpointCombination, setpointSimulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange), ModeTypeConverter.ToUnit(setpointSimulator.Mode));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, fh));
            }

            // SimFHLevelOcp.OnSimulate stores this key, so an OCP level command must be simulated
            // before this one.
            if (hasReferenceOcp && !simulatorData.ContainsKey("FHRefDetermination"))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringNoOcpCommand, ExecCommand));
            }
        }

        /// <summary>
        /// The order is underload, then overload, then the base checks, so this command's results
        /// come before the base results.
        /// </summary>
        public override void PostValidate(SimulatedData simulatorData)
        {
            var fh = ExecCommand as FHACVoltammetry;

            ValidateUnderload(simulatorData, fh.IntervalTime);

            // Check for overload
            const string keyTargetCurrentOfAdc = "EI_0.Rawacvpulse0.Current";
            // The current modulation modulus in A.
            const string keyModulationCurrent = "Calcacvpulse1.IModulus";
            // Overload analysis runs only when both the raw current samples and the modulation
            // current modulus were recorded. Otherwise nothing is added.
            if (fh.CommandParameters13.Contains(keyTargetCurrentOfAdc) && fh.CommandParameters13.Contains(keyModulationCurrent))
            {
                var crSamples = (Adc164RawCrSample[])fh.CommandParameters13[keyTargetCurrentOfAdc].Value;

                var modulationCurrent = (List<double>)fh.CommandParameters13[keyModulationCurrent].Value;

                var overloadAnalyzer = new OverloadAnalyzer(fh.HEI, 1, fh);
                var resultList = overloadAnalyzer.Analyze(crSamples, modulationCurrent);

                simulatorData.ResultInfoList.AddRange(resultList);
            }

            base.PostValidate(simulatorData);
        }

        /// <summary>
        /// The analysis window is maxTime minus the sampler duration, converted from microseconds
        /// to seconds. Example: an interval of 0.5 and a duration of 100000 give 0.5 − 0.1 = 0.4.
        /// Only UnderloadImproveCr produces a warning, and other statuses or missing keys add
        /// nothing.
        /// </summary>
        protected override void ValidateUnderload(SimulatedData simulatorData, double maxTime)
        {
            var fh = ExecCommand as FHACVoltammetry;

            UnderloadAnalyzer.UnderloadStatus? underloadStatus = null;
            const string keySetpointRawPrefix = "EI_0.Rawacvpulse0.Current";
            const string keyIModulus = "Calcacvpulse1.IModulus";
            if (fh.CommandParameters13.Contains(keySetpointRawPrefix) && fh.CommandParameters13.Contains(keyIModulus))
            {
                var signalCurrent = (Adc164RawCrSample[])fh.CommandParameters13[keySetpointRawPrefix].Value;
                // The current modulation modulus in A.
                var modulationCurrent = (List<double>)fh.CommandParameters13[keyIModulus].Value;

                double durationSeconds = Convert.ToDouble(fh.Sampler.Duration) / 1e6;
                var underloadAnalyzer = new UnderloadAnalyzer(maxTime - durationSeconds, fh.HEI);
                underloadStatus = underloadAnalyzer.Analyze(signalCurrent.ToList(), modulationCurrent, fh.Frequency);
            }

            if (underloadStatus.HasValue)
            {
                switch (underloadStatus.Value)
                {
                    case UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr:
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringUnderload_ImproveCR, fh));
                        break;
                }
            }
        }

        #endregion
    }
}

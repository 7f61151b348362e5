/*
 * Checks a differential normal pulse measurement during sequence simulation and reports any
 * problems. The interval time is the shorter of the two pulse times, and which pulse is shorter
 * selects the bandwidth warning text. Validate first checks that the interval holds both pulses.
 * It then forces potentiostatic mode and tests the base, start and stop setpoints against the
 * selected HEI setpoint, widening start and stop by the pulse-2 height. When fix is true it writes
 * corrected values back to the command. Errors go into simulatorData.ResultInfoList. The
 * HEI-combination error is collected in one flag and reported once at the end.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.RenteriaHardware;
using System.CodeDom.Compiler;
using Res = LanvaVan.Properties.Resource;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;
using SetValue = LanvaVan.Renteria.Parameters.HSetpointParameter;

namespace LanvaVan.Renteria.Simulation
{
    /// <summary>
    /// Simulation wrapper for a DifferentialNormalPulse. The command is read back from ExecCommand
    /// in each override.
    /// </summary>
    public class SimDiffNormalPulse : SimPulseMeasurement
    {
        public SimDiffNormalPulse(DifferentialNormalPulse diffNormalPulse)
            : base(diffNormalPulse)
        { 
        }
        /// <summary>
        /// Returns the shorter pulse duration. For example, Pulse1Time 0.05 s and Pulse2Time 0.01 s
        /// give 0.01 s.
        /// </summary>
        protected override double GetIntervalTime()
        {
            DifferentialNormalPulse dnp = ExecCommand as DifferentialNormalPulse;
            return Math.Min(dnp.Pulse1Time, dnp.Pulse2Time);
        }

        protected override string GenerateBandwidthWarning(string moduleName, List<LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties> errorBandwidth,
                                                           CurrentRange lowestCR, double minIntervalTime)
        {
            DifferentialNormalPulse dnp = ExecCommand as DifferentialNormalPulse;

            // A strictly shorter pulse 1 selects the NPV wording. Equal times or a shorter pulse 2
            // select the DPV wording. Both branches use the same resource for the multiple-range
            // case.
            if (dnp.Pulse1Time < dnp.Pulse2Time)
            {
                return MakeMessage(Res.ValidationStringNPV_CurrentRangeBandwidthTooSmall, Res.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
                                   errorBandwidth, moduleName, lowestCR, minIntervalTime);
            }
            else
            {
                return MakeMessage(Res.ValidationStringDPV_CurrentRangeBandwidthTooSmall, Res.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
                                   errorBandwidth, moduleName, lowestCR, minIntervalTime);
            }
        }
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);

            DifferentialNormalPulse dnp = ExecCommand as DifferentialNormalPulse;

            // Both pulses must fit in one interval back to back. For example, Pulse1Time 0.05 s
            // and Pulse2Time 0.03 s need IntervalTime of at least 0.08 s, and the message shows
            // that sum in seconds.
            if (dnp.IntervalTime < dnp.Pulse1Time + dnp.Pulse2Time)
            {
                string message = string.Format(Res.ValidationStringVA_IntervalSmallerThanModulationAndPulse,
                    SI.GetSIString(dnp.Pulse1Time + dnp.Pulse2Time, "s", 1, 3));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
            }

            // set to low mode always, because in high mode the Setpoint-Class can switch from WE-GND to RE-GND
            // this is not possible as we don't really connect to something and furture more WE is set to
            // mode GND in our software, therfore clear mode Poti.

            SetpointCalculator setpointSimulator = GetSetpointSimulator(simulatorData);
            setpointSimulator.Mode = Mode.Potentiostatic;

            // Every CanApply, CanFix and Fix call below is judged against this HEI setpoint, which
            // is resolved from the measurement's HEISetpoint.
            Setpoint heiSetpoint = setpointSimulator.FindHEISetpoint(this.PulseMeasurement.HEISetpoint);
            // Cleared by any base, start or stop check whose value is reachable only with another
            // HEI setpoint. A single combined error is then added after all three checks.
            bool canReach = true;

            // Pulse 1 value
            SetValue baseValue = GetSetpointParameter("Base value");
            // The relOCP flags accumulate: relOCP3 ends true if any of base, start or stop is
            // relative to the open circuit potential.
            bool relOCP1 = baseValue.RelativeTo == SetpointReference.OpenCircuitPotential;
            // Cascade used for every setpoint here: a value that applies directly passes.
            // Otherwise it is fixed if CanFix allows it with the tolerance arguments used
            // throughout. Otherwise it is marked as needing another HEI setpoint if merely
            // reachable. Otherwise an out-of-range error is reported.
            if (!setpointSimulator.CanApply(heiSetpoint, baseValue))
            {
                // check if a fix of the base value is possible
                if (setpointSimulator.CanFix(heiSetpoint, baseValue, 0.00229, 3))
                {
                    // a fix can be done. The base value will be changed!
                    double newBaseValue = setpointSimulator.Fix(heiSetpoint, baseValue);
                    // The corrected value is computed whenever a fix is possible, but the command
                    // changes only when fix is true. In either case no message is added for this
                    // branch.
                    if (fix)
                    {
                        dnp.BaseValue = newBaseValue;
                    }
                }
                else if (setpointSimulator.CanReach(baseValue))
                {
                    // the setpoint can't be applied without a suitable HEI choosed. We can't do this right now
                    canReach = false;
                }
                else
                {
                    // The message reports the allowed minimum and maximum for the base value's
                    // reference, formatted in volts with three significant digits.
                    string message = string.Format(Res.ValidationStringVA_CannotApplyBaseValue,
                         SI.GetSIString(setpointSimulator.GetMinimumSetpoint(baseValue.RelativeTo), "V", 1, 3),
                         SI.GetSIString(setpointSimulator.GetMaximumSetpoint(baseValue.RelativeTo), "V", 1, 3));
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
                }
            }

            // Pulse 2 value --> modifier because of pulse height (direction)
            double pulseModifier = 0;
            // For the start value only a negative pulse-2 height matters, and its sign follows the
            // scan direction. Pulse2Value -0.05 with StepValue 0.002 gives -0.05, so a start of
            // 0.1 is checked as 0.05. With StepValue -0.002 the modifier is +0.05 and the check
            // uses 0.15. A zero or positive Pulse2Value leaves the modifier at 0.
            if (dnp.Pulse2Value < 0)
            {
                if (dnp.StepValue > 0)
                    pulseModifier = dnp.Pulse2Value;
                else
                    pulseModifier = -dnp.Pulse2Value;
            }

            SetValue startValue = GetSetpointParameter("Start value");
            // The OCP flag carries forward from the base value.
            bool relOCP2 = relOCP1 || startValue.RelativeTo == SetpointReference.OpenCircuitPotential;

            // The value tested is the start value shifted by the pulse height, so the pulse
            // excursion near the start must also fit.
            if (!setpointSimulator.CanApply(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo))
            {
                // check if a fix of the base is possible
                if (setpointSimulator.CanFix(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo, 0.00229, 3))
                {
                    // extracting pulseModifier to get the new startvalue    
                    double modifiedStartValue = setpointSimulator.Fix(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo) - pulseModifier;

                    if (fix)
                    {
                        // The stored start value excludes the pulse offset. For example, Fix
                        // returning 1.0 with a modifier of 0.05 stores 0.95.
                        dnp.StartValue = modifiedStartValue;
                    }
                }
                // check if the setpoint can be reached somehow
                else if (setpointSimulator.CanReach(startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo))
                {
                    // The startvalue is only reachable if another heisetpoint will be used.
                    // this is currently not an option, therefore report error:
                    canReach = false;
                }
                else
                {
                    // The sign of the shifted absolute setpoint picks the bound to narrow. If
                    // positive, the maximum is lowered by the pulse height, so a 10 V maximum with
                    // a 0.05 V modifier reports 9.95 V. If not positive, the minimum is raised
                    // instead. The third value is the distance from the start value to that bound.
                    if (setpointSimulator.GetAbsoluteSetpoint(startValue) + pulseModifier > 0)
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStartValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo) - Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(Math.Abs(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo) - dnp.StartValue), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
                    }
                    else
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStartValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo) + Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(Math.Abs(dnp.StartValue - setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo)), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
                    }
                }
            }

            // Pulse 2 value --> modifier because of pulse height (direction)
            pulseModifier = 0;
            // For the stop value only a positive pulse-2 height matters, with the same direction
            // sign flip. For example, Pulse2Value 0.05 with StepValue -0.002 gives -0.05.
            if (dnp.Pulse2Value > 0)
            {
                if (dnp.StepValue > 0)
                    pulseModifier = dnp.Pulse2Value;
                else
                    pulseModifier = -dnp.Pulse2Value;
            }

            SetValue stopValue = GetSetpointParameter("Stop value");
            // relOCP3 now covers base, start and stop.
            bool relOCP3 = relOCP2 || stopValue.RelativeTo == SetpointReference.OpenCircuitPotential;
            if (!setpointSimulator.CanApply(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo))
            {
                // check if a fix of the base is possible
                if (setpointSimulator.CanFix(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo, 0.00229, 3))
                {
                    // Subtracting the modifier undoes the shift added for the check, so the stop
                    // value is stored without the pulse offset.
                    double modifiedStopValue = setpointSimulator.Fix(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo) - pulseModifier;
                    if (fix)
                    {
                        dnp.StopValue = modifiedStopValue;
                    }
                }
                // check if the setpoint can be reached somehow
                else if (setpointSimulator.CanReach(stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo))
                {
                    // The stopvalue is only reachable if another heisetpoint will be used.
                    // this is currently not an option, therefore report error:
                    canReach = false;
                }
                else
                {
                    // This mirrors the start-value error. It narrows the upper or lower bound by
                    // the pulse height, depending on the sign of the shifted stop setpoint.
                    if (setpointSimulator.GetAbsoluteSetpoint(stopValue) + pulseModifier > 0)
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStopValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) - Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(Math.Abs(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) - dnp.StopValue), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
                    }
                    else
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStopValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo) + Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(Math.Abs(dnp.StopValue - setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo)), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
                    }
                }
            }

            // One error covers any number of setpoints that need another HEI setpoint. It shows
            // the HEI maximum voltage range as a setpoint, in the unit of the current mode.
            if (!canReach)
            {
                // setpoints are only reachable with a different heisetpoint, which is currently not possible
                string message = string.Format(Res.ValidationString_SetpointCombination,
                    setpointSimulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange),
                    ModeTypeConverter.ToUnit(setpointSimulator.Mode));

                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dnp));
            }

            // The error is raised when any of the three setpoints is OCP-relative and
            // simulatorData has no FHRefDetermination entry.
            if (relOCP3 && !simulatorData.ContainsKey("FHRefDetermination"))
            {
                // the user want's to use OCP as a reference - If there is no OcpSet command in
                // front and no corresponding ReferenceCalibration, stop!
                // error
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Res.ValidationStringNoOcpCommand, ExecCommand));
            }
        }

        public override void PostValidate(SimulatedData simulatorData)
        {
            DifferentialNormalPulse dnp = ExecCommand as DifferentialNormalPulse;

            // The underload check uses the shorter of the two pulses, then the base
            // post-validation runs.
            double minimumPulseTime = Math.Min(dnp.Pulse1Time, dnp.Pulse2Time);

            ValidateUnderload(simulatorData, minimumPulseTime);

            base.PostValidate(simulatorData);
        }
    }
}

/*
 * Checks a differential pulse measurement during sequence simulation. The interval time is the
 * pulse time. Validate checks that the interval is at least the pulse time, forces potentiostatic
 * mode, and tests the start and stop setpoints against the selected HEI setpoint. The start value
 * is widened by negative pulse heights and the stop value by positive ones. Fixable values are
 * written back to the setpoint parameters when fix is true. Unreachable-with-this-HEI cases are
 * collected in one flag and reported once. OCP-relative setpoints need an FHRefDetermination
 * entry. PostValidate runs the underload check with the pulse time before the base
 * post-validation.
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
    /// Simulation wrapper for a DifferentialPulse. The command is read back from ExecCommand in
    /// each override.
    /// </summary>
    public class SimDifferentialPulse : SimPulseMeasurement
    {
        public SimDifferentialPulse(DifferentialPulse differentialPulse)
            : base(differentialPulse)
        {
        }

        protected override double GetIntervalTime()
        {
            return (ExecCommand as DifferentialPulse).PulseTime;
        }

        protected override string GenerateBandwidthWarning(string moduleName, List<LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties> errorBandwidth,
                                                            CurrentRange lowestCR, double minIntervalTime)
        {
            // Unlike the normal-pulse variant, this always uses the DPV wording, since there is
            // only one pulse time.
            return MakeMessage(Res.ValidationStringDPV_CurrentRangeBandwidthTooSmall, Res.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
                               errorBandwidth, moduleName, lowestCR, minIntervalTime);
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);

            DifferentialPulse dp = ExecCommand as DifferentialPulse;

            // Only the pulse itself has to fit in the interval. The message receives the raw
            // PulseTime number rather than an SI-formatted string.
            if (dp.IntervalTime < dp.PulseTime)
            {
                string message = string.Format(Res.ValidationStringVA_IntervalSmallerThanModulation, dp.PulseTime);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
            }

            // set to low mode always, because in high mode the Setpoint-Class can switch from WE-GND to RE-GND
            // this is not possible as we don't really connect to something and furture more WE is set to
            // mode GND in our software, therfore clear mode Poti.

            SetpointCalculator setpointSimulator = GetSetpointSimulator(simulatorData);
            setpointSimulator.Mode = Mode.Potentiostatic;

            Setpoint heiSetpoint = setpointSimulator.FindHEISetpoint(this.PulseMeasurement.HEISetpoint);
            // Cleared when start or stop can only be reached with another HEI setpoint, and
            // reported once after both checks.
            bool canReach = true;

            // accounts for pulse height - since h and -h are applied, both
            // have to fit into the potential range.
            double pulseModifier = 0;
            // Only a negative pulse height shifts the start check, signed by scan direction. For
            // example, PulseValue -0.02 with StepValue 0.001 gives -0.02. With a negative
            // StepValue it gives +0.02. A zero or positive PulseValue leaves it at 0.
            if (dp.PulseValue < 0)
            {
                if (dp.StepValue > 0)
                    pulseModifier = dp.PulseValue;
                else
                    pulseModifier = -dp.PulseValue;
            }


            SetValue startValue = GetSetpointParameter("Start value");

            bool relOCP = startValue.RelativeTo == SetpointReference.OpenCircuitPotential;
            // Same cascade as elsewhere: apply directly, else fix within tolerance, else mark as
            // needing another HEI setpoint, else report the narrowed range.
            if (!setpointSimulator.CanApply(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo))
            {
                // check if a fix of the base is possible
                if (setpointSimulator.CanFix(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo, 0.00229, 3))
                {
                    double modifiedStartValue = setpointSimulator.Fix(heiSetpoint, startValue.ValueAsDouble + pulseModifier, startValue.RelativeTo) - pulseModifier;

                    if (fix)
                    {
                        // Here the fix is written to the setpoint parameter object, not to a
                        // command property. Subtracting the modifier first keeps the pulse offset
                        // out of the stored value.
                        startValue.ValueAsDouble = modifiedStartValue;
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
                    // If the shifted absolute start is positive, the reported maximum shrinks by
                    // the pulse height. Otherwise the minimum grows by it. The last value is the
                    // start value's distance to that bound.
                    if (setpointSimulator.GetAbsoluteSetpoint(startValue) + pulseModifier > 0)
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStartValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo) - Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(Math.Abs(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo) - dp.StartValue), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
                    }
                    else
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStartValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo) + Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(startValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(Math.Abs(dp.StartValue - setpointSimulator.GetMinimumSetpoint(startValue.RelativeTo)), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
                    }
                }
            }

            // accounts for pulse height
            pulseModifier = 0;
            // Only a positive pulse height shifts the stop check. Together with the start check
            // this covers both pulse directions.
            if (dp.PulseValue > 0)
            {
                if (dp.StepValue > 0)
                    pulseModifier = dp.PulseValue;
                else
                    pulseModifier = -dp.PulseValue;
            }


            SetValue stopValue = GetSetpointParameter("Stop value");
            // relOCP3 is true if either start or stop is relative to the open circuit potential.
            bool relOCP3 = relOCP || stopValue.RelativeTo == SetpointReference.OpenCircuitPotential;
            if (!setpointSimulator.CanApply(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo))
            {
                // check if a fix of the base is possible
                if (setpointSimulator.CanFix(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo, 0.00229, 3))
                {
                    double modifiedStopValue = setpointSimulator.Fix(heiSetpoint, stopValue.ValueAsDouble + pulseModifier, stopValue.RelativeTo) - pulseModifier;
                    if (fix)
                    {
                        // The stop value is written back without the pulse offset. For example,
                        // Fix returning 0.8 with a modifier of 0.02 stores 0.78.
                        stopValue.ValueAsDouble = modifiedStopValue;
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
                    // This mirrors the start-value error, narrowing the upper or lower bound by
                    // the pulse height.
                    if (setpointSimulator.GetAbsoluteSetpoint(stopValue) + pulseModifier > 0)
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStopValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) - Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(Math.Abs(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) - dp.StopValue), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
                    }
                    else
                    {
                        string message = string.Format(Res.ValidationStringVA_CannotApplyStopValueWithModulation,
                            SI.GetSIString(setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo) + Math.Abs(pulseModifier), "V", 1, 3),
                            SI.GetSIString(setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo), "V", 1, 3),
                            SI.GetSIString(Math.Abs(dp.StopValue - setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo)), "V", 1, 3));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
                    }
                }
            }

            if (!canReach)
            {
                // setpoints are only reachable with a different heisetpoint, which is currently not possible
                string message = string.Format(Res.ValidationString_SetpointCombination,
                    setpointSimulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange),
                    ModeTypeConverter.ToUnit(setpointSimulator.Mode));

                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, dp));
            }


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
            DifferentialPulse dp = ExecCommand as DifferentialPulse;

            // The underload check uses the single pulse time.
            ValidateUnderload(simulatorData, dp.PulseTime);

            base.PostValidate(simulatorData);
        }
    }
}

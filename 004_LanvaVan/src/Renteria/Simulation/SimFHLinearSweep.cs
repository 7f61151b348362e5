/*
 * Validates and simulates a linear sweep command, and serves as the base for its galvanostatic,
 * constant-power and constant-resistance forms. OnSimulate records the stop value as the applied
 * DC value before the base simulation runs. ValidateSetpoints resolves the interface setpoint and
 * checks the step size. It then checks the start value, the stop value and the stop value one step
 * further in the sweep direction. Each value is accepted, fixed when `fix` is set, marked as a bad
 * combination or reported with the limit it exceeds. OnValidate is empty here; subclasses supply
 * their mode checks.
 */
using System;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHLinearSweep : SimFHCVBase
    {
        #region Constructor

        public SimFHLinearSweep(FHLinearSweep lsv) : base(lsv)
        {
        }

        #endregion Constructor

        #region Properties

        private FHLinearSweep LSV
        {
            // Null if the handler given to the constructor is not an FHLinearSweep.
            get { return (FHCyclicVoltammetry2 as FHLinearSweep); }
        }

        #endregion Properties

        #region Methods

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            HSetpointParameter stopSetpoint = GetSetpointParameter("Stop value");
            // Stored under the AppliedDcValue key so the simulator data shows the sweep ending at
            // its stop value.
            simulatorData[SimFHCVBase.AppliedDcValue] = stopSetpoint.Value;

            base.OnSimulate(simulatorData);
        }

        protected override void ValidateSetpoints(SimulatedData simulatorData, SetpointCalculator setpointSimulator,
            bool fix)
        {
            // If the setpoint is found but the command points at a different instance, the command
            // is repointed to the corresponding setpoint whatever `fix` says.
            Setpoint setpoint = setpointSimulator.FindHEISetpoint(LSV.SetpointInput);
            if (setpoint == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.ValidationString_HEISetpointNotFound,
                    LSV));
            }
            else if (!ReferenceEquals(LSV.SetpointInput, setpoint.CorrespondingSetpoint))
            {
                LSV.SetpointInput = setpoint.CorrespondingSetpoint;
            }

            if (setpoint == null)
            {
                // Without a setpoint none of the range checks below can run, so validation ends
                // after the not-found error.
                return;
            }

            double smallestStep = setpointSimulator.GetSmallestStep(setpoint);

            // The 1.03 factor lets a step about 3% below the smallest step pass; with a smallest
            // step of 1.0, a step of 0.98 gives 1.0094 and passes, while 0.95 gives 0.9785 and
            // fails.
            if (Math.Abs((LSV.Step * 1.03)) < smallestStep)
            {
                string checkString =
                    string.Format(
                        LanvaVan.Properties.Resource.ValidationStringCV_StepTooSmal,
SI.GetSIString(FHCyclicVoltammetry2.Step, ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1),
SI.GetSIString(smallestStep, ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1, 3));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString, ExecCommand));
            }

            // Set false when a value is reachable but cannot be applied with this setpoint; it is
            // reported once at the end with a single message.
            bool validCombination = true;

            HSetpointParameter startSetpoint = GetSetpointParameter("Start value");
            bool useOcp = startSetpoint.RelativeTo == SetpointReference.OpenCircuitPotential;
            if (!setpointSimulator.CanApply(setpoint, startSetpoint))
            {
                // A value that can be fixed within the given tolerances is only written back when
                // `fix` is true; otherwise no result is added for it.
                if (setpointSimulator.CanFix(setpoint, startSetpoint, 0.00229, 3d))
                {
                    double fixedSetpoint = setpointSimulator.Fix(setpoint, startSetpoint);
                    if (fix)
                    {
                        LSV.StartValue = fixedSetpoint;
                    }
                }
                else if (setpointSimulator.CanReach(startSetpoint))
                {
                    validCombination = false;
                }
                else
                {
                    // The reported limit starts as the minimum and switches to the maximum when
                    // the value lies above the minimum; with limits −10 and 10, a start of 12
                    // reports 10 and a start of −12 reports −10.
                    double minimumSetpoint = setpointSimulator.GetMinimumSetpoint(startSetpoint.RelativeTo);
                    if ((startSetpoint.ValueAsDouble > minimumSetpoint))
                    {
                        minimumSetpoint = setpointSimulator.GetMaximumSetpoint(startSetpoint.RelativeTo);
                    }
                    string checkString =
                        string.Format(LanvaVan.Properties.Resource.ValidationStringCV_CannotApplyStartValue,
                SI.GetSIString(startSetpoint.ValueAsDouble, ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1),
                SI.GetSIString(minimumSetpoint, ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1, 3));
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString,
                        LSV));
                }
            }

            HSetpointParameter stopValue = GetSetpointParameter("Stop value");
            // OCP use is tracked across start and stop, so either one being OCP-relative triggers
            // the check at the end.
            useOcp |= stopValue.RelativeTo == SetpointReference.OpenCircuitPotential;

            bool validStopSetpoint = true;
            if (!setpointSimulator.CanApply(setpoint, stopValue))
            {
                if (setpointSimulator.CanFix(setpoint, stopValue, 0.00229, 3d))
                {
                    double fixedSetpoint = setpointSimulator.Fix(setpoint, stopValue);
                    if (fix)
                    {
                        LSV.StopValue = fixedSetpoint;
                    }
                }
                else
                {
                    // A stop value that cannot be applied or fixed skips the one-step-beyond check
                    // below, so it is not reported twice.
                    validStopSetpoint = false;
                    if (setpointSimulator.CanReach(stopValue))
                    {
                        validCombination = false;
                    }
                    else
                    {
                        double minimumStopSetpoint = setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo);
                        if ((stopValue.ValueAsDouble > minimumStopSetpoint))
                        {
                            minimumStopSetpoint = setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo);
                        }
                        string checkString =
                            String.Format(LanvaVan.Properties.Resource.ValidationStringCV_CannotApplyStopValue,
                                          SI.GetSIString(stopValue.ValueAsDouble,
                                                         ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1),
                                          SI.GetSIString(minimumStopSetpoint,
                                                         ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1,
                                                         3));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString,
                                                                        LSV));
                    }
                }
            }

            if (validStopSetpoint)
            {
                double absStep = Math.Abs(LSV.Step);
                // The probe value is one absolute step past the stop in the sweep direction; start
                // 0, stop 1.0, step −0.01 gives 1.01.
                stopValue = new HSetpointParameter(
                    LSV.StartValue < LSV.StopValue ? (stopValue.ValueAsDouble + absStep) : (stopValue.ValueAsDouble - absStep),
                    stopValue.RelativeTo);

                // Check if stop setpoint plus one step is valid (ADC166 takes the value before the step as stop
                // value. This is caused by the Facets)
                if (!setpointSimulator.CanApply(setpoint, stopValue))
                {
                    if (setpointSimulator.CanFix(setpoint, stopValue, 0.00229, 3d))
                    {
                        double fixedSetpoint = setpointSimulator.Fix(setpoint, stopValue);

                        // Remove the step again
                        fixedSetpoint = (LSV.StartValue < LSV.StopValue) ? fixedSetpoint - absStep : fixedSetpoint + absStep;

                        if (fix)
                        {
                            LSV.StopValue = fixedSetpoint;
                        }
                    }
                    else if (setpointSimulator.CanReach(stopValue))
                    {
                        validCombination = false;
                    }
                    else
                    {
                        // The direction uses the command's current StartValue and StopValue, which
                        // may already have been changed by a fix above.
                        if (LSV.StartValue < LSV.StopValue)
                        {
                            // For an upward sweep the highest usable stop is the maximum minus one
                            // step; with maximum 10, step 0.01 and stop 9.995 the message gives
                            // 9.99 and a difference of 0.005.
                            double maxSetpoint = setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) -
                                                 Math.Abs(LSV.Step);
                            double difference = setpointSimulator.GetMaximumSetpoint(stopValue.RelativeTo) -
                                                LSV.StopValue;

                            string checkString =
                                String.Format(LanvaVan.Properties.Resource.ValidationStringCV_CannotScanUpToStopValue,
                                              SI.GetSIString(LSV.StopValue,
                                                             ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1),
                                              SI.GetSIString(maxSetpoint, ModeTypeConverter.ToUnit(setpointSimulator.Mode),
                                                             (ushort)1, 3),
                                              SI.GetSIString(difference,
                                                             ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1, 3));
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString,
                                                                            LSV));
                        }
                        else
                        {
                            // Mirror case for a downward sweep: the lowest usable stop is the
                            // minimum plus one step, and the difference is the stop minus the
                            // minimum.
                            double minSetpoint = setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo) +
                                                 Math.Abs(LSV.Step);
                            double difference = LSV.StopValue -
                                                setpointSimulator.GetMinimumSetpoint(stopValue.RelativeTo);

                            string checkString =
                                String.Format(LanvaVan.Properties.Resource.ValidationStringCV_CannotScanDownToStopValue,
                                              SI.GetSIString(LSV.StopValue,
                                                             ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1),
                                              SI.GetSIString(minSetpoint, ModeTypeConverter.ToUnit(setpointSimulator.Mode),
                                                             (ushort)1, 3),
                                              SI.GetSIString(difference,
                                                             ModeTypeConverter.ToUnit(setpointSimulator.Mode), (ushort)1, 3));
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString,
                                                                            LSV));
                        }
                    }
                }
            }

            if (!validCombination)
            {
                // The message gives the setpoint's maximum voltage range converted into setpoint
                // units.
                string checkString = String.Format(LanvaVan.Properties.Resource.ValidationString_SetpointCombination,
setpointSimulator.VoltageToSetpoint(setpoint.MaxVoltageRange), ModeTypeConverter.ToUnit(setpointSimulator.Mode));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, checkString, LSV));
            }
            // Any OCP-relative value needs the FHRefDetermination key in the simulator data, or an
            // error is added.
            if (useOcp && !simulatorData.ContainsKey("FHRefDetermination"))
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error,
                        LanvaVan.Properties.Resource.
                            ValidationStringNoOcpCommand,
                        ExecCommand));
            }
        }

        /// <summary>
        /// Left empty so the sweep base adds no mode checks; the derived sweep classes override it
        /// with their own.
        /// </summary>
        protected override void OnValidate(SimulatedData simulatorData)
        {

        }

        #endregion Methods
    }
}

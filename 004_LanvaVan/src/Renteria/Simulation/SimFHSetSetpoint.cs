/*
 * Simulates and validates a set-setpoint handler through the instrument's SetpointCalculator.
 * OnSimulate looks up the HEI setpoint that matches SetpointInput, applies the value when a match
 * is found, and stores the "Setpoint value" parameter under AppliedDcValue. Validate checks the
 * instrument mode and resolves the setpoint, then tests whether the value can be applied, or fixed
 * by rounding, and reports a mode-specific error when it cannot. It also requires a reference
 * determination for setpoints relative to OCP and checks InputDac for a PowerPStat booster.
 * Validate always updates SetpointInput to the resolved setpoint, and it updates SetpointValue
 * only when fix is true.
 */
using System;
using System.Linq;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Simulation.Analyzers;

namespace LanvaVan.Renteria.Simulation
{
    internal class SimFHSetSetpoint : SimFHSimulatorBase
    {
        public SimFHSetSetpoint(FHSetSetpoint fh)
            : base(fh)
        {
        }

        /// <summary>
        /// Casts with "as"; a command of another type gives null and the accesses below would throw
        /// NullReferenceException.
        /// </summary>
        private FHSetSetpoint FHSetSetpoint
        {
            get
            {
                return this.ExecCommand as FHSetSetpoint;
            }
        }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            InstrumentSimulator client = GetInstrumentSimulator(simulatorData);
            SetpointCalculator setPointCalc = client.GetSetpointSimulator(client.Instrument.ElectrochemicalInterface, this.FHSetSetpoint);

            Setpoint sp = setPointCalc.FindHEISetpoint(this.FHSetSetpoint.SetpointInput);

            // With no matching setpoint, nothing is applied, but the parameter value is still
            // recorded below.
            if (sp != null)
            {
                setPointCalc.SetSetpoint(sp, this.FHSetSetpoint.SetpointValue);
            }

            HSetpointParameter spp = GetSetpointParameter("Setpoint value");
            // Later simulation steps can read the applied value from this key of the shared
            // simulation data.
            simulatorData[SimFHSimulatorBase.AppliedDcValue] = spp.Value;

            base.OnSimulate(simulatorData);
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator client = GetInstrumentSimulator(simulatorData);

            // A mode mismatch is an Error but does not stop validation; the checks below still
            // run.
            if (!client.GetSetValue_Check<Mode>(client.Instrument.ElectrochemicalInterface, "Mode", this.FHSetSetpoint.Mode))
            {
                string errorString = string.Format(Properties.Resource.Check_ModeNotSet, EcoConvert.ConvertToString(this.FHSetSetpoint.Mode));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorString, this.ExecCommand));
            }

            SetpointCalculator setPointCalc = client.GetSetpointSimulator(client.Instrument.ElectrochemicalInterface, this.FHSetSetpoint);
            // The handler's mode is set on the calculator before it is queried below.
            setPointCalc.Mode = this.FHSetSetpoint.Mode;

            HSetpointParameter setpoint = GetSetpointParameter("Setpoint value");
            // Only records whether a setpoint was found; it keeps CanApply and CanFix from ever
            // getting a null setpoint.
            bool noError = true;

            Setpoint sp = setPointCalc.FindHEISetpoint(this.FHSetSetpoint.SetpointInput);
            if (sp == null)
            {
                noError = false;
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationString_HEISetpointNotFound, this.FHSetSetpoint));
            }
            else
            {
                // Replaces the input with the setpoint's own corresponding value even when fix is
                // false.
                if (sp.CorrespondingSetpoint != this.FHSetSetpoint.SetpointInput)
                {
                    this.FHSetSetpoint.SetpointInput = sp.CorrespondingSetpoint;
                }
            }

            if (noError && !setPointCalc.CanApply(sp, setpoint))
            {
                // When the value can be fixed, no result is added at all, and the rounded value is
                // only written back when fix is true.
                if (setPointCalc.CanFix(sp, setpoint, 0.00229, 3))
                {
                    //The setpoint can be "fixed" by rounding. 
                    double newSetpoint = setPointCalc.Fix(sp, setpoint);

                    if (fix)
                    {
                        this.FHSetSetpoint.SetpointValue = newSetpoint;
                    }
                }
                else
                {
                    // Galvanostatic mode reports the range needed for the value next to the
                    // current range. If no range fits, the NotSupportedException message becomes
                    // the error.
                    if (this.FHSetSetpoint.Mode == Mode.Galvanostatic)
                    {
                        // Setpoint cannot be applied under the current Current Range. Determine the culprit CR:
                        try
                        {
                            CurrentRange culpritCR = LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties.FindBestCurrentRange(client.Instrument.ElectrochemicalInterface.FindSignalModuleCurrentRangeProperties(), setpoint.ValueAsDouble);
                            string errorString = string.Format(Properties.Resource.ValidationStringSetSetpoint_InsufficientCR, SI.GetSIString(setpoint.ValueAsDouble, "A", 1), EcoConvert.ConvertToString(setPointCalc.CurrentRange), EcoConvert.ConvertToString(culpritCR));
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorString, this.ExecCommand));
                        }
                        catch (NotSupportedException ex)
                        {
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ex.Message, this.ExecCommand));
                        }
                    }
                    else
                    {
                        // Other modes report the value with the calculator's minimum and maximum
                        // for the same reference, in the mode's unit.
                        string errorString = string.Format(Properties.Resource.ValidationStringSetSetpoint_CannotApplySetpoint, SI.GetSIString(setpoint.ValueAsDouble, ModeTypeConverter.ToUnit(setPointCalc.Mode), 1), SI.GetSIString(setPointCalc.GetMinimumSetpoint(setpoint.RelativeTo), ModeTypeConverter.ToUnit(setPointCalc.Mode), 1, 3), SI.GetSIString(setPointCalc.GetMaximumSetpoint(setpoint.RelativeTo), ModeTypeConverter.ToUnit(setPointCalc.Mode), 1, 3));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorString, this.ExecCommand));
                    }
                }
            }

            // Only checks that the key is present, which depends on an earlier command in the run
            // having added "FHRefDetermination" to the simulation data.
            if (setpoint.RelativeTo == SetpointReference.OpenCircuitPotential && !simulatorData.ContainsKey("FHRefDetermination"))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringNoOcpCommand, this.ExecCommand));
            }

            // Add own check for this one, since we need to check the full HEI. Plus we can get the settings from this command
            HEI hei = client.Instrument.ElectrochemicalInterface;
            // Only a PowerPStat booster is checked; any other booster, or none, skips this block.
            HPowerPStat pps = hei.HBooster as HPowerPStat;
            if (pps != null)
            {
                // Mode and current range are read from the instrument's set values, not from this
                // handler, to decide which EI is active.
                Mode mode = client.GetSetValue_Get<Mode>(hei, "Mode").ValueT;
                CurrentRange cr = client.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;
                ActiveEI activeEI = MainModuleSelect.DetermineActiveEI(mode, cr);
                // InputDac must be On only when the secondary EI is active; with the primary EI
                // its state is not checked.
                if (activeEI == ActiveEI.SecondaryEI && !client.GetSetValue_Check<OnOff>(pps, "InputDac", OnOff.On))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringPPSTAT_InputDacNotOn, this.FHSetSetpoint));
                }
            }

            base.Validate(simulatorData, fix);
        }
    }
}

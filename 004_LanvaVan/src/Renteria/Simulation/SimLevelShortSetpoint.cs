/*
 * Simulates and validates a level item that holds one setpoint. OnSimulate publishes the setpoint
 * under SimLevelItem.AppliedDcValue in simulatorData. Validate builds a setpoint calculator for
 * the root of this level's tree and resolves the HEI setpoint. If none is found it reports an
 * error. Otherwise it syncs the level's HEISetpoint to the match. Then it runs the apply, fix and
 * reach cascade, giving a current-range error in galvanostatic mode and a range error otherwise.
 * Finally it flags an OCP-relative setpoint when simulatorData has no FHRefDetermination entry.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Levels;
using LanvaVan.Utils.Sequencer.Simulation;
using SetValue = LanvaVan.Renteria.Parameters.HSetpointParameter;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Properties;

namespace LanvaVan.Renteria.Simulation
{
    class SimLevelShortSetpoint : SimLevelItem
    {
        public SimLevelShortSetpoint(LevelShortSetpoint level)
            : base(level)
        {

        }

        private LevelShortSetpoint Level
        {
            get
            {
                // A direct cast, so a mismatched ExecCommand throws InvalidCastException rather
                // than yielding null.
                return (LevelShortSetpoint)ExecCommand;
            }
        }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            SetValue setpoint = GetSetpointParameter("Setpoint");
            // The parameter's Value is stored as the DC value applied by this level.
            simulatorData[SimLevelItem.AppliedDcValue] = setpoint.Value;

            base.OnSimulate(simulatorData);
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // The calculator is built for the root level rather than this level.
            LevelBase rootLevel = LevelBase.FindRootLevel(Level);

            InstrumentSimulator instrumentSimulator = SimFHSimulatorBase.GetInstrumentSimulator(simulatorData);
            SetpointCalculator setpointSimulator = instrumentSimulator.GetSetpointSimulator(instrumentSimulator.Instrument.ElectrochemicalInterface, rootLevel);

            Setpoint heiSetpoint = setpointSimulator.FindHEISetpoint(this.Level.HEISetpoint);
            if (null == heiSetpoint)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationString_HEISetpointNotFound, Level));
            }
            else if (this.Level.HEISetpoint != heiSetpoint.CorrespondingSetpoint)
            {
                Level.HEISetpoint = heiSetpoint.CorrespondingSetpoint;
            }

            // low mode Setpoint
            SetValue setVal = GetSetpointParameter("Setpoint");
            // Without an HEI setpoint the range checks are skipped, but the OCP check below still
            // runs.
            if (null != heiSetpoint)
            {
                if (!setpointSimulator.CanApply(heiSetpoint, setVal))
                {
                    // fixing setpoint
                    if (setpointSimulator.CanFix(heiSetpoint, setVal, 0.00229, 3))
                    {
                        double newSetpoint = setpointSimulator.Fix(heiSetpoint, setVal);
                        // The fixed value reaches the level only when fix is true. Otherwise this
                        // branch adds no message.
                        if (fix)
                        {
                            Level.Setpoint = newSetpoint;
                        }
                    }
                    // test if the setpoint can be reached
                    else if (setpointSimulator.CanReach(setVal))
                    {
                        // A reachable setpoint needing another HEI setpoint is reported against
                        // the root level, not this level.
                        string message = string.Format(Resource.ValidationString_SetpointCombination,
                            setpointSimulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange),
                            ModeTypeConverter.ToUnit(setpointSimulator.Mode));

                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, rootLevel));
                    }
                    else if (setpointSimulator.Mode == Mode.Galvanostatic)
                    {
                        // we are in low mode (current) and
                        // can't reach the setpoint because of a too low current range
                        try
                        {
                            // Picks the signal-module current range suited to the setpoint. The
                            // message compares that range with the calculator's current range. If
                            // FindBestCurrentRange throws NotSupportedException, its message is
                            // reported instead.
                            CurrentRange signalModuleCurrentRange = LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties.FindBestCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface.FindSignalModuleCurrentRangeProperties(), Level.Setpoint);
                            string message = string.Format(Resource.ValidationStringSetSetpoint_InsufficientCR,
                                                                                     SI.GetSIString(Level.Setpoint, "A", 1),
                                                                                     EcoConvert.ConvertToString(setpointSimulator.CurrentRange),
                                                                                     EcoConvert.ConvertToString(signalModuleCurrentRange));
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
                        }
                        catch (NotSupportedException crNS)
                        {
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, crNS.Message, ExecCommand));
                        }
                    }
                    else
                    {
                        // The setpoint and its allowed minimum and maximum are shown in the unit
                        // of the calculator's mode.
                        String message = String.Format(Resource.ValidationStringSetSetpoint_CannotApplySetpoint,
                                        SI.GetSIString(Level.Setpoint, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1),
                                        SI.GetSIString(setpointSimulator.GetMinimumSetpoint(setVal.RelativeTo), ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3),
                                        SI.GetSIString(setpointSimulator.GetMaximumSetpoint(setVal.RelativeTo), ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, Level));
                    }
                }
            }

            // Only an OCP-relative setpoint needs a preceding reference determination.
            if (setVal.RelativeTo == SetpointReference.OpenCircuitPotential)
            {
                // the user want's to use OCP as a reference - If there is no OcpSet command in
                // front and no corresponding ReferenceCalibration, stop!
                if (!simulatorData.ContainsKey("FHRefDetermination"))
                {
                    // error
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringNoOcpCommand, ExecCommand));
                }
            }

            base.Validate(simulatorData, fix);
        }
    }
}

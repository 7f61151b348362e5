/*
 * Builds ready-made measurement sequences: two potentiometric stripping procedures on a shared
 * preamble, a repeated constant-current/constant-voltage battery cycle, and a reusable
 * constant-current pre-charge list. Each builder creates an ExtendedSequence, adds end commands,
 * assigns a sampler and then appends commands in the order they run. The wait steps get cutoff
 * options tied to calculated properties that they look up in the sequence's sampler, so the
 * sampler must be assigned before any wait is built. Settings come from GetAndPrepare on the
 * interface's value descriptor, and most callers skip a setting when it returns null.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.ProcedureEditor;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        #region BatteryTestApp

        /// <summary>
        /// Starts from PSAmainTemplate and appends the stripping command last, so it runs only
        /// after the template has set up the interface, applied the setpoint, switched the cell on
        /// and waited. Remarks holds the title as its single entry.
        /// </summary>
        public static ExtendedSequence PotentiometricStrippingAnalysis()
        {
            var newProcedure = PSAmainTemplate();
            newProcedure.Text = "Potentiometric stripping analysis";
            newProcedure.Remarks = new[] { newProcedure.Text };

            var PSA = DefaultCommandFactory.DefaultFromFactory("FHPotentiometricStrippingAnalysis") as IExecCommand;
            newProcedure.Commands.Add(PSA);
            // The parameter is changed after the command is added to the list, which works because
            // the list holds the same object that PSA refers to.
            PSA.CommandParameters13["Potential limit"].Value = -0.001;

            AddPSAintegration(newProcedure, PSA);
            return newProcedure;
        }
        /// <summary>
        /// Same layout as PotentiometricStrippingAnalysis, but with the constant-current command, a
        /// potential limit of 0.8 and a constant current of 0.000001 instead of the single -0.001
        /// limit.
        /// </summary>
        public static ExtendedSequence CCPotentiometricStrippingAnalysis()
        {
            var newProcedure = PSAmainTemplate();
            newProcedure.Text = "Potentiometric stripping analysis (Constant current)";
            newProcedure.Remarks = new[] { newProcedure.Text };

            var PSA = DefaultCommandFactory.DefaultFromFactory("FHCCPotentiometricStrippingAnalysis") as IExecCommand;
            newProcedure.Commands.Add(PSA);
            PSA.CommandParameters13["Potential limit"].Value = 0.8;
            PSA.CommandParameters13["Constant current"].Value = 0.000001;
            AddPSAintegration(newProcedure, PSA);

            return newProcedure;
        }

        private static void AddPSAintegration(ExtendedSequence newProcedure, IExecCommand PSA)
        {
        }

        /// <summary>
        /// Returns a sequence with no title, holding the common preamble for both stripping
        /// procedures. The end commands put the interface back into potentiostatic mode and add an
        /// end status. The main commands set mode, bandwidth and the CR13_1uA range, apply a
        /// setpoint of -0.8, switch the cell on and wait 5.
        /// </summary>
        private static ExtendedSequence PSAmainTemplate()
        {
            var newProcedure = new ExtendedSequence();
            // The interface comes from the default instrument, and its value descriptor supplies
            // the settings that GetAndPrepare picks from.
            var hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            var dirGetSetValues = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            var getValues = hei.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue tempValue;
            var endCommandPstat = CreateDefaultEndGetSetValuesEI(hei);
            // Mode is requested here for the end command and requested again below for the main
            // commands, rather than sharing one value between the two lists.
            if ((tempValue = GetAndPrepare(getValues, "Mode", Mode.Potentiostatic)) != null)
                endCommandPstat.GetSetValues.Add(tempValue);
            newProcedure.EndCommands.Add(endCommandPstat);
            newProcedure.EndCommands.Add(new EndStatusCommand());

            newProcedure.Sampler = new HEISampler();

            if ((tempValue = GetAndPrepare(getValues, "Mode", Mode.Potentiostatic)) != null)
                dirGetSetValues.GetSetValues.Add(tempValue);
            if ((tempValue = GetAndPrepare(getValues, "Bandwidth", Bandwidth.High_Stability)) != null)
                dirGetSetValues.GetSetValues.Add(tempValue);
            if ((tempValue = GetAndPrepare(getValues, "CurrentRange", CurrentRange.CR13_1uA)) != null)
                dirGetSetValues.GetSetValues.Add(tempValue);
            newProcedure.Commands.Add(dirGetSetValues);

            // The setpoint is applied before the cell is switched on, so the cell is connected
            // with -0.8 already in place.
            var SetSetpointPotential = DefaultCommandFactory.DefaultFromFactory(
                    "FHSetSetpointPotential") as IExecCommand;
            SetSetpointPotential.CommandParameters13["Setpoint value"].Value = -0.8;
            newProcedure.Commands.Add(SetSetpointPotential);
            var SwitchCell = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            SwitchCell.CommandParameters13["OnOff"].Value = OnOff.On;
            newProcedure.Commands.Add(SwitchCell);
            var Wait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            Wait.CommandParameters13["Time"].Value = 5.0;
            newProcedure.Commands.Add(Wait);

            return newProcedure;
        }

        /// <summary>
        /// Builds a three-pass charge/discharge cycle. startswithdischarge only sets the order of
        /// the two halves inside each pass. With true, each of the 3 passes runs discharge CC,
        /// discharge CV, charge CC and then charge CV. After the repeat, the cell is switched off,
        /// the mode goes back to potentiostatic and the potential setpoint goes to 0.
        /// </summary>
        public static ExtendedSequence CccvBatteryProcedure(bool startswithdischarge)
        {
            var procedures = new List<IExecCommand>();
            var newprocedure = new ExtendedSequence() { Text = "CC-CV Procedure" };
            newprocedure.Remarks = new[] { newprocedure.Text };

            var instr = TheRenteria.DefaultInstance.GetInstrument();
            var hei = instr.ElectrochemicalInterface;

            var SwitchOff = CreateDefaultEndGetSetValuesEI(hei);
            newprocedure.EndCommands.Add(SwitchOff);
            newprocedure.EndCommands.Add(new EndStatusCommand());


            // The sampler must be assigned here, before the repeat is built, because
            // WaitWithCutoff searches newprocedure.Sampler for the calculated properties that its
            // cutoffs watch.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instr, true, true, true, 5000, 0);
            newprocedure.Sampler = sampler;

            GetSetValue tempvalue;
            var SetMeasurementParameters = new FHGetSetValues();
            var getsetvalues = hei.GetGetSetValueDescriptor().GetSetValues();

            // Bandwidth and the CR08_100mA range are set once, before the loop. Each half of the
            // cycle changes only the mode inside the repeat.
            if ((tempvalue = GetAndPrepare(getsetvalues, "Bandwidth", Bandwidth.High_Stability)) !=
                null)
            {
                SetMeasurementParameters?.GetSetValues.Add(tempvalue);
            }
            if ((tempvalue = GetAndPrepare(getsetvalues, "CurrentRange", CurrentRange.CR08_100mA)) != null)
            {
                SetMeasurementParameters?.GetSetValues.Add(tempvalue);
            }
            newprocedure.Commands.Add(SetMeasurementParameters);

            newprocedure.Commands.Add(new FHWait(5));

            // The same FHRepeat instance goes through both helpers, and each one appends to its
            // Commands and returns it, so the second helper's steps come after the first one's
            // within each pass.
            var repeat = new FHRepeat { NrOfRepeats = 3 };
            if (startswithdischarge)
            {
                repeat = CreateDischargeProcedure(repeat, newprocedure, hei);
                repeat = CreateChargeProcedure(repeat, newprocedure, hei);
            }
            else
            {
                repeat = CreateChargeProcedure(repeat, newprocedure, hei);
                repeat = CreateDischargeProcedure(repeat, newprocedure, hei);
            }
            newprocedure.Commands.Add(repeat);

            newprocedure.Commands.Add(new FHSwitchCell(OnOff.Off));
            newprocedure.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Potentiostatic));
            newprocedure.Commands.Add(new FHSetSetpoint(0) { ViewDataID = "FHSetSetpointPotential" });

            // Runs after every command has been added, so it sees the finished sequence.
            ApplyGlobalSampler(newprocedure, procedures);

            return newprocedure;
        }

        /// <summary>
        /// Appends one charge half to the repeat. The constant-current stage is galvanostatic at
        /// 0.26 and waits on the potential signal. The constant-voltage stage is potentiostatic at
        /// 4.2 and waits on the current signal. The cell is switched off before each mode change
        /// and switched back on only after the new setpoint is in place.
        /// </summary>
        private static FHRepeat CreateChargeProcedure(FHRepeat repeat, ExtendedSequence newprocedure, HEI hei)
        {
            repeat.Commands.Add(new FHSwitchCell(OnOff.Off));
            repeat.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Galvanostatic));
            // Added without values. The Name gives the step its own label among the repeat's
            // commands.
            var setCurrentRangeChargeCurrent = new FHGetSetValues
            {
                Name = "CurrentRangeChargeCurrent"
            };
            repeat.Commands.Add(setCurrentRangeChargeCurrent);
            repeat.Commands.Add(new FHSetSetpoint(0.26)
            {
                Name = "SetPointChargeCurrent",
                ViewDataID = "FHSetSetpointCurrent"
            });
            repeat.Commands.Add(new FHSwitchCell(OnOff.On));
            repeat.Commands.Add(WaitWithCutoff(hei, newprocedure, "ChargeCC", SystemSignal.Potential));

            repeat.Commands.Add(new FHSwitchCell(OnOff.Off));
            repeat.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Potentiostatic));
            repeat.Commands.Add(new FHSetSetpoint(4.2)
            {
                Name = "SetPointChargeMaxVoltage",
                ViewDataID = "FHSetSetpointPotential"
            });
            repeat.Commands.Add(new FHSwitchCell(OnOff.On));
            // The constant-voltage phase finishes on the current signal and lets automatic
            // current ranging follow the decaying current.
            repeat.Commands.Add(WaitWithCutoff(hei, newprocedure, "ChargeCV", SystemSignal.Current, true));
            return repeat;
        }

        /// <summary>
        /// Mirrors CreateChargeProcedure for discharge. The constant-current stage uses -0.26, and
        /// the constant-voltage stage holds 3 until the current cutoff. The step names are used as
        /// they stand.
        /// </summary>
        private static FHRepeat CreateDischargeProcedure(FHRepeat repeat, ExtendedSequence newprocedure, HEI hei)
        {
            repeat.Commands.Add(new FHSwitchCell(OnOff.Off));
            repeat.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Galvanostatic));
            var setCurrentRangeDischargeCurrent = new FHGetSetValues
            {
                Name = "CurrentRangeDischargeCurrent"
            };
            repeat.Commands.Add(setCurrentRangeDischargeCurrent);
            repeat.Commands.Add(new FHSetSetpoint(-0.26)
            {
                Name = "SetPointDischargeCurrent",
                ViewDataID = "FHSetSetpointCurrent"
            });
            repeat.Commands.Add(new FHSwitchCell(OnOff.On));
            repeat.Commands.Add(WaitWithCutoff(hei, newprocedure, "DischargeCC", SystemSignal.Potential));

            repeat.Commands.Add(new FHSwitchCell(OnOff.Off));
            repeat.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Potentiostatic));
            repeat.Commands.Add(new FHSetSetpoint(3)
            {
                Name = "SetPointChargeMinVoltage",
                ViewDataID = "FHSetSetpointPotential"
            });
            repeat.Commands.Add(new FHSwitchCell(OnOff.On));
            repeat.Commands.Add(WaitWithCutoff(hei, newprocedure, "DischargeCV", SystemSignal.Current, true));
            return repeat;
        }

        /// <summary>
        /// Returns a long wait whose options decide when it ends. EmergencyHigh and EmergencyLow
        /// abort and switch the cell off after one detection. NextCommand stops the wait so the
        /// sequence moves to the next command. Unlike WaitWithCutoffParameters, this builder
        /// assigns no LimitValue or ActionWhen to any cutoff. With addAcr set and current ranges
        /// available, automatic current ranging is added as well.
        /// </summary>
        private static FunctionHandler WaitWithCutoff(HEI hei, ExtendedSequence seq, string name, SystemSignal signal, bool addAcr = false)
        {
            var tempvalue = hei.GetGetSetValueDescriptor().GetSetValues();
            // This single cell-off option object is added to both emergency cutoffs.
            var emergencyCellOff = new HOptionGetSetValues();
            emergencyCellOff.GetSetValues.Add(GetAndPrepare(tempvalue, "Cell", OnOff.Off));
            // 2 * 365 * 24 * 60 * 60 gives 63,072,000 as the wait's duration argument.
            var wait = new FHOptionWait(2 * 365 * 24 * 60 * 60) { Name = name };
            var waitOl = new HOptionList(wait);

            var emergencyHigh = new HOptionCutoffOnCalculatedProperty { Name = "EmergencyHigh" };
            emergencyHigh.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Abort
            };
            emergencyHigh.OnAction.Add(emergencyCellOff);
            emergencyHigh.ReqdNrOfDetections = 1;
            waitOl.OnAction.Add(emergencyHigh);

            var emergencyLow = new HOptionCutoffOnCalculatedProperty { Name = "EmergencyLow" };
            emergencyLow.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Abort
            };
            emergencyLow.OnAction.Add(emergencyCellOff);
            emergencyLow.ReqdNrOfDetections = 1;
            waitOl.OnAction.Add(emergencyLow);

            var nextCommand = new HOptionCutoffOnCalculatedProperty
            {
                Name = "NextCommand"
            };
            nextCommand.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Stop
            };
            waitOl.OnAction.Add(nextCommand);

            // Matches by RoleUri, built from the enum name, so SystemSignal.Potential looks for
            // "EI_0.CalcPotential". The emergency cutoffs always watch current, whatever signal
            // is. If signal is Current, all three cutoffs share one property. If several
            // properties match, the last one wins. If none match, that cutoff keeps no property.
            foreach (HCalcProperty pro in seq.Sampler.CollectProperties<HCalcProperty>())
            {
                if (pro.RoleUri.Equals("EI_0.Calc" + signal))
                {
                    nextCommand.CalculatedProperty = pro;
                }
                if (pro.RoleUri.Equals("EI_0.Calc" + SystemSignal.Current))
                {
                    emergencyHigh.CalculatedProperty = pro;
                    emergencyLow.CalculatedProperty = pro;
                }
            }

            // The first entry of the current-range list becomes the highest range and the last
            // becomes the lowest, so the list is read as ordered from high to low. When the list
            // is not null it must be non-empty, because First and Last throw on an empty array.
            if (addAcr)
            {
                CurrentRangeProperties[] crp = hei.FindSignalModuleCurrentRangeProperties();
                var acr = new HOptionAutomaticCurrentRanging(hei) { ViewDataID = "HOptionAutomaticCurrentRanging" };
                if (crp != null)
                {
                    acr.HighestCurrentRange = crp.First().CurrentRange;
                    acr.LowestCurrentRange = crp.Last().CurrentRange;
                    waitOl.OnAction.Add(acr);
                }
            }
            // Options are assigned only after the option list is complete.
            wait.Options = waitOl;
            return wait;
        }

        /// <summary>
        /// Same structure as WaitWithCutoff, with explicit limits and a shorter wait: 10 * 24 * 60
        /// * 60 = 864,000. EmergencyHigh fires when the current is greater than emergencyHighValue,
        /// and EmergencyLow when it is smaller than emergencyLowValue. NextCommand uses the
        /// caller's cutoffAction and cutoffLimit on the chosen signal.
        /// </summary>
        private static FunctionHandler WaitWithCutoffParameters(HEI hei, ExtendedSequence seq, string name, SystemSignal signal, double emergencyLowValue, double emergencyHighValue, ActionConfiguration cutoffAction, double cutoffLimit, bool addAcr = false)
        {
            var tempvalue = hei.GetGetSetValueDescriptor().GetSetValues();
            var emergencyCellOff = new HOptionGetSetValues();
            emergencyCellOff.GetSetValues.Add(GetAndPrepare(tempvalue, "Cell", OnOff.Off));
            var wait = new FHOptionWait(10 * 24 * 60 * 60) { Name = name };
            var waitOl = new HOptionList(wait);

            var emergencyHigh = new HOptionCutoffOnCalculatedProperty { Name = "EmergencyHigh" };
            emergencyHigh.ActionWhen = ActionConfiguration.ValueGreaterThenCheckValue;
            emergencyHigh.LimitValue = emergencyHighValue;
            emergencyHigh.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Abort
            };
            emergencyHigh.OnAction.Add(emergencyCellOff);
            emergencyHigh.ReqdNrOfDetections = 1;
            waitOl.OnAction.Add(emergencyHigh);

            var emergencyLow = new HOptionCutoffOnCalculatedProperty { Name = "EmergencyLow" };
            emergencyLow.ActionWhen = ActionConfiguration.ValueSmallerThenCheckValue;
            emergencyLow.LimitValue = emergencyLowValue;
            emergencyLow.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Abort
            };
            emergencyLow.OnAction.Add(emergencyCellOff);
            emergencyLow.ReqdNrOfDetections = 1;
            waitOl.OnAction.Add(emergencyLow);

            var nextCommand = new HOptionCutoffOnCalculatedProperty
            {
                Name = "NextCommand"
            };
            nextCommand.ActionWhen = cutoffAction;
            nextCommand.LimitValue = cutoffLimit;
            nextCommand.ActionToTake = new HOptionFunctionHandler
            {
                ActionToTake = HOptionFunctionHandler.FunctionHandlerAction
                    .Stop
            };
            waitOl.OnAction.Add(nextCommand);

            foreach (var pro in seq.Sampler.CollectProperties<HCalcProperty>())
            {
                if (pro.RoleUri.Equals("EI_0.Calc" + signal))
                {
                    nextCommand.CalculatedProperty = pro;
                }
                if (pro.RoleUri.Equals("EI_0.Calc" + SystemSignal.Current))
                {
                    emergencyHigh.CalculatedProperty = pro;
                    emergencyLow.CalculatedProperty = pro;
                }
            }

            if (addAcr)
            {
                var crp = hei.FindSignalModuleCurrentRangeProperties();
                var acr = new HOptionAutomaticCurrentRanging(hei) { ViewDataID = "HOptionAutomaticCurrentRanging" };
                if (crp != null)
                {
                    acr.HighestCurrentRange = crp.First().CurrentRange;
                    acr.LowestCurrentRange = crp.Last().CurrentRange;
                    waitOl.OnAction.Add(acr);
                }
            }
            // Options are assigned first, and then each of the three cutoffs is passed to
            // BindOption.
            wait.Options = waitOl;
            wait.BindOption(emergencyHigh);
            wait.BindOption(emergencyLow);
            wait.BindOption(nextCommand);
            return wait;
        }

        /// <summary>
        /// Returns a one-entry FHGetSetValues that switches the interface mode. The parameter is
        /// typed as IGetSetValueDescriptor, and its own descriptor supplies the values. Only
        /// Galvanostatic and Potentiostatic are handled. Any other mode leaves valueMode null, and
        /// that null is added as is, with no null check like the other call sites use.
        /// </summary>
        private static FHGetSetValues CreateAutoLabControlNovaBattery(IGetSetValueDescriptor hei, Mode mode)
        {
            var setGetValues = new FHGetSetValues();
            var getSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue valueMode = null;
            if (mode == Mode.Galvanostatic)
                valueMode = GetAndPrepare(getSetValues, "Mode",
                    Mode.Galvanostatic);
            if (mode == Mode.Potentiostatic)
                valueMode = GetAndPrepare(getSetValues, "Mode",
                    Mode.Potentiostatic);
            setGetValues.GetSetValues.Add(valueMode);
            return setGetValues;
        }

        /// <summary>
        /// Builds a constant-current pre-charge step: cell off, galvanostatic mode, fitted current
        /// range, setpoint, cell on, then a wait. The wait stops when the potential passes
        /// cutoffLimit or on the emergency current limits.
        /// </summary>
        public static List<IExecCommand> CreateConstantCurrentChargeList(HEI hei, ExtendedSequence seq,
            double current, double emergencyLowValue, double emergencyHighValue, ActionConfiguration cutoffAction,
            double cutoffLimit)
        {
            // The command order matches CreateChargeProcedure's constant-current stage, but this
            // method returns a standalone list instead of appending to a repeat.
            var procedures = new List<IExecCommand>();

            procedures.Add(new FHSwitchCell(OnOff.Off));
            procedures.Add(CreateAutoLabControlNovaBattery(hei, Mode.Galvanostatic));
            var setCurrentRange = new FHGetSetValues
            {
                Name = "CurrentRangeChargeCurrent"
            };
            procedures.Add(setCurrentRange);
            // The range is chosen from the absolute current, so -0.26 and 0.26 pick the same
            // range.
            var crp = hei.FindSignalModuleCurrentRangeProperties();
            CurrentRange cr;
            try
            {
                cr = CurrentRangeProperties.FindBestCurrentRange(crp, System.Math.Abs(current));
            }
            catch (System.NotSupportedException)
            {
                cr = crp.First().CurrentRange;
            }
            // If GetAndPrepare returns null, the current-range step stays in the list with no
            // values.
            var tempvalue = GetAndPrepare(hei.GetGetSetValueDescriptor().GetSetValues(), "CurrentRange", cr);
            if (tempvalue != null)
            {
                setCurrentRange.GetSetValues.Add(tempvalue);
            }
            procedures.Add(new FHSetSetpoint(current)
            {
                Name = "SetPointChargeCurrent",
                ViewDataID = "FHSetSetpointCurrent"
            });
            procedures.Add(new FHSwitchCell(OnOff.On));
            // The wait watches the potential signal with automatic current ranging off, since
            // addAcr keeps its default. seq must already have its sampler assigned so the cutoffs
            // can find their properties.
            procedures.Add(WaitWithCutoffParameters(hei, seq, "PreconditionCharge", SystemSignal.Potential,
                emergencyLowValue, emergencyHighValue, cutoffAction, cutoffLimit));
            return procedures;
        }
        #endregion
    }
}

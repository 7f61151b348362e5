/*
 * Builds three ready-made measurement sequences for the instrument's electrochemical interface.
 * The first is a repeated two-level potentiostatic charge/discharge, the second a linear
 * polarization sweep around open circuit potential with a log-current plot and corrosion rate fit,
 * and the third a linear sweep repeated for each rotating-electrode speed. Each method follows the
 * same path: create an ExtendedSequence, fetch the default instrument and its interface, register
 * end commands, and attach a multi-segment sampler and default options. It then appends commands
 * created by name from DefaultCommandFactory, with values set through CommandParameters13.
 * Container commands (repeat loop, parameter table, sweep) receive children in their own Commands
 * list, parameter links are wired once the commands they join exist, and ApplyGlobalSampler and
 * ApplyGlobalOptions run near the end of each method.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.ProcedureEditor;


namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        /// <summary>
        /// this sequence demonstrates a potentiostatic charge/discharge measurement,
        /// repeating two potential levels that are sampled with small time intervals
        /// </summary>
        public static ExtendedSequence ChronoPotentiostaticChargeDischarge()
        {
            // ecmds is handed to ApplyGlobalSampler and ocmds to ApplyGlobalOptions; in this
            // method nothing is added to either, so both calls get empty lists.
            List<IExecCommand> ecmds = new List<IExecCommand>();
            List<IExecCommand> ocmds = new List<IExecCommand>();
            // make new main procedure
            ExtendedSequence proc = new ExtendedSequence();
            // Remarks holds the title as its single entry.
            proc.Text = "Chrono charge discharge potentiostatic";
            proc.Remarks = new string[] { proc.Text };

            Instrument instrument2 = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument2.ElectrochemicalInterface;

            FHGetSetValues endGetSetValues = new FHGetSetValues();

            // These go into EndCommands, apart from the measurement list in Commands, in this
            // order: interface values first, then the status command.
            endGetSetValues = CreateDefaultEndGetSetValuesEI(ei);

            proc.EndCommands.Add(endGetSetValues);
            proc.EndCommands.Add(new EndStatusCommand());

            // Unlike the other two sequences, this sampler call passes the extra arguments 2500
            // and 0.
            HEISampler s2 = HEISampler.CreateMultiSegmentSampler(instrument2, true, true, true, 2500, 0);

            // apply sampler to procedure
            proc.Sampler = s2;
            // apply default options to procedure
            proc.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR10_1mA, CurrentRange.CR13_1uA));
            
            /// EI_0 setup /////
            FHGetSetValues resetCurrents = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // Each setting is added only when GetAndPrepare returns non-null, so a null result
            // leaves that setting out of the command instead of adding a null entry; Mode,
            // Bandwidth and CurrentRange end up in that order.
            GetSetValues getSetValue2 = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsv;
            if (((gsv = GetAndPrepare<Mode>(getSetValue2, "Mode", Mode.Potentiostatic)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            if (((gsv = GetAndPrepare<Bandwidth>(getSetValue2, "Bandwidth", Bandwidth.High_Stability)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            // The start range matches the first range passed to CreateDefaultGlobalOptionList
            // above.
            if (((gsv = GetAndPrepare<CurrentRange>(getSetValue2, "CurrentRange", CurrentRange.CR10_1mA)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            proc.Commands.Add(resetCurrents);

            // default setpoint for EI
            IExecCommand fhsetpoint = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The setpoint is written before the cell switch, so the cell is connected at 0.0.
            fhsetpoint.CommandParameters13["Setpoint value"].Value = 0.0;
            proc.Commands.Add(fhsetpoint);

            // Setup EI -> FHSWitchCell = on
            IExecCommand fhSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            fhSwitch.CommandParameters13["OnOff"].Value = OnOff.On;
            proc.Commands.Add(fhSwitch);


            // make wait
            IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            // Settling time of 10.0 between switching the cell on and starting the cycles.
            fhWait.CommandParameters13["Time"].Value = 10.0;
            proc.Commands.Add(fhWait);


            /// Cycle loop /////
            IExecCommand erc = DefaultCommandFactory.DefaultFromFactory("ExecCommandRepeatCount") as IExecCommand;
            // Each of the 10 repeats runs the children in the order they are added below: setpoint
            // 1.2, level, setpoint 0.0, level, giving 10 charge/discharge pairs and 20 levels in
            // total.
            erc.CommandParameters13["NrOfRepeats"].Value = 10;

            IExecCommand fhsc = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            fhsc.CommandParameters13["Setpoint value"].Value = 1.2;
            erc.Commands.Add(fhsc);

            IExecCommand[] ls = new IExecCommand[3];
            // Only indexes 0 and 1 are filled, one level for each half of a cycle.
            for (int i = 0; i < 2; i++)
            {
                // The cast assumes the factory's FHLevel holds a SignalSetCommand as its first
                // child; RealtimePlot is set on that child.
                ls[i] = DefaultCommandFactory.DefaultFromFactory("FHLevel") as IExecCommand;
                // Both levels get identical timing, so the two halves of a cycle differ only in
                // the setpoint command that precedes each.
                ls[i].CommandParameters13["Duration"].Value = 2.5;
                ls[i].CommandParameters13["Interval time in µs"].Value = 0.01;
                ((SignalSetCommand)ls[i].Commands[0]).RealtimePlot = 1;
            }
            // ls[0] follows the 1.2 setpoint and ls[1] follows the 0.0 setpoint.
            erc.Commands.Add(ls[0]);

            IExecCommand fhsc2 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            fhsc2.CommandParameters13["Setpoint value"].Value = 0.0;
            erc.Commands.Add(fhsc2);
            erc.Commands.Add(ls[1]);

            // The loop is added only after its children are filled, and sits between the switch-on
            // and switch-off commands.
            proc.Commands.Add(erc);

            // Close EI -> FHSWitchCell =off
            IExecCommand f2hSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            f2hSwitch.CommandParameters13["OnOff"].Value = OnOff.Off;
            proc.Commands.Add(f2hSwitch);

            ApplyGlobalSampler(proc, ecmds);
            ApplyGlobalOptions(proc, ocmds);
            return proc;
        }

        /// <summary>
        /// this sequence demonstrates how to make a linear polarization measurement
        /// with corresponding data display in Log(I) vs Potential and a corrosion
        /// rate fit
        /// </summary>
        public static ExtendedSequence LinearPolarization()
        {
            // Here ecmds receives the OCP level command below; ocmds stays empty.
            List<IExecCommand> ecmds = new List<IExecCommand>();
            List<IExecCommand> ocmds = new List<IExecCommand>();
            // make new main procedure
            ExtendedSequence proc = new ExtendedSequence();
            proc.Text = "Linear polarization";
            proc.Remarks = new string[] { proc.Text };

            Instrument instrument2 = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument2.ElectrochemicalInterface;

            FHGetSetValues endGetSetValues = new FHGetSetValues();

            endGetSetValues = CreateDefaultEndGetSetValuesEI(ei);

            proc.EndCommands.Add(endGetSetValues);
            proc.EndCommands.Add(new EndStatusCommand());

            // Sampler created without the extra numeric arguments used by the charge/discharge
            // sequence.
            HEISampler s2 = HEISampler.CreateMultiSegmentSampler(instrument2, true, true, true);

            // apply sampler to procedure
            proc.Sampler = s2;
            // apply default options to procedure
            proc.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));

            /// EI_0 setup /////
            FHGetSetValues resetCurrents = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValue2 = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsv;
            if (((gsv = GetAndPrepare<Mode>(getSetValue2, "Mode", Mode.Potentiostatic)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            if (((gsv = GetAndPrepare<Bandwidth>(getSetValue2, "Bandwidth", Bandwidth.High_Stability)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            if (((gsv = GetAndPrepare<CurrentRange>(getSetValue2, "CurrentRange", CurrentRange.CR10_1mA)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            proc.Commands.Add(resetCurrents);

            // level at open circuit potential
            IExecCommand levelOcp = DefaultCommandFactory.DefaultFromFactory("FHLevelOcp") as IExecCommand;            
            // Added both to the sequence and to ecmds, so ApplyGlobalSampler receives this command
            // at the end.
            proc.Commands.Add(levelOcp);
            ecmds.Add(levelOcp);

            IExecCommand fhsetpoint = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The casts reach the HSetpointParameter, which carries RelativeTo; a value of 0.0
            // relative to open circuit potential makes the setpoint equal to the OCP measured by
            // the level command.
            HSetpointParameter setpoint = (HSetpointParameter)((CommandHParameter)fhsetpoint.CommandParameters13["Setpoint value"]).HParameter;
            setpoint.Value = 0.0;
            setpoint.RelativeTo = SetpointReference.OpenCircuitPotential;
            proc.Commands.Add(fhsetpoint);

            // Setup EI -> FHSWitchCell = on
            IExecCommand fhSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            fhSwitch.CommandParameters13["OnOff"].Value = OnOff.On;
            proc.Commands.Add(fhSwitch);

            // make wait
            IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = 5.0;
            proc.Commands.Add(fhWait);


            /// Linear Polarization Measurement
            IExecCommand preCR = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            // A short pre-ranging run of 5 points before the sweep.
            preCR.CommandParameters13["Total Number of points to measure"].Value = 5;
            proc.Commands.Add(preCR);


            IExecCommand pFScan = DefaultCommandFactory.DefaultFromFactory("FHLinearSweep") as IExecCommand;
            // Both ends are offsets from open circuit potential: with an OCP of -0.45 the sweep
            // runs from -0.55 to -0.35.
            HSetpointParameter startValue = (HSetpointParameter)((CommandHParameter)pFScan.CommandParameters13["Start value"]).HParameter;
            startValue.Value = -0.1;
            startValue.RelativeTo = SetpointReference.OpenCircuitPotential;
            
            HSetpointParameter stopValue = (HSetpointParameter)((CommandHParameter)pFScan.CommandParameters13["Stop value"]).HParameter;
            stopValue.Value = 0.1;
            stopValue.RelativeTo = SetpointReference.OpenCircuitPotential;

            // A span of 0.2 with a step of 1E-3 gives 200 steps, and at a scan rate of 1E-3 the
            // sweep takes 200 time units of the parameter's unit.
            pFScan.CommandParameters13["Step"].Value = 1E-3;
            pFScan.CommandParameters13["Scanrate"].Value = 1E-3;
            
            // The loop stops at the first child whose ViewDataID is PlotsIvsE, so at most one plot
            // is removed and enumeration does not continue over the changed collection; with no
            // match the sweep's children are left as they were.
            foreach (IExecCommand cmd in pFScan.Commands)
            {
                if (cmd.ViewDataID.Equals("PlotsIvsE"))
                {
                    pFScan.Commands.Remove(cmd);
                    break;
                }
            }
            // The log-current plot takes the removed plot's place and is appended after the
            // sweep's existing children.
            IExecCommand plotlogIvsE = DefaultCommandFactory.DefaultFromFactory("PlotsLogivsE") as IExecCommand;
            pFScan.Commands.Add(plotlogIvsE); // add log plot
            
            // The corrosion rate fit is appended after the plot, so it is the last child of the
            // sweep.
            IExecCommand calcCCPcmd = DefaultCommandFactory.DefaultFromFactory("CorrosionRateFitCommand") as IExecCommand;
            pFScan.Commands.Add(calcCCPcmd);
            

            proc.Commands.Add(pFScan);

            // Close EI -> FHSWitchCell =off
            IExecCommand f2hSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            f2hSwitch.CommandParameters13["OnOff"].Value = OnOff.Off;
            proc.Commands.Add(f2hSwitch);

            // The links are made only once the sweep and both of its new children exist; the key
            // is built by appending the SystemSignal.Potential name to "EI_0.Calc".
            plotlogIvsE.CommandParameters13["X"].LinkTo(pFScan.CommandParameters13["EI_0.Calc" + SystemSignal.Potential]);
            plotlogIvsE.CommandParameters13["Y"].LinkTo(pFScan.CommandParameters13["EI_0.CalcCurrent"]);
            plotlogIvsE.CommandParameters13["Z"].LinkTo(pFScan.CommandParameters13["CalcTime"]);
                        
            // The fit reads the same potential and current signals that the plot draws on X and Y.
            calcCCPcmd.CommandParameters13["InputX"].LinkTo(pFScan.CommandParameters13["EI_0.Calc" + SystemSignal.Potential]);
            calcCCPcmd.CommandParameters13["InputY"].LinkTo(pFScan.CommandParameters13["EI_0.CalcCurrent"]);
            
            ApplyGlobalSampler(proc, ecmds);
            ApplyGlobalOptions(proc, ocmds);
            return proc;
        }

        /// <summary>
        /// This Sequence demonstrates how to make an hydrodynamic linear sweep voltammetry
        /// Make sure you have the RDE attached
        /// for each rotation rate, perform 
        /// LSV and calc LevichKouteckyPlot
        /// </summary>
        public static ExtendedSequence HydrodynamicLSV()
        {
            // Both lists stay empty in this method.
            List<IExecCommand> ecmds = new List<IExecCommand>();
            List<IExecCommand> ocmds = new List<IExecCommand>();
            // make new main procedure
            ExtendedSequence proc = new ExtendedSequence();
            proc.Text = "Hydrodynamic linear sweep";
            // The single remark adds a note that a rotating disk electrode must be connected.
            proc.Remarks = new string[] { proc.Text + ": requires an R(R)DE connected" };

            Instrument instrument2 = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument2.ElectrochemicalInterface;

            // The result of FindDac supplies the settings used for the rotating electrode.
            IGetSetValueDescriptor rde = TheRenteria.DefaultInstance.FindDac() as IGetSetValueDescriptor;
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            GetSetValues rdegsv = rde.GetGetSetValueDescriptor().GetSetValues();
            endGetSetValues = CreateDefaultEndGetSetValuesEI(ei);
            GetSetValue gsv;

            // SetVoltage -2.0 is appended after the interface defaults in the same end command,
            // only when GetAndPrepare returns non-null.
            if ((gsv = GetAndPrepare<double>(rdegsv, "SetVoltage", -2.0)) != null)
                endGetSetValues.GetSetValues.Add(gsv);

            proc.EndCommands.Add(endGetSetValues);
            proc.EndCommands.Add(new EndStatusCommand());

            HEISampler s2 = HEISampler.CreateMultiSegmentSampler(instrument2, true, true, true);

            // apply sampler to procedure
            proc.Sampler = s2;
            // apply default options to procedure
            proc.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));

            /// EI_0 setup /////
            FHGetSetValues resetCurrents = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValue2 = ei.GetGetSetValueDescriptor().GetSetValues();
            
            if (((gsv = GetAndPrepare<Mode>(getSetValue2, "Mode", Mode.Potentiostatic)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            if (((gsv = GetAndPrepare<Bandwidth>(getSetValue2, "Bandwidth", Bandwidth.High_Stability)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            if (((gsv = GetAndPrepare<CurrentRange>(getSetValue2, "CurrentRange", CurrentRange.CR10_1mA)) != null))
                resetCurrents.GetSetValues.Add(gsv);

            proc.Commands.Add(resetCurrents);

            // default setpoint for EI
            IExecCommand fhsetpoint = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // 1.0 matches the sweep's start value, so the cell is switched on at the potential
            // where each sweep begins.
            fhsetpoint.CommandParameters13["Setpoint value"].Value = 1.0;
            proc.Commands.Add(fhsetpoint);

            // Setup EI -> FHSWitchCell = on
            IExecCommand fhSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            fhSwitch.CommandParameters13["OnOff"].Value = OnOff.On;
            proc.Commands.Add(fhSwitch);


            // make wait
            IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = 5.0;
            proc.Commands.Add(fhWait);


            /// RDE Loop /////
            ExecCommandMultiParamForeach multipar = DefaultCommandFactory.DefaultFromFactory("ExecCommandMultiParamForeach") as ExecCommandMultiParamForeach;
            // Clearing the columns leaves the table with exactly one column; each of the six rows,
            // 500 to 3000, is one pass through the child commands.
            multipar.Table.Columns.Clear();
            multipar.Table.Columns.Add("Rotation rate (RPM)", typeof(double));
            multipar.Table.Rows.Add(500.0);
            multipar.Table.Rows.Add(831.92);
            multipar.Table.Rows.Add(1247.90);
            multipar.Table.Rows.Add(1747.90);
            multipar.Table.Rows.Add(2331.90);
            multipar.Table.Rows.Add(3000.0);
            // Called after the table is filled, so the table column is available as the command
            // parameter linked at the end; the cast of null selects the overload that takes a
            // Dictionary.
            multipar.UpdateCommandParameters((Dictionary<string, string>)null);

            IExecCommand fhsc = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The setpoint returns to 1.0 at the start of every pass, before the rotation rate
            // changes.
            fhsc.CommandParameters13["Setpoint value"].Value = 1.0;
            multipar.Commands.Add(fhsc);

            IExecCommand rdesetval = DefaultCommandFactory.DefaultFromFactory("AutolabRDE") as IExecCommand;
            // 500.0 is only the initial value; the link to the table column is made after all
            // commands are built.
            rdesetval.CommandParameters13["Value"].Value = 500.0;
            multipar.Commands.Add(rdesetval);

            IExecCommand fhWait2 = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            // A 15.0 wait after setting the rotation rate and before pre-ranging and sweeping.
            fhWait2.CommandParameters13["Time"].Value = 15.0;
            multipar.Commands.Add(fhWait2);

            IExecCommand preCR = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            preCR.CommandParameters13["Total Number of points to measure"].Value = 5;
            multipar.Commands.Add(preCR);

            IExecCommand lsv = DefaultCommandFactory.DefaultFromFactory("FHLinearSweep") as IExecCommand;
            // These are plain values, not relative to OCP; going from 1.0 down to 0.0 needs a
            // negative step, and 1.0 / 0.00244 gives about 410 steps.
            lsv.CommandParameters13["Start value"].Value = 1.0;
            lsv.CommandParameters13["Stop value"].Value = 0.0;
            lsv.CommandParameters13["Step"].Value = -0.00244;
            multipar.Commands.Add(lsv);

            proc.Commands.Add(multipar);

            // The electrode rotation is switched off after all passes and before the cell is
            // switched off.
            IExecCommand rdeoff = DefaultCommandFactory.DefaultFromFactory("AutolabRDEoff") as IExecCommand;
            proc.Commands.Add(rdeoff);

            // Close EI -> FHSWitchCell =off
            IExecCommand f2hSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            f2hSwitch.CommandParameters13["OnOff"].Value = OnOff.Off;
            proc.Commands.Add(f2hSwitch);

            // The rotation rate of each table row is tied to the rotating electrode's Value
            // parameter.
            multipar.CommandParameters13["Rotation rate (RPM)"].LinkTo(rdesetval.CommandParameters13["Value"]);

            ApplyGlobalSampler(proc, ecmds);
            ApplyGlobalOptions(proc, ocmds);

            // The Levich plot is added after the Apply calls, so it is not yet in proc.Commands
            // when they run, and it follows the cell switch-off as the last command.
            IExecCommand lv = DefaultCommandFactory.DefaultFromFactory("PlotsCalcLevich") as IExecCommand;
            proc.Commands.Add(lv);

            return proc;
        }
        

        
    }
}

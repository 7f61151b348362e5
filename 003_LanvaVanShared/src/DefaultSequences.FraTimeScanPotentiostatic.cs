/*
 * Builds a default procedure that holds the cell at a potentiostatic setpoint and repeats a
 * one-frequency FRA impedance measurement over time, then plots modulus and phase against time.
 * The one method fills a new ExtendedSequence step by step: end commands, sampler and global
 * options, then a get/set-values command that fixes mode, bandwidth and current range. The run
 * follows as setpoint, cell on, wait, a timed repeat around the FRA scan, and cell off. A plot
 * subsequence gathers the scan's signals, windows them by frequency and feeds two signal sets
 * through name-based links.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.Options;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        /// <summary>
        /// Each call builds and returns a new sequence, so callers can edit the result without
        /// touching other copies.
        /// </summary>
        public static ExtendedSequence FraTimeScanPotentiostatic()
        {
            var globalSampler = new List<IExecCommand>();
            var globalOptions = new List<IExecCommand>();
            var seq = new ExtendedSequence();
            seq.Text = "FRA time scan potentiostatic";
            seq.Remarks = new[] { seq.Text + ": requires FRA module" };

            // The instrument's electrochemical interface supplies the defaults for the end
            // commands, the global options and the get/set values below.
            var instrument = TheRenteria.DefaultInstance.GetInstrument();
            var ei = instrument.ElectrochemicalInterface;

            // end command
            var gsv = new FHGetSetValues();
            // The end group restores the interface's default values and then adds an end-status
            // command after them.
            gsv = CreateDefaultEndGetSetValuesEI(ei);
            seq.EndCommands.Add(gsv);
            seq.EndCommands.Add(new EndStatusCommand());

            // global sampler
            var sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
            seq.Sampler = sampler;

            // global options
            seq.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR09_10mA, CurrentRange.CR14_100nA));

            // The factory entry must produce an FHGetSetValues; otherwise the cast gives null and
            // the Add calls below fail.
            var fhsgsv = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as
                FHGetSetValues;
            var gs = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsvx;
            // A null result from GetAndPrepare leaves that setting out, so only values this
            // interface's descriptor yields are added.
            if ((gsvx = GetAndPrepare<Mode>(gs, "Mode", Mode.Potentiostatic)) != null)
            {
                fhsgsv.GetSetValues.Add(gsvx);
            }

            if ((gsvx = GetAndPrepare<Bandwidth>(gs, "Bandwidth", Bandwidth.High_Speed)) != null)
            {
                fhsgsv.GetSetValues.Add(gsvx);
            }

            if ((gsvx = GetAndPrepare<CurrentRange>(gs, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                fhsgsv.GetSetValues.Add(gsvx);
            }

            seq.Commands.Add(fhsgsv);


            // SETPOINT POTENTIAL
            var fhsc1 =
                ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as
                    IExecCommand;
            // The setpoint command keeps its factory defaults; only the switch and wait commands
            // get values here.
            seq.Commands.Add(fhsc1);

            // SWITCH CELL ON
            var fhonc = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as
                IExecCommand;
            // Parameters are set through the CommandParameters13 indexer by name, so the names
            // must match the factory's parameter names.
            fhonc.CommandParameters13["OnOff"].Value = OnOff.On;
            seq.Commands.Add(fhonc);

            // WAIT
            var fhwaitc = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as
                IExecCommand;
            fhwaitc.CommandParameters13["Time"].Value = 2.0;
            seq.Commands.Add(fhwaitc);

            // REPEAT
            var repc2 = new ExecCommandTimedRepeat();
            // The scan is added to this repeat's own Commands further down, not to seq, so it is
            // the step repeated over the 200.0 duration at 20.0 intervals.
            repc2.Duration = 200.0;
            repc2.IntervalTime = 20.0;
            seq.Commands.Add(repc2);

            // SCAN
            var fiascan =
                ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FIAMeasPotentiostatic") as
                    IExecCommand;
            // The factory command wraps the scan, so the FIAScan is looked up inside it; indexing
            // [0] needs at least one FIAScan to exist.
            var scans = CommandModel.CollectCommands<FIAScan>(fiascan);
            var scan = scans[0];
            // Default rows are cleared so the table holds only the points generated below.
            scan.Table.Rows.Clear();
            // These extended properties store the scan settings on the table and repeat the values
            // passed to GenerateScan.
            scan.Table.ExtendedProperties["FirstFrequency"] = 100000.0;
            scan.Table.ExtendedProperties["LastFrequency"] = 1000;
            scan.Table.ExtendedProperties["NumberOfFrequencies"] = 1;
            scan.Table.ExtendedProperties["RangeType"] = RangeGenerator.RangeType.Log;
            // RoundSignificant keeps five significant digits of the 0.010 amplitude, the same 5
            // and 0.010 given to GenerateScan.
            scan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.010, 5);
            scan.Table.ExtendedProperties["WaveType"] = Fra2.WaveType.Sine;
            scan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            scan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;
            FIAScan.GenerateScan(scan.Table, 100000.0, 1000.0, 1, RangeGenerator.RangeType.Log, 5,
                0.010, Fra2.WaveType.Sine, 0.125, 1, true);
            // After the table is regenerated, the command parameters are refreshed from it.
            scan.UpdateCommandParameters(null);
            repc2.Commands.Add(fiascan);

            // OFF
            var fhoffc = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as
                IExecCommand;
            fhoffc.CommandParameters13["OnOff"].Value = OnOff.Off;
            // Switching off comes after the repeat, so the cell stays on for every repeated scan.
            seq.Commands.Add(fhoffc);

            // Signals and plots
            var dseqc2 = new ExecCommandSequence { Text = "Time scan plots" };
            seq.Commands.Add(dseqc2);

            var sbcommand = new SignalBuilderCommand();
            // Arrays are sorted low to high, and the search goes two command levels deep to reach
            // the scan inside its wrapper.
            sbcommand.SearchDepth = 2;
            sbcommand.SortArraysLowToHigh = true;
            var topfilter =
                new CommandTypeFilter(ViewData.Resources.FIAMeasPotentiostatic, typeof(ExecCommandSequence));
            // Each selector pairs a display name with a parameter name; the links below refer to
            // these names ("Time", "Frequency", "H_Modulus", "H_Phase").
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayTime, "Time"));
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.Frequency, "Frequency"));
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZReal, "H_Real"));
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZImaginary, "H_Imaginary"));
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZModulus, "H_Modulus"));
            topfilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZPhase, "H_Phase"));
            dseqc2.Commands.Add(sbcommand);
            sbcommand.Filter = topfilter;

            var swc = new SignalWindowerCommand();
            swc.Boundaries = new List<SignalBoundary>();
            // Lower and upper bounds both equal 100000.0, the scan's first frequency.
            swc.Boundaries.Add(new SignalBoundary(100000.0, 100000.0));
            dseqc2.Commands.Add(swc);
            // The windower takes the signal sequence's "Frequency" output as its Source.
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(swc, "Source", dseqc2, "Frequency");

            var dgsc1 = new SignalSetCommand();
            dgsc1.Text = "Z vs t";
            dgsc1.RealtimePlot = 3;
            dgsc1.GeneralSettingsTable = new GeneralSettingsTable();
            dgsc1.GeneralSettingsTable.Add("Dataset.PointStyle", 3);
            dgsc1.GeneralSettingsTable.Add("Dataset.PointColor", "#FFFF0000");
            dgsc1.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            dgsc1.GeneralSettingsTable.Add("Dataset.LineStyle", 1);
            dgsc1.GeneralSettingsTable.Add("Dataset.LineColor", "#FFFF0000");
            dgsc1.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            dgsc1.GeneralSettingsTable.Add("YAxis.Color", "#FFFF0000");
            dgsc1.GeneralSettingsTable.Add("ZAxis.ScaleType", 1);

            // X is time, Y is modulus and Z is frequency, all linked from the windowed output so
            // the plot only sees points that pass the window.
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc1, "X", swc, "Time");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc1, "Y", swc, "H_Modulus");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc1, "Z", swc, "Frequency");
            swc.Commands.Add(dgsc1);

            var dgsc2 = new SignalSetCommand();
            dgsc2.Text = "-Phase vs t";
            dgsc2.RealtimePlot = 3;
            dgsc2.GeneralSettingsTable = new GeneralSettingsTable();
            dgsc2.GeneralSettingsTable.Add("Dataset.PointStyle", 1);
            dgsc2.GeneralSettingsTable.Add("Dataset.PointColor", "#FF0070C0");
            dgsc2.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            dgsc2.GeneralSettingsTable.Add("Dataset.LineStyle", 1);
            dgsc2.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            dgsc2.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            // This set names its own Y axis index, which the first set does not, and its axis
            // color matches its points and line.
            dgsc2.GeneralSettingsTable.Add("Dataset.YAxisIndex", 1);
            dgsc2.GeneralSettingsTable.Add("YAxis.Color", "#FF0070C0");
            dgsc2.GeneralSettingsTable.Add("ZAxis.ScaleType", 1);

            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc2, "X", swc, "Time");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc2, "Y", swc, "H_Phase");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(dgsc2, "Z", swc, "Frequency");
            swc.Commands.Add(dgsc2);

            // Global sampler and options are applied last, after every command is in the sequence.
            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);

            return seq;
        }
    }
}

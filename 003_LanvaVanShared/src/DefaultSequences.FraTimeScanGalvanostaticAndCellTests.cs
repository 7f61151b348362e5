/*
 * Builds ready-made ExtendedSequence procedures for four measurements: a galvanostatic FRA time
 * scan, a current interrupt, a cell check and a positive feedback test. Each method gets the
 * instrument from TheRenteria.DefaultInstance, gives the sequence a sampler from
 * HEISampler.CreateMultiSegmentSampler, and appends factory-built commands to Commands in the
 * order the procedure lists them. Where a get/set section is built, GetAndPrepare supplies each
 * entry and any null result is left out. FraTimeScanGalvanostatic, CheckCell and PositiveFeedback
 * end by passing their sequence to ApplyGlobalSampler and ApplyGlobalOptions; Iinterrupt returns
 * its sequence without those calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.ViewData;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;

namespace LanvaVan.Shared
{
    //convenience methods for creating default sequences
    public partial class DefaultSequences
    {
        /// <summary>
        /// Creates a sequence for a galvanostatic FRA measurement where the frequency changes with the time
        /// Uses the galvanostatic FRA measurement to start (requires the FRA module)
        /// </summary>
#pragma warning disable S1541
        public static ExtendedSequence FraTimeScanGalvanostatic()
#pragma warning restore S1541
        {
            // Both lists start empty and nothing in this method adds to them, so
            // ApplyGlobalSampler and ApplyGlobalOptions at the end receive empty lists.
            var globalSequencerCommands = new List<IExecCommand>();
            var globalOptionsCommands = new List<IExecCommand>();

            var fra = new ExtendedSequence();
            fra.Text = "FRA time scan galvanostatic";
            // The remark is built from Text, so it has to come after Text is set; renaming the
            // sequence here also changes its remark.
            fra.Remarks = new[] { fra.Text + ": requires FRA module" };

            // Note: this part is identical to the current measurement sequence
            var inst = TheRenteria.DefaultInstance.GetInstrument();
            var hei = inst.ElectrochemicalInterface;

            var fhCommand = new FHGetSetValues();
            fhCommand = CreateDefaultEndGetSetValuesEI(hei);
            // EndCommands is a separate list from Commands, so these get/set values and the status
            // command are kept apart from the main measurement steps.
            fra.EndCommands.Add(fhCommand);
            fra.EndCommands.Add(new EndStatusCommand());

            // The three flags are all false here; Iinterrupt and CheckCell pass true, false, true
            // and PositiveFeedback passes false, true, true.
            var sampler = HEISampler.CreateMultiSegmentSampler(inst, false, false, false);
            fra.Sampler = sampler;
            fra.SetOption(null);

            //get/set values default section
            var fh = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // Each GetAndPrepare call looks up one named value in this list and sets it to the
            // given value; any name for which it returns null is not added to fh.
            var getSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue next;
            if ((next = GetAndPrepare(getSetValues, "Mode", Mode.Galvanostatic)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "CurrentRange", CurrentRange.CR07_1A)) != null)
                fh.GetSetValues.Add(next);

            fra.Commands.Add(fh);
            //end of identical part

            var set = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand;
            // The current setpoint command keeps the factory's default parameters; only the cell
            // switch and the wait get explicit values.
            fra.Commands.Add(set);
            var sw = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            fra.Commands.Add(sw);

            var wait = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            // The value is given as the double 2d, the same way Iinterrupt sets its one-second
            // wait with 1d.
            wait.CommandParameters13["Time"].Value = 2d;
            fra.Commands.Add(wait);

            // The timed repeat is appended now, while still empty; the measurement is placed
            // inside it later, which works because the sequence holds this same object.
            var loop = new ExecCommandTimedRepeat();
            loop.Duration = 200;
            loop.IntervalTime = 20;
            fra.Commands.Add(loop);

            //now comes the complicated part

            //build the time scan GFRA measurements and plots
            var measure = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FIAMeasGalvanostatic") as IExecCommand;

            //find the time scan command to adjust scan properties

            var timeScan = CommandModel.CollectCommands<FIAScan>(measure, null, null)[0];
            //adjust scan properties
            timeScan.Table.Rows.Clear();
            // These extended properties store the scan settings on the table itself, and the same
            // values are passed again to GenerateScan below, so changing one set without the other
            // leaves them out of step.
            timeScan.Table.ExtendedProperties["FirstFrequency"] = 100000.0;
            timeScan.Table.ExtendedProperties["LastFrequency"] = 1000;
            timeScan.Table.ExtendedProperties["NumberOfFrequencies"] = 1;
            timeScan.Table.ExtendedProperties["RangeType"] = RangeGenerator.RangeType.Linear;
            // RoundSignificant is given the amplitude 0.0001 and 5, the same pair passed to
            // GenerateScan below.
            timeScan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.0001, 5);
            timeScan.Table.ExtendedProperties["WaveType"] = Fra2.WaveType.Sine;
            timeScan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            timeScan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;
            // The arguments repeat the properties above in order: first frequency 100000, last
            // 1000, one frequency, linear range, 5, amplitude 0.0001, sine wave, 0.125 maximum
            // integration time, 1 minimum integration cycle, then true.
            FIAScan.GenerateScan(timeScan.Table,
                100000, 1000, 1, RangeGenerator.RangeType.Linear, 5, 0.0001,
                Fra2.WaveType.Sine, 0.125, 1, true);
            //without generate forced to update commands, parameters wouldn't get set
            timeScan.UpdateCommandParameters(null);

            // Because the loop was already added to fra.Commands, adding the measurement here
            // nests it inside the timed repeat, so it is the step the loop repeats.
            loop.Commands.Add(measure);
            var sw1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            // The switch-off command is appended after the loop, so the cell is turned off only
            // once the repeated measurements are finished.
            fra.Commands.Add(sw1);

            // The plot commands go into their own sub-sequence that follows the switch-off in
            // fra.Commands.
            var timeScanPlots = new ExecCommandSequence { Text = "Time scan plots" };
            fra.Commands.Add(timeScanPlots);

            // SearchDepth 2 and ascending array sorting are the only settings changed on the
            // builder before its filter is attached.
            var builder = new SignalBuilderCommand();
            builder.SearchDepth = 2;
            builder.SortArraysLowToHigh = true;
            // The filter matches ExecCommandSequence commands named by the FIAMeasGalvanostatic
            // resource; each selector then pairs a display name with the parameter it reads, for
            // time, frequency and the four H_ values.
            var filter = new CommandTypeFilter(ViewData.Resources.FIAMeasGalvanostatic, typeof(ExecCommandSequence));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayTime, "Time"));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.Frequency, "Frequency"));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZReal, "H_Real"));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZImaginary, "H_Imaginary"));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZModulus, "H_Modulus"));
            filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZPhase, "H_Phase"));
            timeScanPlots.Commands.Add(builder);
            // The filter is assigned after the builder joins timeScanPlots; the sub-sequence holds
            // the same object, so the order of these two steps does not matter.
            builder.Filter = filter;

            //create a new windower to extract time dependent spectra at certain frequencies
            //in this example we only plot the modulus and phase of the 100kHz spectrum vs. time
            var windower = new SignalWindowerCommand();
            // Lower and upper bound are both 100000.0, so the window is a single frequency point,
            // equal to the FirstFrequency set on the scan table.
            windower.Boundaries = new List<SignalBoundary> { new SignalBoundary(100000.0, 100000.0) };
            timeScanPlots.Commands.Add(windower);
            // The windower's Source is linked to the Frequency parameter of the plot sub-sequence,
            // which is where its input comes from.
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(windower, "Source", timeScanPlots, "Frequency");

            //plot modulus (or also called real resistivity) vs time
            var zvst = new SignalSetCommand { Text = "Z vs t" };
            // Both plots use the same RealtimePlot value and the same ZAxis.ScaleType; in each,
            // the point, line and Y axis colours are the same string, so a curve and its axis
            // share a colour.
            zvst.RealtimePlot = 3;
            zvst.GeneralSettingsTable = new GeneralSettingsTable();
            zvst.GeneralSettingsTable.Add("Dataset.PointStyle", 3);
            zvst.GeneralSettingsTable.Add("Dataset.PointColor", "#FFFF0000");
            zvst.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            zvst.GeneralSettingsTable.Add("Dataset.LineStyle", 1);
            zvst.GeneralSettingsTable.Add("Dataset.LineColor", "#FFFF0000");
            zvst.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            zvst.GeneralSettingsTable.Add("YAxis.Color", "#FFFF0000");
            zvst.GeneralSettingsTable.Add("ZAxis.ScaleType", 1);
            // X, Y and Z all come from the windower, so this plot shows only the data points
            // inside the 100 kHz window.
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(zvst, "X", windower, "Time");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(zvst, "Y", windower, "H_Modulus");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(zvst, "Z", windower, "Frequency");
            // Each plot is added as a child of the windower, not of timeScanPlots, so it runs on
            // the windower's filtered output.
            windower.Commands.Add(zvst);

            //plot phase vs time
            var phvst = new SignalSetCommand { Text = "-Phase vs t" };
            // These settings mirror the Z vs t plot apart from point style, colour and the extra
            // Dataset.YAxisIndex entry.
            phvst.RealtimePlot = 3;
            phvst.GeneralSettingsTable = new GeneralSettingsTable();
            phvst.GeneralSettingsTable.Add(
                "Dataset.PointStyle", 1);
            phvst.GeneralSettingsTable.Add("Dataset.PointColor", "#FF0070C0");
            phvst.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            phvst.GeneralSettingsTable.Add("Dataset.LineStyle", 1);
            phvst.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            phvst.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            // Only the phase plot sets Dataset.YAxisIndex to 1; Z vs t leaves this entry unset, so
            // the two curves are given different Y axis indexes.
            phvst.GeneralSettingsTable.Add("Dataset.YAxisIndex", 1);
            phvst.GeneralSettingsTable.Add("YAxis.Color", "#FF0070C0");
            phvst.GeneralSettingsTable.Add("ZAxis.ScaleType", 1);
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(phvst, "X", windower, "Time");
            // The Y value is H_Phase, while X and Z use the same Time and Frequency parameters as
            // the modulus plot.
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(phvst, "Y", windower, "H_Phase");
            ProcedureEditor.DefaultCommandFactory.SafeLinkTo(phvst, "Z", windower, "Frequency");
            windower.Commands.Add(phvst);
            //end of time scan and plot part

            ApplyGlobalSampler(fra, globalSequencerCommands);
            ApplyGlobalOptions(fra, globalOptionsCommands);

            return fra;
        }

        /// <summary>
        /// Creates a Iinterrupt measurement sequence
        /// </summary>
        /// <param name="potential">desired setpoint value</param>
        /// <param name="cr">desired current range</param>
        /// <param name="highspeed">use IinterruptFast command</param>
        /// <param name="cellOn">switch the cell on at the end of the sequence</param>
        public static ExtendedSequence Iinterrupt(double potential, CurrentRange cr, bool highspeed, bool cellOn)
        {
            var sequence = new ExtendedSequence();
            // The highspeed flag selects both the name and the remark here and, further down,
            // which interrupt command is added, so the label always matches the command used.
            if (!highspeed)
            {
                sequence.Text = "i-Interrupt";
                sequence.Remarks = new[] { sequence.Text + ": not possible with µAutolab types and PGSTAT10" };
            }
            else
            {
                sequence.Text = "i-Interrupt high speed";
                sequence.Remarks = new[] { sequence.Text + ": requires ADC10M or ADC750 module" };
            }

            var inst = TheRenteria.DefaultInstance.GetInstrument();
            var hei = inst.ElectrochemicalInterface;
            // Unlike the FRA time scan, this method adds no end commands and does not call
            // SetOption.
            var sampler = HEISampler.CreateMultiSegmentSampler(inst, true, false, true);
            sequence.Sampler = sampler;

            //get/set values default section
            var fh = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            var getSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue next;
            // Mode is set to potentiostatic, the range comes from cr, and IR compensation is
            // turned off; any of these that GetAndPrepare returns null for is left out.
            if ((next = GetAndPrepare(getSetValues, "Mode", Mode.Potentiostatic)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "CurrentRange", cr)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "IrCompensation", OnOff.Off)) != null)
                fh.GetSetValues.Add(next);
            sequence.Commands.Add(fh);
            //end of identical part

            var set = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The potential argument goes directly into the setpoint parameter, without rounding
            // or a range check.
            set.CommandParameters13["Setpoint value"].Value = potential;
            sequence.Commands.Add(set);
            var sw = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            sequence.Commands.Add(sw);

            //additionally wait one second to stabilize the setpoint
            var wait = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            wait.CommandParameters13["Time"].Value = 1d;
            sequence.Commands.Add(wait);

            // Exactly one interrupt command is added: IinterruptCommand when highspeed is false,
            // IinterruptFast when it is true.
            if (!highspeed)
            {
                var i = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("IinterruptCommand") as IExecCommand;
                sequence.Commands.Add(i);
            }
            else
            {
                var i = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("IinterruptFast") as IExecCommand;
                sequence.Commands.Add(i);
            }

            // With cellOn true no switch-off is appended, so the cell is still on when the
            // sequence ends; with false, the last command turns it off.
            if (!cellOn)
            {
                var sw1 = (IExecCommand)ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");
                sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
                sequence.Commands.Add(sw1);
            }

            // No ApplyGlobalSampler or ApplyGlobalOptions call is made in this method.
            return sequence;
        }

        /// <summary>
        /// Creates a check cell measurement sequence
        /// </summary>
        /// <param name="periodTime">Desired period time of one step-interval</param>
        /// <param name="setpoint">Desired setpoint</param>
        public static ExtendedSequence CheckCell(double periodTime, double setpoint)
        {
            var globalSequencerCommands = new List<IExecCommand>();
            var globalOptionsCommands = new List<IExecCommand>();

            var fra = new ExtendedSequence();
            fra.Text = "Check cell";
            fra.Remarks = new[] { fra.Text };

            // Note: this part is identical to the current measurement sequence
            var inst = TheRenteria.DefaultInstance.GetInstrument();
            var hei = inst.ElectrochemicalInterface;
            // EndStatusCommand is the only end command; CheckCell adds no get/set values, either
            // at the start or at the end.
            fra.EndCommands.Add(new EndStatusCommand());
            var sampler = HEISampler.CreateMultiSegmentSampler(inst, true, false, true);
            fra.Sampler = sampler;
            fra.SetOption(null);

            var levs = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("Levels") as IExecCommand;
            // The step lasts six period times, for example periodTime 0.05 gives 2 * 3 * 0.05 =
            // 0.3; the setpoint is passed unchanged.
            var level =
                new LevelShortSetpoint(setpoint, 2 * 3 * periodTime, 100, hei) { Text = "Step" };
            // The as-cast yields null when the factory result is not an IExecCommand, and then the
            // step is not attached.
            if (levs != null)
                levs.Commands.Add(level);
            fra.Commands.Add(levs);

            ApplyGlobalSampler(fra, globalSequencerCommands);
            ApplyGlobalOptions(fra, globalOptionsCommands);

            return fra;
        }

        /// <summary>
        /// Creates a positive feedback measurement sequence
        /// </summary>
        /// <param name="cr">Desired current range</param>
        /// <param name="ircValue">Desired IR compensation range</param>
        /// <param name="dc">Desired DC setpoint</param>
        /// <param name="pulse">Desired Pulse setpoint</param>
        /// <param name="duration">Desired Duration of the DC and the Pulse</param>
        ///<example>
        /// Standard:            [DC: mV] and [Pulse: mV] and [Time: ms]
        /// Small (POT/GSTAT10): [DC: 0 mV] and [Pulse: 2.5 mV] and [Time: 10 ms]
        /// Large (rest):        [DC: 0 mV] and [Pulse 10 mV] and [Time: 5 ms]
        ///</example>
        public static ExtendedSequence PositiveFeedback(CurrentRange cr = CurrentRange.CR07_1A, double ircValue = 0,
            double dc = 0, double pulse = 1.00E-1, double duration = 0.005)
        {
            var globalSequencerCommands = new List<IExecCommand>();
            var globalOptionsCommands = new List<IExecCommand>();

            var fra = new ExtendedSequence();
            fra.Text = "Positive feedback";
            // Setting Remarks after Text keeps the sequence name at the start of the remark.
            fra.Remarks = new[] { fra.Text + ": not possible wit µAutolab types and PGSTAT10" };

            // Note: this part is identical to the current measurement sequence
            var inst = TheRenteria.DefaultInstance.GetInstrument();
            var hei = inst.ElectrochemicalInterface;
            // This is the only method here that passes false, true, true to
            // CreateMultiSegmentSampler.
            var sampler = HEISampler.CreateMultiSegmentSampler(inst, false, true, true);
            fra.Sampler = sampler;
            fra.SetOption(null);

            //get/set values default section
            var fh = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            var getSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue next;
            if ((next = GetAndPrepare(getSetValues, "Mode", Mode.Potentiostatic)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
                fh.GetSetValues.Add(next);
            if ((next = GetAndPrepare(getSetValues, "CurrentRange", cr)) != null)
                fh.GetSetValues.Add(next);
            // The compensation value entry is added before the entry that turns IR compensation
            // on, so the get/set list keeps that order.
            if ((next= GetAndPrepare(getSetValues, "IrCompensationValue", ircValue)) != null)
                fh.GetSetValues.Add(next);
            if ((next= GetAndPrepare(getSetValues, "IrCompensation", OnOff.On)) != null)
                fh.GetSetValues.Add(next);

            fra.Commands.Add(fh);
            //end of identical part

            var set = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The switch-on comes after the setpoint command, and the dc value used here is the
            // same base level as the first and last pulse steps.
            set.CommandParameters13["Setpoint value"].Value = dc;
            fra.Commands.Add(set);
            var sw = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            fra.Commands.Add(sw);

            //build a dc_pulse_dc level
            var levs = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("Levels") as IExecCommand;
            // Three levels of equal length form base, base plus pulse, base; with the defaults dc
            // 0, pulse 0.1 and duration 0.005 this is 0, 0.1, 0, for a total of 0.015.
            levs.Commands.Add(new LevelShortSetpoint(dc, duration, 10, hei) { Text = "Step" });
            levs.Commands.Add(new LevelShortSetpoint(dc + pulse, duration, 10, hei) { Text = "Step" });
            levs.Commands.Add(new LevelShortSetpoint(dc, duration, 10, hei) { Text = "Step" });
            fra.Commands.Add(levs);

            //graph u_O = f(t)
            var graph = levs.Commands.GetCommands<SignalSetCommand>().FirstOrDefault();
            graph.GeneralSettingsTable = new GeneralSettingsTable();
            // Both the 2D and 3D dataset tables are set to a line plot, so the graph draws a line
            // whichever table is used.
            graph.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D { PlotStyle = PlotStyle.LinePlot };
            graph.GeneralSettingsTable.NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D { PlotStyle = PlotStyle.LinePlot };
            graph.Text = ViewData.Resources.PlotsEvst;
            // The switch-off follows the Levels command in fra.Commands, so the cell is turned off
            // after the pulse.
            var sw1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            fra.Commands.Add(sw1);

            // X and Y are linked directly to parameters of the Levels command, the corrected time
            // and EI_0.CalcPotential, which makes this a potential against time plot.
            graph.CommandParameters13["X"].LinkTo(levs.CommandParameters13["Corrected time"]);
            graph.CommandParameters13["Y"].LinkTo(levs.CommandParameters13["EI_0.CalcPotential"]);

            // As in the other methods, the global lists passed here are empty, since nothing in
            // this method adds to them.
            ApplyGlobalSampler(fra, globalSequencerCommands);
            ApplyGlobalOptions(fra, globalOptionsCommands);

            return fra;
        }
    }
}

/*
 * Builds four ready-made frequency response procedures as ExtendedSequence objects: potentiostatic
 * and galvanostatic single impedance runs, and potential and current scans that repeat an
 * impedance measurement at each of a list of setpoints. Each builder follows the same order. It
 * sets the end commands and a multi-segment sampler, picks global options, and adds a
 * FHGetSetValues command with mode, bandwidth and current range. Then it sets the setpoint,
 * switches the cell on, waits or loops, measures, and switches the cell off. ApplyGlobalSampler
 * and ApplyGlobalOptions run last, once the command tree is complete. Commands come from
 * DefaultCommandFactory by name and are then adjusted through their named parameters.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using static LanvaVan.Renteria.Fra2;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Commands;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.Windower;

namespace LanvaVan.Shared
{
	public partial class DefaultSequences
	{
        #region FRA

        /// <summary>
        /// Create a FRA + potential procedure.
        /// </summary>
        /// <returns>FRA + potential procedure</returns>
        public static ExtendedSequence FraImpedancePStat()
        {
            // The two exclusion lists stay empty, so the final ApplyGlobalSampler and
            // ApplyGlobalOptions calls are passed no command to leave out.
            List<IExecCommand> excludedByType = new List<IExecCommand>();
            List<IExecCommand> excludedCommands = new List<IExecCommand>();
            ExtendedSequence result = new ExtendedSequence();

            result.Text = "FRA impedance potentiostatic";
            // The remark is built from Text, so renaming the procedure also updates the remark.
            result.Remarks = new string[] { result.Text + ": requires FRA module" };

            // The instrument is read from the shared default Renteria instance when the procedure
            // is built. Its electrochemical interface supplies the end-of-run get/set values and
            // the descriptor the mode settings are taken from.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            FHGetSetValues eiEndGetters = new FHGetSetValues();
            eiEndGetters = CreateDefaultEndGetSetValuesEI(hei);
            // End commands are separate from the main command list: the interface get/set values
            // come first, then the end status command.
            result.EndCommands.Add(eiEndGetters);
            result.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
            result.Sampler = sampler;
            // The potentiostatic builders supply a default global option list bounded by the
            // CR09_10mA and CR14_100nA ranges. The galvanostatic builders pass null instead.
            result.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR09_10mA, CurrentRange.CR14_100nA));

            // One FHGetSetValues command carries all three interface settings. GetAndPrepare is
            // given the descriptor's value set, a name and the wanted value. A null result is
            // skipped, so a setting the interface does not return is left out and the sequence is
            // still built.
            FHGetSetValues setMode = (FHGetSetValues)(DefaultCommandFactory.DefaultFromFactory("FHGetSetValues"));
            GetSetValues getGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue getSetValue;
            if ((getSetValue = GetAndPrepare<Mode>(getGetSetValues, "Mode", Mode.Potentiostatic)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            // High_Speed bandwidth and the CR10_1mA current range are shared by all four builders.
            // Only Mode differs between the potentiostatic and galvanostatic variants.
            if ((getSetValue = GetAndPrepare<Bandwidth>(getGetSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<CurrentRange>(getGetSetValues, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            result.Commands.Add(setMode);

            // No setpoint value is assigned here, so the potential keeps the factory default of
            // FHSetSetpointPotential.
            IExecCommand setPotential = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential"));
            result.Commands.Add(setPotential);

            IExecCommand switchCellOn = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            result.Commands.Add(switchCellOn);

            IExecCommand wait = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHWait"));
            // The cast makes the boxed value a double rather than an int, so the Time parameter
            // receives a double.
            wait.CommandParameters13["Time"].Value = (double)5;
            result.Commands.Add(wait);

            // The potentiostatic measurement is added with its factory-default scan, unlike the
            // scan builders, which replace the scan table.
            IExecCommand pstatMeasurement = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FIAMeasPotentiostatic"));
            result.Commands.Add(pstatMeasurement);

            IExecCommand switchCellOff = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            result.Commands.Add(switchCellOff);
            // Sampler and options are applied after every command has been added, so they see the
            // complete list, including the final switch-off.
            ApplyGlobalSampler(result, excludedByType);
            ApplyGlobalOptions(result, excludedCommands);

            return result;
        }

        /// <summary>
        /// Create a FRA + current procedure.
        /// </summary>
        /// <returns>FRA + current procedure</returns>
        public static ExtendedSequence FraImpedanceGStat()
        {
            // Same structure as FraImpedancePStat, with galvanostatic mode, a current setpoint and
            // a galvanostatic measurement.
            List<IExecCommand> excludedByType = new List<IExecCommand>();
            List<IExecCommand> excludedCommands = new List<IExecCommand>();
            ExtendedSequence result = new ExtendedSequence();

            result.Text = "FRA impedance galvanostatic";
            result.Remarks = new string[] { result.Text + ": requires FRA module" };

			Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = instrument.ElectrochemicalInterface;

            FHGetSetValues eiEndGetters = new FHGetSetValues();
            eiEndGetters = CreateDefaultEndGetSetValuesEI(hei);
            result.EndCommands.Add(eiEndGetters);
            result.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
            result.Sampler = sampler;

			// Passing a null HOption gives the galvanostatic procedure no global option list,
			// where the potentiostatic builders pass the default list.
			result.SetOption((HOption)null);

            FHGetSetValues setMode = (FHGetSetValues)(DefaultCommandFactory.DefaultFromFactory("FHGetSetValues"));
            GetSetValues getGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue getSetValue;
            if ((getSetValue = GetAndPrepare<Mode>(getGetSetValues, "Mode", Mode.Galvanostatic)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<Bandwidth>(getGetSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<CurrentRange>(getGetSetValues, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            result.Commands.Add(setMode);            

            // The current setpoint keeps the factory default value of FHSetSetpointCurrent.
            IExecCommand setCurrent = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent"));
            result.Commands.Add(setCurrent);

            IExecCommand switchCellOn = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            result.Commands.Add(switchCellOn);

            IExecCommand wait = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHWait"));
            wait.CommandParameters13["Time"].Value = (double)5;
            result.Commands.Add(wait);

            // The galvanostatic measurement keeps its factory-default scan table.
            IExecCommand gstatMeasurement = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FIAMeasGalvanostatic"));
            result.Commands.Add(gstatMeasurement);

            IExecCommand switchCellOff = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            result.Commands.Add(switchCellOff);

            // Both global passes run last here too, with the same empty exclusion lists.
            ApplyGlobalSampler(result, excludedByType);
            ApplyGlobalOptions(result, excludedCommands);

            return result;
        }

        /// <summary>
        /// Create a FRA potential procedure.
        /// </summary>
        /// <returns>FRA potential procedure</returns>
        public static ExtendedSequence FraPotentialScan()
        {
            // Potential scan: the outer setpoint starts at 1.2, and a foreach command then repeats
            // a set-setpoint, wait and single-frequency measurement for each table row. After the
            // cell is switched off, a PotentialScanData command is appended.
            List<IExecCommand> excludedByType = new List<IExecCommand>();
            List<IExecCommand> excludedCommands = new List<IExecCommand>();
            ExtendedSequence result = new ExtendedSequence();

            result.Text = "FRA potential scan";
            result.Remarks = new string[] { result.Text + ": requires FRA module" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            FHGetSetValues eiEndGetters = new FHGetSetValues();
            eiEndGetters = CreateDefaultEndGetSetValuesEI(hei);
            result.EndCommands.Add(eiEndGetters);
            result.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
            result.Sampler = sampler;
            result.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR09_10mA, CurrentRange.CR14_100nA));

            FHGetSetValues setMode = (FHGetSetValues)(DefaultCommandFactory.DefaultFromFactory("FHGetSetValues"));
            GetSetValues getGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue getSetValue;
            if ((getSetValue = GetAndPrepare<Mode>(getGetSetValues, "Mode", Mode.Potentiostatic)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<Bandwidth>(getGetSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<CurrentRange>(getGetSetValues, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            result.Commands.Add(setMode);

            IExecCommand setPotential = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential"));
            // This first setpoint matches the first table row, so the cell is switched on at the
            // potential the loop begins with.
            setPotential.CommandParameters13["Setpoint value"].Value = 1.2;
            result.Commands.Add(setPotential);

            IExecCommand switchCellOn = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            result.Commands.Add(switchCellOn);

            ExecCommandMultiParamForeach repeatCommand =
                    (ExecCommandMultiParamForeach)
                    (DefaultCommandFactory.DefaultFromFactory("ExecCommandMultiParamForeach"));
            // The factory table columns are cleared so the loop has a single column. Its name is
            // used later to link the inner setpoint.
            repeatCommand.Table.Columns.Clear();
            repeatCommand.Table.Columns.Add("Potential (V)", typeof(double));           

            // The loop gives 1.2, 1.1, ..., 0.1: twelve rows. Repeated subtraction of 0.1 in
            // doubles does not land exactly on these decimals. The 0.05 bound sits half a step
            // below 0.1, so that rounding drift neither adds a row near zero nor drops the 0.1
            // row.
            for (double potential = 1.2; potential > 0.05; potential = potential - 0.1)
            {
                repeatCommand.Table.Rows.Add(new object[] { potential });
            }
            // Parameters are refreshed after the rows and column are in place. The link further
            // down reads the parameter named after the column.
            repeatCommand.UpdateCommandParameters(null);

            IExecCommand setPotentialRepeat = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential"));
            // 1.2 is only an initial value. The LinkTo call near the end ties this parameter to
            // the foreach column.
            setPotentialRepeat.CommandParameters13["Setpoint value"].Value = 1.2;
            repeatCommand.Commands.Add(setPotentialRepeat);

            IExecCommand wait = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHWait"));
            wait.CommandParameters13["Time"].Value = (double)5;
            // The 5 s wait inside the loop runs after each new setpoint and before that point's
            // measurement.
            repeatCommand.Commands.Add(wait);

            IExecCommand pstatMeasurement = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FIAMeasPotentiostatic"));
            // Takes the first FIAScan found inside the measurement command tree. That scan is the
            // one reconfigured here.
            FIAScan pstatScan = CommandModel.CollectCommands<FIAScan>(pstatMeasurement, null, null)[0];
            // The factory rows are removed before GenerateScan fills the table again.
            pstatScan.Table.Rows.Clear();
            // These extended properties hold the same settings that are passed to GenerateScan
            // below. When the scan is changed, both should be changed together so the stored
            // settings describe the generated rows.
            pstatScan.Table.ExtendedProperties["FirstFrequency"] = 100e3;
            pstatScan.Table.ExtendedProperties["LastFrequency"] = (double)(1);
            // One frequency per point: from 100e3 down to 1 with NumberOfFrequencies 1, so each
            // loop pass measures a single frequency.
            pstatScan.Table.ExtendedProperties["NumberOfFrequencies"] = 1;
            pstatScan.Table.ExtendedProperties["RangeType"] = RangeGenerator.RangeType.Decade;
            pstatScan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.01, 5);
            pstatScan.Table.ExtendedProperties["WaveType"] = WaveType.Sine;
            pstatScan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            pstatScan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;
            // The arguments repeat the extended property values in the same order. 5, 0.01 and
            // true are passed straight through as literals.
            FIAScan.GenerateScan(pstatScan.Table,
                100e3,
                (double)(1),
                1,
                RangeGenerator.RangeType.Decade,
                5,
                0.01,
                WaveType.Sine,
                0.125,
                1,
                true);
            // Refreshing after GenerateScan brings the scan command's parameters in line with its
            // new table.
            pstatScan.UpdateCommandParameters(null);
            // The measurement goes inside the foreach command, after the setpoint and wait, so it
            // is repeated once per row.
            repeatCommand.Commands.Add(pstatMeasurement);
            result.Commands.Add(repeatCommand);

            IExecCommand switchCellOff = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            result.Commands.Add(switchCellOff);

            // The PotentialScanData command is appended after the cell is switched off.
            IExecCommand impedancePlot = (IExecCommand)
               (DefaultCommandFactory.DefaultFromFactory("PotentialScanData"));
            result.Commands.Add(impedancePlot);

            ((SignalWindowerCommand)(impedancePlot.Commands[5])).Boundaries = new List<SignalBoundary>() {
                new SignalBoundary(1e3, 1e3)};

            // The inner setpoint is linked to the foreach column. On each pass it takes that row's
            // potential instead of its 1.2 initial value.
            setPotentialRepeat.CommandParameters13["Setpoint value"].LinkTo(repeatCommand.CommandParameters13["Potential (V)"]);

            ApplyGlobalSampler(result, excludedByType);
            ApplyGlobalOptions(result, excludedCommands);

            return result;
        }

        /// <summary>
        /// Create a FRA current procedure.
        /// </summary>
        /// <returns>FRA current procedure</returns>
        public static ExtendedSequence FraCurrentScan()
        {
            // Current scan: same structure as FraPotentialScan, with galvanostatic mode and a
            // current column. No plot command is added after the switch-off.
            List<IExecCommand> excludedByType = new List<IExecCommand>();
            List<IExecCommand> excludedCommands = new List<IExecCommand>();
            ExtendedSequence result = new ExtendedSequence();

            result.Text = "FRA current scan";
            result.Remarks = new string[] { result.Text + ": requires FRA module" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            FHGetSetValues eiEndGetters = new FHGetSetValues();
            eiEndGetters = CreateDefaultEndGetSetValuesEI(hei);
            result.EndCommands.Add(eiEndGetters);
            result.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
            result.Sampler = sampler;

            // As in FraImpedanceGStat, the galvanostatic scan gets a null global option.
            result.SetOption((HOption)null);

            FHGetSetValues setMode = (FHGetSetValues)(DefaultCommandFactory.DefaultFromFactory("FHGetSetValues"));
            GetSetValues getGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue getSetValue;
            if ((getSetValue = GetAndPrepare<Mode>(getGetSetValues, "Mode", Mode.Galvanostatic)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<Bandwidth>(getGetSetValues, "Bandwidth", Bandwidth.High_Speed)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            if ((getSetValue = GetAndPrepare<CurrentRange>(getGetSetValues, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                setMode.GetSetValues.Add(getSetValue);
            }
            result.Commands.Add(setMode);

            IExecCommand setCurrent = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent"));
            // The starting current of -0.003 matches the first table row.
            setCurrent.CommandParameters13["Setpoint value"].Value = -0.003;
            result.Commands.Add(setCurrent);

            IExecCommand switchCellOn = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            result.Commands.Add(switchCellOn);

            ExecCommandMultiParamForeach repeatCommand =
                    (ExecCommandMultiParamForeach)
                    (DefaultCommandFactory.DefaultFromFactory("ExecCommandMultiParamForeach"));
            repeatCommand.Table.Columns.Clear();
            repeatCommand.Table.Columns.Add("Current (A)", typeof(double));

            // The loop gives -0.003, -0.002, -0.001, 0, 0.001, 0.002, 0.003: seven rows. The
            // 0.0035 bound sits half a step above the last value, so accumulated rounding in the
            // additions does not change the count. The middle row may hold a tiny nonzero value
            // rather than exact 0.
            for (double current = -0.003; current < 0.0035; current = current + 0.001)
            {
                repeatCommand.Table.Rows.Add(new object[] { current });
            }
            // Parameters are refreshed after the column and rows are added, before the link
            // further down reads the "Current (A)" parameter.
            repeatCommand.UpdateCommandParameters(null);

            IExecCommand setCurrentRepeat = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent"));
            // -0.003 is only an initial value. The LinkTo call further down drives it from the
            // table.
            setCurrentRepeat.CommandParameters13["Setpoint value"].Value = -0.003;
            repeatCommand.Commands.Add(setCurrentRepeat);

            IExecCommand wait = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHWait"));
            wait.CommandParameters13["Time"].Value = (double)5;
            repeatCommand.Commands.Add(wait);

            IExecCommand gstatMeasurement = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FIAMeasGalvanostatic"));
            // The first FIAScan inside the galvanostatic measurement is reconfigured. Its
            // frequency settings match the potential scan. The amplitude is 0.0001 instead of
            // 0.01.
            FIAScan gstatScan = CommandModel.CollectCommands<FIAScan>(gstatMeasurement, null, null)[0];
            gstatScan.Table.Rows.Clear();
            gstatScan.Table.ExtendedProperties["FirstFrequency"] = 100e3;
            gstatScan.Table.ExtendedProperties["LastFrequency"] = 1;
            gstatScan.Table.ExtendedProperties["NumberOfFrequencies"] = 1;
            gstatScan.Table.ExtendedProperties["RangeType"] = RangeGenerator.RangeType.Decade;
            gstatScan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.0001, 5);
            gstatScan.Table.ExtendedProperties["WaveType"] = WaveType.Sine;
            gstatScan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            gstatScan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;
            // The arguments mirror the extended properties set just above, including the 0.0001
            // amplitude.
            FIAScan.GenerateScan(gstatScan.Table,
                100e3,
                (double)(1),
                1,
                RangeGenerator.RangeType.Decade,
                5,
                0.0001,
                WaveType.Sine,
                0.125,
                1,
                true);
            gstatScan.UpdateCommandParameters(null);
            // The measurement is repeated once per current row, after that row's setpoint and 5 s
            // wait.
            repeatCommand.Commands.Add(gstatMeasurement);
            result.Commands.Add(repeatCommand);

            IExecCommand switchCellOff = (IExecCommand)
                (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell"));
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            result.Commands.Add(switchCellOff);
            
            // The inner current setpoint is tied to the "Current (A)" column, so each pass uses
            // that row's current.
            setCurrentRepeat.CommandParameters13["Setpoint value"].LinkTo(repeatCommand.CommandParameters13["Current (A)"]);

            // Global sampler and options are applied last, after the loop and switch-off are in
            // the tree.
            ApplyGlobalSampler(result, excludedByType);
            ApplyGlobalOptions(result, excludedCommands);

            return result;

        }

        #endregion
	}
}

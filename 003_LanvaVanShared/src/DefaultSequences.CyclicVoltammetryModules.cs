/*
 * Builds three ready-made cyclic voltammetry procedures, each returned as a new ExtendedSequence:
 * one samples EQCM signals, one samples the BA module's second working-electrode current, and one
 * runs the electrochemical interface in its ECD operation mode. Each method gets the instrument
 * from TheRenteria.DefaultInstance and fills the end commands that restore hardware state. It then
 * attaches a multi-segment sampler with any module signals it finds, sets the global current-range
 * options, and nests every step under one ExecCommandSequence. Parameter links are made last, once
 * every command instance exists. When a module signal is not found, the plot's Y link is skipped
 * and, where showError is true, a message box says so.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics;
using LanvaVan.Shared.ProcedureEditor;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {

        /// <summary>
        /// Cyclic voltammetry with EQCM
        /// </summary>
        /// <returns>Cyclic voltammetry sequence</returns>
        public static ExtendedSequence CyclicVoltEQCM(bool showError)
        {
            // Both lists stay empty in this method and are passed to ApplyGlobalSampler and
            // ApplyGlobalOptions near the end.
            List<IExecCommand> localCommandList = new List<IExecCommand>();
            List<IExecCommand> localOptionList = new List<IExecCommand>();
            ExtendedSequence sequence = new ExtendedSequence();
            #region EndCommands
            sequence.Text = "Cyclic voltammetry with EQCM";
            sequence.Remarks = new string[] { sequence.Text + ": requires EQCM module" };
            // The instrument, its electrochemical interface and the EQCM module are looked up once
            // here. The end commands, the sampler and the mode-setup command all reuse them.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument.ElectrochemicalInterface;
            HEqcm eqcm = TheRenteria.DefaultInstance.FindEqcm();
            FHGetSetValues end_fh_gsv = new FHGetSetValues();
            // The end commands run in list order: first the interface's default restore values,
            // then the EndStatusCommand.
            end_fh_gsv = CreateDefaultEndGetSetValuesEI(ei);
            sequence.EndCommands.Add(end_fh_gsv);
            sequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());
            #endregion
            #region Global Sampler
            // The sampler starts as the standard multi-segment sampler, and the EQCM get-value
            // segment is appended to it below.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            #region Eqcm signals
            SampleSegmentGetValues sampleSegmentEqcm = new SampleSegmentGetValues();
            HCalcProperty property_Eqcm_CalcDf = instrument.Signals.CalcProperties.FindPropertyByRole(eqcm.RoleUri, "CalcDeltaFrequency");
            // b ends up true only if all three calculated EQCM properties are found. A missing one
            // clears b, but the ones that are found are still added to the segment. For example,
            // if CalcTemperature is missing, the segment holds delta frequency and driving force,
            // b is false, and the plot gets no Y link.
            bool b = true;
            if (property_Eqcm_CalcDf == null) b = false;
            else
            {
                HSampleSegmentGetValueItem item = new HSampleSegmentGetValueItem(property_Eqcm_CalcDf.HRawProperty as HRawPropertyGetValue);
                sampleSegmentEqcm.SampleSegmentGetValueItems.Add(item);
            }
            HCalcProperty property_Eqcm_CalcT = instrument.Signals.CalcProperties.FindPropertyByRole(eqcm.RoleUri, "CalcTemperature");
            if (property_Eqcm_CalcT == null) b = false;
            else
            {
                HSampleSegmentGetValueItem item = new HSampleSegmentGetValueItem(property_Eqcm_CalcT.HRawProperty as HRawPropertyGetValue);
                sampleSegmentEqcm.SampleSegmentGetValueItems.Add(item);
            }
            HCalcProperty property_Eqcm_CalcD = instrument.Signals.CalcProperties.FindPropertyByRole(eqcm.RoleUri, "CalcDrivingForce");
            if (property_Eqcm_CalcD == null) b = false;
            else
            {
                HSampleSegmentGetValueItem item = new HSampleSegmentGetValueItem(property_Eqcm_CalcD.HRawProperty as HRawPropertyGetValue);
                sampleSegmentEqcm.SampleSegmentGetValueItems.Add(item);
            }
            // The warning appears only when the caller asks for errors; otherwise a missing signal
            // passes silently and only the Y link is lost.
            if (!b && showError) MessageBox.Show("Cannot add EQCM signal to sampler, because EQCM module is not selected in Hardware setup");
            #endregion
            // The EQCM segment is added even when none of its properties were found, in which case
            // it holds no items.
            sampler.SampleSegments.Add(sampleSegmentEqcm);
            sequence.Sampler = sampler;
            #endregion
            #region Global Options
            // The global options take the 10 mA and 100 nA ranges, while the mode step below sets
            // the starting range to 1 mA.
            sequence.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR09_10mA, CurrentRange.CR14_100nA));
            #endregion
            #region Command
            // com is the single container for the run; each step is added to com.Commands in the
            // order it should appear.
            IExecCommand com = DefaultCommandFactory.DefaultFromFactory("ExecCommandSequence") as IExecCommand;
            FHGetSetValues temp_set_mode = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // x1 holds the interface's settable values and x3 the EQCM module's. Each
            // GetAndPrepare result is added only when it is not null, so a name the descriptor
            // lacks is left out of the step.
            GetSetValues x1 = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValues x3 = eqcm.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue g;
            if ((g = GetAndPrepare<Mode>(x1, "Mode", Mode.Potentiostatic)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<Bandwidth>(x1, "Bandwidth", Bandwidth.High_Stability)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<CurrentRange>(x1, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                temp_set_mode.GetSetValues.Add(g);
            // Switching EQCM Active on goes into the same set-values step as the interface's mode,
            // bandwidth and range, so all four are applied together.
            if ((g = GetAndPrepare<OnOff>(x3, "Active", OnOff.On)) != null)
                temp_set_mode.GetSetValues.Add(g);
            com.Commands.Add(temp_set_mode);
            IExecCommand temp_set_pot = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            com.Commands.Add(temp_set_pot);
            IExecCommand temp_cell_on = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_on.CommandParameters13["OnOff"].Value = OnOff.On;
            com.Commands.Add(temp_cell_on);
            // After the cell is switched on, a 5.0 wait runs before current ranging starts.
            IExecCommand temp_wait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            temp_wait.CommandParameters13["Time"].Value = 5.0;
            com.Commands.Add(temp_wait);
            // The pre-ranging step measures 5 points ahead of the sweep.
            IExecCommand temp_cur_rang = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            temp_cur_rang.CommandParameters13["Total Number of points to measure"].Value = 5;
            com.Commands.Add(temp_cur_rang);
            // The EQCM offset step sits after pre-ranging and just before the sweep.
            IExecCommand com_eqcm = DefaultCommandFactory.DefaultFromFactory("FHEqcmOffset") as IExecCommand;
            com.Commands.Add(com_eqcm);
            IExecCommand temp_cv = DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2") as IExecCommand;
            // The plot is added to the sweep command's own Commands, not to com, so it is nested
            // under the sweep.
            IExecCommand com_plot = DefaultCommandFactory.DefaultFromFactory("PlotsFreqvsE") as IExecCommand;
            temp_cv.Commands.Add(com_plot);
            com.Commands.Add(temp_cv);
            // A second FHSwitchCell instance is needed. Setting OnOff to Off on temp_cell_on would
            // also change the earlier step, because both entries would refer to one object.
            IExecCommand temp_cell_off = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_off.CommandParameters13["OnOff"].Value = OnOff.Off;
            com.Commands.Add(temp_cell_off);

            // The sequence has one top-level command; everything else is nested inside com.
            sequence.Commands.Add(com);
            #endregion
            #region link
            // These two links tie the setpoint step's value to the sweep's Start value, and the
            // sweep's Stop value to that setpoint. The potential before the sweep and the sweep's
            // start and end then follow a single value.
            temp_set_pot.CommandParameters13["Setpoint value"].LinkTo(temp_cv.CommandParameters13["Start value"]);
            temp_cv.CommandParameters13["Stop value"].LinkTo(temp_set_pot.CommandParameters13["Setpoint value"]);
            // The key joins "EI_0.Calc" with the enum name, giving "EI_0.CalcPotential", so the
            // plot's X axis follows the sweep's potential.
            com_plot.CommandParameters13["X"].LinkTo(temp_cv.CommandParameters13["EI_0.Calc" + SystemSignal.Potential]);
            ApplyGlobalSampler(sequence, localCommandList);
            ApplyGlobalOptions(sequence, localOptionList);
            // The delta-frequency Y link is made only when all three EQCM properties were found.
            if (b == true) 
                temp_cv.CommandParameters13["Eqcm_0.CalcDeltaFrequency"].LinkTo(com_plot.CommandParameters13["Y"]);
            #endregion
            return sequence;
        }

        /// <summary>
        /// Cyclic voltammetry with BA
        /// </summary>
        /// <returns>Cyclic voltammetry sequence</returns>
        public static ExtendedSequence CyclicVoltBA(bool showError)
        {
            // As in the EQCM method, these lists stay empty until they are passed on at the end.
            List<IExecCommand> localCommandList = new List<IExecCommand>();
            List<IExecCommand> localOptionList = new List<IExecCommand>();
            ExtendedSequence sequence = new ExtendedSequence();
            #region EndCommands
            sequence.Text = "Cyclic voltammetry with BA";
            sequence.Remarks = new string[] { sequence.Text + ": requires BA module" };
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument.ElectrochemicalInterface;
            HRenteriaModuleBase ba = TheRenteria.DefaultInstance.FindBa();
            // The BA module is cast to its descriptor once. gsvd_ba then supplies the BA values
            // for both the end commands and the run.
            IGetSetValueDescriptor gsvd_ba = ba as IGetSetValueDescriptor;

            FHGetSetValues end_fh_gsv = new FHGetSetValues();
            GetSetValues x2 = gsvd_ba.GetGetSetValueDescriptor().GetSetValues();
            // The BA entries are appended to the interface's default end step, so the end state
            // also turns the WE(2) cell off and sets BaSetpoint to 0.0.
            end_fh_gsv = CreateDefaultEndGetSetValuesEI(ei);
            GetSetValue g;
            if ((g = GetAndPrepare<OnOff>(x2, "Cell", OnOff.Off)) != null)
                end_fh_gsv.GetSetValues.Add(g);
            if ((g = GetAndPrepare<double>(x2, "BaSetpoint", 0.0)) != null)
                end_fh_gsv.GetSetValues.Add(g);

            sequence.EndCommands.Add(end_fh_gsv);
            sequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());
            #endregion
            #region Global Sampler
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            #region BA Signals
            ModuleSignals mod = instrument.Signals.CollectModuleSignals(ba);
            // b is set only when the BA module exposes its raw current (WE2's), which is then
            // sampled through its own ADC segment.
            bool b = false;
            // The raw property is looked up by its string name, then fetched with the enum index
            // and added to a fresh ADC segment of its own.
            if (mod.GetRawPropertyCollection().Contains(SystemSignal.Current.ToString()))
            {
                SampleSegmentAdc164 segment = new SampleSegmentAdc164();
                HRawPropertyAdc164 property_WE2 = mod.GetRawPropertyCollection()[SystemSignal.Current] as HRawPropertyAdc164;
                segment.Adc164SegmentItems.Add(property_WE2);
                sampler.SampleSegments.Add(segment);
                b = true;
            }
            // The message is shown only if no BA current was found and the caller passed
            // showError.
            if (!b && showError) MessageBox.Show("Cannot add WE(2) signal to sampler, because BA module is not selected in Hardware setup");
            #endregion
            sequence.Sampler = sampler;
            #endregion
            #region Global Options
            LanvaVan.Renteria.Options.HOptionList global = new LanvaVan.Renteria.Options.HOptionList();
            // The global list starts from the interface with the 1 mA and 100 nA ranges. The BA
            // module's ranges are added to it only when its current signal was found.
            global = CreateDefaultGlobalOptionList(ei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA);
            if (b == true)
                AddToOptionList(global, ba, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA);
            sequence.SetOption(global);
            #endregion
            #region Command
            IExecCommand com = DefaultCommandFactory.DefaultFromFactory("ExecCommandSequence") as IExecCommand;
            FHGetSetValues temp_set_mode = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues x1 = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValues x3 = gsvd_ba.GetGetSetValueDescriptor().GetSetValues();
            if ((g = GetAndPrepare<Mode>(x1, "Mode", Mode.Potentiostatic)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<Bandwidth>(x1, "Bandwidth", Bandwidth.High_Stability)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<CurrentRange>(x1, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                temp_set_mode.GetSetValues.Add(g);
            // The BA current range is set to 1 mA along with the interface's. BaSetpoint 1.0 and
            // Bipot mode go into the same step.
            if ((g = GetAndPrepare<CurrentRange>(x3, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<double>(x3, "BaSetpoint", 1.0)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<BAMode>(x3, "BaMode", BAMode.Bipot)) != null)
                temp_set_mode.GetSetValues.Add(g);
            com.Commands.Add(temp_set_mode);
            IExecCommand temp_set_pot = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            com.Commands.Add(temp_set_pot);
            IExecCommand temp_cell_on = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_on.CommandParameters13["OnOff"].Value = OnOff.On;
            com.Commands.Add(temp_cell_on);
            // This separate set-values step switches the BA cell on right after the main cell. Its
            // Text names it as the WE(2) step.
            FHGetSetValues temp_setupCell = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            if ((g = GetAndPrepare<OnOff>(gsvd_ba.GetGetSetValueDescriptor().GetSetValues(), "Cell", OnOff.On)) != null)
                temp_setupCell.GetSetValues.Add(g);
            temp_setupCell.Text = "Set cell WE(2) ON";
            com.Commands.Add(temp_setupCell);
            // The 5.0 wait starts only after both cells are on.
            IExecCommand temp_wait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            temp_wait.CommandParameters13["Time"].Value = 5.0;
            com.Commands.Add(temp_wait);
            IExecCommand temp_cur_rang = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            temp_cur_rang.CommandParameters13["Total Number of points to measure"].Value = 5;
            com.Commands.Add(temp_cur_rang);
            IExecCommand temp_cv = DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2") as IExecCommand;
            // The WE(2) plot gets a fixed Y scale from 0 to 0.000002 instead of its default
            // settings table.
            IExecCommand com_plot = DefaultCommandFactory.DefaultFromFactory("PlotsIWE2vsE") as IExecCommand;
            NPlotSettingsTable2D table = new NPlotSettingsTable2D();
            table.Axis_Y.ScaleMode = ScaleMode.Fixed;
            table.Axis_Y.ScaleMinValue = 0;
            table.Axis_Y.ScaleMaxValue = 0.000002;
            com_plot.GeneralSettingsTable.NPlotSettingsTable2D = table;
            temp_cv.Commands.Add(com_plot);
            com.Commands.Add(temp_cv);
            // Only the main cell is switched off inside the run. The WE(2) cell is turned off by
            // the BA entries in the end commands.
            IExecCommand temp_cell_off = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_off.CommandParameters13["OnOff"].Value = OnOff.Off;
            com.Commands.Add(temp_cell_off);

            sequence.Commands.Add(com);
            #endregion
            #region link
            temp_set_pot.CommandParameters13["Setpoint value"].LinkTo(temp_cv.CommandParameters13["Start value"]);
            temp_cv.CommandParameters13["Stop value"].LinkTo(temp_set_pot.CommandParameters13["Setpoint value"]);
            com_plot.CommandParameters13["X"].LinkTo(temp_cv.CommandParameters13["EI_0.Calc" + SystemSignal.Potential]);
            ApplyGlobalSampler(sequence, localCommandList);
            ApplyGlobalOptions(sequence, localOptionList);

            // The Y axis is linked to the bipotentiostat current only when the BA current segment
            // was added.
            if (b == true)
                temp_cv.CommandParameters13["BipotArray_0.CalcCurrent"].LinkTo(com_plot.CommandParameters13["Y"]);
            #endregion
            return sequence;
        }

        /// <summary>
        /// The ECD variant takes no showError flag, because it looks up no module signal. Its
        /// sampler holds only the standard multi-segment setup.
        /// </summary>
        public static ExtendedSequence CyclicVoltECD()
        {
            List<IExecCommand> localCommandList = new List<IExecCommand>();
            List<IExecCommand> localOptionList = new List<IExecCommand>();
            ExtendedSequence sequence = new ExtendedSequence();
            #region EndCommands
            sequence.Text = "Cyclic voltammetry with ECD";
            sequence.Remarks = new string[] { sequence.Text + ": requires ECD module" };
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI ei = instrument.ElectrochemicalInterface;

            FHGetSetValues end_fh_gsv = new FHGetSetValues();
            // The interface defaults come first; OperationMode and CurrentRange entries are
            // appended to the same end step.
            end_fh_gsv = CreateDefaultEndGetSetValuesEI(ei);
            // The end state puts OperationMode back to Mode_Normal and the current range to 1 mA. The run
            // itself uses Mode_ECD and 100 µA.
            GetSetValues x2 = ei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue g;
            if ((g = GetAndPrepare<OperationMode>(x2, "OperationMode", OperationMode.Mode_Normal)) != null)
                end_fh_gsv.GetSetValues.Add(g);
            if ((g = GetAndPrepare<CurrentRange>(x2, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                end_fh_gsv.GetSetValues.Add(g);

            sequence.EndCommands.Add(end_fh_gsv);
            sequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());
            #endregion
            #region Global Sampler
            // No module segments are added, so the sampler stays the standard multi-segment
            // sampler.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            sequence.Sampler = sampler;
            #endregion
            #region Global Options
            // The global options use the 100 µA and 100 nA ranges, which matches the 100 µA range
            // the mode step sets.
            sequence.SetOption(CreateDefaultGlobalOptionList(ei, CurrentRange.CR11_100uA, CurrentRange.CR14_100nA));
            #endregion
            #region Command
            IExecCommand com = DefaultCommandFactory.DefaultFromFactory("ExecCommandSequence") as IExecCommand;
            FHGetSetValues temp_set_mode = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // x3 is read from the same interface descriptor as x2, this time for the run's
            // starting values.
            GetSetValues x3 = ei.GetGetSetValueDescriptor().GetSetValues();
            if ((g = GetAndPrepare<Mode>(x3, "Mode", Mode.Potentiostatic)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<Bandwidth>(x3, "Bandwidth", Bandwidth.High_Stability)) != null)
                temp_set_mode.GetSetValues.Add(g);
            if ((g = GetAndPrepare<CurrentRange>(x3, "CurrentRange", CurrentRange.CR11_100uA)) != null)
                temp_set_mode.GetSetValues.Add(g);
            // The run switches OperationMode to Mode_ECD. The end commands restore Mode_Normal, which holds
            // even if the procedure stops partway through, as long as the end commands run.
            if ((g = GetAndPrepare<OperationMode>(x3, "OperationMode", OperationMode.Mode_ECD)) != null)
                temp_set_mode.GetSetValues.Add(g);
            com.Commands.Add(temp_set_mode);
            IExecCommand temp_set_pot = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            com.Commands.Add(temp_set_pot);
            IExecCommand temp_cell_on = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_on.CommandParameters13["OnOff"].Value = OnOff.On;
            com.Commands.Add(temp_cell_on);
            IExecCommand temp_wait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            temp_wait.CommandParameters13["Time"].Value = 5.0;
            com.Commands.Add(temp_wait);
            IExecCommand temp_cur_rang = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            temp_cur_rang.CommandParameters13["Total Number of points to measure"].Value = 5;
            com.Commands.Add(temp_cur_rang);
            IExecCommand temp_cv = DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2") as IExecCommand;
            // The sweep's Step value replaces the factory default. Unlike the other two methods,
            // no plot command is nested under this sweep.
            temp_cv.CommandParameters13["Step"].Value = 0.0027466;
            com.Commands.Add(temp_cv);
            IExecCommand temp_cell_off = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            temp_cell_off.CommandParameters13["OnOff"].Value = OnOff.Off;
            com.Commands.Add(temp_cell_off);

            sequence.Commands.Add(com);
            #endregion
            #region link
            // Only the setpoint, Start and Stop values are linked; with no plot there are no X or
            // Y links.
            temp_set_pot.CommandParameters13["Setpoint value"].LinkTo(temp_cv.CommandParameters13["Start value"]);
            temp_cv.CommandParameters13["Stop value"].LinkTo(temp_set_pot.CommandParameters13["Setpoint value"]);
            ApplyGlobalSampler(sequence, localCommandList);
            ApplyGlobalOptions(sequence, localOptionList);
            #endregion
            return sequence;
        }

    }
}

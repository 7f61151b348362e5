/*
 * Builds the default command trees that the procedure editor uses for potentiometric stripping,
 * cyclic voltammetry, pulse, linear sweep and signal-recording techniques. Most methods follow the
 * same pattern. They create the main command from a view-data key with DefaultFromViewData, and
 * some then install a sampler or before/after get-set values on it. They then take one or two plot
 * commands from named factory templates, connect the plot's X, Y and Z inputs to named signals
 * with SafeLinkTo, and add the plots as child commands. MakePSAPlots works differently: it appends
 * a chain of math and plot children to an existing stripping-analysis command, and later links
 * name signals such as "δt/δE" and "Time" that only exist once earlier children have been created.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils.Datastore;
using LanvaVan.Renteria;

using LanvaVan.Graphics.Settings;
using LanvaVan.Maths;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        #region PSA

        /// <summary>
        /// Builds a processing chain on the stripping-analysis command. The raw δt/δE signal is
        /// smoothed into "δt/δE" and plotted against Potential. That result is also integrated over
        /// Potential, the integral is turned into a zero-based "Time", and Potential is plotted
        /// against that Time. Every helper is added to command.Commands, so all of them run as
        /// children of the PSA command.
        /// </summary>
        static void MakePSAPlots(FHPotentiometricStrippingAnalysis command)
        {
            // The parser is used here only to read the variable names out of the function text.
            // SetKeys therefore follows the Function string as it is at this point, and must be
            // called again if the function text is changed afterwards.
            ExpressionParserArray parserArray = new ExpressionParserArray();
            MathParser smoother = DefaultFromFactory("MathParser") as MathParser;
            smoother.Text = "Reduce digital noise";
            smoother.Function = "savitzkygolay(Value;50;50;1)";
            // Keys are computed after Function is assigned. Swapping these two lines would leave
            // the keys derived from the previous function text.
            smoother.SetKeys(parserArray.Variables(smoother.Function));
            // The smoothed output is published under this name, and later links on the PSA command
            // refer to "δt/δE" by this exact string.
            smoother.DestinationName = "δt/δE";
            smoother.DestinationUnit = "s/V";
            // All three math helpers in this method (smoother, integration and time) share this
            // view-data ID.
            smoother.ViewDataID = "HiddenMathParser";
            command.Commands.Add(smoother);
            // Feeds the function's Value variable from the PSA command's "Raw δt/δE" signal, which
            // is the name used inside savitzkygolay(...).
            SafeLinkTo(smoother, "Value", command, "Raw δt/δE");

            SignalSetCommand plot0 = DefaultFromFactory("SignalSetCommand") as SignalSetCommand;
            plot0.Text = "δt/δE vs E";
            // The plot gets a fresh settings table with an empty 2D table instead of whatever the
            // factory template carried.
            plot0.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D nplotsettings0 = new NPlotSettingsTable2D();
            plot0.GeneralSettingsTable.NPlotSettingsTable2D = nplotsettings0;
            // The two plots in this method get different RealtimePlot values (1 here, 2 for the E
            // vs t plot).
            plot0.RealtimePlot = 1;
            command.Commands.Add(plot0);
            SafeLinkTo(plot0, "X", command, "Potential");
            SafeLinkTo(plot0, "Y", command, "δt/δE");
            // Z reuses the Y signal, so this plot has no separate third dimension source.
            SafeLinkTo(plot0, "Z", command, "δt/δE");

            // Held through the IExecCommand interface because only Text, ViewDataID and its child
            // Commands are needed from the integration step.
            IExecCommand integrate = DefaultFromFactory("MathIntegration") as IExecCommand;
            integrate.Text = "Integrate to potential";
            integrate.ViewDataID = "HiddenMathParser";
            command.Commands.Add(integrate);
            SafeLinkTo(command, "Potential", integrate, "InputX");
            // X and Y of the integration come from the same Potential and smoothed δt/δE signals
            // that the first plot shows.
            SafeLinkTo(command, "δt/δE", integrate, "InputY");

            ExpressionParserArray parserArray2 = new ExpressionParserArray();
            // A second parser instance extracts the keys for this separate function. This parser
            // has no Text set, unlike the smoother.
            MathParser time = DefaultFromFactory("MathParser") as MathParser;
            // Shifts the series so it starts at zero. For example, inputs 3.2, 3.5 and 4.0 give 0,
            // 0.3 and 0.8.
            time.Function = "rowTime-MIN(rowTime)";
            time.SetKeys(parserArray2.Variables(time.Function));
            time.DestinationName = "Time";
            time.DestinationUnit = "s";
            time.ViewDataID = "HiddenMathParser";
            command.Commands.Add(time);
            // The time function's rowTime input is the integration's Y result, so the resulting
            // "Time" is the running integral offset to start at zero.
            SafeLinkTo(integrate, "IntegratedResultY", time, "rowTime");

            // Takes the first plot that the MathIntegration template carries and removes it from
            // the integration. It is replaced below by a freshly built plot that is added to the
            // PSA command instead.
            SignalSetCommand plot2 = integrate.Commands.GetCommands<SignalSetCommand>().FirstOrDefault();
            integrate.Commands.Remove(plot2);
            plot2 = DefaultFromFactory("SignalSetCommand") as SignalSetCommand;
            plot2.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D nplotsettings = new NPlotSettingsTable2D();
            // Axis labels use the form "Name (Unit)". For the X axis this gives "Time (s)" from
            // the destination fields set above.
            nplotsettings.Axis_X.Label = String.Format("{0} ({1})", time.DestinationName, time.DestinationUnit);
            // The Y label is read from the command's "Potential" parameter, so that parameter key
            // must exist in CommandParameters13 when this runs.
            nplotsettings.Axis_Y.Label = String.Format("{0} ({1})", command.CommandParameters13["Potential"].Text, command.CommandParameters13["Potential"].Unit);
            plot2.GeneralSettingsTable.NPlotSettingsTable2D = nplotsettings;
            SafeLinkTo(command, "Time", plot2, "X");
            SafeLinkTo(command, "Potential", plot2, "Y");
            SafeLinkTo(command, "Potential", plot2, "Z");
            plot2.RealtimePlot = 2;
            plot2.Text = "E vs t";
            // Adding the plot last places it after the time function in the child list.
            command.Commands.Add(plot2);
        }
        #endregion


        #region Voltammetry/Coulometry

        /// <summary>
        /// Builds a cyclic voltammetry command with a current-vs-potential plot. Because of the
        /// `as` casts, a view-data key that yields another type leaves command null, and the first
        /// member access then throws.
        /// </summary>
        static ICommand CyclicVoltammetry(String viewdata)
        {
            FHCyclicVoltammetry2 command = DefaultFromViewData(viewdata) as FHCyclicVoltammetry2;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            // The X signal name is built from SystemSignal.Potential rather than written out as a
            // literal.
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcCurrent");
            // Z carries ScanNumber, which gives the plot a per-scan value alongside E and i.
            SafeLinkTo(plot0, "Z", command, "ScanNumber");
            command.Commands.Add(plot0);
            return command;
        }

        /// <summary>
        /// Builds the linear-scan variant and brackets the run with E_Scangen settings. Pre-values
        /// switch it On before the scan and post-values switch it Off afterwards, both in ReadWrite
        /// mode.
        /// </summary>
        static ICommand CVLinearScanAdc164(String viewdata)
        {
            CVLinearScanAdc164 command = DefaultFromViewData(viewdata) as CVLinearScanAdc164;
            // Add E device range application commands
            HEI instr = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            // The descriptor's values are looked up by key, so the instrument's interface must
            // expose an "E_Scangen" entry of type GetSetValue<OnOff>.
            GetSetValues gs = instr.GetGetSetValueDescriptor().GetSetValues();

            // A new list replaces any pre-values the template command already had.
            command.PreGetSetValues = new List<GetSetValue>();
            AddGetSetValue(gs["E_Scangen"] as GetSetValue<OnOff>, OnOff.On, GetSetValue.EnumReadWriteMode.ReadWrite, command.PreGetSetValues);

            GetSetValues gs3 = instr.GetGetSetValueDescriptor().GetSetValues();
            // The post list is likewise replaced, so only the Off setting is applied after the
            // run.
            command.PostGetSetValues = new List<GetSetValue>();
            AddGetSetValue(gs3["E_Scangen"] as GetSetValue<OnOff>, OnOff.Off, GetSetValue.EnumReadWriteMode.ReadWrite, command.PostGetSetValues);
            // end of E device range application commands

            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot0, "Z", command, "ScanNumber");
            command.Commands.Add(plot0);
            return command;
        }
       
        /// <summary>
        /// Same E_Scangen On/Off bracketing as the linear-scan variant above, but its plot is fed
        /// from raw acquisition channels rather than calculated signals.
        /// </summary>
        static ICommand CVLinearScanAdcHs(String viewdata)
        {
            CVLinearScanAdcHs command = DefaultFromViewData(viewdata) as CVLinearScanAdcHs;
            // Add E device range application commands
            HEI instr = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            GetSetValues gs = instr.GetGetSetValueDescriptor().GetSetValues();

            command.PreGetSetValues = new List<GetSetValue>();
            AddGetSetValue(gs["E_Scangen"] as GetSetValue<OnOff>, OnOff.On, GetSetValue.EnumReadWriteMode.ReadWrite, command.PreGetSetValues);

            GetSetValues gs3 = instr.GetGetSetValueDescriptor().GetSetValues();
            command.PostGetSetValues = new List<GetSetValue>();
            AddGetSetValue(gs3["E_Scangen"] as GetSetValue<OnOff>, OnOff.Off, GetSetValue.EnumReadWriteMode.ReadWrite, command.PostGetSetValues);
            // end of E device range application commands

            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            // Channel1 goes to X and Channel2 goes to Y. The E/i meaning of the axes depends on
            // what those channels carry.
            SafeLinkTo(plot0, "X", command, "Channel1");
            SafeLinkTo(plot0, "Y", command, "Channel2");
            SafeLinkTo(plot0, "Z", command, "ScanNumber");

            command.Commands.Add(plot0);
            return command;
        }

        /// <summary>
        /// Galvanostatic cyclic voltammetry uses the same command type as the potentiostatic
        /// version and differs only in the plot template and the axis links.
        /// </summary>
        static ICommand CyclicVoltammetryGalv(String viewdata)
        {
            FHCyclicVoltammetry2 command = DefaultFromViewData(viewdata) as FHCyclicVoltammetry2;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsI") as SignalSetCommand;
            // The E vs i plot has the current on X.
            SafeLinkTo(plot0, "X", command, "EI_0.CalcCurrent");
            // Potential goes on Y, which is the reverse of the potentiostatic plot.
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "ScanNumber");
            command.Commands.Add(plot0);
            return command;
        }

        /// <summary>
        /// Constant-power cyclic voltammetry gets two plots. Both share the same X signal and a
        /// ScanNumber Z, and differ only in their Y signal (potential or current).
        /// </summary>
        static ICommand CyclicVoltammetryCP(String viewdata)
        {
            FHCyclicVoltammetryConstantPower command = DefaultFromViewData(viewdata) as FHCyclicVoltammetryConstantPower;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsP") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "ScanNumber");
            command.Commands.Add(plot0);
            // The second plot is taken from a different template but linked to the same command,
            // so both plots draw from one data set.
            SignalSetCommand plot1 = DefaultFromFactory("PlotsIvsP") as SignalSetCommand;
            SafeLinkTo(plot1, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot1, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot1, "Z", command, "ScanNumber");
            command.Commands.Add(plot1);
            return command;
        }

        /// <summary>
        /// Constant-resistance version. The structure matches the constant-power method line for
        /// line, with the R templates in place of the P ones.
        /// </summary>
        static ICommand CyclicVoltammetryCR(String viewdata)
        {
            FHCyclicVoltammetryConstantResistance command = DefaultFromViewData(viewdata) as FHCyclicVoltammetryConstantResistance;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsR") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "ScanNumber");
            command.Commands.Add(plot0);
            SignalSetCommand plot1 = DefaultFromFactory("PlotsIvsR") as SignalSetCommand;
            SafeLinkTo(plot1, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot1, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot1, "Z", command, "ScanNumber");
            command.Commands.Add(plot1);
            return command;
        }
        #endregion

        #region Pulse methods

        /// <summary>
        /// Pulse methods install a single-segment sampler built for the current instrument and mark
        /// it as the global sampler before adding their plot.
        /// </summary>
        static ICommand SampledDC(String viewdata)
        {
            SampledDC command = DefaultFromViewData(viewdata) as SampledDC;
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            // Set after SetSampler. Every pulse method in this region sets the flag in the same
            // order.
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "CalcSetpointApplied");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcCurrent");
            // Z carries elapsed time rather than a scan number, unlike the cyclic methods.
            SafeLinkTo(plot0, "Z", command, "CalcTime");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand DifferentialPulse(String viewdata)
        {
            DifferentialPulse command = DefaultFromViewData(viewdata) as DifferentialPulse;
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsdeltaIvsE") as SignalSetCommand;
            // The signal names combine a pulse identifier with a quantity. The difference-current
            // signal goes on Y against the pulse-0 applied setpoint on X.
            SafeLinkTo(plot0, "X", command, "Calcdpvpulse0.SetpointApplied");
            SafeLinkTo(plot0, "Y", command, "EI_0.Calcdpvdiffpulse0.Current");
            SafeLinkTo(plot0, "Z", command, "Calcdpvpulse0.Time");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand SquareWave(String viewdata)
        {
            SquareWave command = DefaultFromViewData(viewdata) as SquareWave;
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsdeltaIvsE") as SignalSetCommand;
            // X uses the plain applied setpoint, while Y and Z use square-wave pulse signals.
            SafeLinkTo(plot0, "X", command, "CalcSetpointApplied");
            SafeLinkTo(plot0, "Y", command, "EI_0.Calcsqwdiffpulse0.Current");
            SafeLinkTo(plot0, "Z", command, "Calcsqwpulse0.Time");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand NormalPulse(String viewdata)
        {
            NormalPulse command = DefaultFromViewData(viewdata) as NormalPulse;
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            // The links are left to AutoLinkParameters instead of explicit SafeLinkTo calls, so
            // the axis mapping comes from that helper.
            CommandHelper.AutoLinkParameters(plot0, command);
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand DifferentialNormalPulse(String viewdata)
        {
            DifferentialNormalPulse command = DefaultFromViewData(viewdata) as DifferentialNormalPulse;
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsdeltaIvsE") as SignalSetCommand;
            // This method uses pulse 1 signals for all three axes, whereas the DPV method uses
            // pulse 0.
            SafeLinkTo(plot0, "X", command, "Calcdnpvpulse1.SetpointApplied");
            SafeLinkTo(plot0, "Y", command, "EI_0.Calcdnpvdiffpulse1.Current");
            SafeLinkTo(plot0, "Z", command, "Calcdnpvpulse1.Time");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand ACVoltammetry(String viewdata)
        {
            // A direct cast is used here, so a mismatched view-data key throws
            // InvalidCastException at this line instead of producing null.
            FHACVoltammetry command = (FHACVoltammetry)DefaultFromViewData(viewdata);
            command.SetSampler(HEISampler.CreateSingleSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, false, true));
            command.IsGlobalSampler = true;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIacvsE") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "Calcacvpulse0.SetpointApplied");
            // Y shows the current modulus from pulse 1, while X and Z come from pulse 0.
            SafeLinkTo(plot0, "Y", command, "Calcacvpulse1.IModulus");
            SafeLinkTo(plot0, "Z", command, "Calcacvpulse0.Time");
            command.Commands.Add(plot0);
            return command;
        }

        #endregion

        #region Sweep methods

        /// <summary>
        /// The sweep methods set no sampler, and their plots use CalcTime on Z instead of
        /// ScanNumber.
        /// </summary>
        static ICommand LinearSweep(String viewdata)
        {
            FHLinearSweep command = DefaultFromViewData(viewdata) as FHLinearSweep;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot0, "Z", command, "CalcTime");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand LinearSweepGalv(String viewdata)
        {
            FHLinearSweepGalvanostatic command = DefaultFromViewData(viewdata) as FHLinearSweepGalvanostatic;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsI") as SignalSetCommand;
            // The E vs i plot has the current on X.
            SafeLinkTo(plot0, "X", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "CalcTime");
            command.Commands.Add(plot0);
            return command;
        }

        /// <summary>
        /// The two plots follow the same pattern as the constant-power cyclic method, with CalcTime
        /// on Z.
        /// </summary>
        static ICommand LinearSweepConstantPower(String viewdata)
        {
            FHLinearSweepConstantPower command = DefaultFromViewData(viewdata) as FHLinearSweepConstantPower;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsP") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "CalcTime");
            command.Commands.Add(plot0);
            SignalSetCommand plot1 = DefaultFromFactory("PlotsIvsP") as SignalSetCommand;
            SafeLinkTo(plot1, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot1, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot1, "Z", command, "CalcTime");
            command.Commands.Add(plot1);
            return command;
        }

        /// <summary>
        /// Constant-resistance sweep, built like the constant-power sweep but with the R plot
        /// templates.
        /// </summary>
        static ICommand LinearSweepConstantResistance(String viewdata)
        {
            FHLinearSweepConstantResistance command = DefaultFromViewData(viewdata) as FHLinearSweepConstantResistance;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvsR") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "CalcTime");
            command.Commands.Add(plot0);
            SignalSetCommand plot1 = DefaultFromFactory("PlotsIvsR") as SignalSetCommand;
            SafeLinkTo(plot1, "X", command, "EI_0.Calc" + SystemSignal.Potential);
            SafeLinkTo(plot1, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot1, "Z", command, "CalcTime");
            command.Commands.Add(plot1);
            return command;
        }

        #endregion

        /// <summary>
        /// Records current against time with no sampler override, so the command keeps whatever
        /// sampling its view-data template defines. Z carries the sample Index.
        /// </summary>
        static ICommand RecordSignals(String viewdata)
        {
            FHLevel command = DefaultFromViewData(viewdata) as FHLevel;
            SignalSetCommand plot0 = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "CalcTime");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot0, "Z", command, "Index");
            command.Commands.Add(plot0);
            return command;
        }

        static ICommand RecordSignalsGalv(String viewdata)
        {
            FHLevel command = DefaultFromViewData(viewdata) as FHLevel;
            // Installs a multi-segment sampler for the galvanostatic recording. Its first flag is
            // false, where the constant-power variant passes true.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), false, true, true);
            command.SetSampler(sampler);
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "CalcTime");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "Index");
            command.Commands.Add(plot0);
            return command;
        }

        /// <summary>
        /// Records both potential and current against time. The current plot is restyled after it
        /// is added.
        /// </summary>
        static ICommand RecordSignalsConstantPower(String viewdata)
        {
            FHLevel command = DefaultFromViewData(viewdata) as FHLevel;
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, true, true);
            command.SetSampler(sampler);
            SignalSetCommand plot0 = DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(plot0, "X", command, "CalcTime");
            SafeLinkTo(plot0, "Y", command, "EI_0.CalcPotential");
            SafeLinkTo(plot0, "Z", command, "Index");
            command.Commands.Add(plot0);
            SignalSetCommand plot1 = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            // Both plots use the same CalcTime X and Index Z, so they share one time base.
            SafeLinkTo(plot1, "X", command, "CalcTime");
            SafeLinkTo(plot1, "Y", command, "EI_0.CalcCurrent");
            SafeLinkTo(plot1, "Z", command, "Index");
            command.Commands.Add(plot1);
            // Because SignalSetCommand works with `as`, it is a reference type, so changes made
            // after Add still reach the child in command.Commands. Assigning a new table discards
            // the template's settings.
            plot1.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotDatasetSettingsTable2D setting1 = new NPlotDatasetSettingsTable2D();
            // Keeps the current series off the default Y axis, so it is not scaled against the
            // potential plot's axis.
            setting1.UseDefaultYAxis = false;
            setting1.PointColor = System.Drawing.Color.Red;
            setting1.LineColor = System.Drawing.Color.Red;
            plot1.GeneralSettingsTable.NPlotDatasetSettingsTable2D = setting1;
            // The red colouring is applied to both the 2D and the 3D dataset settings, so the
            // current series looks the same in either view.
            NPlotDatasetSettingsTable3D setting2 = new NPlotDatasetSettingsTable3D();
            setting2.PointColor = System.Drawing.Color.Red;
            setting2.LineColor = System.Drawing.Color.Red;
            plot1.GeneralSettingsTable.NPlotDatasetSettingsTable3D = setting2;
            return command;
        }
    }
}

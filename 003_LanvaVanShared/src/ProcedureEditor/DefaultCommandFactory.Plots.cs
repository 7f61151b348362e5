/*
 * Builds preset plot commands. Each private method takes a view-data string, gets a base command
 * from DefaultFromViewData and treats it as a SignalSetCommand. It then marks the X, Y and Z
 * parameters of CommandParameters13 for auto-linking and fills each one with a list of candidate
 * signal names. Some methods also swap in a fresh GeneralSettingsTable whose 2D and 3D plot and
 * dataset tables set logarithmic axes, point or histogram styles, or a shown origin, and a few set
 * RealtimePlot. The methods share no state: each one changes and returns the command instance it
 * received, and every settings object it attaches is created new on each call.
 */
namespace LanvaVan.Shared.ProcedureEditor
{
    using LanvaVan.Renteria;
    using LanvaVan.Graphics;
    using LanvaVan.Graphics.Settings;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Datastore;
    using LanvaVan.Utils.Sequencer;
    using System;

    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Plots time on X and potential on Y. Unlike EvsLogt, this method leaves the settings
        /// table from DefaultFromViewData as it came, and the X and Y lists also end with "Time"
        /// and "Voltage".
        /// </summary>
        private static ICommand Evst(string viewdata)
        {
            // The as cast turns a base command of any other type into null, so the next line then
            // throws NullReferenceException. KouteckyLevich uses a direct cast and fails with
            // InvalidCastException instead.
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            // Each CommandParameters13 lookup fetches the parameter object by key, and the Add
            // calls extend its AutoLink list in place, so the candidates end up in exactly the
            // order of these calls. Nothing here clears entries the base command may already hold.
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("CalcTime");
            command.CommandParameters13["X"].AutoLink.Add("ImportResultX");
            command.CommandParameters13["X"].AutoLink.Add("Time");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLink.Add("Channel1");
            command.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLink.Add("ImportResultY");
            command.CommandParameters13["Y"].AutoLink.Add("Voltage");
            // Z gets only "Index" here, so the third axis has a single candidate.
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("Index");
            return command;
        }

        /// <summary>
        /// Plots potential against a logarithmic current axis: the X candidates are current
        /// signals, and the X axis of both the 2D and 3D plot settings becomes LogarithmicAbsolute.
        /// </summary>
        private static ICommand EvsLogi(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            // Assigning a new GeneralSettingsTable drops whatever table DefaultFromViewData
            // attached, so only the 2D and 3D plot tables set below are carried. The dataset
            // tables are not set here.
            command.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D item = new NPlotSettingsTable2D();
            // The same LogarithmicAbsolute X axis is set separately on the 2D and 3D tables, so
            // changing one without the other would make the two views disagree.
            item.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable2D = item;
            NPlotSettingsTable3D table2 = new NPlotSettingsTable3D();
            table2.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable3D = table2;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            // The X candidates list the system current name and then other current signals, so
            // the first one present decides which current the axis carries.
            command.CommandParameters13["X"].AutoLink.Add(SystemSignal.Current.ToString());
            command.CommandParameters13["X"].AutoLink.Add("EI_0.CalcCurrent");
            command.CommandParameters13["X"].AutoLink.Add("Channel2");
            command.CommandParameters13["X"].AutoLink.Add("ImportResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Y"].AutoLink.Add("CalcSetpointApplied");
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLink.Add("Channel1");
            command.CommandParameters13["Y"].AutoLink.Add("ImportResultY");
            // Z lists scan number first, then time, then the same potential signals that appear in
            // the Y list, so the third axis can end up naming the same signal as Y.
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            command.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            command.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Z"].AutoLink.Add("Channel1");
            command.CommandParameters13["Z"].AutoLink.Add("ImportResultY");
            return command;
        }

        /// <summary>
        /// Plots charge against potential. The Y list matches the one in Qvst, while "CalcTime" is
        /// the only Z candidate.
        /// </summary>
        private static ICommand QvsE(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["X"].AutoLink.Add("Channel1");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("Charge");
            command.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegrator");
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCharge");
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return command;
        }

        /// <summary>
        /// Uses the same charge list on Y as QvsE, with the roles of time and potential swapped:
        /// time moves to X, and potential, "Index" or "Channel1" go to Z.
        /// </summary>
        private static ICommand Qvst(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("CalcTime");
            command.CommandParameters13["X"].AutoLink.Add("Time");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("Charge");
            command.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegrator");
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCharge");
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Z"].AutoLink.Add("Index");
            command.CommandParameters13["Z"].AutoLink.Add("Channel1");
            return command;
        }

        /// <summary>
        /// Plots difference current against potential. The lists name signals from three pulse
        /// groups, Calcdpv, Calcsqw and Calcdnpv, each with its own setpoint, difference current or
        /// time, and end with the plain column names "Column1" and "Column2".
        /// </summary>
        private static ICommand deltaIvsE(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            // The X list places "CalcSetpointApplied" between the Calcdpvpulse0 and Calcdnpvpulse1
            // setpoints, and the potential names come before these pulse entries and
            // "EI_0.CalcPotential".
            command.CommandParameters13["X"].AutoLink.Add("Calcdpvpulse0.SetpointApplied");
            command.CommandParameters13["X"].AutoLink.Add("CalcSetpointApplied");
            command.CommandParameters13["X"].AutoLink.Add("Calcdnpvpulse1.SetpointApplied");
            command.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["X"].AutoLink.Add("Column1");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            // Y names only the EI_0 difference currents of the three pulse groups, plus "Column2".
            // None of the potential names from X appear here.
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.Calcdpvdiffpulse0.Current");
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.Calcsqwdiffpulse0.Current");
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.Calcdnpvdiffpulse1.Current");
            command.CommandParameters13["Y"].AutoLink.Add("Column2");
            // Z lists the pulse times first, then "CalcTime", then the same difference currents as
            // Y and the potential names, ending with "Column2". Z can therefore name a signal that
            // is also on X or Y.
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("Calcdpvpulse0.Time");
            command.CommandParameters13["Z"].AutoLink.Add("Calcsqwpulse0.Time");
            command.CommandParameters13["Z"].AutoLink.Add("Calcdnpvpulse1.Time");
            command.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.Calcdpvdiffpulse0.Current");
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.Calcsqwdiffpulse0.Current");
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.Calcdnpvdiffpulse1.Current");
            command.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Z"].AutoLink.Add("Column2");
            return command;
        }

        /// <summary>
        /// Plots integrated current against potential. X lists only the two potential names, with
        /// no "Channel1" entry, and Y has the single candidate
        /// "Integrator_0.CalcIntegratedCurrent".
        /// </summary>
        private static ICommand IintvsE(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            command.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return command;
        }

        /// <summary>
        /// Works like Evst but adds a LogarithmicAbsolute X axis in fresh 2D and 3D plot tables,
        /// and drops the "Time" and "Voltage" entries from the X and Y lists.
        /// </summary>
        private static ICommand EvsLogt(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            // As in EvsLogi, the base command's settings table is replaced rather than edited.
            command.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D item = new NPlotSettingsTable2D();
            item.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable2D = item;
            NPlotSettingsTable3D table2 = new NPlotSettingsTable3D();
            table2.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable3D = table2;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("CalcTime");
            command.CommandParameters13["X"].AutoLink.Add("ImportResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Potential.ToString());
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLink.Add("Channel1");
            command.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcPotential");
            command.CommandParameters13["Y"].AutoLink.Add("ImportResultY");
            command.CommandParameters13["Z"].AutoLinkNeeded = true;
            command.CommandParameters13["Z"].AutoLink.Add("Index");
            return command;
        }

        /// <summary>
        /// Builds a point plot of current against the text formed by Symbols.SquareRoot followed by
        /// Symbols.OmegaSmall. Both dataset tables get up-pointing triangles of size 8, both plot
        /// tables show the origin, and Z auto-linking is switched off.
        /// </summary>
        private static ICommand Levich(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            // The new table receives all four sub-tables set below, so the 2D and 3D views carry
            // matching point and origin settings.
            command.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotDatasetSettingsTable2D item = new NPlotDatasetSettingsTable2D();
            item.PlotStyle = PlotStyle.PointPlot;
            item.PointStyle = PointStyle.TriangleUp;
            item.PointSize = 8;
            command.GeneralSettingsTable.NPlotDatasetSettingsTable2D = item;
            NPlotDatasetSettingsTable3D table3 = new NPlotDatasetSettingsTable3D();
            table3.PlotStyle = PlotStyle.PointPlot;
            table3.PointStyle = PointStyle.TriangleUp;
            table3.PointSize = 8;
            command.GeneralSettingsTable.NPlotDatasetSettingsTable3D = table3;
            NPlotSettingsTable2D table4 = new NPlotSettingsTable2D();
            table4.ShowOrigin = true;
            command.GeneralSettingsTable.NPlotSettingsTable2D = table4;
            NPlotSettingsTable3D table5 = new NPlotSettingsTable3D();
            table5.ShowOrigin = true;
            command.GeneralSettingsTable.NPlotSettingsTable3D = table5;
            // RealtimePlot becomes 2 here and 3 in KouteckyLevich. The other methods leave the
            // value that DefaultFromViewData gave.
            command.RealtimePlot = 2;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            // The X candidate is built by joining two symbol strings, rather than being a dotted
            // signal key like the Y entries.
            command.CommandParameters13["X"].AutoLink.Add(Symbols.SquareRoot + Symbols.OmegaSmall);
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            command.CommandParameters13["Y"].AutoLink.Add("Channel2");
            // AutoLinkNeeded is set to false explicitly for Z, and Z's AutoLink list is left
            // untouched.
            command.CommandParameters13["Z"].AutoLinkNeeded = false;
            return command;
        }

        /// <summary>
        /// Builds the reciprocal form of Levich. The point style, size and origin settings are the
        /// same but are built with object initializers, and both axes take names prefixed with
        /// "1/".
        /// </summary>
        private static ICommand KouteckyLevich(string viewdata)
        {
            SignalSetCommand command = (SignalSetCommand)DefaultFromViewData(viewdata);
            // command2 is the same object as command, so assigning GeneralSettingsTable through it
            // below is the same as assigning it on command.
            SignalSetCommand command2 = command;
            GeneralSettingsTable table = new GeneralSettingsTable
            {
                NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D { PlotStyle = PlotStyle.PointPlot, PointStyle = PointStyle.TriangleUp, PointSize = 8 },
                NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D { PlotStyle = PlotStyle.PointPlot, PointStyle = PointStyle.TriangleUp, PointSize = 8 }
            };
            // table3 and table4 are both aliases of table, so the 2D and 3D plot tables assigned
            // through them land on table, alongside the dataset tables from its initializer.
            GeneralSettingsTable table3 = table;
            NPlotSettingsTable2D table2 = new NPlotSettingsTable2D();
            table2.ShowOrigin = true;
            table3.NPlotSettingsTable2D = table2;
            GeneralSettingsTable table4 = table;
            NPlotSettingsTable3D table5 = new NPlotSettingsTable3D();
            table5.ShowOrigin = true;
            table4.NPlotSettingsTable3D = table5;
            command2.GeneralSettingsTable = table;
            command.RealtimePlot = 3;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            // The X text is "1/" followed by the same two symbols that Levich uses without the
            // prefix.
            command.CommandParameters13["X"].AutoLink.Add("1/" + Symbols.SquareRoot + Symbols.OmegaSmall);
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            // Unlike Levich, this Y candidate is built from the display name that
            // ResourceText.GetDisplayName returns for "EI_0.CalcCurrent", so the stored text
            // depends on that lookup when the command is built. There is also no "Channel2" entry.
            command.CommandParameters13["Y"].AutoLink.Add("1/" + LanvaVan.Renteria.ResourceText.GetDisplayName("EI_0.CalcCurrent"));
            command.CommandParameters13["Z"].AutoLinkNeeded = false;
            return command;
        }

        /// <summary>
        /// Plots energy against power, with Z auto-linking switched off and the base command's
        /// settings table kept.
        /// </summary>
        private static ICommand Power(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("Power");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("Energy");
            // Z is set to false explicitly here, whereas the derivative, smoothing, FFT and
            // integration methods below never touch Z.
            command.CommandParameters13["Z"].AutoLinkNeeded = false;
            return command;
        }

        /// <summary>
        /// Each axis takes one result signal, "DerivativeResultX" and "DerivativeResultY". Z is not
        /// touched, so its AutoLinkNeeded keeps whatever value the base command had. The smoothing,
        /// FFT and integration methods follow the same pattern.
        /// </summary>
        private static ICommand PlotsDerivative(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("DerivativeResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("DerivativeResultY");
            return command;
        }

        /// <summary>
        /// Has the same two-axis shape as PlotsDerivative, using the smoothing result names.
        /// </summary>
        private static ICommand PlotsSGSmooth(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("SmoothResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("SmoothResultY");
            return command;
        }

        /// <summary>
        /// Has the same shape again. The names here are "ResultXFft" and "ResultYFft", with the
        /// words in a different order from the "FftResultX" used in PlotsFft.
        /// </summary>
        private static ICommand PlotsFftSmooth(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("ResultXFft");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("ResultYFft");
            return command;
        }

        /// <summary>
        /// Has the same shape, using the integration result names.
        /// </summary>
        private static ICommand PlotsIntegrate(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("IntegratedResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("IntegratedResultY");
            return command;
        }

        /// <summary>
        /// Plots "Amplitude" against "FftResultX" as a histogram. It is the only method here that
        /// makes the Y axis logarithmic rather than X.
        /// </summary>
        private static ICommand PlotsFft(string viewdata)
        {
            SignalSetCommand command = DefaultFromViewData(viewdata) as SignalSetCommand;
            command.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D item = new NPlotSettingsTable2D();
            // Here the Y axis of both plot tables is switched to LogarithmicAbsolute, so the scale
            // follows the amplitude values.
            item.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable2D = item;
            NPlotSettingsTable3D table2 = new NPlotSettingsTable3D();
            table2.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
            command.GeneralSettingsTable.NPlotSettingsTable3D = table2;
            // HistogramPlot goes into both dataset tables, so the 2D and 3D views draw the same
            // style.
            NPlotDatasetSettingsTable2D table3 = new NPlotDatasetSettingsTable2D();
            table3.PlotStyle = PlotStyle.HistogramPlot;
            command.GeneralSettingsTable.NPlotDatasetSettingsTable2D = table3;
            NPlotDatasetSettingsTable3D table4 = new NPlotDatasetSettingsTable3D();
            table4.PlotStyle = PlotStyle.HistogramPlot;
            command.GeneralSettingsTable.NPlotDatasetSettingsTable3D = table4;
            command.CommandParameters13["X"].AutoLinkNeeded = true;
            command.CommandParameters13["X"].AutoLink.Add("FftResultX");
            command.CommandParameters13["Y"].AutoLinkNeeded = true;
            command.CommandParameters13["Y"].AutoLink.Add("Amplitude");
            return command;
        }
    }
}

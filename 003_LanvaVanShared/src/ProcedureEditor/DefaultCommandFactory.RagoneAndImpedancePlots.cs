/*
 * Builds preconfigured procedure commands for an energy-against-power plot and for
 * frequency-response plots: Bode modulus and phase, impedance and admittance Nyquist, ε-based
 * admittance, and real and imaginary residuals. Each builder starts from DefaultFromViewData and
 * casts the result to a SignalSetCommand or ExecCommandSequence. Single-plot builders then fill
 * GeneralSettingsTable entries and name the signals each axis parameter should auto-link to. The
 * two sequence builders, Ragone and PlotsAllFraData, chain a SignalBuilderCommand filter,
 * MathParser commands that derive new named signals, and plot commands from DefaultFromFactory,
 * joined by SafeLinkTo calls that match parser keys and plot axes to signal names.
 * SetLogarithmicAxes is shared by both Bode builders.
 */
using System;
using LanvaVan.Shared.Properties;
using LanvaVan.Maths;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics;
using LanvaVan.NPlot;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Builds a sequence that selects applied potential, current and time from the provider
        /// named "Potential and Current data" and derives Energy and Power with two hidden parsers.
        /// It then plots Power on X against Energy on Y, with time as Z, through the PlotsPower
        /// factory command.
        /// </summary>
        static ICommand Ragone(string viewdata)
        {
            // The signal names are kept in locals so that the filter selectors, the parser links
            // and the plot links all use identical strings.
            string signalPotential = Renteria.SystemSignal.SetpointApplied.ToString();
            string signalCurrent = "EI_0.CalcCurrent";
            string signalTime = "CalcTime";
            string parameterProvider = "Potential and Current data";

            // DefaultFromViewData must return an ExecCommandSequence for this view data; otherwise
            // the as-cast gives null and the first use of result.Commands throws
            // NullReferenceException.
            ExecCommandSequence result = DefaultFromViewData(viewdata) as ExecCommandSequence;

            // Filter
            SignalBuilderCommand filter = new SignalBuilderCommand();
            filter.SearchDepth = 2;
            // Each selector pairs a localized label from Resources with a signal name. These are
            // the same three names that are later linked into the energy parser's keys.
            ParameterProviderFilter parameterProviderFilter = new ParameterProviderFilter(parameterProvider);
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.Potential_applied, signalPotential));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.Current, signalCurrent));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.Time, signalTime));
            result.Commands.Add(filter);
            filter.Filter = parameterProviderFilter;

            // Math
            ExpressionParserArray parser = new ExpressionParserArray();

            // Energy is Current*Potential*Time for each sample. For example, 0.002 A, 1.5 V and 10
            // s give 0.03 J.
            MathParser mathCommandEnergy = new MathParser();
            mathCommandEnergy.ViewDataID = "HiddenMathParser";
            mathCommandEnergy.Function = "Current*Potential*Time";
            // SetKeys receives the variable names that the parser reads from the function text.
            // This makes Current, Potential and Time the keys that the SafeLinkTo calls below must
            // name exactly.
            mathCommandEnergy.SetKeys(parser.Variables(mathCommandEnergy.Function));
            mathCommandEnergy.DestinationName = "Energy";
            mathCommandEnergy.DestinationUnit = "J";
            // AddOrRenameDestination registers the output under the name and unit just set. The
            // plot's Y link later refers to this Energy name.
            mathCommandEnergy.AddOrRenameDestination(mathCommandEnergy.DestinationName, mathCommandEnergy.DestinationUnit);
            result.Commands.Add(mathCommandEnergy);

            // Power is Current*Potential, without time. With 0.002 A and 1.5 V it gives 0.003 W,
            // the value plotted on X.
            MathParser mathCommandPower = new MathParser();
            mathCommandPower.ViewDataID = "HiddenMathParser";
            mathCommandPower.Function = "Current*Potential";
            mathCommandPower.SetKeys(parser.Variables(mathCommandPower.Function));
            mathCommandPower.DestinationName = "Power";
            mathCommandPower.DestinationUnit = "W";
            mathCommandPower.AddOrRenameDestination(mathCommandPower.DestinationName, mathCommandPower.DestinationUnit);
            result.Commands.Add(mathCommandPower);

            // Each parser key is paired with the signal name the filter selected. The energy links
            // pass the sequence first, while the power links below pass the parser first.
            SafeLinkTo(result, signalCurrent, mathCommandEnergy, "Current");
            SafeLinkTo(result, signalPotential, mathCommandEnergy, "Potential");
            SafeLinkTo(result, signalTime, mathCommandEnergy, "Time");

            SafeLinkTo(mathCommandPower, "Potential", result, signalPotential);
            SafeLinkTo(mathCommandPower, "Current", result, signalCurrent);

            // Parameter provider for plot
            filter.Filter = parameterProviderFilter;

            // Plot
            SignalSetCommand cmd = DefaultFromFactory("PlotsPower") as SignalSetCommand;
            // DefaultFromFactory("PlotsPower") must yield a SignalSetCommand. Its axes are linked
            // by name to signals on the sequence: the two derived outputs and the raw time signal.
            SafeLinkTo(cmd, "X", result, "Power");
            SafeLinkTo(cmd, "Y", result, "Energy");
            SafeLinkTo(cmd, "Z", result, signalTime);
            // The plot is added to Commands after the filter and both parsers whose outputs it
            // names.
            result.Commands.Add(cmd);
            return result;
        }


        /// <summary>
        /// Configures a plot of H_Modulus against Frequency on logarithmic X and Y axes, with
        /// H_Phase carried as Z. Points, line and Y axis all use one colour string.
        /// </summary>
        private static ICommand BodeModulus(string viewdata)
        {
            // DefaultFromViewData must return a SignalSetCommand here; otherwise the as-cast gives
            // null and the next assignment throws NullReferenceException.
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;

            result.GeneralSettingsTable = new GeneralSettingsTable();
            result.GeneralSettingsTable = new GeneralSettingsTable();

            /// Устанавливаем значения для DataSet

            // Styles
            result.GeneralSettingsTable.Add("Dataset.PointStyle", 3);
            // The point and line entries share one colour string, and the YAxis.Color entry below
            // uses it too, so the axis matches its dataset.
            result.GeneralSettingsTable.Add("Dataset.PointColor", "#FFFF0000");
            result.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            result.GeneralSettingsTable.Add("Dataset.LineStyle", (int)System.Drawing.Drawing2D.DashStyle.Solid);
            result.GeneralSettingsTable.Add("Dataset.LineColor", "#FFFF0000");
            result.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);

            // Scales
            SetLogarithmicAxes(result.GeneralSettingsTable, true);
            // SetLogarithmicAxes has already assigned fresh 2D and 3D tables. Keyed entries such
            // as this one go through Add and are not replaced by those tables.
            result.GeneralSettingsTable.Add("YAxis.Color", "#FFFF0000");

            // Задаем отображении График Bode для | Z + | (Модуля)
            result.CommandParameters13["X"].AutoLinkNeeded = true;
            // Each axis parameter is flagged with AutoLinkNeeded and given the signal name it
            // should link to: Frequency on X, H_Modulus on Y, H_Phase on Z.
            result.CommandParameters13["X"].AutoLink.Add("Frequency");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("H_Modulus");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("H_Phase");

            return result;
        }

        /// <summary>
        /// Gives the 2D and 3D plot settings a logarithmic X axis, and a logarithmic Y axis where
        /// asked.
        /// </summary>
        private static void SetLogarithmicAxes(GeneralSettingsTable settings, bool logarithmicY)
        {
            // New tables are built and assigned whole. Any 2D or 3D plot tables already on the
            // settings are replaced, and every axis not set here keeps the new tables' defaults.
            var plot2D = new NPlotSettingsTable2D();
            var plot3D = new NPlotSettingsTable3D();
            // The chained assignment gives the 2D and 3D tables the same X axis type.
            plot2D.Axis_X.AxisType = plot3D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
            // BodeModulus passes true and BodePhase passes false, so only the modulus plot gets a
            // logarithmic Y axis.
            if (logarithmicY)
                plot2D.Axis_Y.AxisType = plot3D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
            settings.NPlotSettingsTable2D = plot2D;
            settings.NPlotSettingsTable3D = plot3D;
        }

        /// <summary>
        /// Counterpart of BodeModulus with Y and Z swapped: H_Phase on Y against logarithmic
        /// frequency and H_Modulus as Z. It uses its own colour string, a linear-default Y axis,
        /// and the non-default Y axis for the dataset.
        /// </summary>
        private static ICommand BodePhase(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;

            result.GeneralSettingsTable = new GeneralSettingsTable();

            /// Устанавливаем значения для DataSet

            // Styles
            result.GeneralSettingsTable.Add("Dataset.PointStyle", (int)PointStyle.Circle);
            result.GeneralSettingsTable.Add("Dataset.PointColor", "#FF0070C0");
            result.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            result.GeneralSettingsTable.Add("Dataset.LineStyle", (int)System.Drawing.Drawing2D.DashStyle.Solid);
            result.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            result.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            // The second Y axis takes the phase, so it can share a chart with the modulus plot
            // that uses the default axis.
            result.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D { UseDefaultYAxis = false };

            // Scales
            SetLogarithmicAxes(result.GeneralSettingsTable, false);
            // SetLogarithmicAxes replaces only NPlotSettingsTable2D and NPlotSettingsTable3D, so
            // the dataset table set above with UseDefaultYAxis false is kept.
            result.GeneralSettingsTable.Add("YAxis.Color", "#FF0070C0");

            // X is Frequency, Y is H_Phase and Z is H_Modulus, the reverse Y/Z pairing of
            // BodeModulus.
            result.CommandParameters13["X"].AutoLinkNeeded = true;
            result.CommandParameters13["X"].AutoLink.Add("Frequency");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("H_Phase");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("H_Modulus");

            return result;

        }

        /// <summary>
        /// Impedance Nyquist plot: H_Real on X, H_Imaginary on Y and Frequency as Z, styled with
        /// the same colour string as BodePhase.
        /// </summary>
        private static ICommand Nyquist(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;

            result.GeneralSettingsTable = new GeneralSettingsTable();

            /// Устанавливаем значения для DataSet

            // Styles
            result.GeneralSettingsTable.Add("Dataset.PointStyle", (int)PointStyle.Circle);
            result.GeneralSettingsTable.Add("Dataset.PointColor", "#FF0070C0");
            result.GeneralSettingsTable.Add("Dataset.PointSize", 8.0);
            result.GeneralSettingsTable.Add("Dataset.LineStyle", (int)System.Drawing.Drawing2D.DashStyle.Solid);
            result.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            result.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            // Axis coupling is set here as a keyed entry. NyquistAdmittance and PlotsEpsilon
            // instead set AxesCoupled on an NPlotSettingsTable2D.
            result.GeneralSettingsTable.Add("Axes.Coupled", true);

            // Задаем отображении Nyquist (График Г'' - Г')

            result.CommandParameters13["X"].AutoLinkNeeded = true;
            // H_Real and H_Imaginary are the same names that PlotsAllFraData selects from its FRA
            // provider.
            result.CommandParameters13["X"].AutoLink.Add("H_Real");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("H_Imaginary");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("Frequency");

            return result;
        }

        /// <summary>
        /// Admittance Nyquist plot. Its auto-link names Y' and -Y'' are exactly the destination
        /// names of the admittance parsers in PlotsAllFraData.
        /// </summary>
        private static ICommand NyquistAdmittance(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;

            result.GeneralSettingsTable = new GeneralSettingsTable();

            // Only axis coupling is changed on the 2D table, and only the Z axis type on the 3D
            // table. Every other setting keeps the new tables' defaults.
            NPlotSettingsTable2D settingsTable2D = new NPlotSettingsTable2D();
            settingsTable2D.AxesCoupled = AxesCoupling.IsoMetric;
            result.GeneralSettingsTable.NPlotSettingsTable2D = settingsTable2D;

            NPlotSettingsTable3D settingsTable3D = new NPlotSettingsTable3D();
            // Z carries Frequency here and is set to a linear type.
            settingsTable3D.Axis_Z.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable3D = settingsTable3D;

            // Задаем отображении Nyquist (График Г'' - Г')

            result.CommandParameters13["X"].AutoLinkNeeded = true;
            result.CommandParameters13["X"].AutoLink.Add("Y'");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("-Y''");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("Frequency");

            return result;
        }

        /// <summary>
        /// Uses the same table settings as NyquistAdmittance. Each of the X and Y parameters lists
        /// two names in its AutoLink collection, while Z lists Frequency.
        /// </summary>
        private static ICommand PlotsEpsilon(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;

            result.GeneralSettingsTable = new GeneralSettingsTable();

            // Settings
            NPlotSettingsTable2D settingsTable2D = new NPlotSettingsTable2D();
            settingsTable2D.AxesCoupled = AxesCoupling.IsoMetric;
            result.GeneralSettingsTable.NPlotSettingsTable2D = settingsTable2D;

            NPlotSettingsTable3D settingsTable3D = new NPlotSettingsTable3D();
            settingsTable3D.Axis_Z.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable3D = settingsTable3D;

            // Задаем отображении Nyquist (График Г'' - Г')

            result.CommandParameters13["X"].AutoLinkNeeded = true;
            // The destinations in PlotsAllFraData are built from Symbols.EpsilonSmall, so which
            // listed name they equal depends on that symbol's value.
            result.CommandParameters13["X"].AutoLink.Add("Ye'");
            result.CommandParameters13["X"].AutoLink.Add("Yε'");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("-Ye''");
            result.CommandParameters13["Y"].AutoLink.Add("Yε''");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("Frequency");

            return result;
        }

        /// <summary>
        /// Builds the full frequency-response sequence. It selects frequency and impedance
        /// components from the "FRA" provider, then derives admittance, angular frequency, a
        /// constant ε, two ε-based admittance components and Cs. Finally it adds two plots linked
        /// to those derived names.
        /// </summary>
        private static ICommand PlotsAllFraData(string viewdata)
        {
            ExecCommandSequence result = DefaultFromViewData(viewdata) as ExecCommandSequence;

            // Filter
            SignalBuilderCommand filter = new SignalBuilderCommand();
            filter.ViewDataID = "HiddenMathParser";
            filter.SearchDepth = 2;
            // The filter is given a hidden view ID and sorting, unlike the filter in Ragone;
            // SearchDepth matches Ragone's.
            filter.SortArraysHighToLow = true;

            // Five selectors pair localized labels with signal names. Every impedance input of the
            // parsers below is linked by one of these names.
            ParameterProviderFilter parameterProviderFilter = new ParameterProviderFilter("FRA");
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.Frequency, "Frequency"));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZReal, "H_Real"));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZImaginary, "H_Imaginary"));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZModulus, "H_Modulus"));
            parameterProviderFilter.Selectors.Add(new CommandParameterSelector(Resources.DisplayZPhase, "H_Phase"));

            result.Commands.Add(filter);
            filter.Filter = parameterProviderFilter;

            // A single parser instance is reused only to list the variables of each function text
            // for SetKeys.
            ExpressionParserArray parser = new ExpressionParserArray();

            // Math

            MathParser mathComandRealAdmittance = new MathParser();
            mathComandRealAdmittance.ViewDataID = "HiddenMathParser";
            // Y' = H_Real/|H|², the real part of 1/H. For example, H = 3 − 4j has modulus 5, so Y'
            // = 3/25 = 0.12 Mho.
            mathComandRealAdmittance.Function = "H_Real/(H_Modulus*H_Modulus)";
            mathComandRealAdmittance.SetKeys(parser.Variables(mathComandRealAdmittance.Function));
            mathComandRealAdmittance.DestinationName = "Y'";
            mathComandRealAdmittance.DestinationUnit = "Mho";

            mathComandRealAdmittance.AddOrRenameDestination(mathComandRealAdmittance.DestinationName, mathComandRealAdmittance.DestinationUnit);
            result.Commands.Add(mathComandRealAdmittance);

            MathParser mathComandImaginaryAdmittance = new MathParser();
            mathComandImaginaryAdmittance.ViewDataID = "HiddenMathParser";
            // This uses the same denominator with the imaginary part. For H = 3 − 4j it gives
            // −4/25 = −0.16, the negated imaginary part of 1/H = 0.12 + 0.16j, which matches the
            // destination name -Y''.
            mathComandImaginaryAdmittance.Function = "H_Imaginary/(H_Modulus*H_Modulus)";
            mathComandImaginaryAdmittance.SetKeys(parser.Variables(mathComandImaginaryAdmittance.Function));
            mathComandImaginaryAdmittance.DestinationName = "-Y''";
            mathComandImaginaryAdmittance.DestinationUnit = "Mho";

            mathComandImaginaryAdmittance.AddOrRenameDestination(mathComandImaginaryAdmittance.DestinationName, mathComandImaginaryAdmittance.DestinationUnit);
            result.Commands.Add(mathComandImaginaryAdmittance);

            MathParser mathComandOmega = new MathParser();
            mathComandOmega.ViewDataID = "HiddenMathParser";
            // Angular frequency ω = 2π·f. For example, 50 Hz gives about 314.16 rad/s.
            mathComandOmega.Function = "2*PI*Frequency";
            mathComandOmega.SetKeys(parser.Variables(mathComandOmega.Function));
            mathComandOmega.DestinationName = Symbols.OmegaSmall;
            mathComandOmega.DestinationUnit = "rad/s";

            mathComandOmega.AddOrRenameDestination(mathComandOmega.DestinationName, mathComandOmega.DestinationUnit);
            result.Commands.Add(mathComandOmega);

            MathParser mathComandEpsilon = new MathParser();
            // The function is the constant 1 with an empty unit, and no link feeds it. Unlike the
            // other parsers, its ViewDataID is PlotsFraGeoCap.
            mathComandEpsilon.ViewDataID = "PlotsFraGeoCap";
            mathComandEpsilon.Function = "1";
            mathComandEpsilon.SetKeys(parser.Variables(mathComandEpsilon.Function));
            mathComandEpsilon.DestinationName = Symbols.EpsilonSmall;
            mathComandEpsilon.DestinationUnit = "";

            mathComandEpsilon.AddOrRenameDestination(mathComandEpsilon.DestinationName, mathComandEpsilon.DestinationUnit);
            result.Commands.Add(mathComandEpsilon);

            // The ε-based destination names are kept in locals so that the parser destinations and
            // the PlotsEpsilon links below use identical strings.
            string DestinationNameMathY1 = "Y" + Symbols.EpsilonSmall + "'";
            MathParser mathComandY1 = new MathParser();
            mathComandY1.ViewDataID = "HiddenMathParser";
            // Y1 and Y2 take the same four semicolon-separated arguments: Ys, Yd, 0 and
            // Omega*Epsilon. They differ only in the complexdiv function called and the leading
            // minus on Y2.
            mathComandY1.Function = "complexdiv_real(Ys;Yd;0;Omega*Epsilon)";
            mathComandY1.SetKeys(parser.Variables(mathComandY1.Function));
            mathComandY1.DestinationName = DestinationNameMathY1;
            mathComandY1.DestinationUnit = "Mho";

            mathComandY1.AddOrRenameDestination(mathComandY1.DestinationName, mathComandY1.DestinationUnit);
            result.Commands.Add(mathComandY1);

            string DestinationNameMathY2 = "Y" + Symbols.EpsilonSmall + "''";
            MathParser mathComandY2 = new MathParser();
            mathComandY2.ViewDataID = "HiddenMathParser";
            mathComandY2.Function = "-complexdiv_imag(Ys;Yd;0;Omega*Epsilon)";
            mathComandY2.SetKeys(parser.Variables(mathComandY2.Function));
            mathComandY2.DestinationName = DestinationNameMathY2;
            mathComandY2.DestinationUnit = "Mho";

            mathComandY2.AddOrRenameDestination(mathComandY2.DestinationName, mathComandY2.DestinationUnit);
            result.Commands.Add(mathComandY2);

            MathParser mathComandCs = new MathParser();
            mathComandCs.ViewDataID = "HiddenMathParser";
            // Cs = 1/(ω·H_Imaginary). At 314.16 rad/s with H_Imaginary = −1000, this gives about
            // −3.18e-6 F. An H_Imaginary of zero makes the denominator zero.
            mathComandCs.Function = "1/(Omega*H_Imaginary)";
            mathComandCs.SetKeys(parser.Variables(mathComandCs.Function));
            mathComandCs.DestinationName = "" + "Cs";
            mathComandCs.DestinationUnit = "F";

            mathComandCs.AddOrRenameDestination(mathComandCs.DestinationName, mathComandCs.DestinationUnit);
            result.Commands.Add(mathComandCs);

            // Generating connections

            SafeLinkTo(result, "H_Real", mathComandRealAdmittance, "H_Real");
            // H_Modulus feeds both admittance parsers. The real-part links pass the sequence
            // first, while the modulus link for the imaginary parser passes the parser first.
            SafeLinkTo(result, "H_Imaginary", mathComandImaginaryAdmittance, "H_Imaginary");
            SafeLinkTo(result, "H_Modulus", mathComandRealAdmittance, "H_Modulus");
            SafeLinkTo(mathComandImaginaryAdmittance, "H_Modulus", result, "H_Modulus");

            SafeLinkTo(result, "Frequency", mathComandOmega, "Frequency");

            // Y1 and Y2 read the admittance, ω and ε outputs by their destination names, so those
            // four parsers must already be in the sequence under exactly these names.
            SafeLinkTo(result, "Y'", mathComandY1, "Ys");
            SafeLinkTo(result, "-Y''", mathComandY1, "Yd");
            SafeLinkTo(result, Symbols.OmegaSmall, mathComandY1, "Omega");
            SafeLinkTo(result, Symbols.EpsilonSmall, mathComandY1, "Epsilon");

            SafeLinkTo(result, "Y'", mathComandY2, "Ys");
            SafeLinkTo(result, "-Y''", mathComandY2, "Yd");
            SafeLinkTo(result, Symbols.OmegaSmall, mathComandY2, "Omega");
            SafeLinkTo(result, Symbols.EpsilonSmall, mathComandY2, "Epsilon");

            // Cs reads ω through its destination symbol and H_Imaginary straight from the filter's
            // selection.
            SafeLinkTo(mathComandCs, "Omega", result, Symbols.OmegaSmall);
            SafeLinkTo(mathComandCs, "H_Imaginary", result, "H_Imaginary");


            // Parameter provider for plot
            filter.Filter = parameterProviderFilter;

            // Plot

            SignalSetCommand cmd1 = DefaultFromFactory("PlotsNyquistAdmittance") as SignalSetCommand;
            // DefaultFromFactory("PlotsNyquistAdmittance") must yield a SignalSetCommand. Its X
            // and Y take the admittance destinations, and Z takes the selected Frequency.
            SafeLinkTo(cmd1, "X", result, "Y'");
            SafeLinkTo(cmd1, "Y", result, "-Y''");
            SafeLinkTo(cmd1, "Z", result, "Frequency");
            result.Commands.Add(cmd1);

            SignalSetCommand cmd2 = DefaultFromFactory("PlotsEpsilon") as SignalSetCommand;
            // The PlotsEpsilon command links to the same locals used as parser destinations, so
            // renaming either destination in one place carries over to both.
            SafeLinkTo(cmd2, "X", result, DestinationNameMathY1);
            SafeLinkTo(cmd2, "Y", result, DestinationNameMathY2);
            SafeLinkTo(cmd2, "Z", result, "Frequency");
            result.Commands.Add(cmd2);

            return result;
        }

        /// <summary>
        /// Plots H_RealError against Frequency on a linear X axis in both the 2D and 3D tables,
        /// with H_ImaginaryError as Z.
        /// </summary>
        private static ICommand ResidualReal(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;
            result.GeneralSettingsTable = new GeneralSettingsTable();

            NPlotSettingsTable2D settingsTable2D = new NPlotSettingsTable2D();
            // X is set to linear explicitly, unlike the logarithmic frequency axis of the Bode
            // builders.
            settingsTable2D.Axis_X.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable2D = settingsTable2D;

            NPlotSettingsTable3D settingsTable3D = new NPlotSettingsTable3D();
            settingsTable3D.Axis_X.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable3D = settingsTable3D;

            result.CommandParameters13["X"].AutoLinkNeeded = true;
            result.CommandParameters13["X"].AutoLink.Add("Frequency");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("H_RealError");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("H_ImaginaryError");
            return result;
        }

        /// <summary>
        /// Counterpart of ResidualReal with Y and Z swapped. It also moves the dataset off the
        /// default Y axis, as BodePhase does, and draws square points in both 2D and 3D.
        /// </summary>
        private static ICommand ResidualImaginary(string viewdata)
        {
            SignalSetCommand result = DefaultFromViewData(viewdata) as SignalSetCommand;
            result.GeneralSettingsTable = new GeneralSettingsTable();

            NPlotSettingsTable2D settingsTable2D = new NPlotSettingsTable2D();
            settingsTable2D.Axis_X.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable2D = settingsTable2D;

            NPlotSettingsTable3D settingsTable3D = new NPlotSettingsTable3D();
            settingsTable3D.Axis_X.AxisType = AxisType.Linear;
            result.GeneralSettingsTable.NPlotSettingsTable3D = settingsTable3D;

            NPlotDatasetSettingsTable2D datasetSettingsTable2D = new NPlotDatasetSettingsTable2D();
            // With UseDefaultYAxis false, the imaginary residual goes on the non-default Y axis,
            // while the real residual plot keeps its dataset settings at their defaults.
            datasetSettingsTable2D.UseDefaultYAxis = false;
            datasetSettingsTable2D.PointStyle = PointStyle.Square;
            result.GeneralSettingsTable.NPlotDatasetSettingsTable2D = datasetSettingsTable2D;
            NPlotDatasetSettingsTable3D datasetSettingsTable3D = new NPlotDatasetSettingsTable3D();
            datasetSettingsTable3D.PointStyle = PointStyle.Square;
            result.GeneralSettingsTable.NPlotDatasetSettingsTable3D = datasetSettingsTable3D;

            result.CommandParameters13["X"].AutoLinkNeeded = true;
            result.CommandParameters13["X"].AutoLink.Add("Frequency");
            result.CommandParameters13["Y"].AutoLinkNeeded = true;
            result.CommandParameters13["Y"].AutoLink.Add("H_ImaginaryError");
            result.CommandParameters13["Z"].AutoLinkNeeded = true;
            result.CommandParameters13["Z"].AutoLink.Add("H_RealError");
            return result;
        }

    }
}

/*
 * Builds preconfigured default commands for frequency-response plots, raw-signal plots, signal
 * readers, exporters and small array parsers, one static factory method per command type, each
 * taking a view-data ID. Every method starts from DefaultFromViewData, casts the result to the
 * command type it expects, and then presets plot settings or AutoLink candidate names for
 * parameters such as X, Y and Z. PotentialScanData is the one larger assembly: it puts a signal
 * builder, four math parsers and a frequency windower holding two plots into one sequence, then
 * joins them with SafeLinkTo by signal name. Those link names must match the parsers' destination
 * names character for character, including the ω symbol.
 */
namespace LanvaVan.Shared.ProcedureEditor
{
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics;
using LanvaVan.Renteria;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Utils.Sequencer;
using System.Drawing;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.Windower;
using LanvaVan.Maths;
using LanvaVan.Renteria.Commands;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.ViewData;
using LanvaVan.Graphics.Settings;

public static partial class DefaultCommandFactory
{
	/// <summary>
	/// Assembles a Mott-Schottky style pipeline. FRA values are gathered first, then ω, Rs, (ωZ'')²
	/// and 1/Cp² are derived. A windower keyed on frequency then feeds those values to the Cs and
	/// Cp plots.
	/// </summary>
	static ICommand PotentialScanData(string viewdata)
	{
		ICommand c = DefaultFromViewData(viewdata);

		#region Signalbuilder

		// If the default command is not an ExecCommandSequence, the as-cast gives null and the
		// first sequence.Commands.Add call throws.
		ExecCommandSequence sequence = c as ExecCommandSequence;

		// The builder shares the hidden "HiddenMathParser" view-data ID with the parsers below,
		// and it searches to depth 2.
		SignalBuilderCommand builder = new SignalBuilderCommand();
		builder.ViewDataID = "HiddenMathParser";
		builder.SearchDepth = 2;
		builder.SortArraysHighToLow = false;

		// Each selector pairs a localized display name with the signal name that later formulas
		// and links use, for example "H_Real" or "ChannelXDC".
		ParameterProviderFilter filter = new ParameterProviderFilter("FRA");

		filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.Frequency, "Frequency"));
		filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZReal, "H_Real"));
		filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZImaginary, "H_Imaginary"));
		filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZModulus, "H_Modulus"));
		filter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZPhase, "H_Phase"));
		filter.Selectors.Add(new CommandParameterSelector(string.Format("{0} (DC)", Properties.Resources.Potential), "ChannelXDC"));
		filter.Selectors.Add(new CommandParameterSelector(string.Format("{0} (DC)", Properties.Resources.Current), "ChannelYDC"));

		// The builder goes into the sequence before the parsers. The filter is assigned
		// afterwards, which works because the same builder object is already in the list.
		sequence.Commands.Add(builder);
		builder.Filter = filter;

		#endregion
		#region Mathparser

		// This instance only reads variable names out of each formula string, and those names
		// become the parser's keys through SetKeys.
		ExpressionParserArray mp = new ExpressionParserArray();

		// Computes angular frequency from Frequency. For example, 1000 Hz gives 2·π·1000 ≈ 6283.19
		// rad/s, stored under the ω symbol.
		MathParser mpp = new MathParser();
		mpp.ViewDataID = "HiddenMathParser";
		mpp.Function = "2*PI*Frequency";
		mpp.SetKeys(mp.Variables(mpp.Function));
		mpp.DestinationName = Symbols.OmegaSmall;
		mpp.DestinationUnit = "rad/s";
		mpp.AddOrRenameDestination(mpp.DestinationName, mpp.DestinationUnit);
		sequence.Commands.Add(mpp);

		// Supplies a constant series resistance of 100 Ω named "Rs". This is the value mpp4
		// subtracts from H_Real.
		MathParser mpp2 = new MathParser();
		mpp2.ViewDataID = "PlotsFraRs";
		mpp2.Function = "100";
		mpp2.SetKeys(mp.Variables(mpp2.Function));
		mpp2.DestinationName = "Rs";
		mpp2.DestinationUnit = Symbols.Ohm;
		mpp2.AddOrRenameDestination(mpp2.DestinationName, mpp2.DestinationUnit);
		sequence.Commands.Add(mpp2);


		// This exact string is rebuilt in MottCs, so that plot's Y AutoLink finds this output.
		// Changing one copy without the other breaks the link.
		string destImag = "(-" + Symbols.OmegaSmall + "Z'')^2";
		MathParser mpp3 = new MathParser();
		mpp3.ViewDataID = "HiddenMathParser";
		// The formula refers to "Omega" rather than the ω symbol, and a SafeLinkTo call below
		// joins the two names. For example, ω = 6283.19 and H_Imaginary = −100 give (−628319)² ≈
		// 3.95e11.
		mpp3.Function = "(Omega*H_Imaginary)^2";
		mpp3.SetKeys(mp.Variables(mpp3.Function));
		mpp3.DestinationName = destImag;
		mpp3.DestinationUnit = "(1/F)^2";
		mpp3.AddOrRenameDestination(mpp3.DestinationName, mpp3.DestinationUnit);
		sequence.Commands.Add(mpp3);

		// This is the same name MottCp puts into its Y AutoLink list.
		string destRes = "(1/Cp^2)";
		MathParser mpp4 = new MathParser();
		mpp4.ViewDataID = "HiddenMathParser";
		// Squares ω·((Z'' ² + (Z' − Rs)²) / Z''). For example, Z' = 150, Rs = 100, Z'' = −100 and
		// ω = 6283.19 give 12500·6283.19/(−100) ≈ −7.854e5, which squares to ≈ 6.17e11. An
		// H_Imaginary of zero makes the divisor zero.
		mpp4.Function = "(((H_Imaginary^2+(H_Real-Rs)^2)*Omega)/H_Imaginary)^2";
		mpp4.SetKeys(mp.Variables(mpp4.Function));
		mpp4.DestinationName = destRes;
		mpp4.DestinationUnit = "(1/F)^2";
		mpp4.AddOrRenameDestination(mpp4.DestinationName, mpp4.DestinationUnit);
		sequence.Commands.Add(mpp4);


		#endregion


		// Distinct combined with the Frequency source (linked below) gives the windower one window
		// per frequency value. Its child plots each receive the data for the selected frequency.
		SignalWindowerCommand windower = new SignalWindowerCommand();
		windower.Distinct = true;
		windower.WindowType = SignalWindowerCommand.WindowCalculateType.Normal;
		windower.Text = "Select frequency";

		// Both plots come from the factory's own MottCs and MottCp entries, so they already carry
		// the AutoLink lists set there. The explicit links below add to those lists.
		SignalSetCommand plot4 = DefaultFromFactory("PlotsMottCs") as SignalSetCommand;
		SignalSetCommand plot5 = DefaultFromFactory("PlotsMottCp") as SignalSetCommand;

		// The two plots get different RealtimePlot numbers, 3 and 4.
		plot4.IsRealtimePlot = true;
		plot4.RealtimePlot = 3;
		plot5.IsRealtimePlot = true;
		plot5.RealtimePlot = 4;

		windower.Commands.Add(plot4);
		windower.Commands.Add(plot5);

		sequence.Commands.Add(windower);

		// The formulas name their inputs H_Imaginary, Omega, H_Real, Rs and Frequency. These links
		// tie each formula's keys to the sequence signals with those names, and Omega is tied to
		// the ω symbol.
		SafeLinkTo(sequence, "H_Imaginary", mpp3, "H_Imaginary");
		SafeLinkTo(sequence, Symbols.OmegaSmall, mpp3, "Omega");
		SafeLinkTo(mpp4, "H_Imaginary", sequence, "H_Imaginary");
		SafeLinkTo(mpp4, "Omega", sequence, Symbols.OmegaSmall);
		SafeLinkTo(sequence, "H_Real", mpp4, "H_Real");
		SafeLinkTo(sequence, "Rs", mpp4, "Rs");
		SafeLinkTo(sequence, "Frequency", mpp, "Frequency");
		// The windower splits on Frequency, and X, Y and Z for each plot are read from the
		// windower's output by signal name.
		SafeLinkTo(windower, "Source", sequence, "Frequency");
		SafeLinkTo(plot4, "X", windower, "ChannelXDC");
		SafeLinkTo(plot4, "Y", windower, destImag);
		SafeLinkTo(plot4, "Z", windower, "Frequency");

		SafeLinkTo(plot5, "X", windower, "ChannelXDC");
		SafeLinkTo(plot5, "Y", windower, destRes);
		SafeLinkTo(plot5, "Z", windower, "Frequency");

		return sequence;
	}

	/// <summary>
	/// Presets a Mott-Schottky Cs plot with DC potential on X, the (ωZ'')² output on Y and
	/// frequency on Z.
	/// </summary>
	static ICommand MottCs(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		// X lists two candidate names, so either a DC offset channel or the FRA DC potential can
		// satisfy the link.
		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("DcOffsetChannel1");
		b.CommandParameters13["X"].AutoLink.Add("ChannelXDC");

		string destImag = "(-" + Symbols.OmegaSmall + "Z'')^2";
		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add(destImag);

		b.CommandParameters13["Z"].AutoLinkNeeded = true;
		b.CommandParameters13["Z"].AutoLink.Add("Frequency");

		return b;
	}

	/// <summary>
	/// Same as MottCs except that Y points to the 1/Cp² output of PotentialScanData.
	/// </summary>
	static ICommand MottCp(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("DcOffsetChannel1");
		b.CommandParameters13["X"].AutoLink.Add("ChannelXDC");

		string destRes = "(1/Cp^2)";
		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add(destRes);

		b.CommandParameters13["Z"].AutoLinkNeeded = true;
		b.CommandParameters13["Z"].AutoLink.Add("Frequency");

		return b;
	}

	/// <summary>
	/// Sets up a raw potential-versus-time plot. It is drawn as a line on the default Y axis in a
	/// fixed hex colour for both the 2D and 3D settings.
	/// </summary>
	static ICommand Eacvst(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		// A fresh GeneralSettingsTable replaces whatever the view-data default carried, so only
		// the settings set here differ from a new table.
		b.GeneralSettingsTable = new GeneralSettingsTable();

		NPlotDatasetSettingsTable2D d2 = new NPlotDatasetSettingsTable2D();
		d2.UseDefaultYAxis = true;
		d2.LineColor = ColorTranslator.FromHtml("#0070C0");
		d2.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable2D = d2;


		NPlotDatasetSettingsTable3D d3 = new NPlotDatasetSettingsTable3D();
		d3.LineColor = ColorTranslator.FromHtml("#0070C0");
		d3.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("RawTime");//no link to index or dimensionless parameters!

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("RawChannelX");

		// Z is left unlinked because this is a plain two-dimensional signal.
		b.CommandParameters13["Z"].AutoLinkNeeded = false;

		return b;
	}
	/// <summary>
	/// Mirrors Eacvst for the current channel. It uses red, and UseDefaultYAxis is false, so the
	/// trace goes on an axis other than the default Y axis.
	/// </summary>
	static ICommand Iacvst(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.GeneralSettingsTable = new GeneralSettingsTable();

		var d2 = new NPlotDatasetSettingsTable2D();
		d2.UseDefaultYAxis = false;
		d2.LineColor = Color.Red;
		d2.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable2D = d2;


		NPlotDatasetSettingsTable3D d3 = new NPlotDatasetSettingsTable3D();
		d3.LineColor = Color.Red;
		d3.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("RawTime");//no link to index or dimensionless parameters!

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("RawChannelY");

		b.CommandParameters13["Z"].AutoLinkNeeded = false;

		return b;
	}

	/// <summary>
	/// Same layout as Eacvst, but Y links to the X-channel ADC resolution signal instead of the raw
	/// potential.
	/// </summary>
	static ICommand Eresvst(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.GeneralSettingsTable = new GeneralSettingsTable();

		NPlotDatasetSettingsTable2D d2 = new NPlotDatasetSettingsTable2D();
		d2.UseDefaultYAxis = true;
		d2.LineColor = ColorTranslator.FromHtml("#0070C0");
		d2.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable2D = d2;


		NPlotDatasetSettingsTable3D d3 = new NPlotDatasetSettingsTable3D();
		d3.LineColor = ColorTranslator.FromHtml("#0070C0");
		d3.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("RawTime");//no link to index or dimensionless parameters!

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("RawADCResolutionX");

		b.CommandParameters13["Z"].AutoLinkNeeded = false;

		return b;
	}
	/// <summary>
	/// Same layout as Iacvst, but Y links to the Y-channel ADC resolution signal.
	/// </summary>
	static ICommand Iresvst(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.GeneralSettingsTable = new GeneralSettingsTable();

		NPlotDatasetSettingsTable2D d2 = new NPlotDatasetSettingsTable2D();
		d2.UseDefaultYAxis = false;
		d2.LineColor = Color.Red;
		d2.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable2D = d2;


		NPlotDatasetSettingsTable3D d3 = new NPlotDatasetSettingsTable3D();
		d3.LineColor = Color.Red;
		d3.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("RawTime");//no link to index or dimensionless parameters!

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("RawADCResolutionY");

		b.CommandParameters13["Z"].AutoLinkNeeded = false;

		return b;
	}

	/// <summary>
	/// Plots the raw X channel against the raw Y channel as a line, with no time axis. Colours and
	/// axis choice keep the table defaults.
	/// </summary>
	static ICommand Lissajous(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.GeneralSettingsTable = new GeneralSettingsTable();

		NPlotDatasetSettingsTable2D d2 = new NPlotDatasetSettingsTable2D();
		d2.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable2D = d2;


		NPlotDatasetSettingsTable3D d3 = new NPlotDatasetSettingsTable3D();
		d3.PlotStyle = LanvaVan.Graphics.PlotStyle.LinePlot;

		b.GeneralSettingsTable.NPlotDatasetSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("RawChannelX");//no link to index or dimensionless parameters!

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("RawChannelY");

		b.CommandParameters13["Z"].AutoLinkNeeded = false;

		return b;
	}

	/// <summary>
	/// Both 2D and 3D settings use a LogarithmicAbsolute X axis for frequency. Y shows
	/// CurrentRangeError, and Z takes Index to separate the series.
	/// </summary>
	static ICommand Accuracy(string viewdata)
	{
		SignalSetCommand b = DefaultFromViewData(viewdata) as SignalSetCommand;

		b.GeneralSettingsTable = new GeneralSettingsTable();

		NPlotSettingsTable2D d2 = new NPlotSettingsTable2D();

		d2.Axis_X.AxisType = AxisType.LogarithmicAbsolute;

		b.GeneralSettingsTable.NPlotSettingsTable2D = d2;


		NPlotSettingsTable3D d3 = new NPlotSettingsTable3D();

		d3.Axis_X.AxisType = AxisType.LogarithmicAbsolute;

		b.GeneralSettingsTable.NPlotSettingsTable3D = d3;

		b.CommandParameters13["X"].AutoLinkNeeded = true;
		b.CommandParameters13["X"].AutoLink.Add("Frequency");

		b.CommandParameters13["Y"].AutoLinkNeeded = true;
		b.CommandParameters13["Y"].AutoLink.Add("CurrentRangeError");

		b.CommandParameters13["Z"].AutoLinkNeeded = true;
		b.CommandParameters13["Z"].AutoLink.Add("Index");

		return b;
	}

	/// <summary>
	/// The windower takes ScanNumber as its source with Distinct set, so each scan number becomes
	/// one window. The factory's PlotsIvsE plot inside it draws potential against calculated
	/// current.
	/// </summary>
	static ICommand ScanSelector(string viewdata)
	{
		SignalWindowerCommand b = DefaultFromViewData(viewdata) as SignalWindowerCommand;
		b.Distinct = true;
		b.WindowType = SignalWindowerCommand.WindowCalculateType.Normal;
		b.CommandParameters13["Source"].AutoLinkNeeded = true;
		b.CommandParameters13["Source"].AutoLink.Add("ScanNumber");

		SignalSetCommand s1 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
		// SystemSignal.Potential is turned into a string with ToString, so the link name is the
		// enum member's name.
		SafeLinkTo(s1, "X", b, SystemSignal.Potential.ToString());
		SafeLinkTo(s1, "Y", b, "EI_0.CalcCurrent");
		SafeLinkTo(s1, "Z", b, "ScanNumber");
		b.Commands.Add(s1);
		return b;
	}
	/// <summary>
	/// Adds a hidden IndexerCommand and an I-vs-E plot under the reader. The plot's X and Y come
	/// from the reader's first two signal names.
	/// </summary>
	static ICommand MathSignalReader(string viewdata)
	{
		MathSignalReader reader = DefaultFromViewData(viewdata) as MathSignalReader;

		// no real use for this, only used for further MathSymbols when loading hp2 files
		IndexerCommand indexer = new IndexerCommand();
		indexer.ViewDataID = "HiddenMathParser";
		reader.Commands.Add(indexer);


		SignalSetCommand plot0 = DefaultFromFactory("PlotsIvsE") as SignalSetCommand;
		// The reader is cast to MathSignalAsciiReader to reach SignalNames. A reader that is not
		// of that type gives null here, and fewer than two names makes the indexing fail.
		SafeLinkTo(plot0, "X", reader,
			(reader as MathSignalAsciiReader).SignalNames[0]);
		SafeLinkTo(plot0, "Y", reader,
			(reader as MathSignalAsciiReader).SignalNames[1]);
		reader.Commands.Add(plot0);
		return reader;
	}

	/// <summary>
	/// Adds only the hidden IndexerCommand, with no plot.
	/// </summary>
	static ICommand MathSignalAsciiReader(string viewdata)
	{
		MathSignalAsciiReader reader = (DefaultFromViewData(viewdata) as MathSignalAsciiReader);

		// no real use for this, only used for further MathSymbols when loading hp2 files
		IndexerCommand indexer = new IndexerCommand();
		indexer.ViewDataID = "HiddenMathParser";
		reader.Commands.Add(indexer);

		return reader;
	}

	/// <summary>
	/// Returns the view-data default unchanged apart from the cast, which gives null if the type
	/// differs.
	/// </summary>
	static ICommand MathSignalAsciiWriter(string viewdata)
	{
		MathSignalAsciiWriter writer = (DefaultFromViewData(viewdata) as MathSignalAsciiWriter);
		return writer;
	}
	/// <summary>
	/// Pre-links the three inputs an impedance export reads (Frequency, H_Real and H_Imaginary) to
	/// signals of the same names.
	/// </summary>
	static ICommand ExportToZViewCommand(string viewdata)
	{
		ExportToZViewCommand cmd = DefaultFromViewData(viewdata) as ExportToZViewCommand;

		cmd.CommandParameters13["Frequency"].AutoLinkNeeded = true;
		cmd.CommandParameters13["Frequency"].AutoLink.Add("Frequency");
		cmd.CommandParameters13["H_Real"].AutoLinkNeeded = true;
		cmd.CommandParameters13["H_Real"].AutoLink.Add("H_Real");
		cmd.CommandParameters13["H_Imaginary"].AutoLinkNeeded = true;
		cmd.CommandParameters13["H_Imaginary"].AutoLink.Add("H_Imaginary");

		return cmd;
	}

	/// <summary>
	/// The only change to the view-data default is the cast.
	/// </summary>
	static ICommand ExportToExcelCommand(string viewdata)
	{
		return (DefaultFromViewData(viewdata) as ExportToExcelCommand);
	}

	static ICommand ExportToRelaxIS(string viewdata)
	{
		return (DefaultFromViewData(viewdata) as ExportToRelaxIS);
	}

	/// <summary>
	/// Adds a derivative plot as a child command and routes the two derivative result signals to
	/// its X and Y.
	/// </summary>
	static ICommand Differentiation(string viewdata)
	{
		var cmd = (DefaultFromViewData(viewdata) as MathDifferentiation);

		var dest = DefaultFromFactory("PlotsDerivative") as SignalSetCommand;
		cmd.Commands.Add(dest);
		SafeLinkTo(cmd, "DerivativeResultX", dest, "X");
		SafeLinkTo(cmd, "DerivativeResultY", dest, "Y");
		return cmd;
	}

	/// <summary>
	/// Turns a MathParser into an array-length query. The only key read from "LENGTH(array)" is
	/// array, and the result has no unit.
	/// </summary>
	static ICommand GetArraySize(string viewdata)
	{
		MathParser mpp = DefaultFromViewData(viewdata) as MathParser;

		var pars = new ExpressionParserArray();
		mpp.Function = "LENGTH(array)";
		mpp.SetKeys(pars.Variables(mpp.Function));
		mpp.DestinationName = Resources.GetArray_Size;
		mpp.DestinationUnit = "";
		mpp.AddOrRenameDestination(mpp.DestinationName, mpp.DestinationUnit);
		// DestinationSingleValue marks the output as one scalar rather than an array.
		mpp.DestinationSingleValue = true;
		return mpp;
	}

	static ICommand GetArrayItem(string viewdata)
	{
		MathParser mpp = DefaultFromViewData(viewdata) as MathParser;

		var pars = new ExpressionParserArray();
		// Takes two keys, array and index, from the formula. The semicolon is this parser's
		// argument separator.
		mpp.Function = "ITEM(array;index)";
		mpp.SetKeys(pars.Variables(mpp.Function));
		mpp.DestinationName = Resources.GetArray_Item;
		mpp.DestinationUnit = "";
		mpp.AddOrRenameDestination(mpp.DestinationName, mpp.DestinationUnit);
		mpp.DestinationSingleValue = true;
		return mpp;
	}

	static ICommand GetFirstArrayItem(string viewdata)
	{
		MathParser mpp = DefaultFromViewData(viewdata) as MathParser;

		var pars = new ExpressionParserArray();
		// The literal 1 takes the place of the index variable, so the only key SetKeys receives is
		// array.
		mpp.Function = "ITEM(array;1)";
		mpp.SetKeys(pars.Variables(mpp.Function));
		mpp.DestinationName = Resources.GetArray_FirstItem;
		mpp.DestinationUnit = "";
		mpp.AddOrRenameDestination(mpp.DestinationName, mpp.DestinationUnit);
		mpp.DestinationSingleValue = true;
		return mpp;
	}
}
}

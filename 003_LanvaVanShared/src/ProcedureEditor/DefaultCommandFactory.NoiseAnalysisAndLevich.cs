#region Using Directives

using System;
using System.Drawing;
using LanvaVan.Renteria;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands;
using LanvaVan.Maths.Commands.Functions;
using LanvaVan.Maths.Parser;
using LanvaVan.Shared.Analysis.NoiseAnalysis;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using Point = System.Windows.Point;

#endregion

namespace LanvaVan.Shared.ProcedureEditor
{
	public static partial class DefaultCommandFactory
	{

		/// <summary>
		/// The three child plots are added to noise.Commands, and each plot's X and Y are linked to
		/// noise outputs before the plot is added. If the view data does not yield a
		/// NoiseAnalysisCommand, the as cast gives null and the first member access throws
		/// NullReferenceException.
		/// </summary>
		static ICommand NoiseAnalysis(string viewdata)
		{
			NoiseAnalysisCommand noise = DefaultFromViewData(viewdata) as NoiseAnalysisCommand;

			SignalSetCommand plotEepsd = DefaultFromFactory("PlotsEcnEpsd") as SignalSetCommand;
			// All three plots take X from OutputF; only the Y output differs between them.
			SafeLinkTo(plotEepsd, "X", noise, "OutputF");
			SafeLinkTo(plotEepsd, "Y", noise, "OutputE");
			noise.Commands.Add(plotEepsd);

			SignalSetCommand plotIepsd = DefaultFromFactory("PlotsEcnIpsd") as SignalSetCommand;
			SafeLinkTo(plotIepsd, "X", noise, "OutputF");
			SafeLinkTo(plotIepsd, "Y", noise, "OutputI");
			noise.Commands.Add(plotIepsd);

			SignalSetCommand plotZimp = DefaultFromFactory("PlotsEcnImp") as SignalSetCommand;
			SafeLinkTo(plotZimp, "X", noise, "OutputF");
			SafeLinkTo(plotZimp, "Y", noise, "OutputZ");
			noise.Commands.Add(plotZimp);

			// Each input gets candidate signal names to match when AutoLinkNeeded is set. InputE
			// gets five candidates, InputI four and InputT three, and only InputE includes an
			// Ecn_0 name.
			noise.CommandParameters13["InputE"].AutoLinkNeeded = true;
			noise.CommandParameters13["InputE"].AutoLink.Add("EI_0.CalcPotential");
			noise.CommandParameters13["InputE"].AutoLink.Add("Potential");
			noise.CommandParameters13["InputE"].AutoLink.Add("Ecn_0.CalcPotential");
			noise.CommandParameters13["InputE"].AutoLink.Add("Channel1");
			noise.CommandParameters13["InputE"].AutoLink.Add("Column2");

			noise.CommandParameters13["InputI"].AutoLinkNeeded = true;
			noise.CommandParameters13["InputI"].AutoLink.Add("EI_0.CalcCurrent");
			noise.CommandParameters13["InputI"].AutoLink.Add("Current");
			noise.CommandParameters13["InputI"].AutoLink.Add("Channel2");
			noise.CommandParameters13["InputI"].AutoLink.Add("Column3");

			// The column candidates line up across the three inputs: Column1 is time, Column2
			// potential and Column3 current.
			noise.CommandParameters13["InputT"].AutoLinkNeeded = true;
			noise.CommandParameters13["InputT"].AutoLink.Add("CalcTime");
			noise.CommandParameters13["InputT"].AutoLink.Add("CorrectedTime");
			noise.CommandParameters13["InputT"].AutoLink.Add("Column1");

			return noise;
		}

		/// <summary>
		/// A fresh GeneralSettingsTable replaces any table that came with the view data. Both the
		/// 2D and 3D plot tables then get logarithmic absolute X and Y axes and point-plot datasets
		/// in one colour. The command's own X and Y autolink to OutputF and OutputE, the same pair
		/// NoiseAnalysis links explicitly.
		/// </summary>
		static ICommand PlotsEcnEpsd(string viewdata)
		{
			SignalSetCommand ssc = DefaultFromViewData(viewdata) as SignalSetCommand;
			ssc.GeneralSettingsTable = new GeneralSettingsTable();

			NPlotSettingsTable2D plot2D = new NPlotSettingsTable2D();
			plot2D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot2D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable2D = plot2D;

			var plot3D = new NPlotSettingsTable3D();
			plot3D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot3D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable3D = plot3D;

			var dataset2D = new NPlotDatasetSettingsTable2D();
			dataset2D.UseDefaultYAxis = true;
			dataset2D.PlotStyle = PlotStyle.PointPlot;
			// PointColor and LineColor are parsed from the same HTML colour string, so points and
			// lines match.
			dataset2D.PointColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			dataset2D.LineColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable2D = dataset2D;

			var dataset3D = new NPlotDatasetSettingsTable3D();
			dataset3D.PlotStyle = PlotStyle.PointPlot;
			dataset3D.PointColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			dataset3D.LineColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable3D = dataset3D;

			ssc.CommandParameters13["X"].AutoLinkNeeded = true;
			ssc.CommandParameters13["X"].AutoLink.Add("OutputF");
			ssc.CommandParameters13["Y"].AutoLinkNeeded = true;
			ssc.CommandParameters13["Y"].AutoLink.Add("OutputE");

			return ssc;
		}

		/// <summary>
		/// Same layout as PlotsEcnEpsd, except that the datasets are red, UseDefaultYAxis is false
		/// and Y autolinks to OutputI.
		/// </summary>
		static ICommand PlotsEcnIpsd(string viewdata)
		{
			SignalSetCommand ssc = DefaultFromViewData(viewdata) as SignalSetCommand;

			ssc.GeneralSettingsTable = new GeneralSettingsTable();

			var plot2D = new NPlotSettingsTable2D();
			plot2D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot2D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable2D = plot2D;

			var plot3D = new NPlotSettingsTable3D();
			plot3D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot3D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable3D = plot3D;

			var dataset2D = new NPlotDatasetSettingsTable2D();
			dataset2D.UseDefaultYAxis = false;
			dataset2D.PlotStyle = PlotStyle.PointPlot;
			dataset2D.PointColor = Color.Red;
			dataset2D.LineColor = Color.Red;
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable2D = dataset2D;

			var dataset3D = new NPlotDatasetSettingsTable3D();
			dataset3D.PlotStyle = PlotStyle.PointPlot;
			dataset3D.PointColor = Color.Red;
			dataset3D.LineColor = Color.Red;
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable3D = dataset3D;

			ssc.CommandParameters13["X"].AutoLinkNeeded = true;
			ssc.CommandParameters13["X"].AutoLink.Add("OutputF");
			ssc.CommandParameters13["Y"].AutoLinkNeeded = true;
			ssc.CommandParameters13["Y"].AutoLink.Add("OutputI");

			return ssc;
		}

		/// <summary>
		/// Identical to PlotsEcnEpsd apart from Y autolinking to OutputZ. An axis or colour change
		/// made to one of the three PlotsEcn builders has to be repeated in the others to keep them
		/// alike.
		/// </summary>
		static ICommand PlotsEcnImp(string viewdata)
		{
			SignalSetCommand ssc = DefaultFromViewData(viewdata) as SignalSetCommand;
			ssc.GeneralSettingsTable = new GeneralSettingsTable();

			var plot2D = new NPlotSettingsTable2D();
			plot2D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot2D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable2D = plot2D;

			var plot3D = new NPlotSettingsTable3D();
			plot3D.Axis_X.AxisType = AxisType.LogarithmicAbsolute;
			plot3D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
			ssc.GeneralSettingsTable.NPlotSettingsTable3D = plot3D;

			var dataset2D = new NPlotDatasetSettingsTable2D();
			dataset2D.UseDefaultYAxis = true;
			dataset2D.PlotStyle = PlotStyle.PointPlot;
			dataset2D.PointColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			dataset2D.LineColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable2D = dataset2D;

			var dataset3D = new NPlotDatasetSettingsTable3D();
			dataset3D.PlotStyle = PlotStyle.PointPlot;
			dataset3D.PointColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			dataset3D.LineColor = System.Drawing.ColorTranslator.FromHtml("#0070C0");
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable3D = dataset3D;

			ssc.CommandParameters13["X"].AutoLinkNeeded = true;
			ssc.CommandParameters13["X"].AutoLink.Add("OutputF");
			ssc.CommandParameters13["Y"].AutoLinkNeeded = true;
			ssc.CommandParameters13["Y"].AutoLink.Add("OutputZ");

			return ssc;
		}

		/// <summary>
		/// Unlike the PlotsEcn builders, this sets no NPlotSettingsTable, so the axes keep whatever
		/// the new GeneralSettingsTable defaults to. The datasets set colours but no PlotStyle.
		/// </summary>
		static ICommand FreqvsE(string viewdata)
		{
			SignalSetCommand ssc = DefaultFromViewData(viewdata) as SignalSetCommand;
			ssc.GeneralSettingsTable = new GeneralSettingsTable();

			var dataset2D = new NPlotDatasetSettingsTable2D();
			dataset2D.UseDefaultYAxis = false;
			dataset2D.PointColor = Color.Red;
			dataset2D.LineColor = Color.Red;
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable2D = dataset2D;

			var dataset3D = new NPlotDatasetSettingsTable3D();
			dataset3D.PointColor = Color.Red;
			dataset3D.LineColor = Color.Red;
			ssc.GeneralSettingsTable.NPlotDatasetSettingsTable3D = dataset3D;

			// X candidates are potential signals followed by ImportResultX; Y has a single
			// candidate, the Eqcm_0 delta frequency.
			ssc.CommandParameters13["X"].AutoLinkNeeded = true;
			ssc.CommandParameters13["X"].AutoLink.Add("Calc" + SystemSignal.Potential);
			ssc.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
			ssc.CommandParameters13["X"].AutoLink.Add("Channel1");
			ssc.CommandParameters13["X"].AutoLink.Add("ImportResultX");
			ssc.CommandParameters13["Y"].AutoLinkNeeded = true;
			ssc.CommandParameters13["Y"].AutoLink.Add("Eqcm_0.CalcDeltaFrequency");

			// Z tries ScanNumber and CalcTime first, then repeats the potential names and ends
			// with ImportResultY.
			ssc.CommandParameters13["Z"].AutoLinkNeeded = true;
			ssc.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
			ssc.CommandParameters13["Z"].AutoLink.Add("CalcTime");
			ssc.CommandParameters13["Z"].AutoLink.Add("Calc" + SystemSignal.Potential);
			ssc.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
			ssc.CommandParameters13["Z"].AutoLink.Add("Channel1");
			ssc.CommandParameters13["Z"].AutoLink.Add("ImportResultY");

			return ssc;
		}

		/// <summary>
		/// Adds commands to ecs.Commands in this order: two signal builders, three math parsers,
		/// two plots, two straight-line regressions and a final parser for iₖ. The direct cast
		/// throws InvalidCastException if the view data yields a different command type.
		/// </summary>
		static ICommand CalcLevich(string viewdata)
		{
			string execCommandMultiParamForeachID = Resources.ExecCommandMultiParamForeach;
			string idCalcCurrent = "EI_0.CalcCurrent";
			string filterIDFHLinearSweep = Resources.FHLinearSweep;
			string filterIDAutolabRDE = Resources.RenteriaRDE;

			ExecCommandSequence ecs = (ExecCommandSequence)DefaultFromViewData(viewdata);
			ecs.GeneralSettingsTable = new GeneralSettingsTable();
			// Stores Version 2.0 under the key "Version" in the new settings table, which replaces
			// any table from the view data.
			ecs.GeneralSettingsTable.Add("Version", new Version(2, 0));

			SignalBuilderCommand calcOmegaRoot = (SignalBuilderCommand)DefaultFromFactory("SignalBuilderCommand");
			calcOmegaRoot.ViewDataID = "HiddenMathParser";
			calcOmegaRoot.SearchDepth = 2;
			// Matches ExecCommandMultiParamForeach commands under that resource ID. Its sub-filter
			// then takes parameter providers with the RDE ID and selects two parameters from them,
			// ω and Value.
			CommandTypeFilter cbOmegaRootFilter = new CommandTypeFilter(execCommandMultiParamForeachID, typeof(ExecCommandMultiParamForeach));
			cbOmegaRootFilter.SubFilter = new ParameterProviderFilter(filterIDAutolabRDE);
			cbOmegaRootFilter.SubFilter.Selectors.Add(new CommandParameterSelector(Symbols.OmegaSmall, Symbols.OmegaSmall));
			cbOmegaRootFilter.SubFilter.Selectors.Add(new CommandParameterSelector(Resources.RenteriaRDE_Value, "Value"));
			ecs.Commands.Add(calcOmegaRoot);
			calcOmegaRoot.Filter = cbOmegaRootFilter;

			SignalBuilderCommand idCalcCurrentBuilder = (SignalBuilderCommand)DefaultFromFactory("SignalBuilderCommand");
			idCalcCurrentBuilder.ViewDataID = "HiddenMathParser";
			idCalcCurrentBuilder.SearchDepth = 2;

			// The current builder looks for linear sweep providers and selects their
			// EI_0.CalcCurrent parameter.
			ParameterProviderFilter callCurrentProviderFilter = new ParameterProviderFilter(filterIDFHLinearSweep);
			var idCalcCurrentSelector = new IndexedCommandParameterSegmentSelector(ResourceText.GetDisplayName(idCalcCurrent), idCalcCurrent);
			// StartIndex and EndIndex are both 1, so the segment covers only index 1 of
			// EI_0.CalcCurrent.
			idCalcCurrentSelector.Segment = new IndexedCommandParameterSegment() { StartIndex = 1, EndIndex = 1 };
			callCurrentProviderFilter.Selectors.Add(idCalcCurrentSelector);
			ecs.Commands.Add(idCalcCurrentBuilder);
			idCalcCurrentBuilder.Filter = callCurrentProviderFilter;

			// One ExpressionParserArray is shared; here it is used only to extract the variable
			// names from each parser's Function for SetKeys.
			ExpressionParserArray expressionParserArray = new ExpressionParserArray();

			MathParser calcSquareRootOmega = new MathParser();
			calcSquareRootOmega.ViewDataID = "HiddenMathParser";
			// Example: for ω = 100 rad/s this gives 10 (rad/s)^½, and the reciprocal parser below
			// gives 1/10 = 0.1 (rad/s)^-½.
			calcSquareRootOmega.Function = "SQRT(" + Symbols.OmegaSmall + ")";
			calcSquareRootOmega.DestinationName = Symbols.SquareRoot + Symbols.OmegaSmall;
			calcSquareRootOmega.DestinationUnit = "(rad/s)^½";
			calcSquareRootOmega.SetKeys(expressionParserArray.Variables(calcSquareRootOmega.Function));
			calcSquareRootOmega.AddOrRenameDestination(calcSquareRootOmega.DestinationName, calcSquareRootOmega.DestinationUnit);
			ecs.Commands.Add(calcSquareRootOmega);
			// The function's variable is ω, so the sequence's ω parameter is linked to the parser
			// key of the same name.
			SafeLinkTo(ecs, Symbols.OmegaSmall, calcSquareRootOmega, Symbols.OmegaSmall);

			MathParser calcSquareRootOmegaReciprocal = new MathParser();
			calcSquareRootOmegaReciprocal.ViewDataID = "HiddenMathParser";
			// This function names its variable omega, not the ω symbol. The link below therefore
			// maps the sequence's ω onto the key "omega", and the two names must be kept in step.
			calcSquareRootOmegaReciprocal.Function = "1/SQRT(omega)";
			calcSquareRootOmegaReciprocal.DestinationName = "1/" + Symbols.SquareRoot + Symbols.OmegaSmall;
			calcSquareRootOmegaReciprocal.DestinationUnit = "(rad/s)^-½";
			calcSquareRootOmegaReciprocal.SetKeys(expressionParserArray.Variables(calcSquareRootOmegaReciprocal.Function));
			calcSquareRootOmegaReciprocal.AddOrRenameDestination(calcSquareRootOmegaReciprocal.DestinationName, calcSquareRootOmegaReciprocal.DestinationUnit);
			ecs.Commands.Add(calcSquareRootOmegaReciprocal);
			SafeLinkTo(ecs, Symbols.OmegaSmall, calcSquareRootOmegaReciprocal, "omega");

			MathParser calcCurrentReciprocal = new MathParser();
			calcCurrentReciprocal.ViewDataID = "HiddenMathParser";
			// Example: a current of 0.002 A gives 1/0.002 = 500 A⁻¹.
			calcCurrentReciprocal.Function = "1/current";
			// This destination name is the one plotKLevich links as Y further down. Both are built
			// from ResourceText.GetDisplayName(idCalcCurrent) and must stay identical.
			calcCurrentReciprocal.DestinationName = "1/" + ResourceText.GetDisplayName(idCalcCurrent);
			calcCurrentReciprocal.DestinationUnit = "A⁻¹";
			calcCurrentReciprocal.SetKeys(expressionParserArray.Variables(calcCurrentReciprocal.Function));
			calcCurrentReciprocal.AddOrRenameDestination(calcCurrentReciprocal.DestinationName, calcCurrentReciprocal.DestinationUnit);
			ecs.Commands.Add(calcCurrentReciprocal);
			SafeLinkTo(ecs, idCalcCurrent, calcCurrentReciprocal, "current");

			// Levich plot: X is the square root of ω, Y is the current and Z is ω itself. The X
			// name is the DestinationName given to calcSquareRootOmega.
			SignalSetCommand plotLevich = DefaultFromFactory("PlotsLevich") as SignalSetCommand;
			SafeLinkTo(plotLevich, "X", ecs, Symbols.SquareRoot + Symbols.OmegaSmall);
			SafeLinkTo(plotLevich, "Y", ecs, idCalcCurrent);
			SafeLinkTo(plotLevich, "Z", ecs, Symbols.OmegaSmall);
			ecs.Commands.Add(plotLevich);

			// Koutecky-Levich plot: X and Y are the reciprocal square root of ω and the reciprocal
			// current, using the DestinationName strings of the parsers above. Z stays ω.
			SignalSetCommand plotKLevich = DefaultFromFactory("PlotsKouteckyLevich") as SignalSetCommand;
			SafeLinkTo(plotKLevich, "X", ecs, "1/" + Symbols.SquareRoot + Symbols.OmegaSmall);
			SafeLinkTo(plotKLevich, "Y", ecs, "1/" + ResourceText.GetDisplayName(idCalcCurrent));
			SafeLinkTo(plotKLevich, "Z", ecs, Symbols.OmegaSmall);
			ecs.Commands.Add(plotKLevich);

			// PolynomialFixedOrder with PolynomialOrder 1 fits a straight line. StartX is 0 and
			// ShowOrigin is set on both plot tables. The fit is drawn as a line plot with dot
			// points of size 8.
			MathRegression regression = (MathRegression)DefaultFromFactory("MathRegression");
			regression.StartX = 0d;
			regression.RegressionMethod = MathRegression.RegressionType.PolynomialFixedOrder;
			regression.PolynomialOrder = 1;
			regression.GeneralSettingsTable = new GeneralSettingsTable()
												  {
													  NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D()
																									{
																										PlotStyle = PlotStyle.LinePlot,
																										PointStyle = PointStyle.Dot,
																										PointSize = 8
																									},
													  NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D()
																									{
																										PlotStyle = PlotStyle.LinePlot,
																										PointStyle = PointStyle.Dot,
																										PointSize = 8
																									},
													  NPlotSettingsTable2D = new NPlotSettingsTable2D()
																				 {
																					ShowOrigin = true
																				 },
													  NPlotSettingsTable3D = new NPlotSettingsTable3D()
																				 {
																					ShowOrigin = true
																				 }
												  };

			ecs.Commands.Add(regression);
			// The fit reads the Levich plot's X and Y parameters, not the parsers directly, so it
			// follows whatever that plot is linked to.
			SafeLinkTo(regression, "InputX", plotLevich, "X");
			SafeLinkTo(regression, "InputY", plotLevich, "Y");

			// Same settings as the first regression, but fitted to the Koutecky-Levich plot's X
			// and Y.
			MathRegression regression2 = (MathRegression)DefaultFromFactory("MathRegression");
			regression2.StartX = 0d;
			regression2.RegressionMethod = MathRegression.RegressionType.PolynomialFixedOrder;
			regression2.PolynomialOrder = 1;
			regression2.GeneralSettingsTable = new GeneralSettingsTable()
												   {
													   NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D()
																									 {
																										 PlotStyle = PlotStyle.LinePlot,
																										 PointStyle = PointStyle.Dot,
																										 PointSize = 8
																									 },
													   NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D()
																									 {
																										 PlotStyle = PlotStyle.LinePlot,
																										 PointStyle = PointStyle.Dot,
																										 PointSize = 8
																									 },
													   NPlotSettingsTable2D = new NPlotSettingsTable2D()
																				  {
																					  ShowOrigin = true
																				  },
													   NPlotSettingsTable3D = new NPlotSettingsTable3D()
																				  {
																					  ShowOrigin = true
																				  }
												   };
			ecs.Commands.Add(regression2);
			SafeLinkTo(regression2, "InputX", plotKLevich, "X");
			SafeLinkTo(regression2, "InputY", plotKLevich, "Y");

			// Takes the second regression's a output as intercept and yields iₖ = 1/intercept as a
			// single value in A. Example: an intercept of 2000 A⁻¹ gives iₖ = 1/2000 = 0.0005 A.
			MathParser iLimParser = new MathParser();
			iLimParser.ViewDataID = "HiddenMathParser";
			iLimParser.Function = "1/intercept";
			iLimParser.DestinationName = "iₖ";
			iLimParser.DestinationUnit = "A";
			iLimParser.DestinationSingleValue = true;
			iLimParser.SetKeys(expressionParserArray.Variables(iLimParser.Function));
			// The |= adds the Result flag to iₖ and keeps any flags the parameter already has.
			iLimParser.CommandParameters13["iₖ"].ParameterType |= ParameterType.Result;
			iLimParser.AddOrRenameDestination(iLimParser.DestinationName, iLimParser.DestinationUnit);
			ecs.Commands.Add(iLimParser);
			SafeLinkTo(regression2, "a", iLimParser, "intercept");

			return ecs;
		}

	}
}

/*
 * Builds preconfigured commands for the procedure editor. Each factory takes a view-data key,
 * creates the base command through DefaultFromViewData, then adds defaults, child commands and
 * plots. Measurement and analysis factories attach SignalSetCommand plots whose X, Y and Z are
 * tied by name to the parent's result columns with SafeLinkTo. Fit factories mark their inputs for
 * auto-linking to the FRA columns Frequency, H_Real and H_Imaginary. Several hardware factories
 * read live get/set descriptors from TheRenteria.DefaultInstance, so their result depends on the
 * instrument and modules present when the step is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Utils.Sequencer;
using LanvaVan.Communication.External;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.External;
using LanvaVan.Maths.Parser;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands.CorrosionRate;
using LanvaVan.Maths.Commands.Fit;

namespace LanvaVan.Shared.ProcedureEditor
{
	public static partial class DefaultCommandFactory
	{
        /// <summary>
        /// Assembles an FIA measurement that reads from the external input. The steps are: a
        /// generated scan, a signal builder that gathers the measured FRA columns, a hidden parser
        /// step, and then the standard FRA plots. The view data must produce an
        /// ExecCommandSequence, and an FIA module must be found, or the later member accesses fail.
        /// </summary>
        static ICommand FIAMeasExternal(string viewdata)
        {
            ExecCommandSequence seqFIAMeas = DefaultFromViewData(viewdata) as ExecCommandSequence;

            HEI electrochemicalInterface = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            FIAScan seqScan = DefaultFromFactory("FIAScan") as FIAScan;
            IGetSetValueDescriptor fia = TheRenteria.DefaultInstance.FindFIA() as IGetSetValueDescriptor;

            // The Pre list starts empty. The Post list gets a single entry that writes Off to the
            // FIA "Dsg" value once the scan has run.
            seqScan.PreGetSetValues = new List<GetSetValue>();
            fia.GetGetSetValueDescriptor().GetSetValues();
            seqScan.PostGetSetValues = new List<GetSetValue>();
            AddGetSetValue<OnOff>(
                fia.GetGetSetValueDescriptor().GetSetValues()["Dsg"] as GetSetValue<OnOff>,
                OnOff.Off,
                GetSetValue.EnumReadWriteMode.ReadWrite,
                seqScan.PostGetSetValues);
            // Fills the scan table in place from these fixed arguments. UpdateCommandParameters
            // comes afterwards so that the scan's parameters are rebuilt from the finished table.
            FIAScan.GenerateScan(
                seqScan.Table,
                100000, 
                0.1,
                50,
                Maths.Generators.RangeGenerator.RangeType.Log,
                5,
                0.01,
                Fra2.WaveType.Sine,
                0.125,
                1,
                true);
            seqScan.UpdateCommandParameters(null);

            // Collects the FIAMeasurement commands inside the scan. Only the first one found is
            // switched to the external input, so this relies on the generated scan containing at
            // least one.
            var commonCommandsTemp = CommandModel.CollectCommands<FIAMeasurement>(seqScan, null, null);
            commonCommandsTemp[0].InputSelectionEx = Renteria.InputSelection.External;
            seqFIAMeas.Commands.Add(seqScan);

            // SearchDepth 1 limits the builder to the direct children of the sequence. The filter
            // below keeps only FIAMeasurement commands and picks six named columns from them, with
            // arrays sorted from high to low.
            SignalBuilderCommand seqSignalBuilder = new SignalBuilderCommand();
            seqSignalBuilder.ViewDataID = "SignalBuilderCommand";
            seqSignalBuilder.SearchDepth = 1;
            seqSignalBuilder.SortArraysHighToLow = true;
            LanvaVan.Shared.FilterAndSelect.Filters.CommandTypeFilter filter =
                new Shared.FilterAndSelect.Filters.CommandTypeFilter(LanvaVan.Shared.ViewData.Resources.FIAMeasurement, typeof(LanvaVan.Renteria.FIAMeasurement));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.Frequency, "Frequency"));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.DisplayHReal, "H_Real"));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.DisplayHImaginary, "H_Imaginary"));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.DisplayHModulus, "H_Modulus"));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.DisplayHPhase, "H_Phase"));
            filter.Selectors.Add(new Shared.FilterAndSelect.CommandParameterSelector(LanvaVan.Shared.Properties.Resources.DisplayTime, "Time"));
            seqFIAMeas.Commands.Add(seqSignalBuilder);
            seqSignalBuilder.Filter = filter;

            IndexerCommand seqAsign = new IndexerCommand();
            seqAsign.ViewDataID = "HiddenMathParser";
            seqFIAMeas.Commands.Add(seqAsign);

			// The false flag is passed here, while the fit and Kronig-Kramers factories pass true
			// to the same helper.
			AddStandardFraPlots(seqFIAMeas, false);

            return seqFIAMeas;
        }

        /// <summary>
        /// Adds four plots to the EFM measurement. Two are time traces of the raw channels. The
        /// other two are spectra over RawFrequencies, one for RawFFTX and one for CurrentDensity.
        /// Each plot's axes are linked by parameter name to the measurement's outputs.
        /// </summary>
        static ICommand EfmMeasurement(string viewdata)
        {
            LanvaVan.Renteria.EfmMeasurement seqEfmMeas = (LanvaVan.Renteria.EfmMeasurement)DefaultFromViewData(viewdata);

            SignalSetCommand signalsSetEacVsTime = (SignalSetCommand)DefaultFromFactory("PlotsEacvst");
			seqEfmMeas.Commands.Add(signalsSetEacVsTime);
            SafeLinkTo(signalsSetEacVsTime, "X", seqEfmMeas, "RawTime");
            SafeLinkTo(signalsSetEacVsTime, "Y", seqEfmMeas, "RawChannelX");

            SignalSetCommand signalsSetIacVsTime = (SignalSetCommand)DefaultFromFactory("PlotsIacvst");
			seqEfmMeas.Commands.Add(signalsSetIacVsTime);
            SafeLinkTo(signalsSetIacVsTime, "X", seqEfmMeas, "RawTime");
            SafeLinkTo(signalsSetIacVsTime, "Y", seqEfmMeas, "RawChannelY");

            // The two spectrum plots are built inline rather than taken from the factory. Axis_Y =
            // { ... } is a nested object initializer, so it changes the Axis_Y object the new
            // settings table already holds instead of replacing it.
            SignalSetCommand signalsSetEvsF = new SignalSetCommand() { Text = "E vs f" };
			signalsSetEvsF.GeneralSettingsTable = new LanvaVan.Utils.Datastore.GeneralSettingsTable()
			{
				NPlotDatasetSettingsTable2D = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D() { PlotStyle = Graphics.PlotStyle.PointPlot },
				NPlotSettingsTable2D = new LanvaVan.Graphics.Settings.NPlotSettingsTable2D()
				{
					Axis_Y = { AxisType = Graphics.AxisType.LogarithmicAbsolute}
				}
			};
            seqEfmMeas.Commands.Add(signalsSetEvsF);
            SafeLinkTo(signalsSetEvsF, "X", seqEfmMeas, "RawFrequencies");
            SafeLinkTo(signalsSetEvsF, "Y", seqEfmMeas, "RawFFTX");

            SignalSetCommand signalsSetIvsF = new SignalSetCommand() { Text = "i vs f" };
			// This plot is drawn in red and sets UseDefaultYAxis to false, so current density does
			// not share the default Y axis with the E vs f data.
			signalsSetIvsF.GeneralSettingsTable = new LanvaVan.Utils.Datastore.GeneralSettingsTable()
			{
				NPlotDatasetSettingsTable2D = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D() { PlotStyle = Graphics.PlotStyle.PointPlot, LineColor = System.Drawing.Color.Red, UseDefaultYAxis = false },
				NPlotSettingsTable2D = new LanvaVan.Graphics.Settings.NPlotSettingsTable2D()
				{
					Axis_Y = { AxisType = Graphics.AxisType.LogarithmicAbsolute}
				}
			};
            seqEfmMeas.Commands.Add(signalsSetIvsF);
            SafeLinkTo(signalsSetIvsF, "X", seqEfmMeas, "RawFrequencies");
            SafeLinkTo(signalsSetIvsF, "Y", seqEfmMeas, "CurrentDensity");

            return seqEfmMeas;
        }

		/// <summary>
		/// Sets up an impedance fit with the standard FRA plots and two residual plots. Its three
		/// inputs are left to auto-link to the measured FRA columns.
		/// </summary>
		static ICommand FitAndSimulation(string viewdata)
		{
            FitAndSimulationCommand seqFaS = DefaultFromViewData(viewdata) as FitAndSimulationCommand;
			seqFaS.AdmittanceOrImpedanceFit = FitAndSimulationCommand.EnumAdmittanceOrImpedance.Impedance;

			AddStandardFraPlots(seqFaS, true);

			// The real-residual plot replaces its 2D and 3D dataset tables with new ones. The
			// imaginary-residual plot instead casts the existing tables and changes their style in
			// place, so it needs the factory's tables to already be of those types.
			SignalSetCommand signalsResidualReal = DefaultFromFactory("PlotsResidualReal") as SignalSetCommand;
			signalsResidualReal.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new Graphics.Settings.NPlotDatasetSettingsTable2D() { PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines };
			signalsResidualReal.GeneralSettingsTable.NPlotDatasetSettingsTable3D = new Graphics.Settings.NPlotDatasetSettingsTable3D() { PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines };
			SafeLinkTo(signalsResidualReal, "X", seqFaS, "Frequency");
			SafeLinkTo(signalsResidualReal, "Y", seqFaS, "H_RealError");
			// Z carries the other error component. The imaginary plot below swaps Y and Z, so each
			// plot shows one residual against frequency with the other as its third axis.
			SafeLinkTo(signalsResidualReal, "Z", seqFaS, "H_ImaginaryError");
			signalsResidualReal.RealtimePlot = 3;
			seqFaS.Commands.Add(signalsResidualReal);

			SignalSetCommand signalsResidualImaginary = DefaultFromFactory("PlotsResidualImaginary") as SignalSetCommand;
			((Graphics.Settings.NPlotDatasetSettingsTable2D)signalsResidualImaginary.GeneralSettingsTable.NPlotDatasetSettingsTable2D).PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines;
			((Graphics.Settings.NPlotDatasetSettingsTable3D)signalsResidualImaginary.GeneralSettingsTable.NPlotDatasetSettingsTable3D).PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines;
			SafeLinkTo(signalsResidualImaginary, "X", seqFaS, "Frequency");
			SafeLinkTo(signalsResidualImaginary, "Y", seqFaS, "H_ImaginaryError");
			SafeLinkTo(signalsResidualImaginary, "Z", seqFaS, "H_RealError");
			signalsResidualImaginary.RealtimePlot = 3;
			seqFaS.Commands.Add(signalsResidualImaginary);

			#region DEFAULT LINKAGES

			// AutoLinkNeeded together with an AutoLink name asks for each input to be bound to a
			// column of that name. Frequency, H_Real and H_Imaginary are the same column names the
			// FIA signal builder selects.
			seqFaS.CommandParameters13["InputFrequency"].AutoLinkNeeded = true;
			seqFaS.CommandParameters13["InputFrequency"].AutoLink.Add("Frequency");
			seqFaS.CommandParameters13["InputReal"].AutoLinkNeeded = true;
			seqFaS.CommandParameters13["InputReal"].AutoLink.Add("H_Real");
			seqFaS.CommandParameters13["InputImaginary"].AutoLinkNeeded = true;
			seqFaS.CommandParameters13["InputImaginary"].AutoLink.Add("H_Imaginary");

			#endregion

			return seqFaS;
		}

        #region Shared/Commands/CorrosionRate

        /// <summary>
        /// The three corrosion-rate factories set identical SurfaceArea, Density and
        /// EquivalentWeight defaults. These overwrite whatever the view data held. The view data
        /// must produce the named command type, because a failed `as` cast leaves null and the
        /// indexer would then throw.
        /// </summary>
        static ICommand CorrosionRateTafelSlope(string viewdata)
        {
            CorrosionRateTafelSlopeCommand retval = DefaultFromViewData(viewdata) as CorrosionRateTafelSlopeCommand;
            retval.CommandParameters13["SurfaceArea"].Value = 1.0;
            retval.CommandParameters13["Density"].Value = 7.86;
            retval.CommandParameters13["EquivalentWeight"].Value = 27.925;
            return retval;
        }

        static ICommand CorrosionRateFit(string viewdata)
        {
            CorrosionRateFitCommand retval = DefaultFromViewData(viewdata) as CorrosionRateFitCommand;
            retval.CommandParameters13["SurfaceArea"].Value = 1.0;
            retval.CommandParameters13["Density"].Value = 7.86;
            retval.CommandParameters13["EquivalentWeight"].Value = 27.925;
            return retval;
        }

        static ICommand CorrosionRatePolarizationResistance(string viewdata)
        {
            CorrosionRatePolarizationResistanceCommand retval = DefaultFromViewData(viewdata) as CorrosionRatePolarizationResistanceCommand;
            retval.CommandParameters13["SurfaceArea"].Value = 1.0;
            retval.CommandParameters13["Density"].Value = 7.86;
            retval.CommandParameters13["EquivalentWeight"].Value = 27.925;
            // Only the polarization-resistance command also gets the anodic and cathodic slope
            // defaults and a Range default.
            retval.CommandParameters13["SlopeAnodic"].Value = 0.12;
            retval.CommandParameters13["SlopeCathodic"].Value = 0.12;
            retval.CommandParameters13["Range"].Value = 20.0;
            return retval;
        }
        #endregion // Shared/Commands/CorrosionRate

        #region FRA Transformations

        /// <summary>
        /// Uses the same layout as FitAndSimulation, with one difference: the residual plots take
        /// their X from the column named by the small omega symbol instead of Frequency.
        /// RealtimePlot is also left at its default here.
        /// </summary>
        static ICommand KronigKramersCommand(string viewdata)
        {
            var test = DefaultFromViewData(viewdata) as KronigKramersCommand;
            AddStandardFraPlots(test, true);

            SignalSetCommand signalsResidualReal = DefaultFromFactory("PlotsResidualReal") as SignalSetCommand;
            signalsResidualReal.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new Graphics.Settings.NPlotDatasetSettingsTable2D() { PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines };
            signalsResidualReal.GeneralSettingsTable.NPlotDatasetSettingsTable3D = new Graphics.Settings.NPlotDatasetSettingsTable3D() { PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines };
            SafeLinkTo(signalsResidualReal, "X", test, Utils.Symbols.OmegaSmall);
            SafeLinkTo(signalsResidualReal, "Y", test, "H_RealError");
            SafeLinkTo(signalsResidualReal, "Z", test, "H_ImaginaryError");
            test.Commands.Add(signalsResidualReal);

            SignalSetCommand signalsResidualImaginary = DefaultFromFactory("PlotsResidualImaginary") as SignalSetCommand;
            ((Graphics.Settings.NPlotDatasetSettingsTable2D)signalsResidualImaginary.GeneralSettingsTable.NPlotDatasetSettingsTable2D).PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines;
            ((Graphics.Settings.NPlotDatasetSettingsTable3D)signalsResidualImaginary.GeneralSettingsTable.NPlotDatasetSettingsTable3D).PlotStyle = Graphics.PlotStyle.Points_And_VerticalLines;
            SafeLinkTo(signalsResidualImaginary, "X", test, Utils.Symbols.OmegaSmall);
            SafeLinkTo(signalsResidualImaginary, "Y", test, "H_ImaginaryError");
            SafeLinkTo(signalsResidualImaginary, "Z", test, "H_RealError");
            test.Commands.Add(signalsResidualImaginary);

            #region DEFAULT LINKAGES

            test.CommandParameters13["InputFrequency"].AutoLinkNeeded = true;
            test.CommandParameters13["InputFrequency"].AutoLink.Add("Frequency");
            test.CommandParameters13["InputReal"].AutoLinkNeeded = true;
            test.CommandParameters13["InputReal"].AutoLink.Add("H_Real");
            test.CommandParameters13["InputImaginary"].AutoLinkNeeded = true;
            test.CommandParameters13["InputImaginary"].AutoLink.Add("H_Imaginary");

            #endregion

            return test;
        }
        #endregion // FRA Transformations

        #region Shared/Commands/Fit

        static ICommand ElectrochemicalCircleFitCommand(string viewdata)
        {
            ElectrochemicalCircleFitCommand circleFit = DefaultFromViewData(viewdata) as ElectrochemicalCircleFitCommand;
            // Replaces the whole settings table. The 2D axes are coupled isometrically, so both
            // axes use the same scale and a fitted circle is drawn round. The 3D plot puts the Z
            // axis on a logarithmic absolute scale.
            circleFit.GeneralSettingsTable = new Utils.Datastore.GeneralSettingsTable()
            {
                NPlotSettingsTable2D = new Graphics.Settings.NPlotSettingsTable2D()
                {
                    AxesCoupled = NPlot.AxesCoupling.IsoMetric
                },
                NPlotSettingsTable3D = new Graphics.Settings.NPlotSettingsTable3D()
                {
                    Axis_Z = { AxisType = Graphics.AxisType.LogarithmicAbsolute },
                },
            };

            circleFit.CommandParameters13["CentreX"].Text = "Centre X";
            circleFit.CommandParameters13["CentreY"].Text = "Centre Y";
            circleFit.CommandParameters13["CentreAngle"].Text = "Angle vs X axis";

            #region DEFAULT LINKAGES

            // The roles are assigned so that X gets H_Real, Y gets H_Imaginary, and Z gets
            // Frequency. Frequency therefore lands on the logarithmic Z axis of the 3D plot.
            circleFit.CommandParameters13["InputZ"].AutoLinkNeeded = true;
            circleFit.CommandParameters13["InputZ"].AutoLink.Add("Frequency");
            circleFit.CommandParameters13["InputX"].AutoLinkNeeded = true;
            circleFit.CommandParameters13["InputX"].AutoLink.Add("H_Real");
            circleFit.CommandParameters13["InputY"].AutoLinkNeeded = true;
            circleFit.CommandParameters13["InputY"].AutoLink.Add("H_Imaginary");

            #endregion

            return circleFit;
        }

        /// <summary>
        /// The baseline fits below each get a plot of the corrected Y against the result X; the
        /// inputs are linked where the fit is added to a plot.
        /// </summary>
        static ICommand CircFitBaseline(string viewdata)
        {
            CircleFitCommand circleFit = DefaultFromViewData(viewdata) as CircleFitCommand;
            AddResidualBaselinePlot(circleFit);
            return circleFit;
        }

        /// <summary>
        /// The exponential, polynomial and moving-average factories repeat the circle-fit pattern:
        /// each creates its fit from view data and passes it to AddResidualBaselinePlot.
        /// </summary>
        static ICommand ExpFitBaseline(string viewdata)
        {
            ExponentialFitCommand expFit = DefaultFromViewData(viewdata) as ExponentialFitCommand;
            AddResidualBaselinePlot(expFit);
            return expFit;
        }

        static ICommand PolFixBaseline(string viewdata)
        {
            PolynomialFixedOrderFitCommand polFit = DefaultFromViewData(viewdata) as PolynomialFixedOrderFitCommand;
            AddResidualBaselinePlot(polFit);
            return polFit;
        }

        static ICommand PolMaxBaseline(string viewdata)
        {
            PolynomialMaxOrderFitCommand polFit = DefaultFromViewData(viewdata) as PolynomialMaxOrderFitCommand;
            AddResidualBaselinePlot(polFit);
            return polFit;
        }

        static ICommand MovingAverageBaseline(string viewdata)
        {
            MovingAverageFitCommand movingAverageFit = DefaultFromViewData(viewdata) as MovingAverageFitCommand;
            AddResidualBaselinePlot(movingAverageFit);
            return movingAverageFit;
        }
        #endregion // Commands/Fit

        #region SpecialCommands/AutolabRDE

        /// <summary>
        /// Configures a DAC channel 3 output clipped to the range -10.0 to 9.998. A child
        /// MathParser derives the angular velocity from the same value the command writes.
        /// </summary>
        static ICommand AutolabRDE(string viewdata)
        {
            FHSetValueDac164 retval = DefaultFromViewData(viewdata) as FHSetValueDac164;
            retval.ClipMinimum = -10.0;
            retval.ClipMaximum = 9.998;
            retval.Offset = -0.001;
            retval.Multiplier = 0.001;
            retval.Channel = 3;

            ExpressionParserArray parserArray = new ExpressionParserArray();
            MathParser mathParser = new MathParser();
            retval.Commands.Add(mathParser);
            mathParser.Text = "Calculate " + Utils.Symbols.OmegaSmall;
            // Converts the RPM value to rad/s. For example, 600 RPM gives 2·π·600/60 = 20π, about
            // 62.83 rad/s.
            mathParser.Function = "2*PI*RPM/60";
            // SetKeys registers the variables found in the function, which include RPM. It must
            // run before the RPM parameter is looked up for linking below.
            mathParser.SetKeys(parserArray.Variables(mathParser.Function));
            mathParser.DestinationName = Utils.Symbols.OmegaSmall;
            mathParser.DestinationUnit = "rad/s";
            // Creates or renames the output column so it uses the omega symbol and the rad/s unit
            // set just above.
            mathParser.AddOrRenameDestination(mathParser.DestinationName, mathParser.DestinationUnit);

            // Links the parser's RPM input to the command's own Value parameter, so ω always
            // follows the value sent to the DAC.
            mathParser.CommandParameters13["RPM"].LinkTo(retval.CommandParameters13["Value"]);

            return retval;
        }

        /// <summary>
        /// Uses channel 3, the same channel as AutolabRDE, and writes the fixed voltage -2.0
        /// directly instead of a scaled value.
        /// </summary>
        static ICommand AutolabRDEoff(string viewdata)
        {
            FHSetVoltageDac164 retval = DefaultFromViewData(viewdata) as FHSetVoltageDac164;
            retval.Channel = 3;
            retval.Voltage = -2.0;

            return retval;
        }

        /// <summary>
        /// Also drives channel 3, with a multiplier of 2.0 and no offset. No clip limits are set
        /// here, so those stay as the view data left them.
        /// </summary>
        static ICommand PotentialBIPOT(string viewdata)
        {
            FHSetValueDac164 retval = DefaultFromViewData(viewdata) as FHSetValueDac164;
            retval.Offset = 0.0;
            retval.Multiplier = 2.0;
            retval.Channel = 3;

            return retval;
        }
        #endregion // SpecialCommands/AutolabRDE

        #region Hardware control commands

        /// <summary>
        /// Wraps a wait so that purge and stirrer are switched on before it and switched off after
        /// it. Both lists come from the IME descriptor, which is fetched again for the Post list.
        /// </summary>
        static ICommand FHPurgeWait(string viewdata)
        {
            FHWait retval = DefaultFromViewData(viewdata) as FHWait;

            HIME663 ime = TheRenteria.DefaultInstance.FindIME();
            GetSetValues gsv = null;
            retval.PreGetSetValues = new List<GetSetValue>();
            gsv = ime.GetGetSetValueDescriptor().GetSetValues();
            // GetAndPrepare takes the named entry from the descriptor's values and prepares it
            // with the given target state.
            retval.PreGetSetValues.Add(DefaultSequences.GetAndPrepare<OnOff>(gsv, "Purge", OnOff.On));
            retval.PreGetSetValues.Add(DefaultSequences.GetAndPrepare<OnOff>(gsv, "Stirrer", OnOff.On));

            retval.PostGetSetValues = new List<GetSetValue>();
            gsv = ime.GetGetSetValueDescriptor().GetSetValues();
            retval.PostGetSetValues.Add(DefaultSequences.GetAndPrepare<OnOff>(gsv, "Purge", OnOff.Off));
            retval.PostGetSetValues.Add(DefaultSequences.GetAndPrepare<OnOff>(gsv, "Stirrer", OnOff.Off));

            return retval;
        }

        static ICommand GetSetValuesStirrer(string viewdata)
        {
            FHGetSetValues retval = DefaultFromViewData(viewdata) as FHGetSetValues;

            GetSetValues gsv = null;
            HIME663 ime = TheRenteria.DefaultInstance.FindIME();

            gsv = ime.GetGetSetValueDescriptor().GetSetValues();
            retval.GetSetValues.Add(DefaultSequences.GetAndPrepare<OnOff>(gsv, "Stirrer", OnOff.Off));

            return retval;
        }

        /// <summary>
        /// Prepares NewDrop with 5 on the IME. The Post list sets the instrument's HWait to 500
        /// milliseconds, which is a different descriptor from the one used for NewDrop.
        /// </summary>
        static ICommand GetSetValuesNewDrop(string viewdata)
        {
            FHGetSetValues retval = DefaultFromViewData(viewdata) as FHGetSetValues;

            GetSetValues gsv = null;
            HIME663 ime = TheRenteria.DefaultInstance.FindIME();

            gsv = ime.GetGetSetValueDescriptor().GetSetValues();
            retval.GetSetValues.Add(DefaultSequences.GetAndPrepare<int>(gsv, "NewDrop", 5));

            gsv = TheRenteria.DefaultInstance.GetInstrument().HWait.GetGetSetValueDescriptor().GetSetValues();
            retval.PostGetSetValues = new List<GetSetValue>();
            retval.PostGetSetValues.Add(DefaultSequences.GetAndPrepare<int>(gsv, "MilliSeconds", 500));

            return retval;
        }

        /// <summary>
        /// Sets the value of every external signal of the instrument's external module, starting
        /// from its present value. Without an external module the list stays empty.
        /// </summary>
        static ICommand ControlExternalDevice(string viewdata)
        {
            FHGetSetValues retval = DefaultFromViewData(viewdata) as FHGetSetValues;

            HExternal external = TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole<HExternal>(ModuleRole.External);
            if (external != null)
            {
                foreach (HExternalProperty externalProperty in external.ExternalProperties)
                {
                    GetSetValues gsv = externalProperty.GetGetSetValueDescriptor().GetSetValues();
                    // Each external property has its own descriptor, and each gets a double
                    // "Value" entry that starts from the property's current value. This yields one
                    // entry per property.
                    retval.GetSetValues.Add(DefaultSequences.GetAndPrepare<double>(gsv, "Value", externalProperty.Value));
                }
            }

            return retval;
        }
        #endregion

        #region ExternalDeviceCommands/Dosimos

        /// <summary>
        /// The name of the first attached device of the kind, as the repository names it (an OEM
        /// device by its serial, or by the name saved in its settings), so a step made in the editor
        /// reaches it; the fallback when none is attached.
        /// </summary>
        static string DeviceName<T>(string fallback) where T : IExternalDevice
        {
            // The ?? also falls back when the first matching device has a null Name, not only when
            // no device of type T is attached.
            return ExternalDeviceRepository.Devices.Values.OfType<T>().Select(d => d.Name).FirstOrDefault() ?? fallback;
        }

        static ICommand DosinoInitialize(string viewdata)
        {
            ExternalDeviceCommandInitialize retval = DefaultFromViewData(viewdata) as ExternalDeviceCommandInitialize;
            // Initialize, Close, Dose and Empty all name the attached dosing unit (Dosino_1 when none
            // is attached); they must match for the later commands to address the same device.
            retval.CommandParameters13["DeviceType"].Value = ExternalDeviceRepository.DeviceType.VelvivelDosino;
            retval.CommandParameters13["DeviceName"].Value = DeviceName<ExternalVelvivelDosino>("Dosino_1");
            return retval;
        }

        static ICommand DosinoClose(string viewdata)
        {
            ExternalDeviceCommandClose retval = DefaultFromViewData(viewdata) as ExternalDeviceCommandClose;
            retval.CommandParameters13["DeviceName"].Value = DeviceName<ExternalVelvivelDosino>("Dosino_1");
            return retval;
        }

        static ICommand DosinoDose(string viewdata)
        {
            // Sends the DOSE special command. Input is a two-field pattern, and the parameters
            // keyed "{0}" and "{1}" hold its defaults: a float 0.0 and an int 1.
            ExternalDeviceCommandSpecial retval = DefaultFromViewData(viewdata) as ExternalDeviceCommandSpecial;
            retval.CommandParameters13["DeviceName"].Value = DeviceName<ExternalVelvivelDosino>("Dosino_1");
            retval.CommandParameters13["Special"].Value = "DOSE";
            retval.CommandParameters13["Input"].Value = "{0};{1}";
            retval.CommandParameters13["{0}"].Value = 0.0f;
            retval.CommandParameters13["{1}"].Value = 1;
            return retval;
        }

        static ICommand DosinoEmpty(string viewdata)
        {
            // Sends EMPTY to the same named unit. No Input pattern or placeholder parameters are
            // set for this command.
            ExternalDeviceCommandSpecial retval = DefaultFromViewData(viewdata) as ExternalDeviceCommandSpecial;
            retval.CommandParameters13["DeviceName"].Value = DeviceName<ExternalVelvivelDosino>("Dosino_1");
            retval.CommandParameters13["Special"].Value = "EMPTY";
            return retval;
        }
        #endregion // Dosimos
    }
}

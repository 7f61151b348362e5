/*
 * Builds a current-interrupt procedure as a tree of commands and wires their parameters together,
 * so that a single run measures and then calculates. A first sequence records steady values,
 * pulses the interrupt on and off, and records a fast measurement after the interrupt. A second
 * sequence averages potential and current into E0 and I0. It then fits potential against time
 * since the interrupt with a linear regression and an exponential regression, and turns each
 * intercept into a resistance. All cross-command data flow comes from the SafeLinkTo calls at the
 * end, which run only after every command is built.
 */
#pragma warning disable

#region Using Directives

using System;
using System.Windows.Forms;

using LanvaVan.Renteria;
using LanvaVan.Graphics.Settings;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Maths.Commands.Functions;
using System.Drawing;
using LanvaVan.Maths.Parser;
using LanvaVan.Maths;
using LanvaVan.Shared.ExperimentMonitor;

#endregion

namespace LanvaVan.Shared.ProcedureEditor
{
	public static partial class DefaultCommandFactory
	{
        #region Macro

        /// <summary>
        /// Returns the top-level sequence, whose five InOut parameters (in seconds) let the user
        /// set the interrupt duration and the two regression windows. The viewdata must resolve to
        /// an ExecCommandSequence; otherwise the as-cast yields null and the first member access
        /// throws.
        /// </summary>
        private static ICommand Iinterrupt(string viewdata)
        {
            ExecCommandSequence thisExec = DefaultFromViewData(viewdata) as ExecCommandSequence;

            // Adds the interrupt realtime behavior to the top-level sequence, alongside whatever
            // the default from viewdata already carries.
            thisExec.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorIInterrupt.Descriptor);

            // The top-level parameter defaults are an interrupt time of 0.002 s, a linear window
            // of 0 to 0.0005 s and an exponential window of 0 to 0.002 s. The links near the end
            // forward these values to the measurement and to the regressions' StartX and EndX.
            ICommandParameter p = new CommandParameter(thisExec, "InterruptTime", string.Empty, new ParameterObject(0.002), IParameterDirection.InOut, "s", ParameterType.CommandParameter);
            thisExec.CommandParameters13.Add(p);

            p = new CommandParameter(thisExec, "StartXLinear", string.Empty, new ParameterObject(0.000), IParameterDirection.InOut, "s", ParameterType.CommandParameter);
            thisExec.CommandParameters13.Add(p);

            p = new CommandParameter(thisExec, "EndXLinear", string.Empty, new ParameterObject(0.0005), IParameterDirection.InOut, "s", ParameterType.CommandParameter);
            thisExec.CommandParameters13.Add(p);

            p = new CommandParameter(thisExec, "StartXExp", string.Empty, new ParameterObject(0.000), IParameterDirection.InOut, "s", ParameterType.CommandParameter);
            thisExec.CommandParameters13.Add(p);

            p = new CommandParameter(thisExec, "EndXExp", string.Empty, new ParameterObject(0.002), IParameterDirection.InOut, "s", ParameterType.CommandParameter);
            thisExec.CommandParameters13.Add(p);

            // step 1
            ExecCommandSequence step1 = new ExecCommandSequence();
            // The first child sequence holds every acquisition command, in the order they run: the
            // steady measurement, then the pulse, then the fast interrupt measurement.
            step1.Text = "Measurements";
            thisExec.Commands.Add(step1);

            // measure dummy
            RecordLevelsContainer levelDummy = new RecordLevelsContainer
            {
                Text = "Measure E0 and I0",
                ViewDataID = "HiddenMathParser"
            };           

            // Parent is set so the level belongs to this container, as well as being added to its
            // Commands.
            LevelShort level = new LevelShort(0.1, 1000)
            {
                Text = "Level",
                Parent = levelDummy
            };
            levelDummy.Commands.Add(level);

            // The steady measurement gets its own multi-segment sampler. The pulse and the fast
            // measurement share the second one, created below with a different first flag.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, true, true);

            levelDummy.SetSampler(sampler);
            step1.Commands.Add(levelDummy);

            // pulse
            RecordLevelsContainer levelPulse = new RecordLevelsContainer
            {
                Text = "ADC stabilisation and PG302-PG128 Pulse (20us-350us)",
                ViewDataID = "HiddenMathParser"
            };

            level = new LevelShort(0.0002, 10)
            {
                Text = "Pre",
                Parent = levelPulse
            };

            var hei = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            GetSetValues mGetSetValues = null;
            mGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            level.PreGetSetValues = new System.Collections.Generic.List<GetSetValue>();
			// Before the Pre level runs, its Pre list holds an IInterrupt setting prepared as On.
			// Its Post list holds the same setting prepared as Off, so the interrupt spans just
			// this level.
			level.PreGetSetValues.Add(DefaultSequences.GetAndPrepare(mGetSetValues, "IInterrupt", OnOff.On));

            mGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            level.PostGetSetValues = new System.Collections.Generic.List<GetSetValue>();
            level.PostGetSetValues.Add(DefaultSequences.GetAndPrepare(mGetSetValues, "IInterrupt", OnOff.Off));

            levelPulse.Commands.Add(level);
            // Sample is set after the level is added; the container holds the same object, so the
            // change still applies.
            level.Sample = true;

            level = new LevelShort(0.3, 10)
            {
                Text = "Wait"
            };

            levelPulse.Commands.Add(level);
            level.Sample = false;

            // This sampler instance is given to both the pulse container and the fast measurement
            // (see the SetSampler call further down).
            sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), false, true, true);
            levelPulse.SetSampler(sampler);

            step1.Commands.Add(levelPulse);

            // Do measurements with iinterrupt enabled
            RecordLevelsContainer mImMeas = new RecordLevelsContainerIInterrupt
            {
				ViewDataID = "MeasIinterruptNotUsed",
                Text = "Measure interrupt fast"
            };


            // Marks bookkeeping parameters as Ignored and relabels the interrupt ones. These
            // indexer lookups rely on the RecordLevelsContainerIInterrupt constructor having
            // created parameters under exactly these names.
            mImMeas.CommandParameters13["Corrected time"].ParameterType = ParameterType.Ignored;
            mImMeas.CommandParameters13["Levelcount"].ParameterType = ParameterType.Ignored;
            mImMeas.CommandParameters13["Index"].ParameterType = ParameterType.Ignored;
            mImMeas.CommandParameters13["InterruptTime"].Text = "Duration of interrupt (s)";
            mImMeas.CommandParameters13["TimeIInterrupt"].Text = "Time from interrupt";
			mImMeas.SetSampler(sampler);
            mImMeas.CommandParameters13["Calc" + SystemSignal.Time].ParameterType = ParameterType.Ignored;

            step1.Commands.Add(mImMeas);

            // step 2
            ExecCommandSequence step2 = new ExecCommandSequence();
            // The second child sequence runs after the measurements, so its parsers and
            // regressions read data that has already been recorded.
            step2.Text = "Calculations";
            thisExec.Commands.Add(step2);


            // CALC E0
            var paresArray = new ExpressionParserArray();
            MathParser calc = new MathParser();
            MathParser calcE0 = calc;
            step2.Commands.Add(calc);
            calc.TargetDepth = 0;
            calc.Text = "Calculate E0";
			calc.ViewDataID = "HiddenMathParser";
            // Variables extracts the names used in the expression, here Potential, and SetKeys
            // makes them the parser's inputs. That is what lets a later link target "Potential" on
            // this parser.
            calc.Function = "MEAN(Potential)";
            calc.SetKeys(paresArray.Variables(calc.Function));
            calc.DestinationName = "E0";
            calc.DestinationUnit = "V";
            // Registers E0 as an output variable in volts, and DestinationSingleValue makes it one
            // value rather than a series. The Ru parsers read E0 through links made below.
            calc.AddOrRenameDestination(calc.DestinationName, calc.DestinationUnit);
            calc.DestinationSingleValue = true;


            // CALC I0
            paresArray = new ExpressionParserArray();
            calc = new MathParser();
            MathParser calcI0 = calc;
            step2.Commands.Add(calc);
            calc.TargetDepth = 0;
            calc.Text = "Calculate I0";
			calc.ViewDataID = "HiddenMathParser";
            // Same pattern as E0: the mean of Current becomes the single value I0 in amperes,
            // linked from the steady measurement's current.
            calc.Function = "MEAN(Current)";
            calc.SetKeys(paresArray.Variables(calc.Function));
            calc.DestinationName = "I0";
            calc.DestinationUnit = "A";
            calc.AddOrRenameDestination(calc.DestinationName, calc.DestinationUnit); // --> add to  variables
            calc.DestinationSingleValue = true;


            // calculate Eintercept linear
            var step2p1 = DefaultFromFactory(nameof(MathRegression)) as MathRegression;

            step2p1.Text = "Determine Eintercept linear";
            // Regression in Automatic mode fits potential against time since the interrupt. A
            // first-order polynomial makes this a straight-line fit.
            step2p1.RegressionMode = AnalysisMode.Automatic;
            step2p1.RegressionMethod = MathRegression.RegressionType.Linear;
            step2p1.PolynomialOrder = 1;


            // The plot behavior draws the fit with the origin shown. Teal here and red for the
            // exponential fit tell the two curves apart.
            step2p1.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlot.Descriptor);
            step2p1.GeneralSettingsTable = new GeneralSettingsTable();
            var generalSettingsTable2D = new NPlotSettingsTable2D()
            {
                ShowOrigin = true
            };
            step2p1.GeneralSettingsTable.NPlotSettingsTable2D = generalSettingsTable2D;

            var generalDrawableSettingsTable2D = new NPlotDrawableSettingsTable()
            {
                Color = System.Drawing.Color.Teal
            };

            step2p1.GeneralSettingsTable.NPlotDrawableSettingsTable2D = generalDrawableSettingsTable2D;
            step2.Commands.Add(step2p1);


            // calculate Eintercept exponential
            var step2p2 = DefaultFromFactory(nameof(MathRegression)) as MathRegression;

            step2p2.Text = "Determine Eintercept exponential";
            step2p2.RegressionMode = AnalysisMode.Automatic;
            // Unlike the linear fit, no PolynomialOrder is set; its window is linked to StartXExp
            // and EndXExp.
            step2p2.RegressionMethod = MathRegression.RegressionType.Exponential;

            step2p2.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlot.Descriptor);
            step2p2.GeneralSettingsTable = new GeneralSettingsTable();
            generalSettingsTable2D = new NPlotSettingsTable2D()
            {
                ShowOrigin = true
            };
            step2p2.GeneralSettingsTable.NPlotSettingsTable2D = generalSettingsTable2D;

            generalDrawableSettingsTable2D = new NPlotDrawableSettingsTable()
            {
                Color = System.Drawing.Color.Red
            };

            step2p2.GeneralSettingsTable.NPlotDrawableSettingsTable2D = generalDrawableSettingsTable2D;

            step2.Commands.Add(step2p2);

            
            // Calculate resistance linear
            paresArray = new ExpressionParserArray();
            calc = new MathParser();
            MathParser calcRuLinear = calc;
            step2.Commands.Add(calc);
            calc.TargetDepth = 2;
            calc.Text = "Calculate Ru linear";
            calc.ViewDataID = "HiddenMathParser";
            calc.Function = "(E0-Eintercept)/I0";
            // Eintercept in this expression is fed by the linear regression's "a" output. For
            // example, E0 = 0.500 V, Eintercept = 0.480 V and I0 = 0.010 A give (0.500 - 0.480) /
            // 0.010 = 2 Ω.
            calc.SetKeys(paresArray.Variables(calc.Function));
            calc.DestinationName = "Ru linear";
            calc.DestinationUnit = Symbols.Ohm;
            calc.AddOrRenameDestination(calc.DestinationName, calc.DestinationUnit); // --> add to  variables
            calc.DestinationSingleValue = true;

            // Calculate resistance exponential
            paresArray = new ExpressionParserArray();
            calc = new MathParser();
            MathParser calcRuExponential = calc;
            step2.Commands.Add(calc);
            calc.TargetDepth = 2;
            calc.Text = "Calculate Ru exponential";
            calc.ViewDataID = "HiddenMathParser";
            // Same expression as the linear case. Eintercept here is linked from the exponential
            // regression's "b" output, so the two results differ only in which intercept they use.
            calc.Function = "(E0-Eintercept)/I0";
            calc.SetKeys(paresArray.Variables(calc.Function));
            calc.DestinationName = "Ru exponential";
            calc.DestinationUnit = Symbols.Ohm;
            calc.AddOrRenameDestination(calc.DestinationName, calc.DestinationUnit); // --> add to  variables
            calc.DestinationSingleValue = true;

            // ORing in Result keeps the flags the entries already carry while also marking them as
            // results. The lookups use the destination names given to the two Ru parsers.
            thisExec.CommandParameters13["Ru linear"].ParameterType |= ParameterType.Result;
            thisExec.CommandParameters13["Ru exponential"].ParameterType |= ParameterType.Result;

			// Setting links

            SafeLinkTo(mImMeas, "InterruptTime", thisExec, "InterruptTime");
            
            // Each regression window is taken from the matching top-level parameters, so editing
            // the procedure's parameters moves the fit range.
            SafeLinkTo(step2p1, "StartX", thisExec, "StartXLinear");
            SafeLinkTo(step2p1, "EndX", thisExec, "EndXLinear");
            
            SafeLinkTo(step2p2, "StartX", thisExec, "StartXExp");
            SafeLinkTo(step2p2, "EndX", thisExec, "EndXExp");

            // E0 and I0 each feed both Ru parsers, so the two resistances share one steady-state
            // baseline.
            SafeLinkTo(calcE0, "E0", calcRuLinear, "E0");
            SafeLinkTo(calcE0, "E0", calcRuExponential, "E0");
            SafeLinkTo(calcI0, "I0", calcRuLinear, "I0");
            SafeLinkTo(calcI0, "I0", calcRuExponential, "I0");

            // The steady measurement's calculated current and potential feed the averaging
            // parsers. This closes the path from the measurement to E0 and I0.
            SafeLinkTo(levelDummy, "EI_0.CalcCurrent", calcI0, "Current");
            SafeLinkTo(levelDummy, "EI_0.CalcPotential", calcE0, "Potential");
            
            // Both regressions use the same x (time from interrupt) and y (potential) from the
            // fast measurement; only their windows and methods differ.
            SafeLinkTo(mImMeas, "TimeIInterrupt", step2p1, "InputX");
            SafeLinkTo(mImMeas, "TimeIInterrupt", step2p2, "InputX");

            SafeLinkTo(mImMeas, "EI_0.CalcPotential", step2p1, "InputY");
            SafeLinkTo(mImMeas, "EI_0.CalcPotential", step2p2, "InputY");

            // The linear fit's "a" and the exponential fit's "b" become the Eintercept input of
            // their own Ru parser.
            SafeLinkTo(step2p1, "a", calcRuLinear, "Eintercept");
            SafeLinkTo(step2p2, "b", calcRuExponential, "Eintercept");

            return thisExec;
        }

        #endregion Macro
	}
}

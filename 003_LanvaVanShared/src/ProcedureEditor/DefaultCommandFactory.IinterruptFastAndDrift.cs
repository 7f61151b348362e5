/*
 * Builds two ready-made procedure commands: one records a potential/current baseline and a
 * high-speed current-interrupt response, then derives the values named Ru linear and Ru
 * exponential; the other records integrator charge over time and fits a drift value. Each method
 * takes its root ExecCommandSequence from view data and appends child sequences in run order:
 * measurement first, then calculation, and for drift a final set step. SafeLinkTo calls at the end
 * wire outputs of earlier children to inputs of later ones by name, so those names must match the
 * parameters the children expose. The methods share no state, and both use
 * TheRenteria.DefaultInstance for hardware lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.ExperimentMonitor;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands.Functions;
using LanvaVan.Renteria.Levels;
using LanvaVan.Utils.Datastore;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria;
using LanvaVan.Graphics.Settings;
using System.Drawing;
using System.Windows.Documents;
using LanvaVan.Utils;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {




        static ICommand IinterruptFast(string viewdata)
        {
            // The view data is expected to yield an ExecCommandSequence; otherwise the cast gives
            // null and the next line throws.
            ExecCommandSequence command = DefaultFromViewData(viewdata) as ExecCommandSequence;

            command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorIInterrupt.Descriptor);

            // These five set-up options are exposed on the root command and pushed into children
            // by the links further down: InterruptTime goes to container3, and the StartX/EndX
            // pairs become the fit windows of the linear (0 to 0.5E-3 s) and exponential (0 to
            // 2.0E-3 s) regressions.
            ICommandParameter par0 = new CommandParameter(command, "InterruptTime", "", new ParameterObject(2.0E-3), IParameterDirection.In, "s", ParameterType.SetUpOption);
            command.CommandParameters13.Add(par0);
            ICommandParameter par2 = new CommandParameter(command, "StartXLinear", "", new ParameterObject(0.0), IParameterDirection.In, "s", ParameterType.SetUpOption);
            command.CommandParameters13.Add(par2);
            ICommandParameter par3 = new CommandParameter(command, "EndXLinear", "", new ParameterObject(0.5E-3), IParameterDirection.In, "s", ParameterType.SetUpOption);
            command.CommandParameters13.Add(par3);

            ICommandParameter par4 = new CommandParameter(command, "StartXExp", "", new ParameterObject(0.0), IParameterDirection.In, "s", ParameterType.SetUpOption);
            command.CommandParameters13.Add(par4);
            ICommandParameter par5 = new CommandParameter(command, "EndXExp", "", new ParameterObject(2.0E-3), IParameterDirection.In, "s", ParameterType.SetUpOption);
            command.CommandParameters13.Add(par5);

            #region Procedure
            ExecCommandSequence sequence0 = new ExecCommandSequence();
            sequence0.Text = "Measurements";
            command.Commands.Add(sequence0);


            // determine non IInteerupt data
            RecordLevelsContainer container1 = new RecordLevelsContainer();
            container1.Text = "Measure E0 and I0";
            LevelShort lvl1 = new LevelShort(0.1, 1000);
            lvl1.Text = "Level";
            lvl1.Parent = container1;
            container1.Commands.Add(lvl1);

            HEISampler sampler0 = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(),
                true,
                true,
                true );
            container1.SetSampler(sampler0);
            container1.ViewDataID = "HiddenMathParser";
            sequence0.Commands.Add(container1);


            // determine IInteerupt data
            RecordLevelsContainer container2 = new RecordLevelsContainer();
            container2.Text = "ADC stabilisation and PG302-PG128 Pulse (20us-350us)";
            container2.ViewDataID = "HiddenMathParser";

            // ADC autostabilisation
            LevelShort lvl2 = new LevelShort(0.2E-3, 10);
            lvl2.Text = "Pre";
            lvl2.Parent = container2;

            
            HEI hei1 = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            GetSetValues getsetvaluesHi = null;
            getsetvaluesHi = hei1.GetGetSetValueDescriptor().GetSetValues();
            lvl2.PreGetSetValues = new List<GetSetValue>();
            lvl2.PreGetSetValues.Add(DefaultSequences.GetAndPrepare(getsetvaluesHi, "IInterrupt", OnOff.On));

            // The value set is read from the descriptor again so that the post-value is prepared
            // separately from the pre-value.
            getsetvaluesHi = hei1.GetGetSetValueDescriptor().GetSetValues();
            lvl2.PostGetSetValues = new List<GetSetValue>();
            lvl2.PostGetSetValues.Add(DefaultSequences.GetAndPrepare(getsetvaluesHi, "IInterrupt", OnOff.Off));

            container2.Commands.Add(lvl2);

            // Only "Pre" is sampled; the following "Wait" level runs with Sample = false.
            lvl2.Sample = true;

            LevelShort lvl3 = new LevelShort(0.3, 10);
            lvl3.Text = "Wait";
            container2.Commands.Add(lvl3);

            lvl3.Sample = false;


            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(
                TheRenteria.DefaultInstance.GetInstrument(),
                false,
                true,
                true );
            container2.SetSampler(sampler);

            sequence0.Commands.Add(container2);
            
            // The variable has the base type but holds the IInterrupt subclass, whose parameter
            // collection must already contain every name indexed below ("Corrected time",
            // "TimeIInterrupt", etc.).
            HighspeedLevelsContainer container3 = new HighspeedLevelsContainerIInterrupt();
            container3.ViewDataID = "MeasIinterruptFastNotUsed";
            container3.Text = "Measure interrupt high speed";

            container3.HighSpeedAdc = TheRenteria.DefaultInstance.FindAdcHs();
            container3.SampleTime = 1.0E-6;

            container3.CommandParameters13["Corrected time"].ParameterType = ParameterType.Optional;
            container3.CommandParameters13["Levelcount"].ParameterType = ParameterType.Optional;
            container3.CommandParameters13["Index"].ParameterType = ParameterType.Optional;

            container3.CommandParameters13["InterruptTime"].Text = "Duration of interrupt (s)";
            container3.CommandParameters13["TimeIInterrupt"].Text = "Time from interrupt";
            // Joins "Calc" with the signal name to form the key, e.g. "CalcTime" when
            // SystemSignal.Time prints as "Time", the same spelling linked in
            // DetermineIntegratorDrift.
            container3.CommandParameters13["Calc" + SystemSignal.Time].ParameterType = ParameterType.Optional;



            sequence0.Commands.Add(container3);

            #endregion


            #region Calculate

            ExecCommandSequence calculate = new ExecCommandSequence();
            calculate.Text = "Calculations";
            command.Commands.Add(calculate);


            // E0 calculation
            ExpressionParserArray epa1 = new ExpressionParserArray();
            MathParser par1_0 = new MathParser();
            calculate.Commands.Add(par1_0);
            par1_0.TargetDepth = 0;
            par1_0.ViewDataID = "HiddenMathParser";
            par1_0.Text = "Calculate E0";
            par1_0.Function = "MEAN(Potential)";
            par1_0.SetKeys(epa1.Variables(par1_0.Function));
            par1_0.DestinationName = "E0";
            par1_0.DestinationUnit = "V";
            par1_0.AddOrRenameDestination(par1_0.DestinationName, par1_0.DestinationUnit);
            // DestinationSingleValue makes E0 a single number instead of an array, which the Ru
            // formulas then combine with I0 and the intercept.
            par1_0.DestinationSingleValue = true;

            // I0 calculation
            ExpressionParserArray epa2 = new ExpressionParserArray();
            MathParser par2_0 = new MathParser();
            calculate.Commands.Add(par2_0);
            par2_0.ViewDataID = "HiddenMathParser";
            par2_0.TargetDepth = 0;
            par2_0.Text = "Calculate I0";
            par2_0.Function = "MEAN(Current)";
            par2_0.SetKeys(epa2.Variables(par2_0.Function));
            par2_0.DestinationName = "I0";
            par2_0.DestinationUnit = "A";
            par2_0.AddOrRenameDestination(par2_0.DestinationName, par2_0.DestinationUnit);
            par2_0.DestinationSingleValue = true;


            // linear Eintercept
            MathRegression par3_0 = DefaultFromFactory("MathRegression") as MathRegression;
            par3_0.Text = "Determine Eintercept linear";
            par3_0.RegressionMode = AnalysisMode.Automatic;
            par3_0.RegressionMethod = MathRegression.RegressionType.Linear;
            par3_0.PolynomialOrder = 1;
            par3_0.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlot.Descriptor);


            par3_0.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D settings_3_0 = new NPlotSettingsTable2D();
            settings_3_0.ShowOrigin = true;
            par3_0.GeneralSettingsTable.NPlotSettingsTable2D = settings_3_0;
            NPlotDrawableSettingsTable drawableSettings_3_0 = new NPlotDrawableSettingsTable();
            drawableSettings_3_0.Color = Color.Teal;
            par3_0.GeneralSettingsTable.NPlotDrawableSettingsTable2D = drawableSettings_3_0;                            

            calculate.Commands.Add(par3_0);

            // exponential Eintercept
            MathRegression par3_1 = DefaultFromFactory("MathRegression") as MathRegression;
            par3_1.Text = "Determine Eintercept exponential";
            par3_1.RegressionMode = AnalysisMode.Automatic;
            par3_1.RegressionMethod = MathRegression.RegressionType.Exponential;
            par3_1.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlot.Descriptor);

            par3_1.GeneralSettingsTable = new GeneralSettingsTable();
            NPlotSettingsTable2D settings_3_1 = new NPlotSettingsTable2D();
            settings_3_1.ShowOrigin = true;
            par3_1.GeneralSettingsTable.NPlotSettingsTable2D = settings_3_1;
            NPlotDrawableSettingsTable drawableSettings_3_1 = new NPlotDrawableSettingsTable();
            drawableSettings_3_1.Color = Color.Red;
            par3_1.GeneralSettingsTable.NPlotDrawableSettingsTable2D = drawableSettings_3_1;

            calculate.Commands.Add(par3_1);

            ExpressionParserArray epa3_0 = new ExpressionParserArray();
            MathParser par4_0 = new MathParser();
            calculate.Commands.Add(par4_0);
            par4_0.ViewDataID = "HiddenMathParser";
            par4_0.Text = "Calculate Ru linear";
            par4_0.TargetDepth = 2;
            // Example: E0 = 0.50 V, Eintercept = 0.48 V and I0 = 0.01 A give (0.50 - 0.48) / 0.01
            // = 2 ohm.
            par4_0.Function = "(E0-Eintercept)/I0";
            par4_0.SetKeys(epa3_0.Variables(par4_0.Function));
            par4_0.DestinationName = "Ru linear";
            par4_0.DestinationUnit = Symbols.Ohm.ToString();
            par4_0.AddOrRenameDestination(par4_0.DestinationName, par4_0.DestinationUnit);
            par4_0.DestinationSingleValue = true;



            ExpressionParserArray epa3_1 = new ExpressionParserArray();

            MathParser par4_1 = new MathParser();
            calculate.Commands.Add(par4_1);
            par4_1.ViewDataID = "HiddenMathParser";
            par4_1.Text = "Calculate Ru exponential";
            par4_1.TargetDepth = 2;
            // Same formula as the linear case; only the Eintercept link source differs, so the two
            // results can be compared.
            par4_1.Function = "(E0-Eintercept)/I0";
            par4_1.SetKeys(epa3_1.Variables(par4_1.Function));
            par4_1.DestinationName = "Ru exponential";
            par4_1.DestinationUnit = Symbols.Ohm.ToString();
            par4_1.AddOrRenameDestination(par4_1.DestinationName, par4_1.DestinationUnit);
            par4_1.DestinationSingleValue = true;
            #endregion

            // The |= adds the Result flag and keeps whatever flags the parameter already had. The
            // lookup by destination name is done after the parsers have been built and added.
            command.CommandParameters13["Ru linear"].ParameterType |= ParameterType.Result;
            command.CommandParameters13["Ru exponential"].ParameterType |= ParameterType.Result;

            // Link
            SafeLinkTo(container3, "InterruptTime", command, "InterruptTime");

            SafeLinkTo(par3_0, "StartX", command, "StartXLinear");
            SafeLinkTo(par3_0, "EndX", command, "EndXLinear");

            SafeLinkTo(par3_1, "StartX", command, "StartXExp");
            SafeLinkTo(par3_1, "EndX", command, "EndXExp");


            // E0 and I0 each feed both Ru parsers, so the two results differ only by their
            // intercept.
            SafeLinkTo(par1_0, "E0", par4_0, "E0");
            SafeLinkTo(par1_0, "E0", par4_1, "E0");

            SafeLinkTo(par2_0, "I0", par4_0, "I0");
            SafeLinkTo(par2_0, "I0", par4_1, "I0");

            SafeLinkTo(container1, "EI_0.CalcCurrent", par2_0, "Current");
            SafeLinkTo(container1, "EI_0.CalcPotential", par1_0, "Potential");

            SafeLinkTo(container3, "TimeIInterrupt", par3_0, "InputX");
            SafeLinkTo(container3, "TimeIInterrupt", par3_1, "InputX");

            SafeLinkTo(container3, "Channel1", par3_0, "InputY");
            SafeLinkTo(container3, "Channel1", par3_1, "InputY");

            // The two fits supply different coefficients as Eintercept: "a" from the linear fit,
            // "b" from the exponential fit.
            SafeLinkTo(par3_0, "a", par4_0, "Eintercept");
            SafeLinkTo(par3_1, "b", par4_1, "Eintercept");

            return command;
        }


        // Determine drift
        static ICommand DetermineIntegratorDrift(string viewdata)
        {

            ExecCommandSequence command = DefaultFromViewData(viewdata) as ExecCommandSequence;


            Instrument instr = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instr.ElectrochemicalInterface;


            // The integrator must also implement IGetSetValueDescriptor; otherwise the cast gives
            // null and the first call on the descriptor throws.
            HRenteriaModuleBase integrator0 = TheRenteria.DefaultInstance.FindIntegrator();
            IGetSetValueDescriptor integrator0Descriptor = integrator0 as IGetSetValueDescriptor;



            #region Measure drift
            //
            // Measure drift
            //
            ExecCommandSequence cAddChargeConst = new ExecCommandSequence();
            cAddChargeConst.Text = "Measure charge";
            cAddChargeConst.ViewDataID = "HiddenMathParser";
            command.Commands.Add(cAddChargeConst);

            // Each setting is added only when GetAndPrepare returns non-null, so a name the
            // descriptor lacks is skipped instead of adding a null entry. Cell goes Off, Discharge
            // On, and Drift is zeroed before recording; getSet3 later replaces Drift with the
            // fitted value.
            FHGetSetValues getSet1 = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getParameters = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValues GetGetSetParameters = integrator0Descriptor.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gs;// temp object
            if ((gs = DefaultSequences.GetAndPrepare(getParameters, "Cell", OnOff.Off)) != null)
                getSet1.GetSetValues.Add(gs);
            if ((gs = DefaultSequences.GetAndPrepare(GetGetSetParameters, "Discharge", OnOff.On)) != null)
                getSet1.GetSetValues.Add(gs);
            if ((gs = DefaultSequences.GetAndPrepare(GetGetSetParameters, "Drift", 0.0)) != null)
                getSet1.GetSetValues.Add(gs);
            cAddChargeConst.Commands.Add(getSet1);

            // This wait sits between switching Discharge On in getSet1 and Off in getSet2, so it
            // sets how long the discharge stays active.
            FHWait command2 = DefaultFromFactory("FHWait") as FHWait;
            command2.CommandParameters13["Time"].Value = 0.005;
            command2.CommandParameters13["Interval time"].Value = 10000;
            cAddChargeConst.Commands.Add(command2);

            // Read from the descriptor again before discharge is turned Off and IntegrationTime is
            // set to Hold, just ahead of the recording level.
            FHGetSetValues getSet2 = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues GetGetSetParameters2 = integrator0Descriptor.GetGetSetValueDescriptor().GetSetValues();
            if ((gs = DefaultSequences.GetAndPrepare(GetGetSetParameters2, "Discharge", OnOff.Off)) != null)
                getSet2.GetSetValues.Add(gs);
            if ((gs = DefaultSequences.GetAndPrepare(GetGetSetParameters2, "IntegrationTime", I20.IntegrationTimeDef.Hold)) != null)
                getSet2.GetSetValues.Add(gs);
            cAddChargeConst.Commands.Add(getSet2);


            // Unlike the other children, this level comes from view data instead of the factory.
            // SkipCellCheck is set here because getSet1 has already switched the cell Off.
            FHLevel command3 = DefaultFromViewData("FHLevel") as FHLevel;
            command3.CommandParameters13["Duration"].Value = 2;
            command3.CommandParameters13["Interval time in µs"].Value = 0.1;
            command3.GeneralSettingsTable = new GeneralSettingsTable();
            command3.GeneralSettingsTable.Add("SkipCellCheck", true);

            HEISampler sampler3 = new HEISampler();
            ModuleSignals signals = instr.Signals.CollectModuleSignals(integrator0);
            // An integrator charge segment is added only when the integrator exposes the
            // Integrator signal; otherwise sampler3 is attached with no segments.
            if (signals.GetRawPropertyCollection().Contains(SystemSignal.Integrator.ToString()))
            {
                var seg = new SampleSegmentAdc164(0, true);
                sampler3.HTimeProperty = instr.Signals.RawProperties.SearchProperty(SystemSignal.Time) as HRawPropertyTime;
                HRawPropertyIntegrator rpi3 = signals.GetRawPropertyCollection()[SystemSignal.Integrator] as HRawPropertyIntegrator;
                seg.Adc164SegmentItems.Add(rpi3, HRawPropertyIntegrator.CalcTypes.Charge);
                sampler3.SampleSegments.Add(seg);

                // Only one segment was added just above, so this loop sets SampleTechnique.Normal
                // on that single Adc164 segment.
                foreach (ISampleSegment seg3 in sampler3.SampleSegments)
                    if (seg3 is SampleSegmentAdc164)
                        (seg3 as SampleSegmentAdc164).SampleTechnique = SampleTechnique.Normal;
            }

            command3.SetSampler(sampler3);
            cAddChargeConst.Commands.Add(command3);
            #endregion


            #region Calc drift

            ExecCommandSequence cCalculate = new ExecCommandSequence();
            cCalculate.Text = "Calculate drift";
            command.Commands.Add(cCalculate);

            // Fits the recorded integrator charge (InputY) against CalcTime (InputX). Example:
            // charge going from 0 to 4.0E-9 over a Duration of 2 gives a slope of 2.0E-9.
            MathRegression command4 = DefaultFromFactory("MathRegression") as MathRegression;
            command4.RegressionMode = AnalysisMode.Automatic;
            command4.RegressionMethod = MathRegression.RegressionType.Linear;
            command4.PolynomialOrder = 1;
            command4.ViewDataID = "HiddenMathParser";
            cCalculate.Commands.Add(command4);

            // 5 set
            ExecCommandSequence cSet = new ExecCommandSequence();
            cSet.Text = "Set drift";
            cSet.ViewDataID = "HiddenMathParser";
            command.Commands.Add(cSet);

            // The 0.0 here is the Drift value held until the link from command4's "b" supplies the
            // fitted result.
            FHGetSetValues getSet3 = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            gs = DefaultSequences.GetAndPrepare(integrator0Descriptor.GetGetSetValueDescriptor().GetSetValues(), "Drift", 0.0);
            if (gs != null)
                getSet3.GetSetValues.Add(gs);
            cSet.Commands.Add(getSet3);


            #endregion

            // Link
            SafeLinkTo(command3, "CalcTime", command4, "InputX");
            // The "Integrator_0.CalcIntegrator" output depends on the charge segment added above;
            // if that branch was skipped, command3 records no integrator data for this link.
            SafeLinkTo(command3, "Integrator_0.CalcIntegrator", command4, "InputY");
            // Moves the fitted coefficient "b" into the integrator's Drift setting. This closes
            // the cycle that started with Drift set to 0.0 in getSet1.
            SafeLinkTo(command4, "b", getSet3, "Integrator_0.Drift");

            return command;
        }
    }
}

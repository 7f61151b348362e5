/*
 * Keeps a static table that maps command type names to the CommandCreator methods that build each
 * command of that type. It also has a helper that links two command parameters after checking that
 * both exist and which way the value flows. InitializeCommands empties the shared dictionary and
 * fills it again, one Add per name. A few groups of entries are added only when
 * EcoEnvironment.ShowHiddenModules is true, so the set of keys depends on that flag when the
 * method runs. SafeLinkTo is separate from the table: it returns early on missing input and traces
 * a warning for absent names and for a flow that looks reversed.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// The shared name-to-creator table. Being readonly, the field always refers to the same
        /// dictionary object, but its contents are cleared and refilled by InitializeCommands.
        /// </summary>
        private static readonly Dictionary<string, CommandCreator> _defaultCommands;
        /// <summary>
        /// Wraps the field with no extra logic, so reading DefaultCommands and reading
        /// _defaultCommands give the same dictionary.
        /// </summary>
        private static Dictionary<string, CommandCreator> DefaultCommands
        {
            get
            {
                // Returns the live dictionary, not a copy, so callers that change it change what
                // every later lookup sees.
                return _defaultCommands;
            }
        }

        /// <summary>
        /// Rebuilds the whole table in one pass. Dictionary.Add throws ArgumentException on a key
        /// already present, so each name may appear only once across all branches. A repeat would
        /// stop the method partway and leave the table holding only the entries added before it.
        /// </summary>
        private static void InitializeCommands()
        {
            // Emptying first lets the method run more than once without Add throwing on names from
            // the earlier run. It also means entries gated by ShowHiddenModules follow the flag's
            // value at the time of this run.
            DefaultCommands.Clear();
            // Keys are the exact, case-sensitive names to look up; the value is the method group
            // converted to CommandCreator, which is called later rather than here.
            DefaultCommands.Add("CorrosionRateTafelSlopeCommand", CorrosionRateTafelSlope);
            DefaultCommands.Add("CorrosionRateFitCommand", CorrosionRateFit);
            DefaultCommands.Add("CorrosionRatePolarizationResistanceCommand", CorrosionRatePolarizationResistance);
            DefaultCommands.Add("FitAndSimulationCommand", FitAndSimulation);

            // These names share the single DefaultFromViewData creator, so one method stands
            // behind every such key; giving a name its own creator means changing only its value
            // here.
            DefaultCommands.Add("ExecCommandInputBox", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandMessageBox", DefaultFromViewData);
            DefaultCommands.Add("ProcedureInfoCommand", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandRepeatCount", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandTimedRepeat", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandForeach", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandIncrementParameter", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandIncrementParameterWithSignal", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandSequence", DefaultFromViewData);
            DefaultCommands.Add("ExecCommandPlaySound", DefaultFromViewData);

            // The @ prefix makes these verbatim strings, but with no backslashes or quotes inside
            // they are the same keys as the plain strings used elsewhere.
            DefaultCommands.Add(@"HSequenceBasicPStatVA", HSequenceBasicPStatVA);
            DefaultCommands.Add(@"HSequenceBasicPStatPA", HSequenceBasicPStatPA);
            DefaultCommands.Add(@"HSequenceBasicPStatCV", HSequenceBasicPStatCV);
            DefaultCommands.Add(@"HSequenceBasicGStatCV", HSequenceBasicGStatCV);
            // While ShowHiddenModules is false, these two names never become keys, so the table
            // simply holds no creator for them.
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add(@"HSequenceConstantPowerCV", HSequenceConstantPowerCV);
                DefaultCommands.Add(@"HSequenceConstantResistanceCV", HSequenceConstantResistanceCV);
            }
            // The gated and ungated entries are interleaved, so the ungated CM entries here are
            // added whatever the flag's value.
            DefaultCommands.Add(@"HSequenceBasicPStatCM", HSequenceBasicPStatCM);
            DefaultCommands.Add(@"HSequenceBasicGStatCM", HSequenceBasicGStatCM);
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add(@"HSequenceConstantPowerCM", HSequenceConstantPowerCM);
                DefaultCommands.Add(@"HSequenceConstantResistanceCM", HSequenceConstantResistanceCM);
            }
            // Of the setpoint commands, only FHSetSetpointResistance below gets its own creator;
            // the rest of this group use DefaultFromViewData.
            DefaultCommands.Add(@"FHGetSetValues", DefaultFromViewData);
            DefaultCommands.Add(@"FHSetSetpointPotential", DefaultFromViewData);
            DefaultCommands.Add(@"FHSetSetpointCurrent", DefaultFromViewData);
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add(@"FHSetSetpointPower", DefaultFromViewData);
                // Both setpoint entries in this block exist only when hidden modules are shown,
                // even though they use different creators.
                DefaultCommands.Add(@"FHSetSetpointResistance", FHSetSetpointResistance);
            }
            DefaultCommands.Add(@"FHSwitchCell", DefaultFromViewData);
            DefaultCommands.Add(@"FHSetReference", DefaultFromViewData);
            // From here on the keys and creator names often differ:
            // "FHPotentiometricStrippingAnalysis" maps to PotentiometricStrippingAnalysis. Only
            // the key string has to match what callers look up.
            DefaultCommands.Add(@"FHPurgeWait", FHPurgeWait);
            DefaultCommands.Add(@"GetSetValuesStirrer", GetSetValuesStirrer);
            DefaultCommands.Add(@"GetSetValuesNewDrop", GetSetValuesNewDrop);
            DefaultCommands.Add(@"FHPotentiometricStrippingAnalysis", PotentiometricStrippingAnalysis);
            DefaultCommands.Add(@"FHCCPotentiometricStrippingAnalysis", CCPotentiometricStrippingAnalysis);

            // The key ends in 2, but the creator is CyclicVoltammetry; renaming either one does
            // not change the other.
            DefaultCommands.Add("FHCyclicVoltammetry2", CyclicVoltammetry);
            DefaultCommands.Add("FHCyclicVoltammetry2Galvanostatic", CyclicVoltammetryGalv);
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add("FHCyclicVoltammetryConstantPower", CyclicVoltammetryCP);
                DefaultCommands.Add("FHCyclicVoltammetryConstantResistance", CyclicVoltammetryCR);
            }
            // These two keys use their own creator names unchanged, unlike the FH-prefixed sweep
            // entries after them.
            DefaultCommands.Add("CVLinearScanAdcHs", CVLinearScanAdcHs);
            DefaultCommands.Add("CVLinearScanAdc164", CVLinearScanAdc164);
            DefaultCommands.Add(@"FHLinearSweep", LinearSweep);
            DefaultCommands.Add(@"DifferentialPulse", DifferentialPulse);
            DefaultCommands.Add(@"SquareWave", SquareWave);
            DefaultCommands.Add(@"SampledDC", SampledDC);
            DefaultCommands.Add(@"NormalPulse", NormalPulse);
            DefaultCommands.Add(@"DifferentialNormalPulse", DifferentialNormalPulse);
            DefaultCommands.Add(@"FHACVoltammetry", ACVoltammetry);
            DefaultCommands.Add(@"FHLinearSweepGalvanostatic", LinearSweepGalv);
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add(@"FHLinearSweepConstantPower", LinearSweepConstantPower);
                DefaultCommands.Add(@"FHLinearSweepConstantResistance", LinearSweepConstantResistance);
            }

            // For example, "FHLevel" maps to RecordSignals, so a lookup by the key reaches a
            // creator whose name shares nothing with it.
            DefaultCommands.Add(@"FHLevel", RecordSignals);
            DefaultCommands.Add(@"FHLevelGalvanostatic", RecordSignalsGalv);
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add(@"FHLevelConstantPower", RecordSignalsConstantPower);
                DefaultCommands.Add(@"FHLevelConstantResistance", RecordSignalsConstantResistance);
            }
            // "Levels" and "HighspeedLevelsContainer" map to the ChronoMethods creators, not to
            // creators named after the keys.
            DefaultCommands.Add(@"FHLevelOcp", OcpCommand);
            DefaultCommands.Add(@"Levels", ChronoMethods);
            DefaultCommands.Add(@"LevelsGalvanostatic", ChronoMethodsGalv);
            DefaultCommands.Add(@"HighspeedLevelsContainer", ChronoMethodsHs);
            DefaultCommands.Add(@"HighspeedLevelsContainerGalv", ChronoMethodsHsGalv);
            DefaultCommands.Add(@"FHPreCurrentRangingCV", DefaultFromViewData);
            // The three FIA measurement keys each have their own creator, unlike FHSampler and the
            // DAC setters below, which use the shared default.
            DefaultCommands.Add("FIAMeasPotentiostatic", FIAMeasPotentiostatic);
            DefaultCommands.Add("FIAMeasGalvanostatic", FIAMeasGalvanostatic);
            DefaultCommands.Add("FIAMeasExternal", FIAMeasExternal);
            DefaultCommands.Add("EfmMeasurement", EfmMeasurement);
            DefaultCommands.Add("FHSampler", DefaultFromViewData);
            DefaultCommands.Add("FHSetValueDac164", DefaultFromViewData);
            DefaultCommands.Add("FHSetVoltageDac164", DefaultFromViewData);
            DefaultCommands.Add("FHEcdOffset", DefaultFromViewData);
            DefaultCommands.Add("FHEqcmOffset", DefaultFromViewData);
            DefaultCommands.Add("FHRefDetermination", RefDetermination);
            DefaultCommands.Add("FHWait", DefaultFromViewData);

            // The signal and math section mixes shared-default keys with ones that have their own
            // creator, such as MathSmoothSavitzkyGolay and ScanSelector.
            DefaultCommands.Add("SignalBuilderCommand", DefaultFromViewData);
            DefaultCommands.Add("SignalSetCommand", DefaultFromViewData);
            DefaultCommands.Add("ScanSelector", ScanSelector);
            DefaultCommands.Add("SignalWindowerCommand", DefaultFromViewData);
            DefaultCommands.Add("MathParser", DefaultFromViewData);
            DefaultCommands.Add("MathSmoothSavitzkyGolay", SmoothSavitzkyGolay);
            DefaultCommands.Add("MathSmoothFft", SmoothFft);
            DefaultCommands.Add(@"PeakSearchCommand", DefaultFromViewData);
            DefaultCommands.Add("MathDifferentiation", Differentiation);
            DefaultCommands.Add("MathIntegration", Integration);
            DefaultCommands.Add("MathInterpolateLinear", DefaultFromViewData);
            DefaultCommands.Add("ConvolutionCommand", Convolution);
            DefaultCommands.Add("MathFft", Fft);
            DefaultCommands.Add("CalculateCharge", CalculateCharge);
            DefaultCommands.Add("MathSignalAsciiReader", MathSignalAsciiReader);
            DefaultCommands.Add("MathSignalAsciiWriter", MathSignalAsciiWriter);
            DefaultCommands.Add("MathSignalReader", MathSignalReader);
            DefaultCommands.Add("FraSignalReader", FraSignalReader);
            DefaultCommands.Add("BatterySignalReader", BatterySignalReader);
            DefaultCommands.Add("MathInterpolate", DefaultFromViewData);
            DefaultCommands.Add("MathSignalGenerator", DefaultFromViewData);
            DefaultCommands.Add("MathShrink", DefaultFromViewData);
            DefaultCommands.Add("MathRegression", DefaultFromViewData);
            DefaultCommands.Add("KronigKramersCommand", KronigKramersCommand);
            // "CircleFitCommand" maps to CircFitBaseline, while "ElectrochemicalCircleFitCommand"
            // keeps its own name as the creator.
            DefaultCommands.Add("CircleFitCommand", CircFitBaseline);
            DefaultCommands.Add("ElectrochemicalCircleFitCommand", ElectrochemicalCircleFitCommand);

            // Each fit key here maps to a creator with a Baseline suffix, for example
            // "MovingAverageFitCommand" to MovingAverageBaseline.
            DefaultCommands.Add("ExponentialFitCommand", ExpFitBaseline);
            DefaultCommands.Add("PolynomialFixedOrderFitCommand", PolFixBaseline);
            DefaultCommands.Add("PolynomialMaxOrderFitCommand", PolMaxBaseline);
            DefaultCommands.Add("MovingAverageFitCommand", MovingAverageBaseline);

            DefaultCommands.Add("IndexerCommand", DefaultFromViewData);

            // Each array accessor name has a creator of the same name.
            DefaultCommands.Add("GetArraySize", GetArraySize);
            DefaultCommands.Add("GetArrayItem", GetArrayItem);
            DefaultCommands.Add("GetFirstArrayItem", GetFirstArrayItem);
            DefaultCommands.Add("GetLastArrayItem", GetLastArrayItem);

            // Every external device and temperature command in this block uses the shared
            // DefaultFromViewData creator.
            DefaultCommands.Add(@"ExternalDeviceCommandInitialize", DefaultFromViewData);
            DefaultCommands.Add(@"ExternalDeviceCommandClose", DefaultFromViewData);
            DefaultCommands.Add(@"ExternalDeviceCommandSend", DefaultFromViewData);
            DefaultCommands.Add(@"ExternalDeviceCommandReceive", DefaultFromViewData);
            DefaultCommands.Add(@"ExternalDeviceCommandSpecial", DefaultFromViewData);
            DefaultCommands.Add(@"BrilatoSetTemperatureCommand", DefaultFromViewData);
            DefaultCommands.Add(@"BrilatoGetTemperatureCommand", DefaultFromViewData);

            // RDE on and off are two keys with two separate creators, not one creator with a
            // setting.
            DefaultCommands.Add("AutolabRDE", AutolabRDE);
            DefaultCommands.Add("AutolabRDEoff", AutolabRDEoff);
            DefaultCommands.Add(@"PotentialBIPOT", PotentialBIPOT);
            DefaultCommands.Add(@"PxMeasTemp", DefaultFromViewData);

            // Most plot keys drop the "Plots" prefix in their creator name: "PlotsIvsE" maps to
            // IvsE. Others keep it, such as "PlotsDerivative" to PlotsDerivative.
            DefaultCommands.Add("PlotsIvsE", IvsE);
            DefaultCommands.Add(@"PlotsdeltaIvsE", deltaIvsE);
            DefaultCommands.Add("PlotsIintvsE", IintvsE);
            DefaultCommands.Add("PlotsIvst", Ivst);
            DefaultCommands.Add("PlotsLogivsE", LogivsE);
            DefaultCommands.Add("PlotsLogIvsLogt", LogIvsLogt);
            DefaultCommands.Add("PlotsIWE2vsE", IWE2vsE);
            DefaultCommands.Add("PlotsQvsE", QvsE);
            DefaultCommands.Add("PlotsQvst", Qvst);
            DefaultCommands.Add("PlotsEvsI", EvsI);
            DefaultCommands.Add("PlotsEvst", Evst);
            DefaultCommands.Add("PlotsEvsLogi", EvsLogi);
            // The key says LogEvsLogt, but the creator is EvsLogt; the key is what has to stay
            // stable.
            DefaultCommands.Add("PlotsLogEvsLogt", EvsLogt);
            DefaultCommands.Add("PlotsFreqvsE", FreqvsE);
            DefaultCommands.Add("PlotsDerivative", PlotsDerivative);
            DefaultCommands.Add("PlotsSGSmooth", PlotsSGSmooth);
            DefaultCommands.Add("PlotsFftSmooth", PlotsFftSmooth);
            DefaultCommands.Add("PlotsIntegrate", PlotsIntegrate);
            DefaultCommands.Add("PlotsFft", PlotsFft);
            DefaultCommands.Add("PlotsEcnEpsd", PlotsEcnEpsd);
            DefaultCommands.Add("PlotsEcnIpsd", PlotsEcnIpsd);
            DefaultCommands.Add("PlotsEcnImp", PlotsEcnImp);
            DefaultCommands.Add("PlotsIacvsE", PlotsIacvsE);
            DefaultCommands.Add("PlotsIacrvsE", PlotsIacrvsE);
            DefaultCommands.Add("PlotsIacivsE", PlotsIacivsE);
            DefaultCommands.Add("PlotsYvsE", PlotsYvsE);
            DefaultCommands.Add("PlotsYrvsE", PlotsYrvsE);
            DefaultCommands.Add("PlotsYivsE", PlotsYivsE);

            // All six power and resistance plot keys are present only when hidden modules are
            // shown.
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add("PlotsEvsP", PlotsEvsP);
                DefaultCommands.Add("PlotsIvsP", PlotsIvsP);
                DefaultCommands.Add("PlotsPvst", PlotsPvst);
                DefaultCommands.Add("PlotsEvsR", PlotsEvsR);
                DefaultCommands.Add("PlotsIvsR", PlotsIvsR);
                DefaultCommands.Add("PlotsRvst", PlotsRvst);
            }

            // These plot keys drop the prefix, so "PlotsLevich" maps to Levich and "PlotsRagone"
            // maps to Ragone.
            DefaultCommands.Add("PlotsLevich", Levich);
            DefaultCommands.Add("PlotsKouteckyLevich", KouteckyLevich);
            DefaultCommands.Add("PlotsCalcLevich", CalcLevich);
            DefaultCommands.Add("PlotsPower", Power);
            DefaultCommands.Add("PlotsRagone", Ragone);
            DefaultCommands.Add("PlotsNyquist", Nyquist);
            DefaultCommands.Add("PlotsBodeModulus", BodeModulus);
            DefaultCommands.Add("PlotsBodePhase", BodePhase);
            DefaultCommands.Add("PlotsNyquistAdmittance", NyquistAdmittance);
            DefaultCommands.Add("PlotsEpsilon", PlotsEpsilon);
            DefaultCommands.Add("PlotsAllFraData", PlotsAllFraData);
            DefaultCommands.Add("PlotsResidualReal", ResidualReal);
            DefaultCommands.Add("PlotsResidualImaginary", ResidualImaginary);
            // This key has no "Plots" prefix even though it sits among the plot entries; it maps
            // to a creator of the same name.
            DefaultCommands.Add("PotentialScanData", PotentialScanData);
            DefaultCommands.Add("PlotsMottCs", MottCs);
            DefaultCommands.Add("PlotsMottCp", MottCp);
            DefaultCommands.Add("PlotsEacvst", Eacvst);
            DefaultCommands.Add("PlotsIacvst", Iacvst);
            DefaultCommands.Add("PlotsEresvst", Eresvst);
            DefaultCommands.Add("PlotsIresvst", Iresvst);
            DefaultCommands.Add("PlotsLissajous", Lissajous);
            DefaultCommands.Add("PlotsAccuracy", Accuracy);
            DefaultCommands.Add("PlotsValuesVsWavelength", PlotsValuesVsWavelength);

            // Each Dosino action is a separate key with a creator of the same name.
            DefaultCommands.Add(@"DosinoDose", DosinoDose);
            DefaultCommands.Add(@"DosinoEmpty", DosinoEmpty);
            DefaultCommands.Add(@"DosinoExchange", DosinoExchange);
            DefaultCommands.Add(@"DosinoFill", DosinoFill);
            DefaultCommands.Add(@"DosinoPrepare", DosinoPrepare);
            DefaultCommands.Add(@"DosinoToEnd", DosinoToEnd);

            // Each sample processor action likewise has its own key and matching creator, as does
            // StirrerSpeed at the end of the group.
            DefaultCommands.Add(@"SampleProcessorLift", SampleProcessorLift);
            DefaultCommands.Add(@"SampleProcessorMove", SampleProcessorMove);
            DefaultCommands.Add(@"SampleProcessorValve", SampleProcessorValve);
            DefaultCommands.Add(@"SampleProcessorPump", SampleProcessorPump);
            DefaultCommands.Add(@"SampleProcessorSwing", SampleProcessorSwing);
            DefaultCommands.Add(@"SampleProcessorStir", SampleProcessorStir);
            DefaultCommands.Add(@"SampleProcessorInject", SampleProcessorInject);
            DefaultCommands.Add(@"SampleProcessorPerPump", SampleProcessorPerPump);
            DefaultCommands.Add(@"StirrerSpeed", StirrerSpeed);

            // The get and set keys have separate creators, named exactly like the keys.
            DefaultCommands.Add("DigitalIO_get", DigitalIO_get);
            DefaultCommands.Add("DigitalIO_set", DigitalIO_set);

            // Only WaitForDevice in this group has its own creator; the other four use the shared
            // default.
            DefaultCommands.Add("WaitForRemoteInputs", DefaultFromViewData);
            DefaultCommands.Add("WaitForDevice", WaitForDevice);
            DefaultCommands.Add("SMTPMailCommand", DefaultFromViewData);
            DefaultCommands.Add("TextParserCommand", DefaultFromViewData);
            DefaultCommands.Add("WaitForDioTrigger", DefaultFromViewData);

            DefaultCommands.Add(@"FIAMeasurement", FIAMeasurement);
            // The key "FIAScan" maps to ForEachFIASetting, so the two names do not match.
            DefaultCommands.Add(@"FIAScan", ForEachFIASetting);

            DefaultCommands.Add(@"ExecCommandMultiParamForeach", DefaultFromViewData);

            // Both sync keys use the shared default creator.
            DefaultCommands.Add(@"FHSoftSync", DefaultFromViewData);
            DefaultCommands.Add(@"FHHardSyncSystat", DefaultFromViewData);

            // All six Dotnet keys share DefaultFromViewData, so they differ only by key in this
            // table.
            DefaultCommands.Add(@"DotnetClass", DefaultFromViewData);
            DefaultCommands.Add(@"DotnetCreator", DefaultFromViewData);
            DefaultCommands.Add(@"DotnetInvoker", DefaultFromViewData);
            DefaultCommands.Add(@"DotnetField", DefaultFromViewData);
            DefaultCommands.Add(@"DotnetFieldStatic", DefaultFromViewData);
            DefaultCommands.Add(@"DotnetCast", DefaultFromViewData);

            DefaultCommands.Add(@"NoiseAnalysisCommand", NoiseAnalysis);

            // Note the key spelling "IinterruptCommand"; lookups must use it exactly, while its
            // creator is Iinterrupt.
            DefaultCommands.Add(@"IinterruptCommand", Iinterrupt);
            DefaultCommands.Add(@"IinterruptFast", IinterruptFast);

            DefaultCommands.Add(@"DetermineIntegratorDrift", DetermineIntegratorDrift);

            // Three export keys, each with its own creator.
            DefaultCommands.Add(@"ExportToZViewCommand", ExportToZViewCommand);
            DefaultCommands.Add(@"ExportToExcelCommand", ExportToExcelCommand);
            DefaultCommands.Add(@"ExportToRelaxIS", ExportToRelaxIS);
            if (EcoEnvironment.ShowHiddenModules)
            {
                // This is the only gated entry that uses the shared default creator.
                DefaultCommands.Add(@"ImpedanceAnalyzerSimulatorCommand", DefaultFromViewData);
            }
            DefaultCommands.Add(@"ClearPlotCommand", DefaultFromViewData);
            DefaultCommands.Add(@"IrDropCorrection", DefaultFromViewData);
            DefaultCommands.Add(@"ExecCommandWelderenStart", DefaultFromViewData);
            DefaultCommands.Add(@"ExecCommandWelderenStop", DefaultFromViewData);
            DefaultCommands.Add(@"ExecCommandSpectroSingleShot", DefaultFromViewData);
            // When hidden modules are shown, five MP keys are added. "MPInterpolate" maps to
            // MPExpand, not to a creator named after the key.
            if (EcoEnvironment.ShowHiddenModules)
            {
                DefaultCommands.Add("MPDerivative", MPDerivative);
                DefaultCommands.Add("MPIntegrate", MPIntegrate);
                DefaultCommands.Add("MPSmoothSavitzkyGolay", MPSmoothSavitzkyGolay);
                DefaultCommands.Add("MPInterpolate", MPExpand);
                DefaultCommands.Add("MPShrink", MPShrink);
            }
            // "FHGetSetValuesExternal" maps to ControlExternalDevice, a creator whose name differs
            // from the key.
            DefaultCommands.Add(@"FHGetSetValuesExternal", ControlExternalDevice);
            // The last Add; any name added after this also has to be unique across every branch
            // above.
            DefaultCommands.Add(@"FHRepeat", DefaultFromViewData);
        }

        /// <summary>
        /// Links parameter p1 of command c1 to parameter p2 of command c2, but only when
        /// both commands exist and both hold the named parameters; a link not made for a missing
        /// name, or one that gives a value the wrong way round, is traced as a warning.
        /// </summary>
        internal static void SafeLinkTo(ICommand c1, string p1, ICommand c2, string p2)
        {
            // A null command or a null or empty name quietly does nothing, so callers can pass
            // steps that may not have been created without checking them first.
            if (c1 == null || string.IsNullOrEmpty(p1) || c2 == null || string.IsNullOrEmpty(p2))
                return;

            // Parameter collections that are null end the call silently, with no warning, unlike
            // missing names below.
            if (c1.CommandParameters13 == null || c2.CommandParameters13 == null)
                return;

            // Both names are checked before any indexing, so the indexer reads that follow only
            // see names that Contains has accepted.
            if (!c1.CommandParameters13.Contains(p1) || !c2.CommandParameters13.Contains(p2))
            {
                // Names of both commands and both parameters go into the trace, then the method
                // returns without linking.
                EcoTrace.TraceWarning("Link not made: '{0}' has no {1} or '{2}' has no {3}", c1.Text, p1, c2.Text, p2);
                return;
            }

            // The direction is fixed: the parameter of c1 is the one whose LinkTo is called, with
            // the parameter of c2 as its argument (LinkTo itself turns an output named first toward
            // an input). The parameter that takes the value is to be one the value flows into.
            ICommandParameter taker = c1.CommandParameters13[p1], giver = c2.CommandParameters13[p2];
            // Swapping only changes which side the warning check below treats as the receiver; the
            // link itself is still made in the original order. Example: p1 Out and p2 In swap, so
            // taker becomes the In parameter and no warning follows.
            if (taker.Direction == IParameterDirection.Out && giver.Direction == IParameterDirection.In)
            {
                taker = giver;
                giver = c1.CommandParameters13[p1];
            }
            // Cases that warn: taker Out after the swap check, such as both Out or Out with InOut,
            // and taker InOut with giver In. For example, p1 InOut with p2 Out, or p1 In with p2
            // InOut, pass without a warning.
            if (taker.Direction == IParameterDirection.Out || (taker.Direction == IParameterDirection.InOut && giver.Direction == IParameterDirection.In))
                EcoTrace.TraceWarning("Link the wrong way round: {0} of '{1}' to {2} of '{3}'", p1, c1.Text, p2, c2.Text);
            // The link is made whether or not a warning was traced. The method reads both
            // parameters from the collections again, so taker and giver after any swap play no
            // part here.
            c1.CommandParameters13[p1].LinkTo(c2.CommandParameters13[p2]);
        }
    }
}

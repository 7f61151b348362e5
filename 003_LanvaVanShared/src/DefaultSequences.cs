/*
 * Builds ready-made command trees for an electrochemical instrument and wraps them for use as
 * standard procedures. Small demo sequences (message box, cyclic voltammetry, waits, repeat loops,
 * a three-level cell test) are assembled from function handlers nested inside ExecCommandSequence
 * and ExecCommandRepeatCount containers. GetCommandSequence picks a standard procedure by enum,
 * and GetStandardProcedureDescription extends it with module signals, properties, a timestamp and
 * remarks. Helpers attach samplers, options, automatic current ranging, end-of-run get/set values
 * and signal sets to the built trees. Several builders reach the instrument through
 * TheRenteria.DefaultInstance, so that instance must be usable when they run.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.ViewData;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        /// <summary>
        /// Shows a message box and waits or ok
        /// </summary>
        /// <param name="message">Message to be shown</param>
        /// <returns></returns>
        public static ExecCommandSequence CreateMsgBox(string message)
        {
            // The sequence is labelled with the second argument, "MsgBox"; the message box is its
            // only child command.
            ExecCommandSequence command = CreateBaseSequence("ProcedureMsgBox", "MsgBox");
            command.Commands.Add(new ExecCommandMessageBox(message));
            return command;
        }

        /// <summary>
        /// Creates a simple cyclic voltammetry sequence
        /// used in the build in methods
        /// </summary>
        /// <returns></returns>
        public static ExecCommandSequence CreateSimpleCV()
        {
            // The outer sequence only carries the display text, while the CV steps sit in a nested
            // sequence so the same builder can also be reused inside CreateLoopCV's repeat loop.
            ExecCommandSequence command = new ExecCommandSequence() { Text = "Simple cv" };
            IExecCommand cv = CreateEmbeddedCVSequence();
            command.Commands.Add(cv);
            return command;
        }

        /// <summary>
        /// Creates a simple cyclic voltammetry sequence
        /// used for embedded parts
        /// </summary>
        /// <returns></returns>
        private static IExecCommand CreateEmbeddedCVSequence()
        {
            // Children run in the order they are added: setpoint, cell on, wait, scan, cell off.
            // Reordering them would start the scan before the cell is switched on or leave it on
            // afterwards.
            ExecCommandSequence command = new ExecCommandSequence("CV");

            // The setpoint handler is built without a value. Its "Setpoint value" parameter is
            // linked to the scan's "Start value" below, so the potential applied before the scan
            // is tied to the scan start rather than set separately.
            FHSetSetpoint setSetpoint = new FHSetSetpoint();
            command.Commands.Add(setSetpoint);

            command.Commands.Add(new FHSwitchCell(OnOff.On));
            // A short wait between switching the cell on and starting the scan.
            command.Commands.Add(new FHWait(3));

            FHCyclicVoltammetry2 doScan = new FHCyclicVoltammetry2();
            setSetpoint.CommandParameters13["Setpoint value"].LinkTo(doScan.CommandParameters13["Start value"]);
            // Each sweep between the vertices spans 1.0 V (from +0.50 to -0.50), so at 0.100 V/s
            // one sweep takes 10 s.
            doScan.ScanRate = 0.100; // V/s
            doScan.UpperVertex = 0.50; // V
            doScan.LowerVertex = -0.50; // V

            // The null check guards the sampler before its first ADC segment is edited.
            doScan.Sampler = CreateDefaultSampler();
            if (doScan.Sampler != null)
            {
                // With 2500 microseconds per sample and a scan rate of 0.1 V/s, one point is taken
                // every 0.1 × 0.0025 = 0.00025 V, i.e. every 0.25 mV.
                doScan.Sampler.SampleSegments.SampleSegmentsAdc164[0].TimeInMicroseconds = 2500;
            }

            // The current signal is looked up on the default instrument directly, without the
            // try/catch that CreateDefaultSampler uses, so an unavailable instrument makes this
            // throw.
            HPropertyBuffer current = new HPropertyBuffer(TheRenteria.DefaultInstance.GetInstrument().Signals.RawProperties[SystemSignal.Current],
                                                            new HCrSampleBufferParameter(1600, true));
            doScan.PropertyBufferContainer.HPropertyBufferCollection.Add(current);
            // The buffer container of the scan is switched to circular buffering after the current
            // buffer has been added.
            doScan.PropertyBufferContainer.UseCircularBuffers = true;
            command.Commands.Add(doScan);

            // Switching the cell off as the last child keeps the cell from staying on after the
            // scan.
            command.Commands.Add(new FHSwitchCell(OnOff.Off));

            return command;
        }

        /// <summary>
        /// Creates a simple cyclic voltammetry sequence
        /// run in a loop
        /// used in the build in methods
        /// </summary>
        /// <returns></returns>
        public static ExecCommandSequence CreateLoopCV()
        {
            // The single embedded CV sequence is placed inside a repeat count of 3, so the whole
            // child sequence, including switching the cell on and off, runs three times.
            ExecCommandSequence command = new ExecCommandSequence() { Text = "Loop(3) cv" };
            ExecCommandRepeatCount loop = new ExecCommandRepeatCount(3);
            IExecCommand cv = CreateEmbeddedCVSequence();
            loop.Commands.Add(cv);
            command.Commands.Add(loop);
            return command;
        }

        /// <summary>
        /// Creates a simple wait sequence
        /// used in the build in methods
        /// </summary>
        /// <returns></returns>
        public static ExecCommandSequence CreateWaitSecSequence()
        {
            // The collection initializer adds the embedded wait to the existing Commands
            // collection of the new sequence instead of replacing it.
            return new ExecCommandSequence("Simple wait")
            {
                Commands = { CreateEmbeddedWaitSecSequence() }
            };
        }

        /// <summary>
        /// Creates a simple wait sequence
        /// used for embedded parts
        /// </summary>
        /// <returns></returns>
        private static IExecCommand CreateEmbeddedWaitSecSequence()
        {
            // A single nine-unit wait wrapped in its own sequence so it can be embedded in both
            // the plain and the looped wait procedure.
            ExecCommandSequence command = new ExecCommandSequence("EmbWait")
            {
                Commands = { new FHWait(9) }
            };
            return command;
        }

        /// <summary>
        /// Creates a simple wait sequence run in a loop
        /// used in the build in methods
        /// </summary>
        /// <returns></returns>
        public static ExecCommandSequence CreateLoopWaitSecSequence()
        {
            // The repeat count of 5 wraps one nine-unit wait sequence, giving 5 × 9 = 45 units of
            // waiting in total.
            ExecCommandSequence command = CreateBaseSequence("WaitLooper", "Wait*loop[5]");
            IExecCommand loop = new ExecCommandRepeatCount(5);
            loop.Commands.Add(CreateEmbeddedWaitSecSequence());
            command.Commands.Add(loop);
            return command;
        }

        /// <summary>
        /// Base command sequence generation
        /// </summary>
        /// <param name="name">Top name of the command</param>
        /// <param name="text">Text of the command. Use to match setdirectory</param>
        /// <returns>the top command</returns>
        private static ExecCommandSequence CreateBaseSequence(string name, string text)
        {
            // Only text reaches the constructor; the name argument has no effect on the returned
            // sequence.
            return new ExecCommandSequence(text);
        }


        /// <summary>
        /// a cell test sequence embedded
        /// </summary>
        /// <returns>the first command</returns>
        private static IExecCommand CreateEmbeddedCXTestSequence()
        {
            // Steps the cell through 0, +0.5 and -0.5 as setpoints, each followed by an FHLevel
            // with identical arguments. It returns to 0 before switching the cell off, so the cell
            // ends at the same setpoint it started from.
            return new ExecCommandSequence("CX test emb.")
            {
                Commands =
                    {
                        new FHSetSetpoint(0),
                        new FHSwitchCell(OnOff.On),
                        new FHLevel(0.001, 1000, true),

                        new FHSetSetpoint(0.5),
                        new FHLevel(0.001, 1000, true),

                        new FHSetSetpoint(-0.5),
                        new FHLevel(0.001, 1000, true),

                        new FHSetSetpoint(0),
                        new FHSwitchCell(OnOff.Off)
        
                    }
            };
        }


        /// <summary>
        /// Runs a three step potential over time on each time a diferent current range
        /// </summary>
        /// <param name="withAutoCr">use automatic current range or not</param>
        /// <returns></returns>
        public static ExecCommandSequence CreateTestCX(bool withAutoCr)
        {
            // The test tree is nested one level below this top sequence, which is why the option
            // search below walks the whole tree.
            ExecCommandSequence command = new ExecCommandSequence("Test cv 3 levels");
            IExecCommand cv = CreateEmbeddedCXTestSequence();
            command.Commands.Add(cv);

            if (withAutoCr)
            {
                // One option instance is shared by every level handler found, so all of them refer
                // to the same object.
                HOptionAutomaticCurrentRanging cr =
                    new HOptionAutomaticCurrentRanging();

                // Now add the option to the function handlers
                CommandCollection allLevels =
                    CommandHelper.CollectCommands(command, typeof(FHLevel));
                // CollectCommands finds every FHLevel anywhere in the tree, which is three in the
                // embedded test. Each is cast to FHLevelBase to set the option.
                foreach (ICommand c in allLevels)
                {
                    ((FHLevelBase)c).SetOption(cr);
                }
            }

            // The first ADC segment is switched to DC polarography sampling, and this one sampler
            // is then applied globally to the whole sequence.
            HEISampler sampler = CreateDefaultSampler();
            sampler.SampleSegments.SampleSegmentsAdc164[0].SampleTechnique = SampleTechnique.DCPolarography;
            CommandModelRenteria.SetGlobalSampler(command, sampler);
            return command;
        }

        /// <summary>
        /// Creates a new default sampler for the TheRenteria.MainElectrochemicalInstrument
        /// </summary>
        /// <returns></returns>
        public static HEISampler CreateDefaultSampler()
        {
            // Any exception from reaching the default instrument or building the sampler is
            // swallowed. A freshly constructed HEISampler is returned in that case instead of
            // throwing.
            try
            {
                return CreateDefaultSampler(TheRenteria.DefaultInstance.GetInstrument());
            }
            catch { }
            return new HEISampler();
        }

        /// <summary>
        /// Creates a new default sampler for the given instrument.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public static HEISampler CreateDefaultSampler(Instrument instrument)
        {
            // Builds a multi-segment sampler for the given instrument with fixed flag arguments.
            return HEISampler.CreateMultiSegmentSampler(instrument, true, false, true);
        }

        /// <summary>
        /// Collects all samplers of a ExecCommand. 
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private static List<HEISampler> CollectAllSamplers(IExecCommand command)
        {
            // Walks every FunctionHandler in the tree. Handlers for which GetHEISampler returns
            // null are skipped, so the list holds only found samplers in tree order.
            CommandCollection commandCollection = CommandHelper.CollectCommands(command, typeof(FunctionHandler));
            List<HEISampler> allSamplers = new List<HEISampler>();
            HEISampler heiSampler = null;
            foreach (FunctionHandler commandEi in commandCollection)
            {
                // The assignment inside the condition both stores the sampler and tests it for
                // null.
                if ((heiSampler = GetHEISampler(commandEi)) != null)
                {
                    allSamplers.Add(heiSampler);
                }
            }
            return allSamplers;
        }


        /// <summary>
        /// Returns the sampler of the FunctionHandler or null if no sampler exists.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private static HEISampler GetHEISampler(IExecCommand command)
        {
            // Only the two handler types checked here yield a sampler. Any other handler gives
            // null, even if it carries one.
            if (command is FHCyclicVoltammetry2)
            {
                return ((FHCyclicVoltammetry2)command).Sampler;
            }
            else if (command is FHLevel)
            {
                return ((FHLevel)command).Sampler;
            }
            return null;
        }

        /// <summary>
        /// Applies the sampler of an extended sequence to all IGlobalSamplerSupport commands
        /// </summary>
        /// <param name="extSequence">command for which sampler should be applied</param>
        /// <param name="localSamplerCommands">commands for which the global sampler should not be applied</param>
        private static void ApplyGlobalSampler(ExtendedSequence extSequence, List<IExecCommand> localSamplerCommands)
        {
            // get all samplers:
            IList<IGlobalSamplerSupport> allSamplerCommands =
                CommandModel.CollectCommands<IGlobalSamplerSupport>(extSequence, null, null);

            // set all local samplers, except the local samplers
            localSamplerCommands.Add(extSequence);
            // The sequence itself is added to the exclusion list, so it never receives its own
            // sampler. This also changes the list the caller passed in. Every collected command
            // must also implement ILocalSamplerSupport, or the cast below throws.
            foreach (IGlobalSamplerSupport localSamplerCommand in allSamplerCommands)
            {
                // Each command not excluded gets the sequence's sampler and is flagged as using
                // the global sampler.
                if (!localSamplerCommands.Contains((IExecCommand)localSamplerCommand))
                {
                    ((ILocalSamplerSupport)localSamplerCommand).SetSampler(extSequence.Sampler);
                    ((ILocalSamplerSupport)localSamplerCommand).IsGlobalSampler = true;
                }
            }
        }

        /// <summary>
        /// Applies a global option to all IOptionSupport ExecCommands.
        /// </summary>
        /// <param name="extSequence">command of global option application</param>
        /// <param name="localOptionsCommands">commands that should not get the global option</param>
        private static void ApplyGlobalOptions(ExtendedSequence extSequence, List<IExecCommand> localOptionsCommands)
        {
            // Unlike ApplyGlobalSampler, the sequence itself is not added to the exclusion list
            // here.
            IList<IOptionSupport> allOptionsCommands =
                CommandModel.CollectCommands<IOptionSupport>(extSequence, null, null);
            foreach (IOptionSupport command in allOptionsCommands)
            {
                // Commands in the exclusion list keep their own options; all others receive the
                // sequence's options and are flagged as global.
                if (!localOptionsCommands.Contains((IExecCommand)command))
                {
                    command.SetOption(extSequence.Options);
                    // Post-scan and pre-scan options are copied only when both the command and the
                    // sequence support them; otherwise the command keeps its existing ones.
                    if (command.IsPostScanOptionSupported && extSequence.IsPostScanOptionSupported)
                    {
                        command.SetPostScanOption(extSequence.PostScanOptions);
                    }
                    if (command.IsPreScanOptionSupported && extSequence.IsPreScanOptionSupported)
                    {
                        command.SetPreScanOption(extSequence.PreScanOptions);
                    }
                    command.IsGlobalOption = true;
                }
            }
        }

        /// <summary>
        /// Creates the default global option list
        /// </summary>
        /// <param name="we">H module where the options are based on</param>
        /// <param name="highest">highest range to use</param>
        /// <param name="lowest">lowest range to use</param>
        /// <returns></returns>
        private static HOptionList CreateDefaultGlobalOptionList(HRenteriaModuleBase we, CurrentRange highest, CurrentRange lowest)
        {
            // Starts from an empty list, so the result holds just the automatic current ranging
            // entry.
            return AddToOptionList(new HOptionList(), we, highest, lowest);
        }


        /// <summary>
        /// Adds to the default sequence option list an automatic current range element.
        /// </summary>
        /// <param name="optionList">Sequence Option list</param>
        /// <param name="we">H module where the options are based on</param>
        /// <param name="highest">highest range to use</param>
        /// <param name="lowest">lowest range to use</param>
        /// <returns></returns>
        private static HOptionList AddToOptionList(HOptionList optionList, HRenteriaModuleBase we, CurrentRange highest, CurrentRange lowest)
        {
            // The automatic current ranging option is built for the given module and limited to
            // the range between highest and lowest.
            HOptionAutomaticCurrentRanging mode = new HOptionAutomaticCurrentRanging(we);
            mode.ViewDataID = "HOptionAutomaticCurrentRanging";
            mode.HighestCurrentRange = highest;
            mode.LowestCurrentRange = lowest;
            // The resource string is looked up by ViewDataID. When it is null, the option keeps
            // its default text; otherwise both Text and LocalizedText get the same value.
            string text = ViewDataElement.GetResourceString(mode.ViewDataID);
            if (text != null)
            {
                mode.LocalizedText = mode.Text = text;
            }
            // The option is added to the list's OnAction collection before the list's own text is
            // localized the same way.
            optionList.OnAction.Add(mode);
            text = ViewDataElement.GetResourceString(optionList.ViewDataID);
            if (text != null)
            {
                optionList.LocalizedText = optionList.Text = text;
            }
            return optionList;
        }

        /// <summary>
        /// Returns the named entry only if it exists and is exactly a GetSetValue&lt;T&gt;. Passing
        /// 0 (int) for an entry stored as double yields null, which is why the caller passes 0.0.
        /// The entry in the source list itself is modified and returned.
        /// </summary>
        public static GetSetValue GetAndPrepare<T>(GetSetValues list, string name, T value)
        {
            GetSetValue<T> ret = list[name] as GetSetValue<T>;
            if (ret == null) return null;
            
            // The value is written into the entry and the entry is marked for writing, so a later
            // FHGetSetValues run writes it instead of reading it.
            ret.ValueT = value;
            ret.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;

            return ret;
        }

        private static FHGetSetValues CreateDefaultEndGetSetValuesEI(HEI ei)
        {
            // The values are taken from the instrument's own descriptor, so only names that
            // instrument provides can be prepared.
            GetSetValues source = ei.GetGetSetValueDescriptor().GetSetValues();

            // Builds an end-of-run status command that writes Cell = Off and ReferencePotential =
            // 0.0.
            FHGetSetValues command = new FHGetSetValues();
            command.Text = command.LocalizedText = ViewData.Resources.ExtendedSequence_EndStatusRenteria;

            GetSetValue val;
            // Entries missing from the descriptor are skipped, so the command can end up with one,
            // two or no values.
            if ((val = GetAndPrepare<OnOff>(source, "Cell", OnOff.Off)) != null)
            {
                command.GetSetValues.Add(val);
            }

            // T is inferred as double from the literal 0.0.
            if ((val = GetAndPrepare(source, "ReferencePotential", 0.0)) != null)
            {
                command.GetSetValues.Add(val);
            }
            
            return command;
        }

        /// <summary>
        /// Defines the default sequence of for a selected standard procedures
        /// </summary>
        /// <param name="sequence">type</param>
        /// <param name="withViewData">add the viewdata</param>
        /// <param name="showError">show possible errrors</param>
        /// <returns></returns>
        public static ExtendedSequence GetCommandSequence(SupportedSequences sequence, bool withViewData, bool showError)
        {
            // Maps each enum value to its builder. Only CyclicVoltammetry uses withViewData, and
            // only CyclicVoltEQCM and CyclicVoltBA use showError.
            switch (sequence)
            {
                case SupportedSequences.DifferentialPulseVoltammetry:
                    return DifferentialPulseVoltammetry();
                case SupportedSequences.SquareWaveVoltammetry:
                    return SquareWaveVoltammetry();
                case SupportedSequences.SampledDCPolarography:
                    return SampledDCPolarography();
                case SupportedSequences.NormalPulseVoltammetry:
                    return NormalPulseVoltammetry();
                case SupportedSequences.DifferentialNormalPulseVoltammetry:
                    return DifferentialNormalPulseVoltammetry();
                case SupportedSequences.ACVoltammetry:
                    return ACVoltammetry();
                case SupportedSequences.CyclicVoltammetry:
                    return CyclicVoltammetry(withViewData);
                case SupportedSequences.CyclicVoltGalv:
                    return CyclicVoltGalv();
                case SupportedSequences.CyclicVoltCP:
                    return CyclicVoltCP();
                case SupportedSequences.CyclicVoltCR:
                    return CyclicVoltCR();
                case SupportedSequences.CyclicCurrentInt:
                    return CyclicCurrentInt();
                case SupportedSequences.CyclicVoltEQCM:
                    return CyclicVoltEQCM(showError);
                case SupportedSequences.CyclicVoltBA:
                    return CyclicVoltBA(showError);
                case SupportedSequences.CyclicVoltECD:
                    return CyclicVoltECD();
                case SupportedSequences.LinearSweep:
                    return LinearSweep();
                case SupportedSequences.LinearSweepGalv:
                    return LinearSweepGalv();
                case SupportedSequences.LinearSweepCP:
                    return LinearSweepCP();
                case SupportedSequences.LinearSweepCR:
                    return LinearSweepCR();
                case SupportedSequences.ChronoAmperometry:
                    return ChronoAmperometry();
                case SupportedSequences.ChronoCoul:
                    return ChronoCoul();
                case SupportedSequences.ChronoPotentiometry:
                    return ChronoPotentiometry();
                case SupportedSequences.ChronoCP:
                    return ChronoCP();
                case SupportedSequences.ChronoCR:
                    return ChronoCR();
                case SupportedSequences.ChronoAmpFast:
                    return ChronoAmpFast();
                case SupportedSequences.ChronoPotFast:
                    return ChronoPotFast();
                case SupportedSequences.ChronoCoulFast:
                    return ChronoCoulFast();
                case SupportedSequences.ChronoAmpHighSpeed:
                    return ChronoAmpHighSpeed();
                case SupportedSequences.ChronoPotHighSpeed:
                    return ChronoPotHighSpeed();
                case SupportedSequences.ChronoGalvanostaticChargeDischarge:
                    return ChronoGalvanostaticChargeDischarge();
                case SupportedSequences.ChronoPotentiostaticChargeDischarge:
                    return ChronoPotentiostaticChargeDischarge();
                case SupportedSequences.LSVOCP:
                    return LinearPolarization();
                case SupportedSequences.HydrodymamicLSV:
                    return HydrodynamicLSV();
                case SupportedSequences.HydrodynamicLsvRrde:
                    return HydrodynamicLsvRrde();
                case SupportedSequences.FRAImpedancePStat:
                    return FraImpedancePStat();
                case SupportedSequences.FRAImpedanceGStat:
                    return FraImpedanceGStat();
                case SupportedSequences.LinearScanHighSpeed:
                    return LinearScanHighSpeed();
                case SupportedSequences.LinearScanAdc164:
                    return LinearScanAdc164();
                case SupportedSequences.FRAPotentialscan:
                    return FraPotentialScan();
                case SupportedSequences.FraCurrentScan:
                    return FraCurrentScan();
                case SupportedSequences.FraTimeScanPotentiostatic:
                    return FraTimeScanPotentiostatic();
                case SupportedSequences.FraTimeScanGalvanostatic:
                    return FraTimeScanGalvanostatic();
                case SupportedSequences.PotentiometricStrippingAnalysis:
                    return PotentiometricStrippingAnalysis();
                case SupportedSequences.CCPotentiometricStrippingAnalysis:
                    return CCPotentiometricStrippingAnalysis();
                case SupportedSequences.EfmMeasurement:
                    return EfmMeasurement();
                case SupportedSequences.SpectroElectrochemistry:
                    return Spectroelectrochemistry();
                case SupportedSequences.Iinterrupt:
                    // Both current-interrupt entries use 0 and CR07_1A and differ only in the
                    // third argument, which is true for the fast variant.
                    return Iinterrupt(0, CurrentRange.CR07_1A, false, false);
                case SupportedSequences.IinterruptFast:
                    return Iinterrupt(0, CurrentRange.CR07_1A, true, false);
                case SupportedSequences.PositiveFeedback:
                    return PositiveFeedback();
            }
            // Any enum value not listed above gives null, so callers must handle a null result.
            return null;
        }


        /// <summary>
        /// Returns a ProcedureDescription for a given SupportedSequences.
        /// No additional modules are enabled.
        /// </summary>
        /// <param name="sequence">type</param>
        /// <returns></returns>
        public static ProcedureDescription GetStandardProcedureDescription(SupportedSequences sequence)
        {
            // Uses no additional modules, and both view data and error display are turned off.
            return GetStandardProcedureDescription(sequence, new List<ModuleRole>(), new List<bool>(), false, false);
        }


        /// <summary>
        /// Returns a ProcedureDescription for a given SupportedSequences
        /// and an additional information about additional modules
        /// </summary>
        /// <param name="sequence">type</param>
        /// <param name="additionalModules"></param>
        /// <param name="optimized"></param>
        /// <param name="withViewdata">add the viewdata</param>
        /// <param name="showError">show possible errrors</param>
        /// <returns></returns>
        public static ProcedureDescription GetStandardProcedureDescription(SupportedSequences sequence,
                                            List<ModuleRole> additionalModules, List<bool> optimized,
                                                bool withViewdata, bool showError)
        {
            // A null result from GetCommandSequence is not checked here, so an unlisted sequence
            // makes the steps below fail.
            ExtendedSequence extSequence = GetCommandSequence(sequence, withViewdata, showError);

            // additionalModules and optimized are paired by index. optimized needs at least as
            // many entries as additionalModules, or indexing it throws
            // ArgumentOutOfRangeException. The ref argument lets the call replace extSequence.
            for (int i = 0; i < additionalModules.Count; i++)
            {
                Renteria.EI.EISampler.SamplerEdit.AddModuleSignalsToSampler(ref extSequence,
                                                                   additionalModules[i],
                                                                   optimized[i]);
            }
            // Properties from the main electrochemical interface are added after all module
            // signals, and the timestamp is set to the local current time.
            CommandAdditionalProps.AddProperties(extSequence, TheRenteria.DefaultInstance.GetMainElectrochemicalInterface());
            extSequence.ModifiedTimeStamp = DateTime.Now;

            // remarks
            if (additionalModules.Count == 0)
            {
                // Without extra modules, the factory remark is set only when the sequence has no
                // remarks yet. With extra modules, any existing remarks are replaced by the
                // "additional" remark.
                if (extSequence.Remarks.Length == 0)
                {
                    extSequence.Remarks = new string[1] { Properties.Resources.FactoryStandardProcedure };
                }
            }
            else
            {
                extSequence.Remarks = new string[1] { Properties.Resources.FactoryStandardProcedureAdditional};
            }
            return new ProcedureDescription(extSequence);
        }


        /// <summary>
        /// The default axes are time, potential and current. With SystemSignal values named Time,
        /// Potential and Current, this gives "CalcTime", "EI_0.CalcPotential" and
        /// "EI_0.CalcCurrent". For a cyclic voltammetry handler the x axis becomes "Potential"
        /// instead.
        /// </summary>
        public static void AddDefaultSignalSets(IExecCommand command)
        {
            string x = "Calc" + SystemSignal.Time;
            string y = "EI_0.Calc"+SystemSignal.Potential;
            string z = "EI_0.Calc"+SystemSignal.Current;
            if (command is FHCyclicVoltammetry2)
                x = SystemSignal.Potential.ToString();

            // The signal set for this level is added before the loop, so it is already in Commands
            // and is visited by the recursion too.
            AddDefaultSignalSets(command, x, y, z);

            // Recurses into every child, so each nested handler gets its own signal set when it
            // exposes all three signals.
            foreach (ICommand subcommand in command.Commands)
                AddDefaultSignalSets((IExecCommand)subcommand);
        }
        private static void AddDefaultSignalSets(IExecCommand command,
                        string x, string y, string z,
                        string text = null, int plotnr = 0)
        {
            // A signal set is added only when all three signals are found on the command;
            // otherwise nothing changes.
            ICommandParameter px = command.CommandParameters13.FindSignal(x);
            ICommandParameter py = command.CommandParameters13.FindSignal(y);
            ICommandParameter pz = command.CommandParameters13.FindSignal(z);
            if (px != null && py != null && pz != null)
            {
                SignalSetCommand SigSet = new SignalSetCommand(px, py, pz);
                // A null text keeps the signal set's default text. The plot number defaults to 0.
                SigSet.Text = text ?? SigSet.Text;
                SigSet.RealtimePlot = plotnr;
                command.Commands.Add(SigSet);
            }
        }

        public static SupportedSequences GetSupportedSequence(String sequenceName)
        {
            // Enum.Parse matches names case-sensitively and throws ArgumentException for an
            // unknown name. It also accepts numeric strings.
            return (SupportedSequences)Enum.Parse(typeof(SupportedSequences), sequenceName);
        }

        //Unique methods because of Viewdata or parameter, edit on own risk!!
        public static ExtendedSequence CyclicVoltammetry(bool withViewdata)
        {
            // View data is applied only on request, after the sequence is fully built.
            ExtendedSequence cyclicVoltammetry = CyclicVoltammetryNoViewdata();

            if (withViewdata)
            {
                ViewDataElementHelper.ApplyViewData(cyclicVoltammetry);
            }
            return cyclicVoltammetry;
        }
    }
}

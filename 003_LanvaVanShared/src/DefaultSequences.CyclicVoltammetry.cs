/*
 * Builds default measurement sequences for five cyclic voltammetry variants. Each one is a fresh
 * ExtendedSequence based on the default instrument's electrochemical interface. The builders share
 * one order: name and remarks, end commands that set interface values and report status, a
 * sampler, options, then main commands (initial get/set values, setpoint, cell on, wait, scan,
 * cell off), and last the global sampler and option passes. Commands come from
 * DefaultCommandFactory by string key and are tuned through their CommandParameters13 entries. The
 * variants differ in mode, current range, sampler kind and setpoint command, and the integration
 * variant also adds integrator values, sampling items and a plot command.
 */
namespace LanvaVan.Shared
{
    using System.Collections.Generic;
    using LanvaVan;
    using Autolab = LanvaVan.Renteria;
    using LanvaVan.Renteria;
    using LanvaVan.Renteria.FunctionHandlers;
    using LanvaVan.Renteria.Commands;
    using LanvaVan.Renteria.Options;
    using LanvaVan.Shared.ProcedureEditor;
    using System.Windows.Forms;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Sequencer;
    using Microsoft.VisualBasic;
    
    public partial class DefaultSequences
    {
        /// <summary>
        /// Creates a new Cv Potentiostat Sequence.
        /// </summary>
        public static ExtendedSequence CyclicVoltammetryNoViewdata()
        {
            // Both lists start empty and nothing in this method adds to them, so the two Apply
            // calls at the end receive empty command lists.
            List<IExecCommand> globalOptionCommands = new List<IExecCommand>();
            List<IExecCommand> globalSamplerCommands = new List<IExecCommand>();
            ExtendedSequence extSeq = new ExtendedSequence();
            // Text names the sequence and is reused as its only remark line.
            extSeq.Text = "Cyclic voltammetry potentiostatic";
            extSeq.Remarks = new string[] { extSeq.Text };

            // The instrument comes from the shared default instance, and its electrochemical
            // interface feeds both the end-of-run values and the starting values below.
            Renteria.Instrument instrument = Renteria.TheRenteria.DefaultInstance.GetInstrument();
            Renteria.HEI hei = instrument.ElectrochemicalInterface;

            FHGetSetValues endFhGetSetValues = new FHGetSetValues();
            // CreateDefaultEndGetSetValuesEI builds the end set from the interface, and only that
            // returned object reaches EndCommands.
            endFhGetSetValues = CreateDefaultEndGetSetValuesEI(hei);

            // End commands run in list order, so the interface values are set first and the status
            // command follows.
            extSeq.EndCommands.Add(endFhGetSetValues);
            extSeq.EndCommands.Add(new EndStatusCommand());


            // The multi-segment sampler here is the non-galvanostatic one, and the three true
            // flags are passed through unchanged.
            HEISampler heiSampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            // insert the sampler into the extended sequence
            extSeq.Sampler = heiSampler;

            // add option
            extSeq.SetOption(CreateDefaultGlobalOptionList(hei,
                                                           CurrentRange.CR10_1mA,
                                                           CurrentRange.CR14_100nA)); // Create Options


            // get default set
            FHGetSetValues fhGetSetValues = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // defSet is the interface's full descriptor set, and each GetAndPrepare call picks one
            // named entry from it and prepares it with the given enum value.
            GetSetValues defSet = hei.GetGetSetValueDescriptor().GetSetValues();
            Renteria.GetSetValue val;
            // A null result leaves that setting out, so the command carries only entries the
            // descriptor yields; the adds go in the order Mode, Bandwidth, CurrentRange.
            if ((val = GetAndPrepare<Mode>(defSet, "Mode", Mode.Potentiostatic)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(defSet, "Bandwidth", Bandwidth.High_Stability)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            // CR10_1mA is the same range given first to the option list above.
            if ((val = GetAndPrepare<CurrentRange>(defSet, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }

            // The value set is the first main command, so mode, bandwidth and range are in place
            // before the setpoint is applied and the cell is switched on.
            extSeq.Commands.Add(fhGetSetValues);
            // The potential setpoint command keeps all of its factory defaults.
            IExecCommand setSetPointCommand = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            extSeq.Commands.Add(setSetPointCommand);
            // The keys "OnOff" and "Time" must exist in each factory command's
            // CommandParameters13. If the factory returns something that is not an IExecCommand,
            // the as cast gives null and the next parameter access throws.
            IExecCommand switchCell = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            //skip event sink because there are no events.
            switchCell.CommandParameters13["OnOff"].Value =  OnOff.On;
            extSeq.Commands.Add(switchCell);
            IExecCommand fhWait = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            // The cast stores the wait time as a double rather than an int.
            fhWait.CommandParameters13["Time"].Value = (double)5.0;
            extSeq.Commands.Add(fhWait);

            // Pre current ranging sits between the wait and the scan, and only this builder adds
            // it.
            IExecCommand PCR = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
            // The point count is stored as an int, unlike the double wait time.
            PCR.CommandParameters13["Total Number of points to measure"].Value = 5;
            extSeq.Commands.Add(PCR);

            // The scan command is added with all of its factory parameters unchanged.
            IExecCommand cV = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2") as IExecCommand;

            extSeq.Commands.Add(cV);

            // switch off the cell
            IExecCommand switchCellOff = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            //skip event sink because there are no events.
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            // Switching the cell off is the last main command, so it runs after the scan and
            // before the end commands.
            extSeq.Commands.Add(switchCellOff);

            // The global sampler and option passes run after every main command has been added, so
            // they see the full list.
            ApplyGlobalSampler(extSeq, globalSamplerCommands);
            ApplyGlobalOptions(extSeq, globalOptionCommands);

            return extSeq;
        }
        
        /// <summary>
        /// Creates a new Cv Galv Sequence.
        /// </summary>
        public static ExtendedSequence CyclicVoltGalv()
        {
            // These lists stay empty here as in the potentiostatic builder.
            List<IExecCommand> globalOptionCommands = new List<IExecCommand>();
            List<IExecCommand> globalSamplerCommands = new List<IExecCommand>();
         
            ExtendedSequence extSeq = new ExtendedSequence();
            extSeq.Text = "Cyclic voltammetry galvanostatic";
            extSeq.Remarks = new string[] { extSeq.Text };

            Renteria.Instrument instrument = Renteria.TheRenteria.DefaultInstance.GetInstrument();

            Renteria.HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endFhGetSetValues = new FHGetSetValues();
            endFhGetSetValues = CreateDefaultEndGetSetValuesEI(hei);
            extSeq.EndCommands.Add(endFhGetSetValues);
            extSeq.EndCommands.Add(new EndStatusCommand());

            // The galvanostatic sampler pairs with the galvanostatic mode set below. Unlike the
            // potentiostatic builder, this builder passes null to SetOption instead of a range
            // list.
            HEISampler heiSampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            // insert the sampler into the extended sequence
            extSeq.Sampler = heiSampler;
            // add option
            extSeq.SetOption(null);

            // get default set
            FHGetSetValues fhGetSetValues = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues defSet = hei.GetGetSetValueDescriptor().GetSetValues();
            Renteria.GetSetValue val;
            // Only Mode differs from the potentiostatic builder, while bandwidth and current range
            // keep the same values.
            if ((val = GetAndPrepare<Mode>(defSet, "Mode", Mode.Galvanostatic)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(defSet, "Bandwidth", Bandwidth.High_Stability)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<CurrentRange>(defSet, "CurrentRange", CurrentRange.CR10_1mA)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            extSeq.Commands.Add(fhGetSetValues);
            // The current setpoint command keeps its factory defaults.
            IExecCommand setSetPointCommand = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand;
            extSeq.Commands.Add(setSetPointCommand);
            IExecCommand switchCell = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCell.CommandParameters13["OnOff"].Value = OnOff.On;
            extSeq.Commands.Add(switchCell);
            IExecCommand fhWait = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = (double)5.0;
            extSeq.Commands.Add(fhWait);

            IExecCommand cVGalv = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2Galvanostatic") as IExecCommand;
            // Literals keep their C# types, so "Start value" holds the int 0 and the other scan
            // values are doubles.
            cVGalv.CommandParameters13["Start value"].Value = 0;
            // Scanrate over Step gives the steps per unit of time: 0.0001 / 2.44e-6 ≈ 41.
            cVGalv.CommandParameters13["Scanrate"].Value = 0.0001;
            // With vertices at 1e-3 and -1e-3, a leg between them spans 2e-3. At a step of 2.44e-6
            // that is about 820 steps (2e-3 / 2.44e-6 ≈ 819.7), and the first leg from 0 to the
            // upper vertex is about 410 steps.
            cVGalv.CommandParameters13["Upper vertex"].Value = 1e-3;
            cVGalv.CommandParameters13["Lower vertex"].Value = -1e-3;
            cVGalv.CommandParameters13["Step"].Value = 2.44e-6;
            cVGalv.CommandParameters13["Stop value"].Value = 0;
            extSeq.Commands.Add(cVGalv);
            // Parent ties the scan command back to the sequence that holds it, and it is set after
            // the add.
            cVGalv.Parent = extSeq;

            // switch off the cell
            IExecCommand switchCellOff = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            //skip event sink because there are no events.
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            extSeq.Commands.Add(switchCellOff);

            ApplyGlobalSampler(extSeq, globalSamplerCommands);
            ApplyGlobalOptions(extSeq, globalOptionCommands);
            return extSeq;
        }

        /// <summary>
        /// Creates a new CvCP Sequence.
        /// </summary>
        public static ExtendedSequence CyclicVoltCP()
        {
            List<IExecCommand> globalOptionCommands = new List<IExecCommand>();
            List<IExecCommand> globalSamplerCommands = new List<IExecCommand>();

            ExtendedSequence extSeq = new ExtendedSequence();
            extSeq.Text = "Cyclic voltammetry constant power";
            // The remark appends a requirement note to the sequence name.
            extSeq.Remarks = new string[] { extSeq.Text + ": requires PowerPStat" };

            Renteria.Instrument instrument = Renteria.TheRenteria.DefaultInstance.GetInstrument();

            Renteria.HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endFhGetSetValues = new FHGetSetValues();
            endFhGetSetValues = CreateDefaultEndGetSetValuesEI(hei);
            extSeq.EndCommands.Add(endFhGetSetValues);
            extSeq.EndCommands.Add(new EndStatusCommand());

            // Constant power reuses the galvanostatic sampler and, like that builder, gets a null
            // option.
            HEISampler heiSampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            // insert the sampler into the extended sequence
            extSeq.Sampler = heiSampler;
            // add option
            extSeq.SetOption(null);

            // get default set
            FHGetSetValues fhGetSetValues = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues defSet = hei.GetGetSetValueDescriptor().GetSetValues();
            Renteria.GetSetValue val;
            // Mode is Constant_Power and the range is m15 instead of CR10_1mA, while bandwidth
            // stays High_Stability.
            if ((val = GetAndPrepare<Mode>(defSet, "Mode", Mode.Constant_Power)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(defSet, "Bandwidth", Bandwidth.High_Stability)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<CurrentRange>(defSet, "CurrentRange", CurrentRange.m15)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            extSeq.Commands.Add(fhGetSetValues);
            // The power setpoint command is added with its factory defaults, whereas the
            // resistance builder writes a value.
            IExecCommand setSetPointCommand = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPower") as IExecCommand;
            extSeq.Commands.Add(setSetPointCommand);
            IExecCommand switchCell = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCell.CommandParameters13["OnOff"].Value = OnOff.On;
            extSeq.Commands.Add(switchCell);
            IExecCommand fhWait = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = (double)5.0;
            extSeq.Commands.Add(fhWait);

            // The constant power scan keeps all of its factory parameters; its variable name is
            // shared with the galvanostatic builder.
            IExecCommand cVGalv = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetryConstantPower") as IExecCommand;
            extSeq.Commands.Add(cVGalv);
            cVGalv.Parent = extSeq;

            // switch off the cell
            IExecCommand switchCellOff = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;//skip event sink because there are no events.
            extSeq.Commands.Add(switchCellOff);

            ApplyGlobalSampler(extSeq, globalSamplerCommands);
            ApplyGlobalOptions(extSeq, globalOptionCommands);
            return extSeq;
        }

        /// <summary>
        /// Builds the constant resistance variant, which matches the constant power builder step
        /// for step except for mode, setpoint command and scan command.
        /// </summary>
        public static ExtendedSequence CyclicVoltCR()
        {
            List<IExecCommand> globalOptionCommands = new List<IExecCommand>();
            List<IExecCommand> globalSamplerCommands = new List<IExecCommand>();

            ExtendedSequence extSeq = new ExtendedSequence();
            extSeq.Text = "Cyclic voltammetry constant resistance";
            extSeq.Remarks = new string[] { extSeq.Text + ": requires PowerPStat" };

            Renteria.Instrument instrument = Renteria.TheRenteria.DefaultInstance.GetInstrument();

            Renteria.HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endFhGetSetValues = new FHGetSetValues();
            endFhGetSetValues = CreateDefaultEndGetSetValuesEI(hei);
            extSeq.EndCommands.Add(endFhGetSetValues);
            extSeq.EndCommands.Add(new EndStatusCommand());

            HEISampler heiSampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            // insert the sampler into the extended sequence
            extSeq.Sampler = heiSampler;
            // add option
            extSeq.SetOption(null);

            // get default set
            FHGetSetValues fhGetSetValues = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues defSet = hei.GetGetSetValueDescriptor().GetSetValues();
            Renteria.GetSetValue val;
            // Uses Constant_Resistance mode with the same m15 range and High_Stability bandwidth
            // as the constant power builder.
            if ((val = GetAndPrepare<Mode>(defSet, "Mode", Mode.Constant_Resistance)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(defSet, "Bandwidth", Bandwidth.High_Stability)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<CurrentRange>(defSet, "CurrentRange", CurrentRange.m15)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            extSeq.Commands.Add(fhGetSetValues);

            // The result is cast to FHSetSetpoint rather than IExecCommand so that SetpointValue
            // can be written directly. A factory result of another type gives null, and the
            // assignment then throws.
            FHSetSetpoint setSetPointCommand = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointResistance") as FHSetSetpoint;
            // The value 4e-2 goes through the typed property, not through CommandParameters13.
            setSetPointCommand.SetpointValue = 4e-2;
            extSeq.Commands.Add(setSetPointCommand);
            IExecCommand switchCell = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCell.CommandParameters13["OnOff"].Value = OnOff.On;
            extSeq.Commands.Add(switchCell);
            IExecCommand fhWait = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = (double)5.0;
            extSeq.Commands.Add(fhWait);

            // The constant resistance scan keeps all of its factory parameters.
            IExecCommand cVGalv = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetryConstantResistance") as IExecCommand;
            extSeq.Commands.Add(cVGalv);
            cVGalv.Parent = extSeq;

            // switch off the cell
            IExecCommand switchCellOff = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;//skip event sink because there are no events.
            extSeq.Commands.Add(switchCellOff);

            ApplyGlobalSampler(extSeq, globalSamplerCommands);
            ApplyGlobalOptions(extSeq, globalOptionCommands);
            return extSeq;
        }
        
        /// <summary>
        /// Builds a potentiostatic scan that also samples an integrator and plots integrated
        /// current. The lookups below expect an integrator and the role
        /// "Integrator_0.RawIntegrator" to be present.
        /// </summary>
        public static ExtendedSequence CyclicCurrentInt()
        {
            List<IExecCommand> globalOptionCommands = new List<IExecCommand>();
            List<IExecCommand> globalSamplerCommands = new List<IExecCommand>();

            ExtendedSequence extSeq = new ExtendedSequence();
            extSeq.Text = "Cyclic voltammetry current integration";
            extSeq.Remarks = new string[] { extSeq.Text + ": requires Integrator module" };

            Renteria.Instrument instrument = Renteria.TheRenteria.DefaultInstance.GetInstrument();

            Renteria.HEI hei = instrument.ElectrochemicalInterface;
            // The integrator is cast with as, so if FindIntegrator returns something that is not
            // an IGetSetValueDescriptor, reading its values below fails.
            IGetSetValueDescriptor integrator = Renteria.TheRenteria.DefaultInstance.FindIntegrator() as IGetSetValueDescriptor;

            FHGetSetValues endFhGetSetValues = new FHGetSetValues();
            endFhGetSetValues = CreateDefaultEndGetSetValuesEI(hei);
            extSeq.EndCommands.Add(endFhGetSetValues);
            extSeq.EndCommands.Add(new EndStatusCommand());

            // The integrator set is read once and used twice: for Discharge at the end and for the
            // integration time at the start.
            GetSetValues integratorGetSet = integrator.GetGetSetValueDescriptor().GetSetValues();
            // Discharge On is appended to the end set after the interface values, so it runs with
            // them and before EndStatusCommand.
            GetSetValue val = GetAndPrepare<OnOff>(integratorGetSet, "Discharge", OnOff.On);
            if (val != null)
            {
                endFhGetSetValues.GetSetValues.Add(val);
            }

            // Starts from a single-segment sampler, with the trailing 0 passed through, and the
            // integrator segment built next is appended to its segments.
            HEISampler heiSampler = HEISampler.CreateSingleSegmentSampler(instrument, true, true, true, 0);
            SampleSegmentAdc164 pieceSampler = new SampleSegmentAdc164(0, true);
            HRawPropertyIntegrator integratorRawProp = TheRenteria.DefaultInstance.FindObjectWithRoleUri("Integrator_0.RawIntegrator") as HRawPropertyIntegrator;
            // The same raw integrator property is added twice with different calculation types, so
            // the segment records both Charge and IntegratedCurrent.
            pieceSampler.Adc164SegmentItems.Add(integratorRawProp, HRawPropertyIntegrator.CalcTypes.Charge);
            pieceSampler.Adc164SegmentItems.Add(integratorRawProp, HRawPropertyIntegrator.CalcTypes.IntegratedCurrent);

            heiSampler.SampleSegments.Add(pieceSampler);
            // The loop sets Staircase on every SampleSegmentAdc164 in the sampler, including any
            // that the factory method created. Other segment types keep their technique.
            foreach (ISampleSegment seg in heiSampler.SampleSegments)
            {
                if (seg is SampleSegmentAdc164)
                {
                    (seg as SampleSegmentAdc164).SampleTechnique = SampleTechnique.Staircase;
                }
            }

            // insert the sampler into the extended sequence
            extSeq.Sampler = heiSampler;
            // As in the galvanostatic builders, the option is null.
            extSeq.SetOption(null);

            // get and set default set
            FHGetSetValues fhGetSetValues = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues defSet = hei.GetGetSetValueDescriptor().GetSetValues();
            // val, first used for Discharge, is reused here for the interface values.
            if ((val = GetAndPrepare<Mode>(defSet, "Mode", Mode.Potentiostatic)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(defSet, "Bandwidth", Bandwidth.High_Stability)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            // The range here is CR13_1uA instead of the CR10_1mA used by the plain potentiostatic
            // builder.
            if ((val = GetAndPrepare<CurrentRange>(defSet, "CurrentRange", CurrentRange.CR13_1uA)) != null)
            {
                fhGetSetValues.GetSetValues.Add(val);
            }
            // The integration time comes from the integrator set, not the interface set, yet it
            // goes into the same initial command, so one command prepares both before the scan.
            var itg_val = GetAndPrepare<I20.IntegrationTimeDef>(integratorGetSet, "IntegrationTime", I20.IntegrationTimeDef.Time20_48);
            if (itg_val != null)
            {
                fhGetSetValues.GetSetValues.Add(itg_val);
            }
            extSeq.Commands.Add(fhGetSetValues);

            IExecCommand setSetPointCommand = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            extSeq.Commands.Add(setSetPointCommand);
            IExecCommand switchCell = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCell.CommandParameters13["OnOff"].Value = OnOff.On;
            extSeq.Commands.Add(switchCell);
            IExecCommand fhWait = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
            fhWait.CommandParameters13["Time"].Value = (double)5.0;
            extSeq.Commands.Add(fhWait);

            // cV stays referenced after it is added, because its child commands are replaced at
            // the end.
            IExecCommand cV = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2") as IExecCommand;
            extSeq.Commands.Add(cV);

            // switch off the cell
            IExecCommand switchCellOff = Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;//skip event sink because there are no events.
            extSeq.Commands.Add(switchCellOff);

            ApplyGlobalSampler(extSeq, globalSamplerCommands);
            ApplyGlobalOptions(extSeq, globalOptionCommands);

            // Clearing runs after the global passes, so whatever cV's command list holds at that
            // point is removed and only the plot command added next remains under it.
            cV.Commands.Clear();

            // SignalSetCommand to x-axis
            SignalSetCommand sigSetCommand = DefaultCommandFactory.DefaultFromFactory("PlotsIintvsE") as SignalSetCommand;
            cV.Commands.Add(sigSetCommand);
            // The links tie the plot to signals of cV: X to the applied setpoint, Y to
            // "Integrator_0.CalcIntegratedCurrent" and Z to the scan number.
            DefaultCommandFactory.SafeLinkTo(sigSetCommand, "X", cV, SystemSignal.SetpointApplied.ToString());
            DefaultCommandFactory.SafeLinkTo(sigSetCommand, "Y", cV, "Integrator_0.CalcIntegratedCurrent");
            DefaultCommandFactory.SafeLinkTo(sigSetCommand, "Z", cV, SystemSignal.ScanNumber.ToString());
            return extSeq;
        }
    }
}

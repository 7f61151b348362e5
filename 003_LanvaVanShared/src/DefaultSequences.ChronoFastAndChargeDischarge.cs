using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.FunctionHandlers;
using static LanvaVan.Renteria.I20;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using Microsoft.Win32;

namespace LanvaVan.Shared
{
    /// <summary>
    /// List of default sequences, created in code.
    /// </summary>
    public partial class DefaultSequences
    {
        /// <summary>
        /// Chrono coulometry fast
        /// Potential steps of 1V and -1V
        /// On Integrator: sample the charge increment
        /// </summary>
        public static ExtendedSequence ChronoCoulFast()
        {
            // commands registry
            List<IExecCommand> sequenceCommands = new List<IExecCommand>();
            List<IExecCommand> commandOptions = new List<IExecCommand>();

            // A sequence contains levels (endless loops), steps (looping N times) and user defined commands
            ExtendedSequence sequence = new ExtendedSequence();
            sequence.Text = "Chrono coulometry fast";
            // The remark tells the user this procedure needs an Integrator module. The integrator
            // lookups below rely on it being present.
            sequence.Remarks = new[] { sequence.Text + ": requires Integrator module" };

            // get an Instrument after initializing Autolab
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            // Find the integrator
            IGetSetValueDescriptor integrator = TheRenteria.DefaultInstance.FindIntegrator() as IGetSetValueDescriptor;

            // some sequencer commands are only executed at end of sequence
            // these commands are defined here
            FHGetSetValues endCommand = new FHGetSetValues();

            // default EI parameters are defined in the class SequenceBase
            endCommand = CreateDefaultEndGetSetValuesEI(hei);

            // Turn on internal discharge at end of sequence
            sequence.EndCommands.Add(endCommand);

            // write end status to data file
            sequence.EndCommands.Add(new EndStatusCommand());

            // Integrator parameters
            GetSetValues integratorGetSetValue = integrator.GetGetSetValueDescriptor().GetSetValues();
            // This adds to endCommand after it was already put into EndCommands. It still reaches
            // the end of the sequence because the list holds the same object.
            GetSetValue gsv1 = GetAndPrepare<OnOff>(integratorGetSetValue, "Discharge", OnOff.On);
            // GetAndPrepare returns null when the integrator exposes no "Discharge" value. In that
            // case the setting is skipped instead of adding a null entry.
            if (gsv1 != null)
                endCommand.GetSetValues.Add(gsv1);

            // SEQUENCE SAMPLER AND DATA SAVING TO FILE
            // ***************************************
            // A sampler determines which properties are sampled and saved to data file during a sequence execution
            // By default a sampler includes all devices

            // Get a default single segment sampler containing all devices
            HEISampler sampler = HEISampler.CreateSingleSegmentSampler(instrument, true, false, true);

            // Add the Integrator raw data
            SampleSegmentAdc164 ssAdc164 = new SampleSegmentAdc164(0, true);

            // The as-cast yields null if no object has this role or it is of another type. The Add
            // below then receives null.
            HRawPropertyIntegrator integratorRaw =
                TheRenteria.DefaultInstance.FindObjectWithRoleUri("Integrator_0.RawIntegrator") as HRawPropertyIntegrator;
            ssAdc164.Adc164SegmentItems.Add(integratorRaw, HRawPropertyIntegrator.CalcTypes.Charge);
            sampler.SampleSegments.Add(ssAdc164);

            // Overwrite the default sampling parameters and sample the following daq values of the sampler: 
            foreach (ISampleSegment sampleSegment in sampler.SampleSegments)
            {
                // Only the ADC164 segments are switched to Always. Other segments keep the
                // sampling technique they were created with.
                if (sampleSegment is SampleSegmentAdc164)
                {
                    // always sample for
                    (sampleSegment as SampleSegmentAdc164).SampleTechnique = SampleTechnique.Always;   // other: Integrate,  OnlyOnSegmentEnter
                }
            }

            // Add sampler to the sequence
            sequence.Sampler = sampler;

            // sequence has no Procedure options
            sequence.SetOption(null);

            // init
            // COMMANDS
            // Concept use predefined sequencer commands and connect them to the (per instrument) preselected EI, current data file etc.
            // First get the default command from the CommandRegistry containig stored user defaults
            // Then make the commands Autolab and save to data file aware

            // FHGetSetValues            
            FHGetSetValues init1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues gsv = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsint = null;
            // Each setting is added only when the descriptor provides it, so an instrument lacking
            // one of them still gets a valid init command.
            if ((gsint = GetAndPrepare<Mode>(gsv, "Mode", Mode.Potentiostatic)) != null)
                init1.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Speed)) != null)
                init1.GetSetValues.Add(gsint);
            // Discharge is set On in the initial command too. The integrator therefore starts
            // discharged regardless of its state from an earlier run.
            if ((gsint = GetAndPrepare<OnOff>(integratorGetSetValue, "Discharge", OnOff.On)) != null)
                init1.GetSetValues.Add(gsint);
            sequence.Commands.Add(init1);

            // FHSetSetpointPotential (SystemDevice: HEI)
            IExecCommand setPot0 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            // The setpoint is zeroed before the cell is switched on, so the cell is connected at 0
            // V.
            setPot0.CommandParameters13["Setpoint value"].Value = 0.0;
            sequence.Commands.Add(setPot0);

            // FHSwitchOnCell            
            IExecCommand cellOn = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            sequence.Commands.Add(cellOn);

            // FHGetSetValues
            FHGetSetValues getsetvaluesint = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues integratorgetsetvalues = integrator.GetGetSetValueDescriptor().GetSetValues();
            // The Discharge setting is On in init1 and switched Off here, just before the levels
            // run. The integrator is held discharged through setup and only starts accumulating
            // charge for the steps. Swapping these two commands would leave it discharging during
            // the steps.
            GetSetValue Discharge_int = GetAndPrepare<OnOff>(integratorgetsetvalues, "Discharge", OnOff.Off);
            if (Discharge_int != null)
                getsetvaluesint.GetSetValues.Add(Discharge_int);
            GetSetValue IntegrationTime_int = GetAndPrepare<IntegrationTimeDef>(integratorgetsetvalues, "IntegrationTime", IntegrationTimeDef.I1s);
            if (IntegrationTime_int != null)
                getsetvaluesint.GetSetValues.Add(IntegrationTime_int);
            sequence.Commands.Add(getsetvaluesint);


            // Levels container
            IExecCommand levelsContainer = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("Levels") as IExecCommand;
            // Two steps, +1 V then -1 V. Both are built with the same 0.5 and 1000 arguments, so
            // they differ only in sign.
            foreach (double potential in new double[] { 1, -1 })
            {
                LevelShortSetpoint step = new LevelShortSetpoint(potential, 0.5, 1000, hei);
                step.Text = "Step";
                levelsContainer.Commands.Add(step);
            }
            sequence.Commands.Add(levelsContainer);

            // FHSwitchCell
            IExecCommand cellOff = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            sequence.Commands.Add(cellOff);

            // sequenceCommands and commandOptions are still empty in this method. The global
            // sampler and options are applied to the sequence's own commands only.
            ApplyGlobalSampler(sequence, sequenceCommands);
            ApplyGlobalOptions(sequence, commandOptions);

            // Indexing with [0] throws if the Levels container holds no RecordLevelsContainer. The
            // plot rewiring below depends on the factory default for "Levels" having at least one.
            RecordLevelsContainer recordContainer = CommandModel.CollectCommands<RecordLevelsContainer>(levelsContainer)[0];

            // set time base and get container level as PlotCommand of existing ExecCommand Working electrode
            SignalSetCommand plotWorkingElectrode = CommandModel.CollectCommands<SignalSetCommand>(levelsContainer)[0];
            // The default working electrode plot is taken out of the record container so that the
            // charge-versus-time plot added next replaces it rather than sitting beside it.
            recordContainer.Commands.Remove(plotWorkingElectrode);
            SignalSetCommand plotsQvst = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("PlotsQvst") as SignalSetCommand;
            // Parameters are linked to the record container before the plot is added to it. This
            // ties the plot to that container's recorded signals.
            CommandHelper.AutoLinkParameters(plotsQvst, recordContainer);
            recordContainer.Commands.Add(plotsQvst);
            return sequence;
        }

        /// <summary>
        /// Chrono Amp high speed
        /// Contant interval time
        /// </summary>
        public static ExtendedSequence ChronoAmpHighSpeed()
        {
            // commands registry
            List<IExecCommand> sequenceCommands = new List<IExecCommand>();
            List<IExecCommand> commandOptions = new List<IExecCommand>();

            // A sequence contains commands which are operating to an Autolab instrument
            ExtendedSequence sequence = new ExtendedSequence();
            sequence.Text = "Chrono amperometry high speed";
            // The remark names the required ADC modules, since the high-speed levels container
            // needs one of them.
            sequence.Remarks = new[] { sequence.Text + ": requires ADC10M or ADC750 module" };

            // get an Instrument after initializing Autolab
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            // some sequencer commands are only executed at end of sequence
            // these commands are defined here
            FHGetSetValues endCommand = new FHGetSetValues();

            // default EI parameters are defined in the class SequenceBase
            endCommand = CreateDefaultEndGetSetValuesEI(hei);

            sequence.EndCommands.Add(endCommand);

            // write end status to data file
            sequence.EndCommands.Add(new EndStatusCommand());

            // SEQUENCE SAMPLER AND DATA SAVING TO FILE
            // ***************************************
            // A sampler determines which properties are sampled and saved to data file during a sequence execution
            // This sequence uses a multisegment sampler                        

            // Get a multisegment sampler
            LanvaVan.Renteria.HEISampler sampler = LanvaVan.Renteria.HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);

            // Add sampler to the sequence
            sequence.Sampler = sampler;

            // sequence has no Procedure options
            sequence.SetOption(null);

            // init
            //----------------
            FHGetSetValues init1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues gsv = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsint = null;
            if ((gsint = GetAndPrepare<Mode>(gsv, "Mode", Mode.Potentiostatic)) != null)
                init1.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Speed)) != null)
                init1.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                init1.GetSetValues.Add(gsint);
            sequence.Commands.Add(init1);

            // FHSetSetpointPotential (SystemDevice: HEI)
            IExecCommand setPot0 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
            setPot0.CommandParameters13["Setpoint value"].Value = 0.0;
            sequence.Commands.Add(setPot0);

            // FHSwitchOnCell            
            IExecCommand cellOn = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            sequence.Commands.Add(cellOn);

            // A Step container
            IExecCommand stepSequencer = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("HighspeedLevelsContainer") as IExecCommand;
            // The run starts and ends at 0 V with a +0.3 V and a -0.3 V step in between, so the
            // cell is back at 0 V before it is switched off.
            foreach (double potential in new double[] { 0, 0.3, -0.3, 0 })
            {
                // All four steps share the same 0.01 and 100 arguments, giving a constant interval
                // time across the run.
                LevelShortSetpoint step = new LevelShortSetpoint(potential, 0.01, 100, hei);
                step.Text = "Step";
                stepSequencer.Commands.Add(step);
            }
            sequence.Commands.Add(stepSequencer);

            // FHSwitchCell
            IExecCommand cellOff = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            sequence.Commands.Add(cellOff);

            ApplyGlobalSampler(sequence, sequenceCommands);
            ApplyGlobalOptions(sequence, commandOptions);

            return sequence;
        }

        /// <summary>
        /// Chrono potentiometry high speed
        /// Contant interval time
        /// </summary>
        public static ExtendedSequence ChronoPotHighSpeed()
        {
            // commands registry
            List<IExecCommand> sequenceCommands = new List<IExecCommand>();
            List<IExecCommand> commandOptions = new List<IExecCommand>();

            // A sequence contains commands which are operating to an Autolab instrument
            ExtendedSequence sequence = new ExtendedSequence();
            sequence.Text = "Chrono potentiometry high speed";
            // The remark names the required ADC modules, since the high-speed galvanostatic
            // container needs one of them.
            sequence.Remarks = new[] { sequence.Text + ": requires ADC10M or ADC750 module" };

            // get an Instrument after initializing Autolab
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            // some sequencer commands are only executed at end of sequence
            // these commands are defined here
            FHGetSetValues endCommand = new FHGetSetValues();

            // default EI parameters are defined in the class SequenceBase
            endCommand = CreateDefaultEndGetSetValuesEI(hei);

            sequence.EndCommands.Add(endCommand);

            // write end status to data file
            sequence.EndCommands.Add(new EndStatusCommand());

            // SEQUENCE SAMPLER AND DATA SAVING TO FILE
            // ***************************************
            // A sampler determines which properties are sampled and saved to data file during a sequence execution
            // This sequence uses a multisegment sampler                        

            // Get a multisegment sampler
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, false, false, false);

            // Add sampler to the sequence
            sequence.Sampler = sampler;

            // sequence has no Procedure options
            sequence.SetOption(null);

            // init
            // ----------------
            FHGetSetValues init1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues gsv = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsint = null;
            // The galvanostatic mode must match the galvanostatic sampler and the
            // "HighspeedLevelsContainerGalv" container used below.
            if ((gsint = GetAndPrepare<Mode>(gsv, "Mode", Mode.Galvanostatic)) != null)
                init1.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Speed)) != null)
                init1.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                init1.GetSetValues.Add(gsint);
            sequence.Commands.Add(init1);

            // FHSetSetpointCurrent (SystemDevice: HEI) start with 0 Amp
            IExecCommand setCurr0 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand;
            // The current is zeroed before the cell is switched on, so the cell is connected at 0
            // A.
            setCurr0.CommandParameters13["Setpoint value"].Value = 0.0;
            sequence.Commands.Add(setCurr0);

            // FHSwitchOnCell            
            IExecCommand cellOn = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            sequence.Commands.Add(cellOn);

            // A Step levels container
            IExecCommand stepSequencer = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("HighspeedLevelsContainerGalv") as IExecCommand;

            // The steps start and end at 0 A, so no current is applied when the cell is switched
            // off afterwards.
            foreach (double current in new double[] { 0, 0.003, -0.003, 0 })
            {
                LevelShortSetpoint step = new LevelShortSetpoint(current, 0.01, 100, hei);
                step.Text = "Step";
                stepSequencer.Commands.Add(step);
            }
            sequence.Commands.Add(stepSequencer);

            // FHSwitchCell            
            IExecCommand cellOff = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            sequence.Commands.Add(cellOff);

            ApplyGlobalSampler(sequence, sequenceCommands);
            ApplyGlobalOptions(sequence, commandOptions);

            return sequence;
        }

        /// <summary>
        /// Galvanostatic charge discharge curve
        ///   repeat 10 times
        ///     500uA until E(t) &gt; 4.2V OR t &gt; 3600s
        ///     -500uA until E(t) &lt; 3.0V OR t &gt; 3600s
        /// </summary>
        public static ExtendedSequence ChronoGalvanostaticChargeDischarge()
        {
            // commands registry
            List<IExecCommand> sequenceCommands = new List<IExecCommand>();
            List<IExecCommand> commandOptions = new List<IExecCommand>();

            // A sequence contains commands which are operating to an Autolab instrument
            ExtendedSequence sequence = new ExtendedSequence();
            sequence.Text = "Chrono charge discharge galvanostatic";
            sequence.Remarks = new[] { "Chrono charge discharge galvanostatic" };

            // get an Instrument after initializing Autolab
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;

            // some sequencer commands are only executed at end of sequence
            // these commands are defined here
            FHGetSetValues endCommand = new FHGetSetValues();

            // default EI parameters are defined in the class SequenceBase
            endCommand = CreateDefaultEndGetSetValuesEI(hei);

            sequence.EndCommands.Add(endCommand);

            // write end status to data file
            sequence.EndCommands.Add(new EndStatusCommand());

            // SEQUENCE SAMPLER AND DATA SAVING TO FILE
            // ***************************************
            // A sampler determines which properties are sampled and saved to data file during a sequence execution
            // This sequence uses a multisegment sampler            
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true, 2500, 0);

            // Add sampler to the sequence
            sequence.Sampler = sampler;

            // sequence has no Procedure options
            sequence.SetOption(null);

            // init
            //----------------
            FHGetSetValues init1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues gsv = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue gsint = null;
            // Bandwidth BW4 is used here instead of the Medium used by the other procedures.
            if ((gsint = GetAndPrepare<Mode>(gsv, "Mode", Mode.Galvanostatic)) != null)
                init1?.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Stability)) != null)
                init1?.GetSetValues.Add(gsint);
            if ((gsint = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR10_1mA)) != null)
                init1?.GetSetValues.Add(gsint);
            sequence.Commands.Add(init1);

            // FHExecCommandRepeatCount
            IExecCommand repeatCom = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("ExecCommandRepeatCount") as IExecCommand;
            // Everything added to repeatCom runs 10 times: set +500 µA, cell on, charge, set -500
            // µA, discharge, cell off. The cell is therefore switched on and off once per cycle.
            repeatCom.CommandParameters13["NrOfRepeats"].Value = 10;

            // FHSetSetpointCurrent (SystemDevice: HEI)
            IExecCommand setCurr0 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand;
            // 0.0005 A is the 500 µA charge current. It is set before the cell is switched on in
            // each cycle.
            setCurr0.CommandParameters13["Setpoint value"].Value = 0.0005;
            repeatCom.Commands.Add(setCurr0 as ICommand);

            // FHSwitchOnCell            
            IExecCommand cellOn = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOn.CommandParameters13["OnOff"].Value = OnOff.On;
            repeatCom.Commands.Add(cellOn as ICommand);

            // create the charge loop 
            IExecCommand chargeLevel = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHLevelGalvanostatic") as IExecCommand;
            // 3600 s caps each half cycle at one hour. If no cutoff fires, ten cycles take at most
            // 10 × 2 × 3600 s = 72000 s, which is 20 h.
            chargeLevel.CommandParameters13["Duration"].Value = 3600;
            chargeLevel.CommandParameters13["Interval time in µs"].Value = 1;

            // Only the two galvanostatic levels go into sequenceCommands. These are the commands
            // handed to ApplyGlobalSampler at the end.
            sequenceCommands.Add(chargeLevel);
            HOptionList list = new HOptionList(chargeLevel);
            // One detection is enough to end the level's worker thread. With While, the cutoff
            // acts on the limit 4.2 as configured by ActionConfiguration.
            HOptionCutoffOnCalculatedProperty cutoff = new HOptionCutoffOnCalculatedProperty()
            {
                ActionToTake = new HOptionFunctionHandler() { ActionToTake = HOptionFunctionHandler.FunctionHandlerAction.Stop },
                ReqdNrOfDetections = 1,
                ActionWhen = ActionConfiguration.While,
                LimitValue = 4.2
            };

            // Ordinal comparison requires an exact RoleUri match. If no property matches,
            // CalculatedProperty stays unset and the loop stops at the first match.
            foreach (HCalcProperty calcprop in sequence.Sampler.CollectProperties<HCalcProperty>())
            {
                if (calcprop.RoleUri.Equals("EI_0.Calc" + SystemSignal.Potential, StringComparison.Ordinal))
                {
                    cutoff.CalculatedProperty = calcprop;
                    break;
                }
            }
            // The cutoff only takes effect through this option list, which is attached to
            // chargeLevel further down via SetOption.
            list.OnAction.Add(cutoff);

            commandOptions.Add(list);

            // Set realtime plot to explicit charge plot
            ((SignalSetCommand)chargeLevel.Commands[0]).RealtimePlot = 1;

            repeatCom.Commands.Add(chargeLevel as ICommand);

            // create the discharge loop 
            // FHSetSetpointCurrent (SystemDevice: HEI)
            IExecCommand setCurr1 = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand;
            // -0.0005 A is the -500 µA discharge current. It is set after the charge level has
            // ended, so the current reverses without switching the cell off.
            setCurr1.CommandParameters13["Setpoint value"].Value = -0.0005;
            repeatCom.Commands.Add(setCurr1 as ICommand);
            IExecCommand dischargeLevel = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHLevelGalvanostatic") as IExecCommand;
            dischargeLevel.CommandParameters13["Duration"].Value = 3600;
            dischargeLevel.CommandParameters13["Interval time in µs"].Value = 1;

            sequenceCommands.Add(dischargeLevel);
            HOptionList Discharge_list = new HOptionList(dischargeLevel);
            // The discharge cutoff uses WhileNot with limit 3.0, the opposite condition to the
            // charge cutoff, and likewise ends the level after one detection.
            HOptionCutoffOnCalculatedProperty Discharge_cutoff = new HOptionCutoffOnCalculatedProperty()
            {
                ActionToTake = new HOptionFunctionHandler() { ActionToTake = HOptionFunctionHandler.FunctionHandlerAction.Stop },
                ReqdNrOfDetections = 1,
                ActionWhen = ActionConfiguration.WhileNot,
                LimitValue = 3.0
            };

            // This is the same RoleUri lookup as for the charge cutoff, so both cutoffs watch the
            // same calculated property.
            foreach (HCalcProperty calcprop in sequence.Sampler.CollectProperties<HCalcProperty>())
            {
                if (calcprop.RoleUri.Equals("EI_0.Calc" + SystemSignal.Potential, StringComparison.Ordinal))
                {
                    Discharge_cutoff.CalculatedProperty = calcprop;
                    break;
                }
            }
            Discharge_list.OnAction.Add(Discharge_cutoff);
            commandOptions.Add(Discharge_list);

            // Set realtime plot to explicit discharge plot
            ((SignalSetCommand)dischargeLevel.Commands[0]).RealtimePlot = 1;

            // Simplyfied turn it on now
            ((FHLevelBase)chargeLevel).SetOption(list);
            ((FHLevelBase)dischargeLevel).SetOption(Discharge_list);
            // The option lists are attached before the discharge level is added, so both levels
            // carry their cutoffs when the repeat block is built.
            repeatCom.Commands.Add(dischargeLevel as ICommand);

            // FHSwitchCell            
            IExecCommand cellOff = ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
            cellOff.CommandParameters13["OnOff"].Value = OnOff.Off;
            // Switching the cell off inside the repeat block leaves it off between cycles. The
            // next cycle sets the charge current before switching it on again.
            repeatCom.Commands.Add(cellOff as ICommand);

            sequence.Commands.Add(repeatCom as ICommand);

            // Only the sampler is applied globally here. The collected commandOptions reach the
            // levels solely through the SetOption calls above.
            ApplyGlobalSampler(sequence, sequenceCommands);

            return sequence;
        }
    }
}

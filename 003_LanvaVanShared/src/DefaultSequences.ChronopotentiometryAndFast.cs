/*
 * Builds five ready-made chrono measurement procedures as ExtendedSequence objects: galvanostatic
 * steps, constant-power steps, constant-resistance steps, and fast potential and current steps.
 * Every method follows the same order. It reads the instrument and its electrochemical interface
 * from TheRenteria.DefaultInstance, fills EndCommands, sets the sampler, and clears the option. It
 * then adds a configuration command for Mode, Bandwidth and CurrentRange, an initial setpoint,
 * cell on, the timed levels and cell off. Finally it hands the sequence to ApplyGlobalSampler and
 * ApplyGlobalOptions. The methods share no state with each other; each call builds a fresh
 * sequence and fresh commands from DefaultCommandFactory.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        /// <summary>
        /// Builds a galvanostatic procedure of three 5-second levels separated by current setpoint
        /// changes: 0 A, then 0.0005, then -0.0005. The result is assembled entirely at call time
        /// from the current default instrument, so two calls produce independent sequences.
        /// </summary>
        public static ExtendedSequence ChronoPotentiometry()
        {
            // Both lists stay empty in this method; they are passed unchanged to
            // ApplyGlobalSampler and ApplyGlobalOptions at the end.
            List<IExecCommand> ListOfSamplerCommandsNotToBeDeleted = new List<IExecCommand>();
            List<IExecCommand> ListOfOptionCommandsNotToBeDeleted = new List<IExecCommand>();

            ExtendedSequence procedure = new ExtendedSequence();
            // The label combines Symbols.DeltaCapital with the time condition, and Remarks repeats
            // the same text as its only entry.
            procedure.Text = "Chrono potentiometry (" + Symbols.DeltaCapital + "t > 1 ms)";
            procedure.Remarks = new string[] { procedure.Text };

            // let it always be a Galvanostatic type of sampler.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            // The same interface instance feeds both the end-value helper and the descriptor
            // lookup further down, so both refer to one device.
            HEI electrochemicalInterface = instrument.ElectrochemicalInterface;

            // make sure this curve is taken in Normal Dynamic Range
            // and Control Mode.
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            // The helper builds the end values from the interface. EndStatusCommand is added after
            // them, so it is the second entry in EndCommands.
            endGetSetValues = CreateDefaultEndGetSetValuesEI(electrochemicalInterface);
            procedure.EndCommands.Add(endGetSetValues);
            procedure.EndCommands.Add(new EndStatusCommand());

            // set the sampling interval and current range.
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true, 5000, 0/*sample all values*/);
            procedure.Sampler = sampler;

            // make sure this curve is taken in Control Mode = Normal.
            procedure.SetOption(null);

            // Mode and datarange
            FHGetSetValues setConfiguration = (FHGetSetValues)DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");

            // The descriptor's value list is the pool that GetAndPrepare searches by name ("Mode",
            // "Bandwidth", "CurrentRange") and prepares with the requested enum value.
            GetSetValues gsvs = electrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue gsv;

            // Each setting is added only when GetAndPrepare returns non-null. An interface that
            // lacks a named setting yields a shorter configuration command instead of a null
            // entry. The additions keep the order Mode, Bandwidth, CurrentRange.
            if (null != (gsv = GetAndPrepare<Mode>(gsvs, "Mode", Mode.Galvanostatic)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<Bandwidth>(gsvs, "Bandwidth", Bandwidth.High_Speed)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<CurrentRange>(gsvs, "CurrentRange", CurrentRange.CR10_1mA)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            // The configuration is the first main command, so mode, bandwidth and range are
            // applied before any setpoint or cell switch.
            procedure.Commands.Add(setConfiguration);

            // set current to zero
            IExecCommand setSetPointCurrent1 = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent");

            // Parameters are addressed by string key; the key must match the name the
            // factory-built command exposes, or the indexer lookup fails.
            setSetPointCurrent1.CommandParameters13["Setpoint value"].Value = 0.0;

            procedure.Commands.Add(setSetPointCurrent1);

            // switch the cell on in current mode
            IExecCommand switchCellOn = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            // The cell is switched on only after the zero current setpoint is in place, so the
            // first level starts from 0 A.
            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;

            procedure.Commands.Add(switchCellOn);

            // Three separate factory instances are made so each level is its own command object in
            // the sequence.
            IExecCommand[] loops = new IExecCommand[3];

            // loop
            for (int count = 0; count < 3; count++)
            {
                loops[count] = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHLevelGalvanostatic");

                // Duration and interval are set by parameter name on every level, so all three
                // segments share the same timing.
                loops[count].CommandParameters13["Duration"].Value = 5;
                loops[count].CommandParameters13["Interval time in µs"].Value = 0.01;

                // The first child command of each level is cast to SignalSetCommand. This requires
                // the factory's FHLevelGalvanostatic to have that type at index 0, or the cast
                // throws. RealtimePlot is set to 1 only in this method; the other procedures leave
                // it untouched.
                SignalSetCommand ssc = (SignalSetCommand)loops[count].Commands[0];
                ssc.RealtimePlot = 1;
            }

            // 5 seconds code, 0 A
            procedure.Commands.Add(loops[0]);

            // A setpoint command placed between two levels changes the current at the segment
            // boundary. Here loops[0] runs at 0 A, and this command raises the current to 0.0005
            // before loops[1].
            IExecCommand setSetPointCurrent = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent");

            setSetPointCurrent.CommandParameters13["Setpoint value"].Value = 0.0005;
            procedure.Commands.Add(setSetPointCurrent);

            // 5 seconds code, 0.5 mA
            procedure.Commands.Add(loops[1]);

            IExecCommand setSetPointCurrent2 = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent");

            // Sign reversal for the last segment: loops[2] runs at -0.0005, the negative of the
            // second segment.
            setSetPointCurrent2.CommandParameters13["Setpoint value"].Value = -0.0005;
            procedure.Commands.Add(setSetPointCurrent2);

            // 5 seconds cell, -0.5 mA
            procedure.Commands.Add(loops[2]);

            // switch cell off.
            IExecCommand switchCellOff = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            // The cell is switched off only after all three levels, so it stays on across the
            // setpoint changes between them.
            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;

            procedure.Commands.Add(switchCellOff);

            // always add the global sampler and option, even if empty.
            ApplyGlobalSampler(procedure, ListOfSamplerCommandsNotToBeDeleted);
            // The global sampler is applied before the global options, and both run after every
            // procedure command has been added.
            ApplyGlobalOptions(procedure, ListOfOptionCommandsNotToBeDeleted);

            return procedure;
        }

        /// <summary>
        /// Same structure as ChronoPotentiometry, but in Constant_Power mode with an AUTO current
        /// range. Power setpoints go 0, then 25, then -25, each held for a 5-second level. The
        /// remark marks the procedure as needing PowerPStat.
        /// </summary>
        public static ExtendedSequence ChronoCP()
        {
            #region Constant Power
            
            List<IExecCommand> ListOfSamplerCommandsNotToBeDeleted = new List<IExecCommand>();
            List<IExecCommand> ListOfOptionCommandsNotToBeDeleted = new List<IExecCommand>();

            ExtendedSequence procedure = new ExtendedSequence();
            procedure.Text = "Chrono methods constant power (" + Symbols.DeltaCapital + "t > 1 ms)";
            // Unlike the plain galvanostatic procedure, the remark appends a requirement note to
            // the label text.
            procedure.Remarks = new string[] { procedure.Text + ": requires PowerPStat" };

            // let it always be a Galvanostatic type of sampler.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI electrochemicalInterface = instrument.ElectrochemicalInterface;

            // make sure this curve is taken in Normal Dynamic Range
            // and Control Mode.
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            endGetSetValues = CreateDefaultEndGetSetValuesEI(electrochemicalInterface);
            procedure.EndCommands.Add(endGetSetValues);
            procedure.EndCommands.Add(new EndStatusCommand());

            // set the sampling interval and current range.
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true, 5000, 0/*sample all values*/);
            procedure.Sampler = sampler;

            // make sure this curve is taken in Control Mode = Normal.
            procedure.SetOption(null);

            // Mode and datarange
            FHGetSetValues setConfiguration = (FHGetSetValues)DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");

            GetSetValues gsvs = electrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue gsv;

            // Constant_Power mode is requested here; if the interface has no "Mode" setting, no
            // mode is sent at all.
            if (null != (gsv = GetAndPrepare<Mode>(gsvs, "Mode", Mode.Constant_Power)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<Bandwidth>(gsvs, "Bandwidth", Bandwidth.High_Speed)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            // AUTO is chosen instead of a fixed range, while the galvanostatic and fast procedures
            // use CR10_1mA.
            if (null != (gsv = GetAndPrepare<CurrentRange>(gsvs, "CurrentRange", CurrentRange.AUTO)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            procedure.Commands.Add(setConfiguration);

            // set power to zero
            FHSetSetpoint setSetPointPower = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPower");

            // This command is cast to the typed FHSetSetpoint and its value set through the
            // SetpointValue property, rather than through the CommandParameters13 key used for
            // current. The cast throws if the factory returns another type.
            setSetPointPower.SetpointValue = 0.0;

            procedure.Commands.Add(setSetPointPower);

            // switch the cell on in power mode
            IExecCommand switchCellOn = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;

            procedure.Commands.Add(switchCellOn);

            IExecCommand[] loops = new IExecCommand[3];

            // loop
            for (int count = 0; count < 3; count++)
            {
                // Power levels use FHLevelConstantPower with the same 5 and 0.01 parameters as the
                // galvanostatic levels, but no RealtimePlot change.
                loops[count] = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHLevelConstantPower");

                loops[count].CommandParameters13["Duration"].Value = 5;
                loops[count].CommandParameters13["Interval time in µs"].Value = 0.01;
            }

            // 5 seconds cell, 0 W
            procedure.Commands.Add(loops[0]);

            FHSetSetpoint setSetPointPower2 = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPower");

            // The setpoint rises to 25 between loops[0] and loops[1], so the second segment runs
            // at 25 and the third at -25.
            setSetPointPower2.SetpointValue = 25.0;
            procedure.Commands.Add(setSetPointPower2);

            // 5 seconds cell, setpoint 25
            procedure.Commands.Add(loops[1]);

            FHSetSetpoint setSetPointPower3 = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPower");

            setSetPointPower3.SetpointValue = -25.0;
            procedure.Commands.Add(setSetPointPower3);

            // 5 seconds cell, setpoint -25
            procedure.Commands.Add(loops[2]);

            // switch cell off.
            IExecCommand switchCellOff = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;

            procedure.Commands.Add(switchCellOff);

            #endregion

            // always add the global sampler and option, even if empty.
            ApplyGlobalSampler(procedure, ListOfSamplerCommandsNotToBeDeleted);
            ApplyGlobalOptions(procedure, ListOfOptionCommandsNotToBeDeleted);

            return procedure;
        }

        /// <summary>
        /// Constant_Resistance version of the same pattern. Resistance starts at 0.04, not at zero,
        /// and the three levels run at 0.04, 0.05 and 0.03 in that order.
        /// </summary>
        public static ExtendedSequence ChronoCR()
        {
            #region Constant resistance

            List<IExecCommand> ListOfSamplerCommandsNotToBeDeleted = new List<IExecCommand>();
            List<IExecCommand> ListOfOptionCommandsNotToBeDeleted = new List<IExecCommand>();

            ExtendedSequence procedure = new ExtendedSequence();
            procedure.Text = "Chrono methods constant resistance (" + Symbols.DeltaCapital + "t > 1 ms)";
            // Carries the same PowerPStat requirement note as the constant-power procedure.
            procedure.Remarks = new string[] { procedure.Text + ": requires PowerPStat" };

            // let it always be a Galvanostatic type of sampler.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI electrochemicalInterface = instrument.ElectrochemicalInterface;

            // make sure this curve is taken in Normal Dynamic Range
            // and Control Mode.
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            endGetSetValues = CreateDefaultEndGetSetValuesEI(electrochemicalInterface);
            procedure.EndCommands.Add(endGetSetValues);
            procedure.EndCommands.Add(new EndStatusCommand());

            // set the sampling interval and current range.
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true, 5000, 0/*sample all values*/);
            procedure.Sampler = sampler;

            // make sure this curve is taken in Control Mode = Normal.
            procedure.SetOption(null);

            // Mode and datarange
            FHGetSetValues setConfiguration = (FHGetSetValues)DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");

            GetSetValues gsvs = electrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue gsv;

            // Constant_Resistance mode with High_Speed bandwidth and AUTO range, matching the
            // constant-power configuration except for the mode.
            if (null != (gsv = GetAndPrepare<Mode>(gsvs, "Mode", Mode.Constant_Resistance)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<Bandwidth>(gsvs, "Bandwidth", Bandwidth.High_Speed)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<CurrentRange>(gsvs, "CurrentRange", CurrentRange.AUTO)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            procedure.Commands.Add(setConfiguration);

            // set resistance to 0.04 Ohm
            FHSetSetpoint setSetPointResistance = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointResistance");

            // The initial setpoint is applied before the cell is switched on, so the cell starts
            // at 0.04 rather than at zero.
            setSetPointResistance.SetpointValue = 0.04;
            procedure.Commands.Add(setSetPointResistance);

            // switch the cell on in resistance mode
            IExecCommand switchCellOn = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;

            procedure.Commands.Add(switchCellOn);

            IExecCommand[] loops = new IExecCommand[3];

            // loop
            for (int count = 0; count < 3; count++)
            {
                // Resistance levels come from FHLevelConstantResistance and get the same Duration
                // and interval values as the other chrono levels.
                loops[count] = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHLevelConstantResistance");

                loops[count].CommandParameters13["Duration"].Value = 5;
                loops[count].CommandParameters13["Interval time in µs"].Value = 0.01;
            }

            // command 1
            procedure.Commands.Add(loops[0]);

            FHSetSetpoint setSetPointResistance2 = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointResistance");

            // Raised to 0.05 between the first and second level.
            setSetPointResistance2.SetpointValue = 0.05;
            procedure.Commands.Add(setSetPointResistance2);

            // command 2
            procedure.Commands.Add(loops[1]);

            FHSetSetpoint setSetPointResistance3 = (FHSetSetpoint)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointResistance");

            // Lowered to 0.03 between the second and third level, below the starting 0.04.
            setSetPointResistance3.SetpointValue = 0.03;
            procedure.Commands.Add(setSetPointResistance3);

            // command 3
            procedure.Commands.Add(loops[2]);

            // switch cell off.
            IExecCommand switchCellOff = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;

            procedure.Commands.Add(switchCellOff);

            #endregion

            // always add the global sampler and option, even if empty.
            ApplyGlobalSampler(procedure, ListOfSamplerCommandsNotToBeDeleted);
            ApplyGlobalOptions(procedure, ListOfOptionCommandsNotToBeDeleted);

            return procedure;
        }

        /// <summary>
        /// Builds a fast potentiostatic step procedure. One "Levels" command holds four
        /// LevelShortSetpoint children at potentials 0.0, 0.3, -0.3 and 0.0, instead of separate
        /// level commands with setpoint changes between them.
        /// </summary>
        public static ExtendedSequence ChronoAmpFast()
        {
            List<IExecCommand> ListOfSamplerCommandsNotToBeDeleted = new List<IExecCommand>();
            List<IExecCommand> ListOfOptionCommandsNotToBeDeleted = new List<IExecCommand>();

            ExtendedSequence procedure = new ExtendedSequence();
            // No Δt condition is added to the label, unlike the three procedures above.
            procedure.Text = "Chrono amperometry fast";
            procedure.Remarks = new string[] { procedure.Text };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI electrochemicalInterface = instrument.ElectrochemicalInterface;

            // make sure this curve is taken in Normal Dynamic Range
            // and Control Mode.
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            endGetSetValues = CreateDefaultEndGetSetValuesEI(electrochemicalInterface);
            procedure.EndCommands.Add(endGetSetValues);
            procedure.EndCommands.Add(new EndStatusCommand());

            // set the sampling interval and current range.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, false, true);
            procedure.Sampler = sampler;

            // make sure this curve is taken in Control Mode = Normal.
            procedure.SetOption(null);

            // Mode and datarange
            FHGetSetValues setConfiguration = (FHGetSetValues)DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");

            GetSetValues gsvs = electrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue gsv;

            if (null != (gsv = GetAndPrepare<Mode>(gsvs, "Mode", Mode.Potentiostatic)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            // High_Stability bandwidth is used here and in ChronoPotFast, while the other three
            // procedures use High_Speed.
            if (null != (gsv = GetAndPrepare<Bandwidth>(gsvs, "Bandwidth", Bandwidth.High_Stability)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<CurrentRange>(gsvs, "CurrentRange", CurrentRange.CR10_1mA)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            procedure.Commands.Add(setConfiguration);

            IExecCommand setSetPointPotential = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential");

            // The potential is set to 0.0 before the cell is switched on, matching the first level
            // value.
            setSetPointPotential.CommandParameters13["Setpoint value"].Value = 0.0;
            procedure.Commands.Add(setSetPointPotential);

            // now switch the cell on
            IExecCommand switchCellOn = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;

            procedure.Commands.Add(switchCellOn);

            // use the Levels command
            IExecCommand levels = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("Levels");

            // Array order is step order. For example, the second element 0.3 becomes the second
            // child step. The sequence ends at 0.0, so the cell is back at the starting value
            // before it is switched off.
            double[] PotentialLevels = new double[] { 0.0, 0.3, -0.3, 0.0 };

            foreach (double potential in PotentialLevels)
            {
                // Each step gets the same two further arguments, 0.01 and 100, together with the
                // interface; only the setpoint differs between children.
                LevelShortSetpoint lp = new LevelShortSetpoint(potential, 0.01, 100, electrochemicalInterface);
                // All children share the label "Step", so they are told apart only by position.
                lp.Text = "Step";

                levels.Commands.Add(lp);
            }

            // The four steps sit inside one command, so the main command list gets a single entry
            // between cell on and cell off.
            procedure.Commands.Add(levels);

            // now switch the cell off
            IExecCommand switchCellOff = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;

            procedure.Commands.Add(switchCellOff);

            // always add the global sampler and option, even if empty.
            ApplyGlobalSampler(procedure, ListOfSamplerCommandsNotToBeDeleted);
            ApplyGlobalOptions(procedure, ListOfOptionCommandsNotToBeDeleted);

            return procedure;
        }

        /// <summary>
        /// Galvanostatic counterpart of ChronoAmpFast. A "LevelsGalvanostatic" command holds four
        /// current steps at 0.0, 0.003, -0.003 and 0.0, starting from a zero current setpoint.
        /// </summary>
        public static ExtendedSequence ChronoPotFast()
        {
            List<IExecCommand> ListOfSamplerCommandsNotToBeDeleted = new List<IExecCommand>();
            List<IExecCommand> ListOfOptionCommandsNotToBeDeleted = new List<IExecCommand>();

            ExtendedSequence procedure = new ExtendedSequence();
            procedure.Text = "Chrono potentiometry fast";
            procedure.Remarks = new string[] { procedure.Text };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI electrochemicalInterface = instrument.ElectrochemicalInterface;

            // make sure this curve is taken in Normal Dynamic Range
            // and Control Mode.
            FHGetSetValues endGetSetValues = new FHGetSetValues();
            endGetSetValues = CreateDefaultEndGetSetValuesEI(electrochemicalInterface);
            procedure.EndCommands.Add(endGetSetValues);
            procedure.EndCommands.Add(new EndStatusCommand());

            // set the sampling interval and current range.
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, false, true, true);
            procedure.Sampler = sampler;

            // make sure this curve is taken in Control Mode = Normal.
            procedure.SetOption(null);

            // Mode and datarange
            FHGetSetValues setConfiguration = (FHGetSetValues)DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");

            GetSetValues gsvs = electrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            GetSetValue gsv;

            // Galvanostatic mode with High_Stability bandwidth and the fixed CR10_1mA range.
            if (null != (gsv = GetAndPrepare<Mode>(gsvs, "Mode", Mode.Galvanostatic)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<Bandwidth>(gsvs, "Bandwidth", Bandwidth.High_Stability)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            if (null != (gsv = GetAndPrepare<CurrentRange>(gsvs, "CurrentRange", CurrentRange.CR10_1mA)))
            {
                setConfiguration.GetSetValues.Add(gsv);
            }

            procedure.Commands.Add(setConfiguration);

            // set current to zero
            IExecCommand setSetPointCurrent = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent");

            // A zero current setpoint before cell on matches the first step value of 0.0.
            setSetPointCurrent.CommandParameters13["Setpoint value"].Value = 0.0;

            procedure.Commands.Add(setSetPointCurrent);

            // now switch the cell on
            IExecCommand switchCellOn = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOn.CommandParameters13["OnOff"].Value = OnOff.On;

            procedure.Commands.Add(switchCellOn);

            // use the Levels command
            IExecCommand levels = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("LevelsGalvanostatic");

            // The steps go 0 → 0.003 → -0.003 → 0. They use the same LevelShortSetpoint
            // constructor as the potential steps, but the values are read as currents inside a
            // galvanostatic levels command.
            double[] CurrentLevels = new double[] { 0.0, 0.003, -0.003, 0.0 };

            foreach (double current in CurrentLevels)
            {
                LevelShortSetpoint lp = new LevelShortSetpoint(current, 0.01, 100, electrochemicalInterface);
                lp.Text = "Step";

                levels.Commands.Add(lp);
            }

            // A single levels entry carries all four current steps; the cell-off command follows
            // it directly.
            procedure.Commands.Add(levels);

            // now switch the cell off
            IExecCommand switchCellOff = (IExecCommand)DefaultCommandFactory.DefaultFromFactory("FHSwitchCell");

            switchCellOff.CommandParameters13["OnOff"].Value = OnOff.Off;

            procedure.Commands.Add(switchCellOff);

            // always add the global sampler and option, even if empty.
            ApplyGlobalSampler(procedure, ListOfSamplerCommandsNotToBeDeleted);
            ApplyGlobalOptions(procedure, ListOfOptionCommandsNotToBeDeleted);

            // The returned sequence already includes the global sampler and option additions from
            // the two calls above.
            return procedure;
        }
    }
}

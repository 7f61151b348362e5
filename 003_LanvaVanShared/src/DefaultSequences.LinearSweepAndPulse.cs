/*
 * Builds the default measurement procedures for the electrochemical interface: potentiostatic,
 * galvanostatic, constant-power and constant-resistance linear sweeps, plus differential and
 * normal pulse voltammetry. Each method reads the instrument from the shared default instance and
 * builds a new ExtendedSequence. It adds end commands, a sampler and global options, then appends
 * factory-made commands in the order they will run. The sweep methods append an interface-settings
 * command, a setpoint, cell on, a 5.0 wait, the sweep and cell off. The pulse methods instead copy
 * a basic template sequence with a pulse command inserted before its last entry.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Shared.ProcedureEditor;


using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace LanvaVan.Shared
{
    public partial class DefaultSequences
    {
        /// <summary>
        /// Default LinearSweep procedure, PotentioStatic
        /// </summary>
        public static ExtendedSequence LinearSweep()
        {
            // Both lists stay empty in this method and are passed unchanged to ApplyGlobalSampler
            // and ApplyGlobalOptions at the end.
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Linear sweep voltammetry potentiostatic";

            // Remarks is a one-element array holding the same text as the title.
            seq.Remarks = new string[] { seq.Text };

            // The instrument and its electrochemical interface are fetched once and reused for the
            // end values, the option list, the sampler and the value descriptor below.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            // End commands live apart from Commands; the end interface values are added before the
            // end status command, which fixes their order in that list.
            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            // The potentiostatic sweep uses the plain multi-segment sampler; the galvanostatic,
            // constant-power and constant-resistance variants use the galvanostatic one.
            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            seq.Sampler = sampler;
            // Global options are built from the interface and two current ranges; the other sweep
            // variants pass null here instead.
            seq.SetOption(unchecked(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA)));


            // The factory result is cast with as, so a name that does not yield an FHGetSetValues
            // gives null and the Add calls below throw NullReferenceException.
            FHGetSetValues gsv = (DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues);

            GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue val = null;
            // GetAndPrepare takes a value name and the wanted setting; a null result leaves that
            // entry out, so the list holds between zero and three values in Mode, Bandwidth,
            // CurrentRange order.
            if((val = GetAndPrepare<Mode>(values, "Mode", Mode.Potentiostatic)) != null) {
                gsv.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null) gsv.GetSetValues.Add(val);
            if ((val = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.CR10_1mA)) != null) gsv.GetSetValues.Add(val);
            // As the first command, it applies mode, bandwidth and range before any setpoint is
            // written or the cell is switched.
            seq.Commands.Add(gsv);


            // The setpoint command keeps its factory defaults; no value is set on it here.
            IExecCommand sp = (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand);
            seq.Commands.Add(sp);

            IExecCommand sw = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            // Parameters are looked up by exact string key in CommandParameters13, so each key
            // must match the name the factory command defines.
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            seq.Commands.Add(sw);

            IExecCommand w = (DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand);
            w.CommandParameters13["Time"].Value = 5.0;
            seq.Commands.Add(w);

            // The pre-ranging step is told to measure 5 points; it comes after the wait and right
            // before the sweep.
            IExecCommand crp = (DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand);
            crp.CommandParameters13["Total Number of points to measure"].Value = 5;
            seq.Commands.Add(crp);

            IExecCommand ls = (DefaultCommandFactory.DefaultFromFactory("FHLinearSweep") as IExecCommand);
            seq.Commands.Add(ls);

            // A second FHSwitchCell instance is needed: reusing sw would make one object carry
            // both On and Off, and the last assignment would win for both positions.
            IExecCommand sw1 = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            seq.Commands.Add(sw1);

            // Applied only after every command is in place, so the helpers see the complete
            // command list.
            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);
            return seq;

        }

        /// <summary>
        /// Default LinearSweep procedure, Galvanostatic
        /// </summary>
        public static ExtendedSequence LinearSweepGalv()
        {
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Linear sweep voltammetry galvanostatic";

            seq.Remarks = new string[] { seq.Text };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            // Unlike the potentiostatic sweep, no global option list is built; SetOption receives
            // null.
            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);            
            seq.Sampler = sampler;

            seq.SetOption(null);

            FHGetSetValues gsv = (DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues);

            GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue val = null;
            // Same three values as the potentiostatic sweep, with Mode switched to Galvanostatic
            // and the range still CR10_1mA.
            if ((val = GetAndPrepare<Mode>(values, "Mode", Mode.Galvanostatic)) != null) {
                gsv.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null) gsv.GetSetValues.Add(val);
            if ((val = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.CR10_1mA)) != null) gsv.GetSetValues.Add(val);
            seq.Commands.Add(gsv);

            // A current setpoint replaces the potential setpoint, and no pre-ranging step follows
            // the wait.
            IExecCommand sp = (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointCurrent") as IExecCommand);
            seq.Commands.Add(sp);

            IExecCommand sw = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            seq.Commands.Add(sw);

            IExecCommand w = (DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand);
            w.CommandParameters13["Time"].Value = 5.0;
            seq.Commands.Add(w);

            IExecCommand ls = (DefaultCommandFactory.DefaultFromFactory("FHLinearSweepGalvanostatic") as IExecCommand);                        

            // The span from 0 to 1e-3 is about 410 times the step of 2.44e-6 and ten times the
            // scan rate of 1e-4; changing one of these values changes those ratios.
            ls.CommandParameters13["Start value"].Value = 0;
            ls.CommandParameters13["Scanrate"].Value = 1e-4;
            ls.CommandParameters13["Step"].Value = 2.44e-6;
            ls.CommandParameters13["Stop value"].Value = 1e-3;            

            seq.Commands.Add(ls);
            // The sweep's Parent is set to the sequence after it is added; the potentiostatic
            // sweep does not set it.
            ls.Parent = seq;

            IExecCommand sw1 = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            seq.Commands.Add(sw1);

            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);
            return seq;

        }

        /// <summary>
        /// Default LinearSweep procedure, constant power
        /// </summary>
        public static ExtendedSequence LinearSweepCP()
        {
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Linear sweep voltammetry constant power";

            // The remark adds a hardware requirement to the title, so Remarks differs from Text
            // here.
            seq.Remarks = new string[] { seq.Text + ": requires PowerPStat" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            seq.Sampler = sampler;
            seq.SetOption(null);

            FHGetSetValues gsv = (DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues);

            GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue val = null;
            if ((val = GetAndPrepare<Mode>(values, "Mode", Mode.Constant_Power)) != null) {
                gsv.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null) gsv.GetSetValues.Add(val);
            // The current range is ILIMIT rather than CR10_1mA in the constant-power and
            // constant-resistance variants.
            if ((val = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.ILIMIT)) != null) gsv.GetSetValues.Add(val);
            seq.Commands.Add(gsv);

            // A power setpoint with its factory defaults precedes the cell switch.
            IExecCommand sp = (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPower") as IExecCommand);
            seq.Commands.Add(sp);

            IExecCommand sw = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            seq.Commands.Add(sw);

            IExecCommand w = (DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand);
            w.CommandParameters13["Time"].Value = 5.0;
            seq.Commands.Add(w);

            // The constant-power sweep keeps all factory parameters; none are overridden here.
            IExecCommand ls = (DefaultCommandFactory.DefaultFromFactory("FHLinearSweepConstantPower") as IExecCommand);            
            seq.Commands.Add(ls);
            ls.Parent = seq;

            IExecCommand sw1 = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            seq.Commands.Add(sw1);

            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);
            return seq;

        }

        /// <summary>
        /// Default LinearSweep procedure, constant resistance
        /// </summary>
        public static ExtendedSequence LinearSweepCR()
        {
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Linear sweep voltammetry constant resistance";

            seq.Remarks = new string[] { seq.Text + ": requires PowerPStat" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSamplerGalvanostatic(instrument, true, true, true);
            seq.Sampler = sampler;
            seq.SetOption(null);

            FHGetSetValues gsv = (DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues);

            GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
            GetSetValue val = null;
            // Mode is Constant_Resistance; bandwidth and ILIMIT range match the constant-power
            // variant.
            if ((val = GetAndPrepare<Mode>(values, "Mode", Mode.Constant_Resistance)) != null) {
                gsv.GetSetValues.Add(val);
            }
            if ((val = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null) gsv.GetSetValues.Add(val);
            if ((val = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.ILIMIT)) != null) gsv.GetSetValues.Add(val);
            seq.Commands.Add(gsv);

            // Cast to FHSetSetpoint rather than IExecCommand so SetpointValue can be assigned; a
            // factory result of another type would leave sp null and the next line would throw.
            FHSetSetpoint sp = (DefaultCommandFactory.DefaultFromFactory("FHSetSetpointResistance") as FHSetSetpoint);
            // The resistance setpoint is set to 4.0E-2; the other variants leave their setpoint at
            // the factory default.
            sp.SetpointValue = 4.0E-2;
            seq.Commands.Add(sp);

            IExecCommand sw = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw.CommandParameters13["OnOff"].Value = OnOff.On;
            seq.Commands.Add(sw);

            IExecCommand w = (DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand);
            w.CommandParameters13["Time"].Value = 5.0;
            seq.Commands.Add(w);

            IExecCommand ls = (DefaultCommandFactory.DefaultFromFactory("FHLinearSweepConstantResistance") as IExecCommand);
            seq.Commands.Add(ls);
            ls.Parent = seq;

            IExecCommand sw1 = (DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand);
            sw1.CommandParameters13["OnOff"].Value = OnOff.Off;
            seq.Commands.Add(sw1);

            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);
            return seq;

        }

        /// <summary>
        /// Builds the differential pulse procedure by extending a basic template sequence instead
        /// of appending individual commands.
        /// </summary>
        public static ExtendedSequence DifferentialPulseVoltammetry()
        {
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Differential pulse voltammetry";
            
            seq.Remarks = new string[] { seq.Text + ": requires IME module" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            seq.Sampler = sampler;
            // Options match the potentiostatic sweep: built from the interface with the same two
            // current ranges.
            seq.SetOption(unchecked(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA)));

            // The template sequence is used only as a container; its command list is copied into
            // seq below.
            ExecCommandSequence epsv = (DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatVA") as ExecCommandSequence);            
            
            ICommand dpg = DefaultCommandFactory.DefaultFromFactory("DifferentialPulse");            
            
            // Inserting at Count - 1 places the pulse before the template's last command; with
            // five template commands it goes to index 4, and the former last command moves to
            // index 5.
            epsv.Commands.Insert(epsv.Commands.Count - 1, dpg);

            // AddRange copies the template's command references in order, including the inserted
            // pulse.
            seq.Commands.AddRange(epsv.Commands);

            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);

            // A separate multi-segment sampler instance is created after the global helpers have
            // run. Every FHLevel found in the sequence receives this one shared instance.
            HEISampler locsampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            foreach (FHLevel lev2 in CommandModel.CollectCommands<FHLevel>(seq)) {
                lev2.SetSampler(locsampler);
            }

            return seq;
        }

        public static ExtendedSequence NormalPulseVoltammetry()
        {
            List<IExecCommand> globalSampler = new List<IExecCommand>();
            List<IExecCommand> globalOptions = new List<IExecCommand>();

            ExtendedSequence seq = new ExtendedSequence();
            seq.Text = "Normal pulse voltammetry";
            
            seq.Remarks = new string[] { seq.Text + ": requires IME module" };

            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
            HEI hei = instrument.ElectrochemicalInterface;
            FHGetSetValues endGsv = new FHGetSetValues();
            endGsv = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(endGsv);
            seq.EndCommands.Add(new EndStatusCommand());

            HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            seq.Sampler = sampler;
            seq.SetOption(unchecked(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA)));
            

            ExecCommandSequence epsv = (DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatVA") as ExecCommandSequence);

            // The normal pulse command takes the same place as in the differential variant, just
            // before the template's last command.
            ICommand npg = DefaultCommandFactory.DefaultFromFactory("NormalPulse");            

            epsv.Commands.Insert(epsv.Commands.Count - 1, npg);

            seq.Commands.AddRange(epsv.Commands);

            ApplyGlobalSampler(seq, globalSampler);
            ApplyGlobalOptions(seq, globalOptions);

            // As in the differential variant, all collected FHLevel commands share one new
            // sampler, assigned after the global sampler and options are applied.
            HEISampler locsampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            foreach (FHLevel lev2 in CommandModel.CollectCommands<FHLevel>(seq)) {
                lev2.SetSampler(locsampler);
            }
            return seq;
        }

    }
    
}

/*
 * Builds ready-made command trees for the procedure editor. Eight builders each return an
 * ExecCommandSequence whose Commands list holds, in order, a FHGetSetValues block (control mode,
 * bandwidth and, for power and resistance modes, a current range), a setpoint command, a cell-on
 * switch, a wait, for the potentiostatic CV preset alone a pre current ranging step, and a
 * cell-off switch. Each builder reads the settable values from the electrochemical interface of
 * the instrument held by TheRenteria.DefaultInstance at the time it is called. The two stripping
 * builders return one stripping command chosen by viewdata, with its potential limit preset and
 * plots added by MakePSAPlots.
 */
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        
        #region HSequenceBasicPStatCV
        /// <summary>
        /// Potentiostatic CV preset. Settings, potential setpoint, cell on, wait, pre current
        /// ranging, cell off. Of the eight sequence builders, this is the one that adds a pre
        /// current ranging step.
        /// </summary>
        private static ICommand HSequenceBasicPStatCV(string viewdata)
        {
            // The sequence is a fresh object on each call, so editing one returned preset never
            // changes a later one.
            ExecCommandSequence command = new ExecCommandSequence();
            // All eight sequence builders set this same id, so the presets differ only in the
            // commands they hold, not in how the sequence is tagged.
            command.ViewDataID = "ExecCommandSequenceUnpack";

            // The interface is read on each call, not cached, so the values below come from
            // whichever instrument is current at that moment.
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            // The 'as' cast gives null if the factory returns some other type, and the first use
            // of fh_getsetvalues.GetSetValues would then throw a NullReferenceException.
            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            // Entries are looked up by name in the descriptor's group. The key must match a name
            // the interface publishes, and the 'as GetSetValue<Mode>' cast yields null if the
            // entry has another value type.
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();
            // The handler's own GetSetValues collection is passed as the destination, so the mode
            // and its value travel with this handler. Mode is added before Bandwidth, and that is
            // the order they sit in the collection.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Potentiostatic, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            // Commands keeps insertion order, and that order is the run order of the sequence, so
            // the settings block comes before the setpoint and the cell switching.
            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointPotential
            // The potential setpoint matches the Potentiostatic mode set above. Its value is
            // whatever default the view data supplies, since nothing is overridden here.
            FHSetSetpoint fh_setPotental =
                DefaultFromViewData("FHSetSetpointPotential") as FHSetSetpoint;

            command.Commands.Add(fh_setPotental);
            #endregion

            #region FHSwitchCell
            // This instance and switch2 are two separate objects. If one instance were added
            // twice, setting Off on it later would also turn the first entry off, because both
            // entries would point to the same object.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            // The parameter is found by the name "OnOff", so the name must match what the switch's
            // view data defines.
            switch1.CommandParameters13["OnOff"].Value = OnOff.On;

            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            // No parameter is overridden, so the wait time is the view data default.
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHPreCurrentRangingCV
            // Runs after the wait and before the cell is switched off.
            FHPreCurrentRangingCV fh_pre_current_range_cv =
                DefaultFromViewData("FHPreCurrentRangingCV") as FHPreCurrentRangingCV;
            
            command.Commands.Add(fh_pre_current_range_cv);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            // Switching off is the last step, so the cell is left off when the sequence ends.
            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceBasicGStatCV
        /// <summary>
        /// Galvanostatic CV preset. Same chain as the potentiostatic one, but with Galvanostatic
        /// mode, a current setpoint and no pre current ranging step.
        /// </summary>
        private static ICommand HSequenceBasicGStatCV(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();

            // Mode.Galvanostatic here is what makes the current setpoint below the controlled
            // quantity. Bandwidth is set as in every preset.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Galvanostatic, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointCurrent
            // The current setpoint takes its value from the view data default.
            FHSetSetpoint fh_setCurrent =
                DefaultFromViewData("FHSetSetpointCurrent") as FHSetSetpoint;

            command.Commands.Add(fh_setCurrent);
            #endregion

            #region FHSwitchCell
            // A separate switch instance from switch2, for the same reason as in the
            // potentiostatic CV preset.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;

            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            // The off switch closes the sequence, so the cell ends off.
            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceConstantPowerCV
        /// <summary>
        /// Constant power CV preset. Besides mode and bandwidth, it also fixes the current range.
        /// </summary>
        private static ICommand HSequenceConstantPowerCV(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();

            // Mode.Constant_Power goes together with the power setpoint added below.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Constant_Power, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            // The current range is written as CurrentRange.CR10_1mA along with mode and bandwidth.
            // Three values go into this block, against two in the potentiostatic and galvanostatic
            // presets.
            AddGetSetValue<CurrentRange>(getSetValueGroup["CurrentRange"] as GetSetValue<CurrentRange>,
                        CurrentRange.CR10_1mA, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointPower
            // The power setpoint value comes from the view data default.
            FHSetSetpoint fh_setPower =
                DefaultFromViewData("FHSetSetpointPower") as FHSetSetpoint;

            command.Commands.Add(fh_setPower);
            #endregion

            #region FHSwitchCell
            // A fresh switch instance, kept apart from switch2 so the On and Off values stay
            // independent.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;
            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            // Leaves the cell off at the end of the sequence.
            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceConstantResistanceCV
        /// <summary>
        /// Constant resistance CV preset, with the same three settings as the power preset and a
        /// resistance setpoint.
        /// </summary>
        private static ICommand HSequenceConstantResistanceCV(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();
            // Constant_Resistance mode with CurrentRange.CR10_1mA and UltraHigh_Speed bandwidth,
            // in that order.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Constant_Resistance, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<CurrentRange>(getSetValueGroup["CurrentRange"] as GetSetValue<CurrentRange>,
                        CurrentRange.CR10_1mA, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointResistance
            // Unlike the potential, current and power setpoints, this one is built with
            // DefaultFromFactory rather than DefaultFromViewData. Keep the two helpers in step if
            // the resistance entry moves.
            FHSetSetpoint fh_setResistance =
                DefaultFromFactory("FHSetSetpointResistance") as FHSetSetpoint;

            command.Commands.Add(fh_setResistance);
            #endregion

            #region FHSwitchCell
            // A separate switch instance so that On and Off stay independent.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;
            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            // Final step: the cell is switched off.
            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceBasicPStatCM
        /// <summary>
        /// Potentiostatic CM preset. It matches the CV one minus the pre current ranging step, so
        /// it has five commands instead of six.
        /// </summary>
        private static ICommand HSequenceBasicPStatCM(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();
            // Potentiostatic mode and UltraHigh_Speed bandwidth, as in the CV variant.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Potentiostatic, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointPotential
            FHSetSetpoint fh_setPotental =
                DefaultFromViewData("FHSetSetpointPotential") as FHSetSetpoint;

            command.Commands.Add(fh_setPotental);
            #endregion

            #region FHSwitchCell
            // Switch instance kept apart from switch2 so the two OnOff values don't overwrite each
            // other.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;

            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceBasicGStatCM
        /// <summary>
        /// Galvanostatic CM preset. Its command chain is identical to the galvanostatic CV preset.
        /// </summary>
        private static ICommand HSequenceBasicGStatCM(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();

            // Galvanostatic mode pairs with the current setpoint added below.
            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Galvanostatic, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointCurrent
            FHSetSetpoint fh_setCurrent =
                DefaultFromViewData("FHSetSetpointCurrent") as FHSetSetpoint;

            command.Commands.Add(fh_setCurrent);
            #endregion

            #region FHSwitchCell
            // Separate switch instance for the On step.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;

            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceConstantPowerCM
        /// <summary>
        /// Constant power CM preset, built command for command like the constant power CV preset.
        /// </summary>
        private static ICommand HSequenceConstantPowerCM(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();

            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Constant_Power, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            // The same fixed current range as the CV power preset.
            AddGetSetValue<CurrentRange>(getSetValueGroup["CurrentRange"] as GetSetValue<CurrentRange>,
                        CurrentRange.CR10_1mA, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointPower
            FHSetSetpoint fh_setPower =
                DefaultFromViewData("FHSetSetpointPower") as FHSetSetpoint;

            command.Commands.Add(fh_setPower);
            #endregion

            #region FHSwitchCell
            // Separate switch instance for the On step.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;
            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region HSequenceConstantResistanceCM
        /// <summary>
        /// Constant resistance CM preset, matching the CV resistance preset, including building the
        /// resistance setpoint through DefaultFromFactory.
        /// </summary>
        private static ICommand HSequenceConstantResistanceCM(string viewdata)
        {
            ExecCommandSequence command = new ExecCommandSequence();
            command.ViewDataID = "ExecCommandSequenceUnpack";
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            #region FHGetSetValues

            FHGetSetValues fh_getsetvalues = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
            GetSetValues getSetValueGroup = hei.GetGetSetValueDescriptor().GetSetValues();

            AddGetSetValue<Mode>(getSetValueGroup["Mode"] as GetSetValue<Mode>,
                        Mode.Constant_Resistance, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            // CurrentRange.CR10_1mA, as in the other power and resistance presets.
            AddGetSetValue<CurrentRange>(getSetValueGroup["CurrentRange"] as GetSetValue<CurrentRange>,
                        CurrentRange.CR10_1mA, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);
            AddGetSetValue<Bandwidth>(getSetValueGroup["Bandwidth"] as GetSetValue<Bandwidth>,
                        Bandwidth.UltraHigh_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, fh_getsetvalues.GetSetValues);

            command.Commands.Add(fh_getsetvalues);

            #endregion

            #region FHSetSetpointResistance
            // Built through DefaultFromFactory, like the CV resistance setpoint.
            FHSetSetpoint fh_setResistance =
                DefaultFromFactory("FHSetSetpointResistance") as FHSetSetpoint;

            command.Commands.Add(fh_setResistance);
            #endregion

            #region FHSwitchCell
            // Separate switch instance for the On step.
            FHSwitchCell switch1 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch1.CommandParameters13["OnOff"].Value = OnOff.On;
            command.Commands.Add(switch1);
            #endregion

            #region FHWait
            FHWait fHWait =
                DefaultFromViewData("FHWait") as FHWait;

            command.Commands.Add(fHWait);
            #endregion

            #region FHSwitchCell
            FHSwitchCell switch2 =
                DefaultFromViewData("FHSwitchCell") as FHSwitchCell;

            switch2.CommandParameters13["OnOff"].Value = OnOff.Off;
            command.Commands.Add(switch2);
            #endregion

            return command;
        }
        #endregion

        #region PotentiometricStrippingAnalysis
        /// <summary>
        /// Here viewdata picks which default command is built, unlike the sequence builders, which
        /// build fixed command lists.
        /// </summary>
        private static ICommand PotentiometricStrippingAnalysis(string viewdata)
        {
            // If viewdata names a command that isn't an FHPotentiometricStrippingAnalysis, the
            // cast yields null and the next line throws a NullReferenceException.
            FHPotentiometricStrippingAnalysis psa_command = DefaultFromViewData(viewdata)
            as FHPotentiometricStrippingAnalysis;

            // Replaces the view data default for the potential limit with 0.8. The value is stored
            // as a double in the parameter's own unit.
            psa_command.CommandParameters13["Potential limit"].Value = 0.8;
            
            // Plots are added after the potential limit is set, and the same object is returned,
            // so any plot setup sees the configured command.
            MakePSAPlots(psa_command);

            return psa_command;
        }
        #endregion

        #region CCPotentiometricStrippingAnalysis
        /// <summary>
        /// Constant current variant of the stripping preset. It sets one more parameter than the
        /// plain version.
        /// </summary>
        private static ICommand CCPotentiometricStrippingAnalysis(string viewdata)
        {
            FHCCPotentiometricStrippingAnalysis psa_command = DefaultFromViewData(viewdata)
            as FHCCPotentiometricStrippingAnalysis;

            // The same 0.8 potential limit as the plain stripping preset.
            psa_command.CommandParameters13["Potential limit"].Value = 0.8;

            // Constant current is set to 0.000001, that is 1e-6 in the parameter's unit,
            // overriding the view data default.
            psa_command.CommandParameters13["Constant current"].Value = .000001;

            // Plots are added once both parameters are in place, and the configured command itself
            // is returned.
            MakePSAPlots(psa_command);
            return psa_command;
        }
        #endregion
        
    }
}

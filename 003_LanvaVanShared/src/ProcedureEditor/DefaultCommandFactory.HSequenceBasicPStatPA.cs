/*
 * Assembles a root sequence for a potentiostatic run from factory and view data defaults. First,
 * instrument settings set Mode to Potentiostatic and Bandwidth to High_Speed. Next comes an
 * electrode preconditioning sub-sequence: purge wait, new drop, stirrer on. The root then receives
 * a conditioning setpoint, cell on and a conditioning wait. An equilibration sub-sequence follows
 * with stirrer and wait. Current ranging comes next, and the cell is switched off last. The order
 * of Add calls on RootCommand and the sub-sequences is the order of the steps.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand HSequenceBasicPStatPA(string viewdata)
        {
            ExecCommandSequence RootCommand = new ExecCommandSequence() { ViewDataID = "ExecCommandSequenceUnpack" };

            // Setting definitions are read from the current instrument's electrochemical
            // interface, so an instrument instance must be available when this default is built.
            LanvaVan.Renteria.HEI hei = LanvaVan.Renteria.TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            FHGetSetValues Part1_SetConditionings = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;

            GetSetValues basicSettings = hei.GetGetSetValueDescriptor().GetSetValues();
            // Each AddGetSetValue takes a typed definition, its value and read-write mode, and
            // appends to the Part1 command's list.
            AddGetSetValue(basicSettings["Mode"] as GetSetValue<Mode>, Mode.Potentiostatic, GetSetValue.EnumReadWriteMode.ReadWrite, Part1_SetConditionings.GetSetValues);
            AddGetSetValue(basicSettings["Bandwidth"] as GetSetValue<Bandwidth>, Bandwidth.High_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, Part1_SetConditionings.GetSetValues);

            RootCommand.Commands.Add(Part1_SetConditionings);

            ExecCommandSequence Part2_EPreConditioning = new ExecCommandSequence() { Text = "Electrode preconditioning" };
            RootCommand.Commands.Add(Part2_EPreConditioning);


            FHWait Part2A_LogMessage = DefaultFromFactory("FHPurgeWait") as FHWait;
            Part2_EPreConditioning.Commands.Add(Part2A_LogMessage);

            FHGetSetValues Part2B_NewDrop = DefaultFromFactory("GetSetValuesNewDrop") as FHGetSetValues;
            Part2_EPreConditioning.Commands.Add(Part2B_NewDrop);

            FHGetSetValues Part2C_Stirrer = DefaultFromFactory("GetSetValuesStirrer") as FHGetSetValues;
            // Only this stirrer step is changed to On; Part4A below keeps the factory's stirrer
            // value.
            ChangeGetSetValue(Part2C_Stirrer.GetSetValues, "Stirrer", OnOff.On);
            Part2_EPreConditioning.Commands.Add(Part2C_Stirrer);

            // These three steps are added to RootCommand directly, after the Part2 sub-sequence,
            // not inside it.
            FHSetSetpoint Part2D_ConditioningPotential = DefaultFromViewData("FHSetSetpointPotential") as FHSetSetpoint;
            // The chained assignment gives Text and LocalizedText the same resource string.
            Part2D_ConditioningPotential.Text =
                Part2D_ConditioningPotential.LocalizedText = LanvaVan.Shared.ViewData.Resources.Conditioning_Potential;
            // The conditioning setpoint value is fixed at -1.2 in the default.
            Part2D_ConditioningPotential.SetpointValue = -1.2;
            RootCommand.Commands.Add(Part2D_ConditioningPotential);

            FHSwitchCell Part2E_CellON = DefaultFromViewData("FHSwitchCell") as FHSwitchCell;
            Part2E_CellON.CommandParameters13["OnOff"].Value = OnOff.On;
            RootCommand.Commands.Add(Part2E_CellON);

            FHWait Part2F_CondTime = DefaultFromViewData("FHWait") as FHWait;
            Part2F_CondTime.Text =
                Part2F_CondTime.LocalizedText = LanvaVan.Shared.ViewData.Resources.Conditioning_Time;
            RootCommand.Commands.Add(Part2F_CondTime);


            ExecCommandSequence Part4_Equilibration = new ExecCommandSequence() { Text = "Equilibration" };
            RootCommand.Commands.Add(Part4_Equilibration);

            FHGetSetValues Part4A_Stirrer = DefaultFromFactory("GetSetValuesStirrer") as FHGetSetValues;
            Part4_Equilibration.Commands.Add(Part4A_Stirrer);

            FHWait Part4B_EquTime = DefaultFromViewData("FHWait") as FHWait;
            Part4B_EquTime.Text =
                Part4B_EquTime.LocalizedText = LanvaVan.Shared.ViewData.Resources.Equilibration_Time;
            Part4_Equilibration.Commands.Add(Part4B_EquTime);


            // Ranging runs after equilibration, just before the cell is switched off by the last
            // step.
            FHPreCurrentRangingCV Part5_Ranging = DefaultFromViewData("FHPreCurrentRangingCV") as FHPreCurrentRangingCV;
            RootCommand.Commands.Add(Part5_Ranging);

            FHSwitchCell Part6_CellOFF = DefaultFromViewData("FHSwitchCell") as FHSwitchCell;
            Part6_CellOFF.CommandParameters13["OnOff"].Value = OnOff.Off;
            RootCommand.Commands.Add(Part6_CellOFF);


            return RootCommand;
        }
    }
}

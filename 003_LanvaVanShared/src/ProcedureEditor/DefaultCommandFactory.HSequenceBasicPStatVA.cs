/*
 * Builds the default voltammetric procedure template as a command tree: a root sequence holding
 * top-level steps plus two nested groups for preconditioning and equilibration, each step added in
 * the order it should run. Settings descriptors are read from the default instrument's
 * electrochemical interface at call time, so an instrument must be available. Every step is a
 * fresh instance from DefaultFromFactory or DefaultFromViewData, then adjusted; the viewdata
 * argument is never read.
 */
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Same layout as the potentiostatic template, plus a maximum current range and a
        /// deposition step between conditioning and equilibration.
        /// </summary>
        private static ICommand HSequenceBasicPStatVA(string viewdata)
        {
            ExecCommandSequence RootCommand = new ExecCommandSequence() { ViewDataID = "ExecCommandSequenceUnpack" };

            LanvaVan.Renteria.HEI hei = LanvaVan.Renteria.TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;

            FHGetSetValues Part1_SetConditionings = DefaultFromFactory("FHGetSetValues") as FHGetSetValues;

            GetSetValues basicSettings = hei.GetGetSetValueDescriptor().GetSetValues();
            // Each AddGetSetValue puts a descriptor and its target value into the settings step's
            // list, all as ReadWrite; a failed "as" cast passes null on rather than failing here.
            AddGetSetValue(basicSettings["Mode"] as GetSetValue<Mode>, Mode.Potentiostatic, GetSetValue.EnumReadWriteMode.ReadWrite, Part1_SetConditionings.GetSetValues);
            // Starting at the maximum current range avoids overload before the ranging step picks
            // a suitable range: ILIMIT, the interface's highest range.
            AddGetSetValue(basicSettings["CurrentRange"] as GetSetValue<CurrentRange>, CurrentRange.ILIMIT, GetSetValue.EnumReadWriteMode.ReadWrite, Part1_SetConditionings.GetSetValues);
            AddGetSetValue(basicSettings["Bandwidth"] as GetSetValue<Bandwidth>, Bandwidth.High_Speed, GetSetValue.EnumReadWriteMode.ReadWrite, Part1_SetConditionings.GetSetValues);

            RootCommand.Commands.Add(Part1_SetConditionings);

            // Nested groups carry only a Text label, while the root carries the view-data ID
            // shared with the other sequence templates.
            ExecCommandSequence Part2_EPreConditioning = new ExecCommandSequence() { Text = "Electrode preconditioning" };
            RootCommand.Commands.Add(Part2_EPreConditioning);


            FHWait Part2A_LogMessage = DefaultFromFactory("FHPurgeWait") as FHWait;
            Part2_EPreConditioning.Commands.Add(Part2A_LogMessage);

            FHGetSetValues Part2B_NewDrop = DefaultFromFactory("GetSetValuesNewDrop") as FHGetSetValues;
            Part2_EPreConditioning.Commands.Add(Part2B_NewDrop);

            FHGetSetValues Part2C_Stirrer = DefaultFromFactory("GetSetValuesStirrer") as FHGetSetValues;
            // Only this stirrer step is forced on; the equilibration stirrer step later keeps its
            // factory value.
            ChangeGetSetValue(Part2C_Stirrer.GetSetValues, "Stirrer", OnOff.On);
            Part2_EPreConditioning.Commands.Add(Part2C_Stirrer);

            FHSetSetpoint Part2D_ConditioningPotential = DefaultFromViewData("FHSetSetpointPotential") as FHSetSetpoint;
            Part2D_ConditioningPotential.Text = Part2D_ConditioningPotential.LocalizedText = LanvaVan.Shared.ViewData.Resources.Conditioning_Potential;
            // The conditioning potential here is 0.0, while deposition below uses -1.2.
            Part2D_ConditioningPotential.SetpointValue = 0.0;
            RootCommand.Commands.Add(Part2D_ConditioningPotential);

            FHSwitchCell Part2E_CellON = DefaultFromViewData("FHSwitchCell") as FHSwitchCell;
            // Both switch steps come from the same "FHSwitchCell" view data and differ only in
            // this OnOff value, so each needs its own instance.
            Part2E_CellON.CommandParameters13["OnOff"].Value = OnOff.On;
            RootCommand.Commands.Add(Part2E_CellON);

            // No duration is set on this wait or on the deposition and equilibration waits, so
            // each keeps the time held in the "FHWait" view-data default.
            FHWait Part2F_CondTime = DefaultFromViewData("FHWait") as FHWait;
            Part2F_CondTime.Text = Part2F_CondTime.LocalizedText = LanvaVan.Shared.ViewData.Resources.Conditioning_Time;
            RootCommand.Commands.Add(Part2F_CondTime);


            // Deposition runs while the cell is still on from the conditioning step, because no
            // cell switch is placed between them.
            FHSetSetpoint Part3_DepositionPotential = DefaultFromViewData("FHSetSetpointPotential") as FHSetSetpoint;
            Part3_DepositionPotential.Text = Part3_DepositionPotential.LocalizedText = LanvaVan.Shared.ViewData.Resources.Deposition_Potential;
            Part3_DepositionPotential.SetpointValue = -1.2;
            RootCommand.Commands.Add(Part3_DepositionPotential);

            // The wait after the deposition setpoint holds the potential for the deposition time.
            FHWait Part3B_DepTime = DefaultFromViewData("FHWait") as FHWait;
            Part3B_DepTime.Text = Part3B_DepTime.LocalizedText = LanvaVan.Shared.ViewData.Resources.Deposition_Time;
            RootCommand.Commands.Add(Part3B_DepTime);


            ExecCommandSequence Part4_Equilibration = new ExecCommandSequence() { Text = "Equilibration" };
            RootCommand.Commands.Add(Part4_Equilibration);

            // ChangeGetSetValue is not called here, unlike the preconditioning stirrer step, so
            // the stirrer value comes from the "GetSetValuesStirrer" default.
            FHGetSetValues Part4A_Stirrer = DefaultFromFactory("GetSetValuesStirrer") as FHGetSetValues;
            Part4_Equilibration.Commands.Add(Part4A_Stirrer);

            FHWait Part4B_EquTime = DefaultFromViewData("FHWait") as FHWait;
            Part4B_EquTime.Text = Part4B_EquTime.LocalizedText = LanvaVan.Shared.ViewData.Resources.Equilibration_Time;
            Part4_Equilibration.Commands.Add(Part4B_EquTime);


            // Ranging runs after equilibration with the cell still on, starting from the ILIMIT
            // range chosen in the settings step.
            FHPreCurrentRangingCV Part5_Ranging = DefaultFromViewData("FHPreCurrentRangingCV") as FHPreCurrentRangingCV;
            RootCommand.Commands.Add(Part5_Ranging);

            // Must remain the final step so the cell stays on through deposition, equilibration
            // and ranging.
            FHSwitchCell Part6_CellOFF = DefaultFromViewData("FHSwitchCell") as FHSwitchCell;
            Part6_CellOFF.CommandParameters13["OnOff"].Value = OnOff.Off;
            RootCommand.Commands.Add(Part6_CellOFF);



            // The caller receives the root only; the nested groups and steps are reachable through
            // its Commands lists.
            return RootCommand;
        }
    }
}

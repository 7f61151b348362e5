/*
 * Exposes a single INovassembly instance that publishes a static catalogue of command descriptors.
 * The catalogue is filled the first time it is read while empty. Each entry is a CommandBase that
 * holds a name, display text, type flags and a type name string in the form "Namespace.Type,
 * Assembly". Nothing here loads or checks those types. Readers such as
 * FunctionHandlerCollectionEditor reach the catalogue through AvailableCommands and filter it by
 * the type flags. The catalogue and FunctionHandlerFactory's table are filled independently, and
 * only some names appear in both.
 */
using System;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
	public class Novassembly : INovassembly
	{
        /// <summary>
        /// Created when the class is initialized; GetTheInstance and GetInstance both return this
        /// same object.
        /// </summary>
        private static readonly Novassembly _theNovassembly = new Novassembly();
        /// <summary>
        /// One collection shared by every caller of AvailableCommands and TheAvailableCommands.
        /// </summary>
        private static readonly CommandCollection _availableCommands = new CommandCollection(null);

        public static INovassembly GetTheInstance()
        {
            return _theNovassembly;
        }

        /// <summary>
        /// Returns all available commands shipped with the current assembly.
        /// </summary>
        public static CommandCollection TheAvailableCommands
        {
            get
            {
                // The fill depends only on Count, so the list is filled when first read; if any
                // caller empties it, the whole list is added again on the next read.
                if (_availableCommands.Count == 0)
                {
                    FillList();
                }

                return _availableCommands;
            }
        }

        /// <summary>
        /// Name and Text receive the same string, so the displayed text always equals the command
        /// name.
        /// </summary>
        private static ICommand CreateCommand(string name, EnumCommandType type, string fullyQualifiedName)
        {
            var command = new CommandBase
            {
                FullyQualifiedName = fullyQualifiedName,
                Name = name,
                Text = name,
                Type = type
            };

            return command;
        }

        /// <summary>
        /// Adds entries in this order, which is the order in which callers enumerate them. Calling
        /// this again without clearing the list adds every entry a second time.
        /// </summary>
        private static void FillList()
        {
            // Entries flagged exactly Embedded are the ones the collection editor offers as new
            // items.
            _availableCommands.Add(CreateCommand("FHWait", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHWait, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSetVoltageDac164", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSetVoltageDac164, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSetValueDac164", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSetValueDac164, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSwitchCell", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSwitchCell, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSetSetpoint", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSetSetpoint, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSetReference", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSetReference, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHSampler", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHSampler, LanvaVan"));
            // The cyclic voltammetry and linear sweep variants are separate catalogue entries,
            // each pointing to its own type name in the FunctionHandlers namespace.
            _availableCommands.Add(CreateCommand("FHCyclicVoltammetry2", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetry2, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHCyclicVoltammetryGalvanostatic", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetryGalvanostatic, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHCyclicVoltammetryConstantPower", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetryConstantPower, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHCyclicVoltammetryConstantResistance", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetryConstantResistance, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHLinearSweep", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHLinearSweep, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHLinearSweepGalvanostatic", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHLinearSweepGalvanostatic, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHLinearSweepConstantPower", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHLinearSweepConstantPower, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHLinearSweepConstantResistance", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHLinearSweepConstantResistance, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHLevel", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHLevel, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHWaitLevel", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHWaitLevel, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHPreCurrentRangingCV", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHPreCurrentRangingCV, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHPotentiometricStrippingAnalysis", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHPotentiometricStrippingAnalysis, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHCCPotentiometricStrippingAnalysis", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHCCPotentiometricStrippingAnalysis, LanvaVan"));
            
            // Combines two flags, so an exact test for Embedded does not match this entry.
            _availableCommands.Add(CreateCommand("HSequence", EnumCommandType.Embedded | EnumCommandType.Control, "LanvaVan.Renteria.HSequence, LanvaVan"));
            // Entries flagged Other are listed, but the editor's Embedded filter does not offer
            // them.
            _availableCommands.Add(CreateCommand("PxMeasurementTemperature", EnumCommandType.Other, "LanvaVan.Renteria.PxMeasurementTemperature, LanvaVan"));

            // These container types live in the Levels namespace, yet they are flagged Embedded
            // like the function handlers.
            _availableCommands.Add(CreateCommand("LevelsContainer", EnumCommandType.Embedded, "LanvaVan.Renteria.Levels.LevelsContainer, LanvaVan"));
            _availableCommands.Add(CreateCommand("RecordLevelsContainer", EnumCommandType.Embedded, "LanvaVan.Renteria.Levels.RecordLevelsContainer, LanvaVan"));
            _availableCommands.Add(CreateCommand("HighspeedLevelsContainer", EnumCommandType.Embedded, "LanvaVan.Renteria.Levels.HighspeedLevelsContainer, LanvaVan"));

            _availableCommands.Add(CreateCommand("FHEcdOffset", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHEcdOffset, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHEqcmOffset", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHEqcmOffset, LanvaVan"));

            _availableCommands.Add(CreateCommand("FIAMeasurement", EnumCommandType.Other, "LanvaVan.Renteria.FIAMeasurement, LanvaVan"));
            _availableCommands.Add(CreateCommand("FIAScan", EnumCommandType.Other, "LanvaVan.Renteria.FIAScan, LanvaVan"));

            // The type string puts this type directly in LanvaVan.Renteria.
            _availableCommands.Add(CreateCommand("FHGetSetValues", EnumCommandType.Embedded, "LanvaVan.Renteria.FHGetSetValues, LanvaVan"));

            // The two linear scan entries differ in their flags: only the Adc164 one is Embedded
            // and offered by the editor.
            _availableCommands.Add(CreateCommand("CVLinearScanAdcHs", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.CVLinearScanAdcHs, LanvaVan"));
            _availableCommands.Add(CreateCommand("CVLinearScanAdc164", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.CVLinearScanAdc164, LanvaVan"));

            _availableCommands.Add(CreateCommand("FHRefDetermination", EnumCommandType.Embedded, "LanvaVan.Renteria.FunctionHandlers.FHRefDetermination, LanvaVan"));

            // These type strings name types in the Communication.External namespace, so the
            // catalogue is not limited to one namespace.
            _availableCommands.Add(CreateCommand("ExternalDeviceCommandInitialize", EnumCommandType.Embedded, "LanvaVan.Communication.External.ExternalDeviceCommandInitialize, LanvaVan"));
            _availableCommands.Add(CreateCommand("ExternalDeviceCommandClose", EnumCommandType.Embedded, "LanvaVan.Communication.External.ExternalDeviceCommandClose, LanvaVan"));
            _availableCommands.Add(CreateCommand("ExternalDeviceCommandSend", EnumCommandType.Embedded, "LanvaVan.Communication.External.ExternalDeviceCommandSend, LanvaVan"));
            _availableCommands.Add(CreateCommand("ExternalDeviceCommandReceive", EnumCommandType.Embedded, "LanvaVan.Communication.External.ExternalDeviceCommandReceive, LanvaVan"));
            _availableCommands.Add(CreateCommand("ExternalDeviceCommandSpecial", EnumCommandType.Embedded, "LanvaVan.Communication.External.ExternalDeviceCommandSpecial, LanvaVan"));
            _availableCommands.Add(CreateCommand("WaitForRemoteInputs", EnumCommandType.Embedded, "LanvaVan.Communication.External.WaitForRemoteInputs, LanvaVan"));

            // Pulse measurement entries, all flagged Embedded.
            _availableCommands.Add(CreateCommand("SquareWave", EnumCommandType.Embedded, "LanvaVan.Renteria.PulseMeasurement.SquareWave, LanvaVan"));
            _availableCommands.Add(CreateCommand("DifferentialPulse", EnumCommandType.Embedded, "LanvaVan.Renteria.PulseMeasurement.DifferentialPulse, LanvaVan"));
            _availableCommands.Add(CreateCommand("DifferentialNormalPulse", EnumCommandType.Embedded, "LanvaVan.Renteria.PulseMeasurement.DifferentialNormalPulse, LanvaVan"));
            _availableCommands.Add(CreateCommand("NormalPulse", EnumCommandType.Embedded, "LanvaVan.Renteria.PulseMeasurement.NormalPulse, LanvaVan"));
            _availableCommands.Add(CreateCommand("SampledDC", EnumCommandType.Embedded, "LanvaVan.Renteria.PulseMeasurement.SampledDC, LanvaVan"));

            _availableCommands.Add(CreateCommand("WaitForDioTrigger", EnumCommandType.Embedded, "LanvaVan.Renteria.WaitForDioTrigger, LanvaVan"));

            // Synchronization entries from the Synchronization namespace.
            _availableCommands.Add(CreateCommand("FHSoftSync", EnumCommandType.Embedded, "LanvaVan.Renteria.Synchronization.FHSoftSync, LanvaVan"));
            _availableCommands.Add(CreateCommand("FHHardSyncSystat", EnumCommandType.Embedded, "LanvaVan.Renteria.Synchronization.FHHardSyncSystat, LanvaVan"));

            // All the Dotnet entries are flagged Other, so the editor leaves them out.
            _availableCommands.Add(CreateCommand("DotnetInvoker", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetInvoker, LanvaVan"));
            _availableCommands.Add(CreateCommand("DotnetInvokerStatic", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetInvokerStatic, LanvaVan"));
            _availableCommands.Add(CreateCommand("DotnetField", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetField, LanvaVan"));
            _availableCommands.Add(CreateCommand("DotnetFieldStatic", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetFieldStatic, LanvaVan"));
            _availableCommands.Add(CreateCommand("DotnetCreator", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetCreator, LanvaVan"));
            _availableCommands.Add(CreateCommand("DotnetCast", EnumCommandType.Other, "LanvaVan.Renteria.FunctionHandlers.DotnetCast, LanvaVan"));
        }

        #region INovassembly Member

        /// <summary>
        /// Instance member that goes through the static property, so reading it can trigger the
        /// first fill.
        /// </summary>
        public CommandCollection AvailableCommands
        {
            get { return TheAvailableCommands; }
        }

        public INovassembly GetInstance()
        {
            return GetTheInstance();
        }

        public string AssemblyName
        {
            // A fixed assembly name, independent of the "LanvaVan" assembly named in the type
            // strings.
            get { return "LanvaVan.Autolab"; }
        }

        #endregion

	}
}

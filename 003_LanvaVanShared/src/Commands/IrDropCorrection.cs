/*
 * Defines a math-parser analysis that subtracts Current times Ru from Potential, giving a
 * corrected potential in volts. The constructor fixes the formula and its three keys, lets
 * Potential and Current link automatically to candidate source parameters, and makes Ru a units
 * parameter starting at 100. Editing goes through IrDropCorrectionEditor. Checking goes through
 * SimIrDropCorrection, which reports an unlinked Potential or Current.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Shared.Commands.Editors;

namespace LanvaVan.Shared.Commands
{
    [Serializable]
    [MainParameterAttribute("Ru", false)]
    public class IrDropCorrection : MathParser, IEditable
    {
        #region Constructor

        public IrDropCorrection()
        {
            Name =
            LocalizedText =
            ViewDataID = "IrDropCorrection";

            DestinationName = ViewData.Resources.IrDropCorrection_CorrectedPotential;
            DestinationUnit = "V";
            // Example: Potential 1.0, Current 0.002 and Ru 100 give 1.0 - 0.002*100 = 0.8 V.
            Function = "Potential-Current*Ru";
            // The lines below index CommandParameters13 by these three keys, so this call must
            // come first.
            SetKeys(new System.Collections.Generic.List<string>() { "Potential", "Current", "Ru" });

            CommandParameters13["Potential"].AutoLinkNeeded = true;
            CommandParameters13["Potential"].AutoLink.Add("EI_0.CalcPotential");
            CommandParameters13["Potential"].AutoLink.Add("SetpointApplied");
            CommandParameters13["Potential"].AutoLink.Add("Channel1");


            CommandParameters13["Current"].AutoLinkNeeded = true;
            CommandParameters13["Current"].AutoLink.Add("EI_0.CalcCurrent");
            CommandParameters13["Current"].AutoLink.Add("Channel2");


            CommandParameters13["Ru"].ParameterType = ParameterType.Units;
            // Ru gets no auto link and keeps this starting value of 100 until it is changed.
            CommandParameters13["Ru"].Value = 100;
        }

        #endregion

        #region Additional Properties

        public double Ru
        {
            get { return CommandParameters13["Ru"].ValueAsDouble; }
            set { CommandParameters13["Ru"].Value = value; }
        }

        #endregion

        #region Implementation of ISimulatable

        public override SimulatorBase GetSimulator()
        {
            return new SimIrDropCorrection(this);
        }

        #endregion

        #region Implementation of ICommandEditor

        public IAnalysisEditor GetAnalysisEditor()
        {
            return new IrDropCorrectionEditor(this);
        }
        #endregion
    }
}

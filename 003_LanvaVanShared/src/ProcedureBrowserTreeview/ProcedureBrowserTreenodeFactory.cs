/*
 * Builds the standard-procedure folders for the procedure browser. Each method makes one parent
 * TreeNode with the given text and fills it with DefaultProcedureTreeNode children, each pairing a
 * resource label with a SupportedSequences value. CreateFactoryDefaults adds the full set, plus
 * six entries that appear only when EcoEnvironment.ShowHiddenModules is set, and swallows any
 * exception so a partly filled folder is still returned. CreateFactoryDefaultsAdditionalModules
 * adds a shorter set whose labels and tooltip carry a caller-supplied suffix. It passes the
 * module-role lists on to every child and extends the set according to the modules the current
 * instrument reports. The two methods share no state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.Profiles;
using LanvaVan.Utils;
using static LanvaVan.Shared.DefaultSequences;
using ModuleRole = LanvaVan.Renteria.ModuleRole;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
    /// <summary>
    /// This factory creates the standard folders and groups and procedures for the treeview
    /// </summary>
    public class ProcedureBrowserTreenodeFactory
    {
        /// <summary>
        /// Creates the folder and default procedures
        /// </summary>
        public static TreeNode CreateFactoryDefaults(string text)
        {
            // The node is created before the try block so that it can still be returned when a
            // resource lookup or a child constructor throws inside it.
            var node = new TreeNode(text);
            try
            {
                node.ToolTipText = Properties.Resources.FactoryStandardProcedures;

                // cyclic
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltammetry, SupportedSequences.CyclicVoltammetry));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltGalv, SupportedSequences.CyclicVoltGalv));
                // The hidden-module flag is read separately at each of the three checks, and
                // entries are appended in source order. With the flag off the folder gets 33
                // children; with it on it gets 39, two extra in each of the cyclic, linear and
                // chrono groups.
                if (EcoEnvironment.ShowHiddenModules)
                {
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltCP, SupportedSequences.CyclicVoltCP));
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltCR, SupportedSequences.CyclicVoltCR));
                }
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicCurrentInt, SupportedSequences.CyclicCurrentInt));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltEQCM, SupportedSequences.CyclicVoltEQCM));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltECD, SupportedSequences.CyclicVoltECD));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCyclicVoltBA, SupportedSequences.CyclicVoltBA));

                // linear scan and linear sweep
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearScanAdc164, SupportedSequences.LinearScanAdc164));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceHighSpeedLinearScan, SupportedSequences.LinearScanHighSpeed));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearSweep, SupportedSequences.LinearSweep));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearSweepGalv, SupportedSequences.LinearSweepGalv));
                if (EcoEnvironment.ShowHiddenModules)
                {
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearSweepCP, SupportedSequences.LinearSweepCP));
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearSweepCR, SupportedSequences.LinearSweepCR));
                }
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceLinearPolarization, SupportedSequences.LSVOCP));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceHydrodynamicLSV, SupportedSequences.HydrodymamicLSV));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceHydrodynamicLsvRrde, SupportedSequences.HydrodynamicLsvRrde));

                // pulses
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceDifferentialPulse, SupportedSequences.DifferentialPulseVoltammetry));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceSquareWave, SupportedSequences.SquareWaveVoltammetry));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceSampledDC, SupportedSequences.SampledDCPolarography));

                // chrono
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoAmperometry, SupportedSequences.ChronoAmperometry));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoPotentiometry, SupportedSequences.ChronoPotentiometry));
                if (EcoEnvironment.ShowHiddenModules)
                {
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoCP, SupportedSequences.ChronoCP));
                    node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoCR, SupportedSequences.ChronoCR));
                }
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoAmpFast, SupportedSequences.ChronoAmpFast));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoPotFast, SupportedSequences.ChronoPotFast));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoCoulFast, SupportedSequences.ChronoCoulFast));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoAmpHighSpeed, SupportedSequences.ChronoAmpHighSpeed));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoPotHighSpeed, SupportedSequences.ChronoPotHighSpeed));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoChargeDischarge, SupportedSequences.ChronoPotentiostaticChargeDischarge));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceChronoGalvChargeDischarge, SupportedSequences.ChronoGalvanostaticChargeDischarge));

                // These three entries follow the chrono group and carry no group comment of their
                // own.
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceIinterrupt, SupportedSequences.Iinterrupt));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceIinterruptFast, SupportedSequences.IinterruptFast));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequencePositiveFeedback, SupportedSequences.PositiveFeedback));

                // fra
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceFraImpedance, SupportedSequences.FRAImpedancePStat));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceFraImpedanceGalv, SupportedSequences.FRAImpedanceGStat));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceFRAPotentialscan, SupportedSequences.FRAPotentialscan));

                // MIP
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequencePotentiometricStrippingAnalysis, SupportedSequences.PotentiometricStrippingAnalysis));
                node.Nodes.Add(new DefaultProcedureTreeNode(Properties.Resources.DefaultSequenceCCPotentiometricStrippingAnalysis, SupportedSequences.CCPotentiometricStrippingAnalysis));
            }
            catch
            {
            }
            // Reached both after normal completion and after the empty catch; in the latter case
            // the node holds only the children added before the exception.
            return node;
        }

        /// <summary>
        /// Creates the folder and default procedures for additional modules
        /// </summary>
        public static TreeNode CreateFactoryDefaultsAdditionalModules(
            string text,
            List<ModuleRole> list,
            List<bool> listOptimized,
            string additionalString)
        {
            // The instrument is fetched once and is queried only at the end, to decide the extra
            // linear-scan entries. There is no try/catch in this method, so an exception from this
            // lookup or from building a child reaches the caller.
            Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();

            TreeNode node = new TreeNode(text);
            // With additionalString "X" the tooltip is the standard-procedures text, a space, "X"
            // and a full stop. Each child label below likewise gets a space and the same suffix
            // appended.
            node.ToolTipText = string.Format("{0} {1}.", Properties.Resources.FactoryStandardProcedures, additionalString);

            // cyclic
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceCyclicVoltammetry + " " + additionalString,
                SupportedSequences.CyclicVoltammetry, list, listOptimized));
            // Every child receives the same list and listOptimized objects, passed straight
            // through. This method neither reads nor checks them, so null or mismatched lists are
            // left to DefaultProcedureTreeNode to handle.
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceCyclicVoltGalv + " " + additionalString,
                SupportedSequences.CyclicVoltGalv, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceCyclicCurrentInt + " " + additionalString,
                SupportedSequences.CyclicCurrentInt, list, listOptimized));

            // chrono
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceChronoAmperometry + " " + additionalString,
                SupportedSequences.ChronoAmperometry, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceChronoAmpFast + " " + additionalString,
                SupportedSequences.ChronoAmpFast, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceChronoPotFast + " " + additionalString,
                SupportedSequences.ChronoPotFast, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceChronoCoulFast + " " + additionalString,
                SupportedSequences.ChronoCoulFast, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceChronoChargeDischarge + " " + additionalString,
                SupportedSequences.ChronoPotentiostaticChargeDischarge, list, listOptimized));

            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceLinearPolarization + " " + additionalString,
                SupportedSequences.LSVOCP, list, listOptimized));
            node.Nodes.Add(new DefaultProcedureTreeNode(
                Properties.Resources.DefaultSequenceHydrodynamicLSV + " " + additionalString,
                SupportedSequences.HydrodymamicLSV, list, listOptimized));

            // Ten children exist at this point, whatever the instrument. A BipotArray module adds
            // the Adc164 linear scan, making 11, and only when HighSpeedAdc is also present is the
            // high-speed scan added, making 12. A HighSpeedAdc without a BipotArray adds nothing.
            if (instrument.FindModuleWithRole(ModuleRole.BipotArray) != null)
            {
                node.Nodes.Add(new DefaultProcedureTreeNode(
                    Properties.Resources.DefaultSequenceLinearScanAdc164 + " " + additionalString,
                    SupportedSequences.LinearScanAdc164, list, listOptimized));

                if (instrument.FindModuleWithRole(ModuleRole.HighSpeedAdc) != null)
                {
                    node.Nodes.Add(new DefaultProcedureTreeNode(
                        Properties.Resources.DefaultSequenceHighSpeedLinearScan + " " + additionalString,
                        SupportedSequences.LinearScanHighSpeed, list, listOptimized));
                }
            }
            return node;
        }
    }
}

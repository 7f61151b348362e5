/*
 * Builds the FRA signal reader command from its view data, adds a hidden indexer command to its
 * command list and attaches the standard FRA plots to it.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using System.Windows.Input;
using ICommand = LanvaVan.Utils.Sequencer.ICommand;
using LanvaVan.Utils;
using System.Windows;
using LanvaVan.Shared.ViewData;


namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// The boolean passed to the standard plot helper selects one variant of the FRA plot set.
        /// </summary>
        private static ICommand FraSignalReader(string viewdata)
        {
            // The cast with as gives null when the view data does not produce this reader type,
            // and the Add below would then throw.
            LanvaVan.Maths.Commands.Generators.FraSignalReader FraSpecificaties = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Generators.FraSignalReader;

            IndexerCommand indexer = new IndexerCommand() { ViewDataID = "HiddenMathParser" };
            FraSpecificaties.Commands.Add(indexer);

            AddStandardFraPlots(FraSpecificaties, false);

            return FraSpecificaties;
        }
    }
}

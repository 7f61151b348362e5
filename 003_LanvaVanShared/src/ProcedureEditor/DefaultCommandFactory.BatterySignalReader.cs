/*
 * Builds the default battery signal reader by loading it from the named view data and appending an
 * IndexerCommand child that uses the HiddenMathParser view data.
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
        private static ICommand BatterySignalReader(string viewdata)
        {
            // If the view data gives another type, the as cast yields null and the Add below
            // throws a NullReferenceException.
            LanvaVan.Maths.Commands.Generators.BatterySignalReader batteryspecificaties = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Generators.BatterySignalReader;

            IndexerCommand indexer = new IndexerCommand() { ViewDataID = "HiddenMathParser" };
            batteryspecificaties.Commands.Add(indexer);

            return batteryspecificaties;
        }
    }
}

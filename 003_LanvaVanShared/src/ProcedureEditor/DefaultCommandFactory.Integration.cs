/*
 * Builds a default integration command from view data. It appends a factory plot child and links
 * the integrated X and Y results to the plot's X and Y axes.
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

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand Integration(string viewdata)
        {
            // A view data of another type makes the as cast null, and the Add below then throws.
            LanvaVan.Maths.Commands.Filters.MathIntegration Integration = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Filters.MathIntegration;
            // This one does not handle the plot for you, so we add a plot command ...
            SignalSetCommand pc = DefaultFromFactory("PlotsIntegrate") as SignalSetCommand;
            Integration.Commands.Add(pc);

            // ... and link them together
            SafeLinkTo(Integration, "IntegratedResultX", pc, "X");
            SafeLinkTo(Integration, "IntegratedResultY", pc, "Y");
            return Integration;
        }
    }
}

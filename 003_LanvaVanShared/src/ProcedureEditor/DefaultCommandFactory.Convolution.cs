/*
 * Loads a ConvolutionCommand from view data. It marks its Current and Time parameters for
 * auto-linking, listing the column names they may bind to. It then attaches a plain plot whose Y
 * is linked to the convolution result.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Convolution;
using System.Windows.Input;
using ICommand = LanvaVan.Utils.Sequencer.ICommand;
using LanvaVan.Utils;
using System.Windows;
using LanvaVan.Shared.Properties;


namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand Convolution(string viewdata)
        {
            // A direct cast is used here, so view data of another type throws InvalidCastException
            // instead of yielding null.
            LanvaVan.Maths.Convolution.ConvolutionCommand ConvolutionCommand = (ConvolutionCommand)DefaultFromViewData(viewdata);

            // set CommandParameters autolinks
            ConvolutionCommand.CommandParameters13["Current"].AutoLinkNeeded = true;
            // Current may bind to either the calculated current column or an earlier
            // ConvolutedCurrent column. Time has three candidates: CalcTime, CorrectedTime and
            // Time.
            ConvolutionCommand.CommandParameters13["Current"].AutoLink.Add("EI_0.CalcCurrent");
            ConvolutionCommand.CommandParameters13["Current"].AutoLink.Add("ConvolutedCurrent");
            ConvolutionCommand.CommandParameters13["Time"].AutoLinkNeeded = true;
            ConvolutionCommand.CommandParameters13["Time"].AutoLink.Add("CalcTime");
            ConvolutionCommand.CommandParameters13["Time"].AutoLink.Add("CorrectedTime");
            ConvolutionCommand.CommandParameters13["Time"].AutoLink.Add("Time");

            // This one does not handle the plot for you, so we add a plot command ...

            SignalSetCommand PlotsCV = new SignalSetCommand()
            {
                Text = Resources.ConvolutionPlot
            };

            ConvolutionCommand.Commands.Add(PlotsCV);

            // ... and link them together
            SafeLinkTo(PlotsCV, "Y", ConvolutionCommand, "ConvolutedCurrent");

            return ConvolutionCommand;
        }
    }
}

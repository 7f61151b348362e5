using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Filters;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Adds a plot of the smoothed X and Y data to the smoothing command.
        /// </summary>
        private static ICommand SmoothSavitzkyGolay(string viewdata)
        {
            LanvaVan.Maths.Commands.Filters.MathSmoothSavitzkyGolay SmoothSG = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Filters.MathSmoothSavitzkyGolay;
            // This one does not handle the plot for you, so we add a plot command ...
            SignalSetCommand pc = DefaultFromFactory("PlotsSGSmooth") as SignalSetCommand;
            SmoothSG.Commands.Add(pc);

            // ... and link them together
            SafeLinkTo(SmoothSG, "SmoothResultX", pc, "X");
            SafeLinkTo(SmoothSG, "SmoothResultY", pc, "Y");
            return SmoothSG;
        }
    }
}

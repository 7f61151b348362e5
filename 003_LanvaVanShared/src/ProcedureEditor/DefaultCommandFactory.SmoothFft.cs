/*
 * Builds a default FFT smoothing command from view data and gives it its own plot settings: a
 * logarithmic-absolute Y axis and line style for both 2D and 3D. It then appends a factory plot
 * for the FFT spectrum with a linear Y axis and line style. Finally it links the command's
 * ResultXFft and ResultYFft outputs to that plot's X and Y.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Datastore;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand SmoothFft(string viewdata)
        {
            LanvaVan.Maths.Commands.Filters.MathSmoothFft smoothFft = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Filters.MathSmoothFft;

            // Plot settings of the smoothing command itself
            smoothFft.GeneralSettingsTable = new GeneralSettingsTable();

            NPlotSettingsTable2D smoothPlot2D = new NPlotSettingsTable2D();
            // LogarithmicAbsolute is applied to the Y axis only; the X axis keeps the new table's
            // default.
            smoothPlot2D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
            smoothFft.GeneralSettingsTable.NPlotSettingsTable2D = smoothPlot2D;

            NPlotSettingsTable3D smoothPlot3D = new NPlotSettingsTable3D();
            smoothPlot3D.Axis_Y.AxisType = AxisType.LogarithmicAbsolute;
            smoothFft.GeneralSettingsTable.NPlotSettingsTable3D = smoothPlot3D;

            NPlotDatasetSettingsTable2D smoothDataset2D = new NPlotDatasetSettingsTable2D();
            // Setting PlotStyle in both the 2D and 3D dataset tables keeps both views drawn as
            // lines.
            smoothDataset2D.PlotStyle = PlotStyle.LinePlot;
            smoothFft.GeneralSettingsTable.NPlotDatasetSettingsTable2D = smoothDataset2D;

            NPlotDatasetSettingsTable3D smoothDataset3D = new NPlotDatasetSettingsTable3D();
            smoothDataset3D.PlotStyle = PlotStyle.LinePlot;
            smoothFft.GeneralSettingsTable.NPlotDatasetSettingsTable3D = smoothDataset3D;

            // This one does not handle the plot for you, so we add a plot command ...
            SignalSetCommand fftPlotter = DefaultFromFactory("PlotsFftSmooth") as SignalSetCommand;
            // The factory plot's settings table is also replaced, discarding whatever the factory
            // default configured for PlotsFftSmooth.
            fftPlotter.GeneralSettingsTable = new GeneralSettingsTable();

            NPlotSettingsTable2D fftPlot2D = new NPlotSettingsTable2D();
            // The spectrum plot uses a linear Y axis, unlike the logarithmic-absolute axis set on
            // the smoothing command itself.
            fftPlot2D.Axis_Y.AxisType = AxisType.Linear;
            fftPlotter.GeneralSettingsTable.NPlotSettingsTable2D = fftPlot2D;

            NPlotSettingsTable3D fftPlot3D = new NPlotSettingsTable3D();
            fftPlot3D.Axis_Y.AxisType = AxisType.Linear;
            fftPlotter.GeneralSettingsTable.NPlotSettingsTable3D = fftPlot3D;

            NPlotDatasetSettingsTable2D fftDataset2D = new NPlotDatasetSettingsTable2D();
            fftDataset2D.PlotStyle = PlotStyle.LinePlot;
            fftPlotter.GeneralSettingsTable.NPlotDatasetSettingsTable2D = fftDataset2D;

            NPlotDatasetSettingsTable3D fftDataset3D = new NPlotDatasetSettingsTable3D();
            fftDataset3D.PlotStyle = PlotStyle.LinePlot;
            fftPlotter.GeneralSettingsTable.NPlotDatasetSettingsTable3D = fftDataset3D;

            // The plotter is added as a child of the smoothing command before the links are made.
            smoothFft.Commands.Add(fftPlotter);

            // ... and link them together
            SafeLinkTo(smoothFft, "ResultXFft", fftPlotter, "X");
            SafeLinkTo(smoothFft, "ResultYFft", fftPlotter, "Y");

            return smoothFft;
        }
    }
}

/*
 * Builds a default FFT command from view data. It appends a hidden parser that computes the
 * amplitude from the real and imaginary FFT outputs, and a factory plot. It links the FFT outputs
 * to the parser keys, then links frequency and amplitude to the plot's X and Y.
 */
using System.Collections.Generic;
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
        private static ICommand Fft(string viewdata)
        {
            LanvaVan.Maths.Commands.Filters.MathFft Fft = DefaultFromViewData(viewdata) as LanvaVan.Maths.Commands.Filters.MathFft;

            // Calculating Amplitude
            MathParser MP_Amplitude = new MathParser() { ViewDataID = "HiddenMathParser" };
            // The result is the magnitude of each complex point, for example real 3 and imaginary
            // 4 give SQRT(9+16) = 5.
            MP_Amplitude.Function = "SQRT(real^2+imaginary^2)";
            // The keys are listed by hand, so they must match the names in Function and the link
            // targets below.
            MP_Amplitude.SetKeys(new System.Collections.Generic.List<string> { "real", "imaginary" });
            MP_Amplitude.DestinationName = "Amplitude";
            // The destination unit is whatever DestinationUnit already holds, because only the
            // name is set.
            MP_Amplitude.AddOrRenameDestination(MP_Amplitude.DestinationName, MP_Amplitude.DestinationUnit);

            // Adding amplitude calculation command to fft
            Fft.Commands.Add(MP_Amplitude);

            // This one does not handle the plot for you, so we add a plot command ...
            SignalSetCommand fftPlotterXY = DefaultFromFactory("PlotsFft") as SignalSetCommand;
            Fft.Commands.Add(fftPlotterXY);

            // Setting up the links between datasources (MP_Amplitude) and datagreces (fftPlotterXY)
            SafeLinkTo(Fft, "FftResultYReal", MP_Amplitude, "real");
            SafeLinkTo(Fft, "FftResultYImaginary", MP_Amplitude, "imaginary");

            SafeLinkTo(Fft, "FftResultX", fftPlotterXY, "X");
            // "Amplitude" must equal MP_Amplitude.DestinationName set above for this link to
            // target the parser's output.
            SafeLinkTo(Fft, "Amplitude", fftPlotterXY, "Y");

            return Fft;
        }
    }
}

/*
 * Writes frequency-response data as a comma-separated text file with a fixed multi-line header,
 * using MathSignalAsciiWriter for the output. Nine signals are set up and filled in the order of
 * the caption line at the end of the header: frequency first, the real and imaginary parts in the
 * fifth and sixth columns, and zeros in all the others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanvaVan.Maths.Commands.Generators;

namespace LanvaVan.Utils.General
{
    public class ExportZViewHelper
    {
        public static void Export(string filename, AsciiFileMode fileMode, List<double> frequencies, List<double> hReal, List<double> hImaginary)
        {
            MathSignalAsciiWriter writer = new MathSignalAsciiWriter
            {
                Filename = filename,
                NumberOfSignals = 9,
                Delimiter = DelimiterType.Comma,
                WriteColumnHeaders = false,
                FileMode = fileMode
            };

            int length = frequencies.Count;
            // One list of zeros, as long as the frequency list, is shared by all six unused
            // columns; the point count in the header is also taken from frequencies alone.
            List<double> emptyList = new List<double>(new double[length]);

            // The frequency range is formatted with the invariant culture so it keeps a decimal
            // point in any locale; Min and Max throw when the frequency list is empty.
            writer.Remarks =
                "\"Z60W Data File: Version 1.1\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                "\"\"" + Environment.NewLine +
                $"0,2,0,1,{frequencies.Min().ToString(CultureInfo.InvariantCulture)},{frequencies.Max().ToString(CultureInfo.InvariantCulture)}" + Environment.NewLine +
                length + " " + Environment.NewLine +
                "\"  Freq (Hz)    Ampl     Bias   Time(Sec)   Z'(a)    Z''(b)    GD   Err   Range\"";

            writer.CommandParameters13[writer.SignalNames[0]].Value = frequencies;
            writer.CommandParameters13[writer.SignalNames[1]].Value = emptyList;
            writer.CommandParameters13[writer.SignalNames[2]].Value = emptyList;
            writer.CommandParameters13[writer.SignalNames[3]].Value = emptyList;
            writer.CommandParameters13[writer.SignalNames[4]].Value = hReal;
            writer.CommandParameters13[writer.SignalNames[5]].Value = hImaginary;
            writer.CommandParameters13[writer.SignalNames[6]].Value = emptyList;
            writer.CommandParameters13[writer.SignalNames[7]].Value = emptyList;
            writer.CommandParameters13[writer.SignalNames[8]].Value = emptyList;

            writer.Start();
        }
    }
}

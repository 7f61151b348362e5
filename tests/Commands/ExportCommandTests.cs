/*
 * Builds small procedures in which a polynomial signal generator supplies X and Y lists and
 * correction or export commands are linked to them, then validates and runs them and reads back
 * what they produced. Run first checks the procedure with ProcedureSimulator and fails on any
 * validation error, then starts it and fails on the first exception. The export tests write into a
 * fresh temporary folder, which Dispose removes with all its contents. The written xlsx, ZView and
 * RelaxIS files are parsed with invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.Validation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// Commands that treat the data of a procedure: a signal generator gives the data, the commands
    /// are linked to it as the editor links them, and the procedure is run.
    /// </summary>
    public class ExportCommandTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each instance of the class; xUnit makes one instance per test, so
        /// tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ExportCommandTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>X from min to max in 5 points; Y = a + b·X.</summary>
        private static MathSignalGenerator Generator(double min, double max, double a, double b)
        {
            return new MathSignalGenerator
            {
                ResultLength = 5, MinimumX = min, MaximumX = max,
                SignalType = SignalGenerator.SignalType.PolynomialFunction,
                Function = new Polynomial<double>(new[] { a, b })
            };
        }

        private static void Run(params IExecCommand[] commands)
        {
            var sequence = new ExecCommandSequence("procedure");
            foreach (var command in commands)
                sequence.Commands.Add(command);
            // Validated before the run, as the program does before it starts a procedure.
            var check = new SimulatedData();
            new ProcedureSimulator(sequence).ValidateAndSimulate(check, false);
            Assert.DoesNotContain(check.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error);
            Exception error = null;
            sequence.ExceptionOccured += (s, e) => error = error ?? e.Exception;
            sequence.Start();
            Assert.Null(error);
        }

        /// <summary>
        /// Links target's parameter name to source's parameter sourceName, so at run time target
        /// reads the source's value.
        /// </summary>
        private static void Link(IExecCommand target, string name, IExecCommand source, string sourceName)
        {
            target.CommandParameters13[name].LinkTo(source.CommandParameters13[sourceName]);
        }

        [Fact]
        public void IrDropCorrectionCorrectsThePotentialByCurrentTimesResistance()
        {
            // Potential 0..0.4 V, current 1 mA + 2 mA/V · E.
            var measurement = Generator(0, 0.4, 0.001, 0.002);
            var correction = Catalogue.Create<IrDropCorrection>("IrDropCorrection");
            correction.Ru = 50;
            // The correction is added inside the generator's own commands and writes its result
            // into a generator parameter named by DestinationName, which is read back below.
            measurement.Commands.Add(correction);
            Link(correction, "Potential", measurement, "ResultX");
            Link(correction, "Current", measurement, "ResultY");

            Run(measurement);

            var corrected = (List<double>)measurement.CommandParameters13[correction.DestinationName].Value;
            // For example, at E = 0.4 V the current is 0.001 + 0.002·0.4 = 0.0018 A, times Ru of
            // 50 Ω gives 0.09 V, so the corrected potential is 0.31 V.
            var expected = measurement.ResultX.Select(e => e - (0.001 + 0.002 * e) * 50).ToList();
            Assert.Equal(5, corrected.Count);
            for (int i = 0; i < 5; i++)
                Assert.Equal(expected[i], corrected[i], 12);
        }

        [Fact]
        public void ExportToExcelWritesTheLinkedColumnsToAWorkbook()
        {
            var data = Generator(0, 0.4, 0.001, 0.002);
            var export = Catalogue.Create<ExportToExcelCommand>("ExportToExcelCommand");
            export.Foldername = _folder;
            export.Filename = "data.xlsx";
            Link(export, "Column 1", data, "ResultX");
            Link(export, "Column 2", data, "ResultY");

            Run(data, export);

            XDocument sheet;
            // An xlsx file is a zip archive, and the first sheet's cells are in
            // xl/worksheets/sheet1.xml.
            using (var zip = ZipFile.OpenRead(Path.Combine(_folder, "data.xlsx")))
            using (var stream = zip.GetEntry("xl/worksheets/sheet1.xml").Open())
                sheet = XDocument.Load(stream);
            XNamespace ns = sheet.Root.GetDefaultNamespace();
            // Each row becomes the texts of its c (cell) elements, in order.
            var rows = sheet.Descendants(ns + "row").Select(r => r.Elements(ns + "c").Select(c => c.Value).ToArray()).ToArray();
            // Six rows: the column names the links were made under, then one row for each of the
            // five points.
            Assert.Equal(6, rows.Length);
            Assert.Equal(new[] { "Column 1", "Column 2" }, rows[0]);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(data.ResultX[i], double.Parse(rows[i + 1][0], CultureInfo.InvariantCulture), 12);
                Assert.Equal(data.ResultY[i], double.Parse(rows[i + 1][1], CultureInfo.InvariantCulture), 12);
            }
        }

        private static double[][] Numbers(IEnumerable<string> lines, char delimiter)
        {
            // Empty entries are dropped so that runs of the delimiter, such as padding spaces, do
            // not yield empty values.
            return lines.Select(l => l.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }

        [Fact]
        public void ExportToZViewWritesTheImpedanceInZViewLayout()
        {
            // Frequencies 10..50 Hz, Z' = 100 + 1·f, Z'' = -2·f.
            var lines = ExportToZView(10, 50);
            Assert.Equal("\"Z60W Data File: Version 1.1\"", lines[0]);
            Assert.Equal("0,2,0,1,10,50", lines[8]);
            Assert.Equal("5", lines[9]);
            var rows = Numbers(lines.Skip(11).Where(l => l.Trim().Length > 0), ' ');
            Assert.Equal(5, rows.Length);
            for (int i = 0; i < 5; i++)
            {
                double f = 10 + 10 * i;
                // Each row has nine numbers: the frequency, three zeros, Z', the imaginary part
                // with its sign flipped (Z'' = -2·f is written as 2·f), then three zeros; at 20 Hz
                // this is 20 0 0 0 120 40 0 0 0.
                Assert.Equal(new[] { f, 0, 0, 0, 100 + f, 2 * f, 0, 0, 0 }, rows[i]);
            }
        }

        [Fact]
        public void ExportToZViewWritesTheFrequencyRangeWithADecimalPointUnderADecimalCommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // nl-NL writes decimals with a comma, which would clash with the commas that separate
            // the fields of that line.
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            try
            {
                // The range 0.5 to 2.5 must still be written with decimal points.
                Assert.Equal("0,2,0,1,0.5,2.5", ExportToZView(0.5, 2.5)[8]);
            }
            finally
            {
                // Restored in finally so that later tests on this thread keep their own culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>Exports Z' = 100 + 1·f and Z'' = -2·f at five frequencies from..to into fra.z and gives its lines.</summary>
        private string[] ExportToZView(double from, double to)
        {
            // Both generators use the same X range, so the frequencies of Z' and Z'' match point
            // for point; only real's X is linked as Frequency.
            var real = Generator(from, to, 100, 1);
            var imaginary = Generator(from, to, 0, -2);
            var export = Catalogue.Create<ExportToZViewCommand>("ExportToZViewCommand");
            export.Foldername = _folder;
            export.Filename = "fra.z";
            Link(export, "Frequency", real, "ResultX");
            Link(export, "H_Real", real, "ResultY");
            Link(export, "H_Imaginary", imaginary, "ResultY");

            Run(real, imaginary, export);

            // The export must report no messages at all, not even warnings.
            Assert.Empty(export.ResultInfo);
            return File.ReadAllLines(Path.Combine(_folder, "fra.z"));
        }

        [Fact]
        public void ValidationFlagsAnExportIntoAFolderThatDoesNotExist()
        {
            // Both exports name a file in a folder that is not there; the file name alone has no
            // folder of its own.
            var real = Generator(10, 50, 100, 1);
            var zview = Catalogue.Create<ExportToZViewCommand>("ExportToZViewCommand");
            zview.Foldername = Path.Combine(_folder, "missing");
            zview.Filename = "fra.z";
            Link(zview, "Frequency", real, "ResultX");
            Link(zview, "H_Real", real, "ResultY");
            // Both impedance parts are linked to the same list; only the folder matters in this
            // test.
            Link(zview, "H_Imaginary", real, "ResultY");
            var excel = Catalogue.Create<ExportToExcelCommand>("ExportToExcelCommand");
            excel.Foldername = Path.Combine(_folder, "missing");
            excel.Filename = "data.xlsx";
            Link(excel, "Column 1", real, "ResultX");
            var sequence = new ExecCommandSequence("procedure");
            foreach (var command in new IExecCommand[] { real, zview, excel })
                sequence.Commands.Add(command);

            var check = new SimulatedData();
            // The procedure is only validated, never run, so nothing is written.
            new ProcedureSimulator(sequence).ValidateAndSimulate(check, false);

            const string invalid = "Invalid directory";
            // The same missing folder is an error for the ZView export but only a warning for the
            // Excel export.
            Assert.Contains(check.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error && r.Message == invalid && r.Source == zview);
            Assert.Contains(check.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Warning && r.Message == invalid && r.Source == excel);
        }

        [Fact]
        public void ExportToRelaxISWritesLinkedMetadataAndTheImpedance()
        {
            var real = Generator(10, 50, 100, 1);
            var imaginary = Generator(10, 50, 0, -2);
            var temperature = Catalogue.Create<TextParserCommand>("TextParserCommand");
            // A format with no placeholders makes the parser's Value the fixed text "25", which is
            // linked below as the Temperature.
            temperature.Format = "25";
            var export = Catalogue.Create<ExportToRelaxIS>("ExportToRelaxIS");
            export.Foldername = _folder;
            export.Filename = "fra.txt";
            Link(export, "Frequency", real, "ResultX");
            Link(export, "H_Real", real, "ResultY");
            Link(export, "H_Imaginary", imaginary, "ResultY");
            Link(export, "Temperature", temperature, TextParserCommand.ParameterNames.Value);

            Run(real, imaginary, temperature, export);

            Assert.Empty(export.ResultInfo);
            var lines = File.ReadAllLines(Path.Combine(_folder, "fra.txt")).ToList();
            int begin = lines.IndexOf("BEGINMETADATA"), end = lines.IndexOf("ENDMETADATA");
            // The metadata section holds exactly the linked Temperature, written as name=value.
            Assert.Equal(new[] { "Temperature=25" }, lines.Skip(begin + 1).Take(end - begin - 1));
            int data = lines.IndexOf("BEGINDATA");
            Assert.Equal("Frequency (Hz)\tZ' (Ω)\tZ\" (Ω)", lines[data + 1]);
            // ENDDATA must be the last non-empty line, closing the data section.
            Assert.Equal("ENDDATA", lines.Last(l => l.Length > 0));
            var rows = Numbers(lines.Skip(data + 2).TakeWhile(l => l != "ENDDATA").Where(l => l.Length > 0), '\t');
            Assert.Equal(5, rows.Length);
            for (int i = 0; i < 5; i++)
            {
                double f = 10 + 10 * i;
                // As in the ZView file, Z'' is written with its sign flipped, so at 10 Hz the
                // value -20 Ω appears as 20.
                Assert.Equal(new[] { f, 100 + f, 2 * f }, rows[i]);
            }
        }
    }
}

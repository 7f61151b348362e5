/*
 * Writes two rows of three columns to a temp file as CSV and as an Excel workbook, then reads them
 * back. The CSV side exports with ';' as delimiter and ',' as decimal separator and imports under
 * nl-NL, which reads comma decimals. The Excel side first builds a package holding one empty sheet
 * part for ExportExcel to fill. It then reads the sheet XML and checks cells by reference. Each
 * temp file is deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using LanvaVan.Utils.General;
using Xunit;

namespace Tests.Utils
{
    /// <summary>Export of a small table to CSV and to an Excel workbook, read back.</summary>
    public class TableExportTests
    {
        /// <summary>
        /// Each row is a double, a double and a text, so the numeric and text paths of both exports
        /// are covered, including a negative value.
        /// </summary>
        private static readonly List<object[]> Rows = new List<object[]>
        {
            new object[] { 0.5, 1.25, "a" },
            new object[] { 1.0, -2.5, "b" },
        };

        [Fact]
        public void ACsvExportReadsBackAsTheSameColumns()
        {
            var file = Path.GetTempFileName();
            try
            {
                var export = new ExportCsvHelper { Delimiter = ";", Separator = "," };
                // Wait blocks on the asynchronous export so the file is complete before it is
                // read.
                export.ExportCsv(file, new List<string> { "t", "i", "tag" }, Rows).Wait();

                // Under nl-NL, "1,25" parses as 1.25; the comparison with boxed doubles shows the
                // import gives numbers, not strings.
                ImportCsvHelper.Import(file, 0, ';', out var header, out var columns, new CultureInfo("nl-NL"));

                Assert.Equal(new[] { "t", "i", "tag" }, header);
                Assert.Equal(new object[] { 1.25, -2.5 }, columns[1]);
                Assert.Equal(new object[] { "a", "b" }, columns[2]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AnExcelExportWritesHeaderAndRowsIntoTheFirstSheet()
        {
            XNamespace ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            var file = Path.GetTempFileName();
            try
            {
                // The package holds only the sheet1 part, the one ExportExcel writes into.
                using (var package = Package.Open(file, FileMode.Create))
                {
                    var part = package.CreatePart(new Uri("/xl/worksheets/sheet1.xml", UriKind.Relative), "application/xml");
                    using (var stream = part.GetStream())
                        new XDocument(new XElement(ns + "worksheet", new XElement(ns + "sheetData"))).Save(stream);
                }

                Excel.ExportExcel(file, true, new List<object> { "t", "i", "tag" }, Rows);

                XDocument sheet;
                using (var package = Package.Open(file, FileMode.Open))
                using (var stream = package.GetPart(new Uri("/xl/worksheets/sheet1.xml", UriKind.Relative)).GetStream())
                    sheet = XDocument.Load(stream);
                // Maps each cell reference to its text; nine cells means a header row plus two
                // rows of three.
                var cells = sheet.Descendants(ns + "c").ToDictionary(c => (string)c.Attribute("r"), c => c.Value);

                Assert.Equal(9, cells.Count);
                Assert.Equal("tag", cells["C1"]);
                // B3 is the second column of the second data row, since row 1 holds the header.
                Assert.Equal("-2.5", cells["B3"]);
                Assert.Equal("b", cells["C3"]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

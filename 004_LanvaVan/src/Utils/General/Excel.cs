/*
 * Fills the first worksheet of an existing .xlsx package with rows of values by editing its sheet
 * XML in place. ExportExcel opens the package, loads /xl/worksheets/sheet1.xml and passes its
 * sheetData element to AddRow, once for the optional header and once per data row. AddRow builds
 * the row and cell elements and uses GetColumnName for cell references such as B3. The file must
 * already exist as a workbook, since nothing here creates the package structure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Xml.Linq;

namespace LanvaVan.Utils.General
{
    //http://stackoverflow.com/questions/17833171/write-to-excel-file-xlsx-using-c-sharp
    public class Excel
    {
        //https://en.wikipedia.org/wiki/List_of_Microsoft_Office_filename_extensions

        //http://stackoverflow.com/questions/34997386/how-to-export-refreshable-stored-procedure-output-to-an-open-xlsx-via-sqlclr
        public static string GetColumnName(int i)
        {
            string columnName = string.Empty;
            // Turns a zero-based column index into letters in bijective base 26: after the first
            // letter each step subtracts one, so 26 becomes "aa" rather than "ba". Trace for 27:
            // 27 % 26 = 1 gives 'b' and i becomes 1, then 1 - 1 = 0 gives 'a', so the result is
            // "ab".
            for (; i > 0; i /= 26)
            {
                if (!string.IsNullOrEmpty(columnName))
                    i--;

                columnName = ((char)(i % 26 + 97)).ToString() + columnName;
            }
            // Index 0, or any negative index, never enters the loop and maps to the first column.
            if (string.IsNullOrEmpty(columnName))
                columnName = "a";

            return columnName;
        }

        public static void AddRow(XElement sheet, int rowNumber, object[] items)
        {
            XNamespace spreadsheetNs = sheet.GetDefaultNamespace();
            var row = new XElement(spreadsheetNs + "row",
                new XAttribute("r", rowNumber));
            sheet.Add(row);

            int current = 0;
            foreach (object item in items)
            {
                var cell = new XElement(spreadsheetNs + "c",
                    new XAttribute("r", GetColumnName(current++).ToUpperInvariant() + rowNumber));
                row.Add(cell);
                var text = item as string;
                // Strings are stored inline with t="inlineStr" and need no shared strings table;
                // every other value is written as the text of a v element with no type attribute.
                if (text != null)
                {
                    cell.Add(new XAttribute("t", "inlineStr"));
                    var inlineString = new XElement(spreadsheetNs + "is", new XElement(spreadsheetNs + "t", text));
                    cell.Add(inlineString);
                }
                else
                {
                    var element = new XElement(spreadsheetNs + "v", item);
                    cell.Add(element);
                }
            }
        }

        public static void ExportExcel(string filename, bool useColumnHeaders, List<object> header, List<object[]> rows)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(filename);
            }

            using (Package package = Package.Open(filename))
            {
                PackagePart documentPart = package.GetPart(new Uri("/xl/worksheets/sheet1.xml", UriKind.Relative));
                using(Stream stream = documentPart.GetStream())
                {
                    var spreadsheetDocument = XDocument.Load(stream);

                    XNamespace spreadsheetNs = spreadsheetDocument.Root?.GetDefaultNamespace();
                    XElement sheetData = spreadsheetDocument.Root?.Element(spreadsheetNs + "sheetData");

                    // Rows are numbered from 1, so when the header is used it takes row 1 and the
                    // data starts at row 2.
                    int rowNumber = 1;

                    if (useColumnHeaders)
                    {
                        AddRow(sheetData, rowNumber++, header.ToArray());
                    }

                    foreach (object[] rowValues in rows)
                    {
                        AddRow(sheetData, rowNumber++, rowValues);
                    }


                    // Loading left the stream at its end; rewinding makes Save write over the part
                    // from the start instead of after the old document.
                    stream.Seek(0, SeekOrigin.Begin);
                    spreadsheetDocument.Save(stream);
                }
            }
        }
    }
}

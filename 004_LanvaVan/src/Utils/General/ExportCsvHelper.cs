/*
 * Writes rows of values to a text file as delimited text, with an optional header line. The
 * properties choose the header switch, the field delimiter (semicolon by default) and the decimal
 * separator (the current culture's by default), and ExportCsv applies them when it runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LanvaVan.Utils.General
{
    public class ExportCsvHelper
    {
        public ExportCsvHelper()
        {
            UseColumnHeaders = true;
            Delimiter = ";";
            Separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        public bool UseColumnHeaders { get; set; }
        public string Delimiter { get; set; }
        public string Separator { get; set; }

        public async Task ExportCsv(string filename, List<string> headerList, List<object[]> rows)
        {
            // A null or empty filename is silently ignored; an existing file is overwritten
            // because of FileMode.Create.
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                if (UseColumnHeaders)
                {
                    string headerRow = string.Join(Delimiter, headerList);
                    await writer.WriteLineAsync(headerRow);
                }

                // A copy of the invariant culture with only the decimal separator swapped formats
                // every value, so with Separator "," the double 2.5 is written as 2,5 on any
                // machine.
                CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                culture.NumberFormat.NumberDecimalSeparator = Separator;

                foreach (object[] row in rows)
                {
                    string resultRow = string.Join(Delimiter, row.Select(c => Convert.ToString(c, culture)));
                    await writer.WriteLineAsync(resultRow);
                }
            }
        }
    }
}

/*
 * Reads a delimited text file into a header list and one list of values per column. Import skips
 * the requested leading lines, takes the next line as the header, and splits every later line with
 * SplitLine. Each field becomes a double when it parses with the given format provider, otherwise
 * it stays a string. Column i of the result lines up with header entry i.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LanvaVan.Utils.General
{
    public class ImportCsvHelper
    {
        /// <summary>
        /// When space is the delimiter, runs of spaces and tabs collapse into single spaces.
        /// </summary>
        private static List<string> SplitLine(string input, char delimiter)
        {
            // With a space delimiter "  1\t 2   3 " becomes "1 2 3" and splits into three fields;
            // with any other delimiter empty fields are kept, so "a;;b" also gives three.
            input = input.Trim();
            if (delimiter == ' ')
            {
                input = input.Replace("\t", delimiter.ToString());
                while (input.Contains("  "))
                    input = input.Replace("  ", delimiter.ToString());
            }

            return input.Split(delimiter).ToList();
        }

        /// <summary>
        /// Reads a .csv-file (file with values with separators.
        /// </summary>
        /// <param name="filename">The name of the file.</param>
        /// <param name="skipNrOfLines">the number of lines to skip</param>
        /// <param name="delimiter">the delimiter</param>
        /// <param name="header">The header.</param>
        /// <param name="columns">The columns with values.</param>
        /// <param name="provider">The provider.</param>
        /// <exception cref="System.Exception">File could not be read</exception>
        public static void Import(string filename, int skipNrOfLines, char delimiter, out List<string> header,
            out List<List<object>> columns, IFormatProvider provider)
        {
            columns = new List<List<object>>();

            try
            {
                List<string> lines = File.ReadAllLines(filename).Skip(skipNrOfLines).ToList();
                string headerLine = lines.FirstOrDefault();
                // When nothing is left after skipping, a placeholder header and one placeholder
                // column are returned instead of empty lists.
                if (headerLine == null)
                {
                    header = new List<string> {"Empty file"};
                    columns.Add(new List<object> {"?"});
                    return;
                }

                header = SplitLine(headerLine, delimiter);

                for (int i = 0; i < header.Count; i++)
                {
                    columns.Add(new List<object>());
                }

                foreach (string line in lines.Skip(1))
                {
                    var parts = SplitLine(line, delimiter);

                    for (int i = 0; i < parts.Count; i++)
                    {
                        double number;
                        if (double.TryParse(parts[i], NumberStyles.Any, provider, out number))
                        {
                            columns[i].Add(number);
                        }
                        else
                        {
                            columns[i].Add(parts[i]);
                        }
                    }

                    // Lines with fewer fields than the header are padded with empty strings so
                    // every column keeps the same length; a line with more fields fails on the
                    // column index and is reported through the exception below.
                    for (int i = parts.Count; i < columns.Count; i++)
                    {
                        columns[i].Add(string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or an overlong line, is rethrown as one
                // general exception carrying the cause as its inner exception.
                throw new Exception(
                    "File " + filename +
                    " could not be read. Check if header is supplied in the file and delimiter and number of rows to skip is set correctly.",
                    ex);
            }
        }
    }
}

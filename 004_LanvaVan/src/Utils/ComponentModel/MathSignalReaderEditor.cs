using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using LanvaVan.Maths.Commands.Generators;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for the number of columns of an ASCII signal reader: reads the first
    /// data line of the reader's file (after the lines to skip, split by its delimiter the way the
    /// reader splits) and returns the number of columns found. Without a readable file or data
    /// line the value stays as it is.
    /// </summary>
    public class MathSignalReaderEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            MathSignalAsciiReader reader = context == null ? null : context.Instance as MathSignalAsciiReader;
            if (reader == null || !File.Exists(reader.Filename))
            {
                return value;
            }
            int columns = CountColumns(reader.Filename, reader.SkipNrOfLines, MathSignalAsciiReader.DelimiterTypeToCharacter(reader.Delimiter));
            return columns > 0 ? columns : value;
        }

        private static int CountColumns(string filename, int skipNrOfLines, char delimiter)
        {
            int count = 0;
            foreach (string line in File.ReadLines(filename))
            {
                if (count++ < skipNrOfLines)
                {
                    continue;
                }
                string inputLine = line.Trim();
                if (inputLine.Length == 0)
                {
                    continue;
                }
                if (delimiter == ' ')
                {
                    inputLine = inputLine.Replace("\t", " ");
                    while (inputLine.Contains("  "))
                        inputLine = inputLine.Replace("  ", " ");
                }
                return inputLine.Split(delimiter).Length;
            }
            return 0;
        }
    }
}

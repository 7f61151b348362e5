/*
 * Saves a string and an integer through AppSettings to a temporary file and checks that a new
 * instance loads them back, once with SOAP and once with binary formatting. It then adds a Point,
 * saves again, and expects loading to throw SerializationException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using LanvaVan.Utils;
using Xunit;

namespace Tests.Utils
{
    /// <summary>Values kept in a settings file and read back.</summary>
    public class AppSettingsTests
    {
        [Fact]
        public void ASettingsFileReadsBackItsStringsAndNumbersButNoOtherType()
        {
            // A GUID name keeps separate runs from sharing one file.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // Each pass overwrites the same file, so every load reads only what that pass's
                // formatter wrote.
                foreach (FormatterType type in new[] { FormatterType.Soap, FormatterType.Binary })
                {
                    var settings = new AppSettings();
                    settings.SetValue("Name", "cell 1");
                    settings.SetValue("Count", 3);
                    settings.Save(fileName, type);
                    var loaded = new AppSettings();
                    loaded.Load(fileName, type);
                    Assert.Equal("cell 1", loaded.GetValueString("Name", ""));
                    Assert.Equal(3, loaded.GetValueInt("Count", 0));

                    settings.SetValue("Position", new Point(1, 2));
                    settings.Save(fileName, type);
                    Assert.Throws<SerializationException>(() => loaded.Load(fileName, type));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary file is not left behind.
                File.Delete(fileName);
            }
        }
    }
}

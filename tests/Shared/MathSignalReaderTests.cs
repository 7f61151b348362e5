using System;
using System.Collections.Generic;
using System.IO;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared.ProcedureEditor;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The catalogue's signal reader on an ASCII data file.</summary>
    public class MathSignalReaderTests
    {
        static MathSignalReaderTests() => SharedSetup.Ensure();

        [Fact]
        public void TheReaderReadsPotentialAndCurrentFromAnAsciiDataFile()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ocw");
            File.WriteAllLines(fileName, new[] { "CV data", "E/V i/A", "0.1 1E-06", "0.2 2E-06", "0.3 3E-06" });
            try
            {
                var reader = (MathSignalReader)DefaultCommandFactory.DefaultFromFactory("MathSignalReader");
                reader.Filename = fileName;
                reader.Start();

                Assert.Equal(new List<double> { 0.1, 0.2, 0.3 }, reader.CommandParameters13["EI_0.CalcPotential"].Value);
                Assert.Equal(new List<double> { 1e-6, 2e-6, 3e-6 }, reader.CommandParameters13["EI_0.CalcCurrent"].Value);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using Xunit;

namespace Tests.Shared
{
    /// <summary>A procedure file written and read back as the procedure store does it.</summary>
    public class ProcedureFileTests
    {
        static ProcedureFileTests() => SharedSetup.Ensure();

        [Fact]
        public void AProcedureSavedAndLoadedBackKeepsItsCommandsAndValues()
        {
            ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
            var cv = procedure.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
            cv.CommandParameters13["Upper vertex"].Value = 0.75;
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nox");
            try
            {
                ProcedureDescription.UnsafeLoader.Save(procedure, fileName);
                ProcedureDescription loaded = ProcedureDescription.Load(fileName, true, o => throw new ApplicationException("No converter available"));

                Assert.Equal(procedure.ExecCommand.Commands.Cast<object>().Select(c => c.GetType()),
                             loaded.ExecCommand.Commands.Cast<object>().Select(c => c.GetType()));
                var loadedCv = loaded.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
                Assert.Equal(0.75, loadedCv.CommandParameters13["Upper vertex"].ValueAsDouble);
                Assert.Equal(cv.CommandParameters13["Scanrate"].ValueAsDouble, loadedCv.CommandParameters13["Scanrate"].ValueAsDouble);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}

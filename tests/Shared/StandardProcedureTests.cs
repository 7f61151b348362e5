using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Shared;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The factory standard procedures the procedure browser lists, on the default setup.</summary>
    [Collection(SharedSetup.Collection)]
    public class StandardProcedureTests
    {
        public StandardProcedureTests() => SharedSetup.Ensure();

        [Theory]
        [InlineData(DefaultSequences.SupportedSequences.DifferentialPulseVoltammetry)]
        [InlineData(DefaultSequences.SupportedSequences.CyclicCurrentInt)]
        [InlineData(DefaultSequences.SupportedSequences.ChronoAmpHighSpeed)]
        [InlineData(DefaultSequences.SupportedSequences.FRAImpedancePStat)]
        [InlineData(DefaultSequences.SupportedSequences.HydrodynamicLsvRrde)]
        [InlineData(DefaultSequences.SupportedSequences.PositiveFeedback)]
        [InlineData(DefaultSequences.SupportedSequences.FRAPotentialscan)]
        public void ProceduresForModulesTheSetupLacksBuildOnSurrogates(DefaultSequences.SupportedSequences sequence)
        {
            var description = DefaultSequences.GetStandardProcedureDescription(sequence, new List<ModuleRole>(), new List<bool>(), true, false);
            Assert.NotNull(description);
        }
    }
}

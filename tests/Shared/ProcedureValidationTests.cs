using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Xunit;

namespace Tests.Shared
{
    /// <summary>Standard procedures checked through the instrument simulator, as the measurement engine checks them before a run.</summary>
    public class ProcedureValidationTests
    {
        static ProcedureValidationTests() => SharedSetup.Ensure();

        // No device is connected here, so each instrument command also reports the missing
        // connection; every other finding is the procedure's own.
        private static ResultInfo[] Errors(ProcedureDescription procedure)
        {
            var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
            instrument.ProcedureDescriptions.Add(procedure);
            string noConnection = ResourceText.GetValidationStringGeneral_NoRenteriaConnection();
            return instrument.Validate().ResultInfoList
                .Where(r => r.Level == ResultInfo.ResultLevel.Error && r.Message != noConnection).ToArray();
        }

        [Fact]
        public void AStandardCyclicVoltammetryValidatesWithoutErrorAndAScanRateOutOfLimitsIsReported()
        {
            ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
            Assert.Empty(Errors(procedure));

            var cv = procedure.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
            cv.CommandParameters13["Scanrate"].Value = 1.0e6;
            Assert.Same(cv, Errors(procedure).Single().Source);
        }
    }
}

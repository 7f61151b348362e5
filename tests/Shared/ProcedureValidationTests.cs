/*
 * Builds standard procedures from DefaultSequences, validates them with a
 * MeasurementEngineInstrument wrapped around the default instrument, and asserts on the
 * error-level results. The first three tests set RENTERIA_STANDIN to "1" and connect an SDK
 * instrument over WinUSB at address 0 before validating. Each of them disconnects in a finally
 * block, so the next test starts unconnected. The last test skips validation and checks setpoint
 * clamping directly through a SetpointCalculator.
 */
using System;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>Standard procedures checked through the instrument simulator, as the measurement engine checks them before a run.</summary>
    [Collection(SharedSetup.Collection)]
    public class ProcedureValidationTests
    {
        public ProcedureValidationTests() => SharedSetup.Ensure();

        /// <summary>
        /// A fresh engine instrument holds only the given procedure, so errors from an earlier call
        /// never carry over. Warnings and lower levels are filtered out, so a valid procedure gives
        /// an empty array.
        /// </summary>
        private static ResultInfo[] Errors(ProcedureDescription procedure)
        {
            var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
            instrument.ProcedureDescriptions.Add(procedure);
            return instrument.Validate().ResultInfoList.Where(r => r.Level == ResultInfo.ResultLevel.Error).ToArray();
        }

        [Fact]
        public void AStandardCyclicVoltammetryValidatesWithoutErrorAndAScanRateOutOfLimitsIsReported()
        {
            // The instrument stand-in of stubs/RenteriaStandIn, connected through the SDK.
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            var connection = new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = 0 });
            var sdkInstrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(connection));
            // The instrument must be connected before Errors runs, because what validation checks
            // depends on the connected instrument; the finally block always disconnects it, even
            // when an assertion fails.
            sdkInstrument.Connect();
            try
            {
                ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
                Assert.Empty(Errors(procedure));

                // Single asserts that the standard procedure holds exactly one
                // FHCyclicVoltammetry2 among the commands of ExecCommand, and it fails before the
                // scan rate is touched if there are none or several.
                var cv = procedure.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
                cv.CommandParameters13["Scanrate"].Value = 1.0e6;
                // The same procedure object is validated again after the edit, so exactly one
                // error must now appear, and its Source must be the edited command itself.
                Assert.Same(cv, Errors(procedure).Single().Source);
            }
            finally
            {
                sdkInstrument.Disconnect();
            }
        }

        [Fact]
        public void TheStandardDifferentialPulseVoltammetryStartsOnACurrentRangeTheInstrumentHas()
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            var connection = new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = 0 });
            var sdkInstrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(connection));
            sdkInstrument.Connect();
            try
            {
                // Without the steps of the drop electrode, which the instrument does not have.
                ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.DifferentialPulseVoltammetry);
                // ToList collects the matches before any removal, so removing from Parent.Commands
                // does not change a sequence that is still being enumerated. Steps are matched by
                // their Text, so a renamed step would stay in the procedure.
                foreach (var sequence in CommandModel.CollectCommands<ExecCommandSequence>(procedure.ExecCommand).Where(c => c.Text == "Electrode preconditioning" || c.Text == "Equilibration").ToList())
                    sequence.Parent.Commands.Remove(sequence);

                Assert.Empty(Errors(procedure));
            }
            finally
            {
                sdkInstrument.Disconnect();
            }
        }

        [Fact]
        public void TheStandardChronoAmperometryFastFitsTheInstrumentsMemory()
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            var connection = new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = 0 });
            var sdkInstrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(connection));
            sdkInstrument.Connect();
            try
            {
                // Its levels' memory is checked against the free memory the connected instrument tells.
                Assert.Empty(Errors(DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.ChronoAmpFast)));
            }
            finally
            {
                sdkInstrument.Disconnect();
            }
        }

        [Fact]
        public void APotentialPastTheReachRelativeToTheReferencePotentialIsFixedToTheReach()
        {
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            // Fix(1000) asks for a potential far past any range, so its result is the furthest
            // value the calculator allows with ReferencePotential -1; the test calls this value
            // reach.
            var calculator = new SetpointCalculator(hei, Mode.Potentiostatic, hei.CurrentRange, false) { ReferencePotential = -1 };
            double reach = calculator.Fix(1000);

            // A request 0.5 past reach must return reach again to six decimals, so every value
            // past the limit is fixed to the same limit.
            Assert.Equal(reach, calculator.Fix(reach + 0.5), 6);
        }
    }
}

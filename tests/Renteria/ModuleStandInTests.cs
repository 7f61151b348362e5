using System;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Renteria
{
    /// <summary>
    /// The standard procedures of the stand-in instrument's modules (issue 25), run through the SDK
    /// and the measurement engine on its 1 kOhm dummy cell.
    /// </summary>
    [Collection("Console")]
    public class ModuleStandInTests
    {
        /// <summary>Connects the stand-in with the default setup, runs the standard procedure and gives its description.</summary>
        private static ProcedureDescription Run(DefaultSequences.SupportedSequences sequence)
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            TheRenteria defaultInstance = TheRenteria.DefaultInstance;
            var instrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(
                new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = 0 })));
            // A setup file of its own: the all-users one is written once, by whichever build connects first.
            string setup = System.IO.Path.GetTempFileName();
            LanvaVan.Renteria.RenteriaHardware.RenteriaModules.LoadFromEmbeddedResource().Save(setup, true);
            instrument.HardwareSetupFile = setup;
            instrument.Connect();
            try
            {
                var viewData = LanvaVan.Renteria.Sdk.ViewDataLoader.Instance;
                ProcedureDescription description = DefaultSequences.GetStandardProcedureDescription(sequence);
                new LanvaVan.Renteria.Sdk.Procedure(description, instrument.RenteriaConnection).MeasureAsync().Wait();
                return description;
            }
            finally
            {
                instrument.Disconnect();
                TheRenteria.DefaultInstance = defaultInstance;
                System.IO.File.Delete(setup);
            }
        }

        [Fact]
        public void TheStandardImpedanceMeasuresTheDummyCellsOneKiloOhmAtPhaseZeroOverTheScan()
        {
            var measurements = CommandModel.CollectCommands<FIAMeasurement>(Run(DefaultSequences.SupportedSequences.FRAImpedancePStat).ExecCommand, null, null);

            // 100 kHz down to 0.1 Hz, ten frequencies.
            Assert.Equal(10, measurements.Count);
            Assert.All(measurements, m => Assert.Equal(1000, m.H_Modulus.Single(), 0));
            Assert.All(measurements, m => Assert.Equal(0, m.H_Phase.Single(), 3));
        }

        [Fact]
        public void TheHighSpeedChronoAmperometryConvertsEachLevelsPotentialAndCurrentOfTheDummyCell()
        {
            var container = CommandModel.CollectCommands<LanvaVan.Renteria.Levels.HighspeedLevelsContainer>(Run(DefaultSequences.SupportedSequences.ChronoAmpHighSpeed).ExecCommand, null, null).Single();
            var potential = (System.Collections.Generic.List<double>)container.CommandParameters13["Channel1"].Value;
            var current = (System.Collections.Generic.List<double>)container.CommandParameters13["Channel2"].Value;

            // Four levels of 10 ms (0, 0.3, -0.3, 0 V) at 10 us a point; channel 2 is the current
            // follower's output on the 1 mA range: I = E / 1 kOhm, 1 V a mA.
            Assert.Equal(4000, potential.Count);
            double[] levels = { 0, 0.3, -0.3, 0 };
            for (int k = 0; k < 4; k++)
            {
                Assert.Equal(levels[k], potential[1000 * k + 500], 2);
                Assert.Equal(levels[k] / 1000 / 1e-3, current[1000 * k + 500], 2);
            }
        }

        [Fact]
        public void TheStandardChronoCoulometryIntegratesTheDummyCellsCurrentSinceTheIntegratorsReset()
        {
            var charges = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHLevel>(Run(DefaultSequences.SupportedSequences.ChronoCoul).ExecCommand, null, null)
                .Select(level => (System.Collections.Generic.List<double>)level.CommandParameters13["Integrator_0.CalcIntegrator"].Value).ToList();

            // Three levels of 5 s at 10 ms a point (0, 0.5, -0.5 V): no charge at 0 V, then
            // Q = E t / 1 kOhm, then back down at -0.5 mA.
            Assert.Equal(3, charges.Count);
            Assert.All(charges, q => Assert.Equal(500, q.Count));
            Assert.Equal(0, charges[0][499], 9);
            for (int i = 0; i < 500; i += 50)
            {
                Assert.Equal(0.5 * i * 0.01 / 1000, charges[1][i], 8);
                Assert.Equal(2.5e-3 - 0.5 * i * 0.01 / 1000, charges[2][i], 8);
            }
        }

        [Fact]
        public void TheCurrentIntegrationCvPlotsEachStepsIntegratedCurrentAgainstItsAppliedSetpoint()
        {
            var plot = CommandModel.CollectCommands<SignalSetCommand>(Run(DefaultSequences.SupportedSequences.CyclicCurrentInt).ExecCommand, null, null).Single();
            var setpoints = (System.Collections.Generic.List<double>)plot.CommandParameters13["X"].Value;
            var currents = (System.Collections.Generic.List<double>)plot.CommandParameters13["Y"].Value;

            // The CV's applied setpoints (the plot's X) were calculated only while the command
            // updater refreshed them during the run, so a CV done before that left them empty.
            Assert.Equal(1641, setpoints.Count);
            Assert.Equal(1641, currents.Count);
            // On its 1 uA range the resistor stays in range up to 7.3 mV: each step's integrated
            // current is E / 1 kOhm.
            var inRange = Enumerable.Range(0, 1641).Where(k => Math.Abs(setpoints[k]) < 0.008).ToList();
            Assert.NotEmpty(inRange);
            Assert.All(inRange, k => Assert.Equal(setpoints[k] / 1000, currents[k], 8));
        }
    }
}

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
        /// <summary>Connects the stand-in (at an address, with the default setup or as changed), runs the standard procedure and gives its description.</summary>
        private static ProcedureDescription Run(DefaultSequences.SupportedSequences sequence, short address = 0, Action<LanvaVan.Renteria.RenteriaHardware.RenteriaModules> change = null)
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", (address + 1).ToString());
            TheRenteria defaultInstance = TheRenteria.DefaultInstance;
            var instrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(
                new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = address })));
            // A setup file of its own: the all-users one is written once, by whichever build connects first.
            string setup = System.IO.Path.GetTempFileName();
            var modules = LanvaVan.Renteria.RenteriaHardware.RenteriaModules.LoadFromEmbeddedResource();
            change?.Invoke(modules);
            modules.Save(setup, true);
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
        public void TheEfmOnTheSecondInstrumentsFra32mGivesTheDummyCellsCurrentAtItsTwoFrequenciesAndNoHarmonics()
        {
            // The second instrument's setup has its FRA32M in place of the FRA2 (one module for the role Fra).
            var efm = CommandModel.CollectCommands<EfmMeasurement>(Run(DefaultSequences.SupportedSequences.EfmMeasurement, 1, modules =>
            {
                modules.FindRenteriaModule(RenteriaModule.FRA2, 0).Available = new LanvaVan.Renteria.RenteriaHardware.BooleanSpecValue(false) { Override = true };
                modules.AddModule(new LanvaVan.Renteria.RenteriaHardware.RenteriaModuleProperties
                {
                    ItemRole = "Fra", RenteriaModuleString = "IA", Available = new LanvaVan.Renteria.RenteriaHardware.BooleanSpecValue(true) { Override = true }
                });
            }).ExecCommand, null, null).Single();

            // 0.1 Hz base, 0.2 and 0.5 Hz applied at 10 mV each on 1 kOhm: 10 uA (1 cm2) there,
            // nothing but the ADC's rounding at the harmonics and intermodulation frequencies.
            var density = efm.RawFrequencies.Zip(efm.CurrentDensity, (f, j) => (f, j)).ToDictionary(p => Math.Round(p.f, 3), p => p.j);
            Assert.Equal(1e-5, density[0.2], 7);
            Assert.Equal(1e-5, density[0.5], 7);
            Assert.All(new[] { 0.3, 0.4, 0.7, 1.0 }, f => Assert.True(density[f] < 1e-8));
            // The program's analysis finds the resistor as the polarization resistance.
            Assert.Equal(1000, efm.PolarizationResistance, 0);
        }
    }
}

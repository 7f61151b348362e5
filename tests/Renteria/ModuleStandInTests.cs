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
        private static ProcedureDescription Run(DefaultSequences.SupportedSequences sequence, Action<ProcedureDescription> change = null)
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
                change?.Invoke(description);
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
        public void TheStandardAcVoltammetryValidatesAndMeasuresTheDummyCellsOneKiloOhmAtPhaseZeroOnItsDcCurrent()
        {
            // Without the electrode preconditioning and equilibration, which work the drop
            // electrode (IME663).
            var description = Run(DefaultSequences.SupportedSequences.ACVoltammetry, d =>
            {
                foreach (var sequence in CommandModel.CollectCommands<ExecCommandSequence>(d.ExecCommand).Where(c => c.Text == "Electrode preconditioning" || c.Text == "Equilibration").ToList())
                    sequence.Parent.Commands.Remove(sequence);
                var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
                instrument.ProcedureDescriptions.Add(d);
                Assert.DoesNotContain(instrument.Validate().ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error);
            });

            // From -1.2 V to 0.05 V in 5 mV steps, each its DC current E / R and, under 25 mV (rms) at
            // 37 Hz, 25 uA AC.
            var acv = CommandModel.CollectCommands<LanvaVan.Renteria.PulseMeasurement.FHACVoltammetry>(description.ExecCommand, null, null).Single();
            var currents = (System.Collections.Generic.List<double>)acv.CommandParameters13["EI_0.Calcacvpulse0.Current"].Value;
            Assert.Equal(251, acv.NrOfDataPoints);
            Assert.Equal(Enumerable.Range(0, 251).Select(k => Math.Round((-1.2 + 0.005 * k) / 1000, 6)), currents.Select(i => Math.Round(i, 6)));
            Assert.All((System.Collections.Generic.List<double>)acv.CommandParameters13["Calcacvpulse1.ZModulus"].Value, z => Assert.Equal(1000, z, 3));
            Assert.All((System.Collections.Generic.List<double>)acv.CommandParameters13["Calcacvpulse1.Phase"].Value, p => Assert.Equal(0, p, 6));
            Assert.All((System.Collections.Generic.List<double>)acv.CommandParameters13["Calcacvpulse1.IModulus"].Value, i => Assert.Equal(0.025 / 1000, i, 9));
        }
    }
}

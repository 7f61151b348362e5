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
        public void TheEqcmCyclicVoltammetryRecordsTheSteadyCrystalZeroedAtItsOffsetStep()
        {
            // The offset step shows its dialog on the main form; the operator zeroes the frequency
            // change and presses OK.
            var shown = new System.Threading.ManualResetEvent(false);
            System.Windows.Forms.Form main = null;
            var ui = new System.Threading.Thread(() =>
            {
                main = new System.Windows.Forms.Form();
                main.Shown += (s, e) => shown.Set();
                System.Windows.Forms.Application.Run(main);
            }) { IsBackground = true };
            ui.SetApartmentState(System.Threading.ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(10000));
            LanvaVan.Utils.EcoEnvironment.MainForm = main;
            var zeroedOffset = System.Threading.Tasks.Task.Run(() =>
            {
                EqcmOffsetDialog dialog = null;
                for (int i = 0; i < 600 && dialog == null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    main.Invoke(new Action(() => dialog = System.Windows.Forms.Application.OpenForms.OfType<EqcmOffsetDialog>().FirstOrDefault()));
                }
                Func<string, System.Windows.Forms.Button> button = name => (System.Windows.Forms.Button)dialog.Controls.Find(name, true).Single();
                System.Threading.Thread.Sleep(2000);
                dialog.Invoke(new Action(() => button("btnZeroDeltaFreq").PerformClick()));
                for (int i = 0; i < 100 && !(bool)dialog.Invoke(new Func<bool>(() => button("btnZeroDeltaFreq").Enabled)); i++)
                    System.Threading.Thread.Sleep(100);
                dialog.Invoke(new Action(() => button("btnOK").PerformClick()));
            });
            ProcedureDescription description;
            try
            {
                description = Run(DefaultSequences.SupportedSequences.CyclicVoltEQCM);
                Assert.True(zeroedOffset.Wait(10000));
            }
            finally
            {
                LanvaVan.Utils.EcoEnvironment.MainForm = null;
                main.Invoke(new Action(main.Close));
                ui.Join(5000);
            }

            var cv = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetry2>(description.ExecCommand, null, null).Single();
            Func<string, System.Collections.Generic.List<double>> signal = name => (System.Collections.Generic.List<double>)cv.CommandParameters13[name].Value;
            // The scan 0 -> 1 -> -1 -> 0 V: I = E / 1 kOhm, +-1 mA at its vertices.
            var currents = signal("EI_0.CalcCurrent");
            Assert.Equal(1641, currents.Count);
            Assert.Equal(0.001, currents.Max(), 6);
            Assert.Equal(-0.001, currents.Min(), 6);
            // The crystal stays at the frequency it was zeroed at, driven at 1.5 V, at 25 degC.
            Assert.All(signal("Eqcm_0.CalcDeltaFrequency"), f => Assert.Equal(0, f, 3));
            Assert.All(signal("Eqcm_0.CalcDrivingForce"), d => Assert.Equal(1.5, d, 3));
            Assert.All(signal("Eqcm_0.CalcTemperature"), t => Assert.Equal(25, t, 3));
        }
    }
}

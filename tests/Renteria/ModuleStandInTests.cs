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
    /// The standard procedures of the stand-in instrument's modules, run through the SDK
    /// and the measurement engine on its 1 kOhm dummy cell.
    /// </summary>
    [Collection("Console")]
    public class ModuleStandInTests
    {
        /// <summary>Connects the stand-in (at an address, with the setup its automatic configuration wrote or as changed), runs the standard procedure (as changed) and gives its description.</summary>
        private static ProcedureDescription Run(DefaultSequences.SupportedSequences sequence, Action<ProcedureDescription> change = null, short address = 0, Action<LanvaVan.Renteria.RenteriaHardware.RenteriaModules> changeSetup = null)
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", (address + 1).ToString());
            TheRenteria defaultInstance = TheRenteria.DefaultInstance;
            var instrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(
                new RenteriaConnection(new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = address })));
            // The setup the automatic configuration wrote; a module it cannot detect is ticked in a
            // copy of it, and the instrument reconnected, as after the hardware setup's OK.
            instrument.Connect();
            string setup = null;
            if (changeSetup != null)
            {
                setup = System.IO.Path.GetTempFileName();
                var modules = RenteriaFactory.LoadDefaultRenteriaModuleData(instrument.HardwareSetupFile);
                changeSetup(modules);
                modules.Save(setup, true);
                instrument.Disconnect();
                instrument.HardwareSetupFile = setup;
                instrument.Connect();
            }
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
                if (setup != null)
                    System.IO.File.Delete(setup);
            }
        }

        /// <summary>Ticks the drop electrode (IME663), which the automatic configuration does not probe on the DIO bus.</summary>
        private static readonly Action<LanvaVan.Renteria.RenteriaHardware.RenteriaModules> DropElectrode = modules =>
            modules.FindRenteriaModule(RenteriaModule.IME663, 0).Available = new LanvaVan.Renteria.RenteriaHardware.BooleanSpecValue(true) { Override = true };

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
        public void TheStandardSampledDCPolarographyRunsWithItsDropElectrodeAndGivesTheDummyCellsCurrentAtEachStep()
        {
            var sampledDC = CommandModel.CollectCommands<LanvaVan.Renteria.PulseMeasurement.SampledDC>(Run(DefaultSequences.SupportedSequences.SampledDCPolarography, null, 0, DropElectrode).ExecCommand, null, null).Single();
            var potentials = (System.Collections.Generic.IList<double>)sampledDC.CommandParameters13["CalcSetpointApplied"].Value;
            var currents = (System.Collections.Generic.IList<double>)sampledDC.CommandParameters13["EI_0.CalcCurrent"].Value;

            // After the IME663's purge, new drops and stirrer, from -1.2 V to 0.05 V in 5 mV steps,
            // a new drop at each (the resistor stays as it is): I = E / 1 kOhm, on the range the
            // automatic current ranging picks.
            Assert.Equal(Enumerable.Range(0, 251).Select(k => Math.Round(-1.2 + 0.005 * k, 3)).ToArray(), potentials.Select(e => Math.Round(e, 3)).ToArray());
            Assert.All(Enumerable.Range(0, 251), k => Assert.Equal(potentials[k] / 1000, currents[k], 1e-6));
        }

        [Fact]
        public void TheLinearScansRampTheDummyCellsPotentialAtTheScanRateBetweenTheVertices()
        {
            // The scan generator goes 0 -> 1 -> -1 -> 1 V (three vertices); E along that path at
            // distance s = scan rate x time.
            Func<double, double> path = s => s <= 1 ? s : s <= 3 ? 2 - s : s - 4;

            // ADC164 at 0.1 V/s, a point each 24.4 ms: I = E / 1 kOhm.
            var adc164 = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.CVLinearScanAdc164>(Run(DefaultSequences.SupportedSequences.LinearScanAdc164).ExecCommand, null, null).Single();
            var time = (System.Collections.Generic.List<double>)adc164.CommandParameters13["CalcTime"].Value;
            var potential = (System.Collections.Generic.List<double>)adc164.CommandParameters13["EI_0.CalcPotential"].Value;
            var current = (System.Collections.Generic.List<double>)adc164.CommandParameters13["EI_0.CalcCurrent"].Value;
            Assert.Equal(2049, potential.Count);
            // Its sampler has WE(1)'s raw potential, so it keeps its scan numbers.
            Assert.True(adc164.CommandParameters13.Contains("ScanNumber"));
            for (int i = 0; i < potential.Count; i += 50)
            {
                Assert.Equal(path(0.1 * time[i]), potential[i], 0.001);
                Assert.Equal(potential[i] / 1000, current[i], 1e-6);
            }

            // ADC750 at 100 V/s, a point each 5.33 us: channel 1 E, channel 2 the current follower's
            // output on 100 uA (1 V a 100 uA, 10 V at 1 V).
            var highSpeed = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.CVLinearScanAdcHs>(Run(DefaultSequences.SupportedSequences.LinearScanHighSpeed).ExecCommand, null, null).Single();
            time = (System.Collections.Generic.List<double>)highSpeed.CommandParameters13["CalcTime"].Value;
            potential = (System.Collections.Generic.List<double>)highSpeed.CommandParameters13["Channel1"].Value;
            current = (System.Collections.Generic.List<double>)highSpeed.CommandParameters13["Channel2"].Value;
            Assert.Equal(9374, potential.Count);
            for (int i = 0; i < potential.Count; i += 50)
            {
                Assert.Equal(path(100 * time[i]), potential[i], 0.01);
                Assert.Equal(potential[i] / 1000 / 1e-4, current[i], 0.05);
            }
        }

        [Fact]
        public void TheCyclicVoltammetryWithTheBipotentiostatMeasuresTheSecondWorkingElectrodeOnItsOwnResistor()
        {
            var cv = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetry2>(Run(DefaultSequences.SupportedSequences.CyclicVoltBA).ExecCommand, null, null).Single();
            var we2 = (System.Collections.Generic.List<double>)cv.CommandParameters13["BipotArray_0.CalcCurrent"].Value;

            // WE(2) in bipotentiostat mode at its setpoint of 1 V while WE(1) scans: 1 mA through 1 kOhm.
            Assert.Equal(1641, we2.Count);
            Assert.All(we2, i => Assert.Equal(1e-3, i, 5));
        }

        [Fact]
        public void TheRrdeLinearSweepHoldsTheRingOnItsOwnResistorAtItsSetpoint()
        {
            var sweeps = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHLinearSweep>(Run(DefaultSequences.SupportedSequences.HydrodynamicLsvRrde, d =>
            {
                foreach (var wait in CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHWait>(d.ExecCommand, null, null))
                    wait.CommandParameters13["Time"].Value = 0.1;
            }).ExecCommand, null, null);

            // The ring (WE(2)) in bipotentiostat mode at its setpoint of 0.6 V while the disk sweeps:
            // 0.6 mA through 1 kOhm at each of the 6 rotation rates.
            Assert.Equal(6, sweeps.Count);
            foreach (var sweep in sweeps)
            {
                var ring = (System.Collections.Generic.List<double>)sweep.CommandParameters13["BipotArray_0.CalcCurrent"].Value;
                Assert.Equal(411, ring.Count);
                Assert.All(ring, i => Assert.Equal(0.6e-3, i, 5));
            }
        }

        [Fact]
        public void TheEcdCyclicVoltammetryMeasuresTheDummyCellsCurrentThroughTheEcd()
        {
            var cv = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHCyclicVoltammetry2>(Run(DefaultSequences.SupportedSequences.CyclicVoltECD).ExecCommand, null, null).Single();
            var raw = (Adc164RawCrSample[])cv.CommandParameters13["EI_0.RawCurrent"].Value;
            var potential = (System.Collections.Generic.List<double>)cv.CommandParameters13["EI_0.CalcPotential"].Value;
            var current = (System.Collections.Generic.List<double>)cv.CommandParameters13["EI_0.CalcCurrent"].Value;

            // In the EI's ECD mode each current is the ECD's, on its 100 uA range, over the scan
            // from 0 V to the 1 V and -1 V vertices: I = E / 1 kOhm.
            Assert.All(raw, r => Assert.True(r.adc164RawSample.EcdOn && r.CurrentRange == LanvaVan.Utils.CurrentRange.CR11_100uA));
            Assert.Equal(1, potential.Max(), 3);
            Assert.Equal(-1, potential.Min(), 3);
            for (int i = 0; i < potential.Count; i++)
                Assert.Equal(potential[i] / 1000, current[i], 1e-7);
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

        [Fact]
        public void TheStandardAcVoltammetryValidatesAndMeasuresTheDummyCellsOneKiloOhmAtPhaseZeroOnItsDcCurrent()
        {
            var description = Run(DefaultSequences.SupportedSequences.ACVoltammetry, d =>
            {
                var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
                instrument.ProcedureDescriptions.Add(d);
                Assert.DoesNotContain(instrument.Validate().ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error);
            }, 0, DropElectrode);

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

        [Fact]
        public void TheEfmOnTheSecondInstrumentsFra32mGivesTheDummyCellsCurrentAtItsTwoFrequenciesAndNoHarmonics()
        {
            // The second instrument has its FRA32M in place of the FRA2 (one module for the role Fra),
            // which the automatic configuration finds on the ATS bus.
            var efm = CommandModel.CollectCommands<EfmMeasurement>(Run(DefaultSequences.SupportedSequences.EfmMeasurement, null, 1).ExecCommand, null, null).Single();

            // 0.1 Hz base, 0.2 and 0.5 Hz applied at 10 mV each on 1 kOhm: 10 uA (1 cm2) there,
            // nothing but the ADC's rounding at the harmonics and intermodulation frequencies.
            var density = efm.RawFrequencies.Zip(efm.CurrentDensity, (f, j) => (f, j)).ToDictionary(p => Math.Round(p.f, 3), p => p.j);
            Assert.Equal(1e-5, density[0.2], 7);
            Assert.Equal(1e-5, density[0.5], 7);
            Assert.All(new[] { 0.3, 0.4, 0.7, 1.0 }, f => Assert.True(density[f] < 1e-8));
            // The program's analysis finds the resistor as the polarization resistance.
            Assert.Equal(1000, efm.PolarizationResistance, 0);
        }

        [Fact]
        public void TheEfmOfAPassiveCorrosionProcessFindsTheDummyCellsResistorAsThePolarizationResistance()
        {
            // A passive process has no anodic Tafel slope (infinite); the polarization resistance
            // follows from the cathodic one alone.
            var efm = CommandModel.CollectCommands<EfmMeasurement>(Run(DefaultSequences.SupportedSequences.EfmMeasurement,
                description => CommandModel.CollectCommands<EfmMeasurement>(description.ExecCommand, null, null).Single().CorrosionProcess = EfmMeasurement.CorrosionProcessType.Passive,
                1).ExecCommand, null, null).Single();

            Assert.Equal(double.PositiveInfinity, efm.SlopeAnodic);
            Assert.Equal(1000, efm.PolarizationResistance, 0);
        }

        [Fact]
        public void TheSpectroelectrochemistryTakesItsDarkSpectrumBehindTheClosedShutterAndSweepsTheDummyCell()
        {
            var description = Run(DefaultSequences.SupportedSequences.SpectroElectrochemistry);

            // The shutter control closes the light source's shutter (DIO P1, port A, bit 1) for the
            // dark spectrum and opens it for the reference: 200 to 800 nm, the spectrometer's dark
            // offset alone, then its lamp.
            var spectra = CommandModel.CollectCommands<LanvaVan.Shared.Commands.ExecCommandSpectroSingleShot>(description.ExecCommand, null, null);
            Assert.Equal(spectra[0].Lambda, spectra[1].Lambda);
            Assert.InRange(spectra[0].Lambda.Min(), 200, 201);
            Assert.InRange(spectra[0].Lambda.Max(), 799, 800);
            Assert.All(spectra[0].Values, v => Assert.Equal(spectra[0].Values[0], v));
            Assert.True(spectra[1].Values.Max() > 10 * spectra[0].Values[0]);
            // The sweep from 0 to 1 V: I = E / 1 kOhm.
            var sweep = CommandModel.CollectCommands<LanvaVan.Renteria.FunctionHandlers.FHLinearSweep>(description.ExecCommand, null, null).Single();
            var potential = (System.Collections.Generic.List<double>)sweep.CommandParameters13["EI_0.CalcPotential"].Value;
            var current = (System.Collections.Generic.List<double>)sweep.CommandParameters13["EI_0.CalcCurrent"].Value;
            Assert.Equal(411, potential.Count);
            Assert.Equal(1, potential.Max(), 2);
            Assert.All(Enumerable.Range(0, potential.Count), k => Assert.Equal(potential[k] / 1000, current[k], 1e-7));
        }
    }
}

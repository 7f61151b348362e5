using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;
using LanvaVan.Shared;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Shared.Analysis.KronigKramersTest;
using LanvaVan.Shared.Analysis.NoiseAnalysis;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Xunit;

namespace Tests.Analysis
{
    /// <summary>
    /// The analyses of part 003 as the data tab runs them: the command as the catalogue builds it
    /// is added under the measurement that holds the data, its inputs are auto-linked to the
    /// measurement's signals, and it runs through CommandModel.ReRun; its editor opens in the data
    /// tab's display when one of its plots is selected.
    /// </summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class AnalysisTests
    {
        static AnalysisTests()
        {
            // The catalogue creates each command from the class its view data names; the view data
            // is the SDK's, which the program loads through ViewDataLoader.
            Assert.NotNull(LanvaVan.Renteria.Sdk.ViewDataLoader.Instance);
        }

        private static T FromCatalogue<T>(string key = null) where T : ICommand
        {
            return (T)DefaultCommandFactory.DefaultFromFactory(key ?? typeof(T).Name);
        }

        /// <summary>The recorded signals of a measurement in a procedure's results.</summary>
        [Serializable]
        private class Measurement : ExecCommandBase
        {
            public Measurement(params string[] signals)
            {
                Name = "Measurement";
                foreach (string signal in signals)
                    CommandParameters13.Add(new CommandParameterDataArray(signal, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Signal));
                CommandParameters13.SetParent(this);
                new ExecCommandSequence("procedure").Commands.Add(this);
            }

            public override EnumCommandType Type => EnumCommandType.Other;

            public List<double> this[string signal]
            {
                get => (List<double>)CommandParameters13[signal].Value;
                set => CommandParameters13[signal].Value = value;
            }

            /// <summary>Adds the analysis under this measurement, auto-links its inputs, reruns it.</summary>
            public List<ResultInfo> Analyse(IExecCommand analysis)
            {
                Commands.Add(analysis);
                CommandHelper.AutoLinkParameters(analysis, this);
                return CommandModel.ReRun(analysis, false);
            }
        }

        // 100 kHz down to 1 Hz, 8 a decade, in the order a frequency scan measures them.
        private static readonly List<double> Frequencies =
            Enumerable.Range(0, 41).Select(i => 1e5 * Math.Pow(10, -i / 8.0)).ToList();

        private static double Omega(double f) => 2 * Math.PI * f;

        // R(RC): Rs in series with Rp parallel to C.
        private static Complex RRC(double f)
        {
            return 100 + 1.0 / new Complex(1.0 / 1000, Omega(f) * 1e-5);
        }

        /// <summary>A measured impedance spectrum; the imaginary part is recorded as -Z''.</summary>
        private static Measurement Impedance(IEnumerable<Complex> z)
        {
            var measurement = new Measurement("Frequency", "H_Real", "H_Imaginary");
            measurement["Frequency"] = Frequencies;
            measurement["H_Real"] = z.Select(v => v.Real).ToList();
            measurement["H_Imaginary"] = z.Select(v => -v.Imaginary).ToList();
            return measurement;
        }

        private static Connection Circuit(string description)
        {
            return CircuitDescription.Create(description).ResolveCircuit()[0];
        }

        private static List<FitParameter> Parameters(Connection circuit)
        {
            return circuit.GetElements().SelectMany(e => e.FitParameters).ToList();
        }

        [Fact]
        public void AFitOfAnRRCCircuitReturnsTheValuesItsDataWereComputedFrom()
        {
            // +-0.1 % scatter as a measurement has it; the fit starts from the elements' defaults.
            var data = Impedance(Frequencies.Select((f, i) => RRC(f) * (i % 2 == 0 ? 1.001 : 0.999)));
            var circuit = Circuit("[R(RC)]");
            var rp = circuit.GetElements()[1];
            rp.Name = "Rp";
            rp.FitParameters[0].UseAsOutputParameter = true;
            var fit = FromCatalogue<FitAndSimulationCommand>();
            fit.InConnection = circuit;

            Assert.Empty(data.Analyse(fit));

            Assert.True(fit.Convergence);
            Assert.InRange(fit.NumberOfIterations, 1, fit.MaxNumberOfIterations - 1);
            var known = new[] { 100, 1000, 1e-5 };
            var fitted = Parameters(fit.InConnection);
            for (int i = 0; i < known.Length; i++)
                Assert.InRange(fitted[i].Value, known[i] * 0.998, known[i] * 1.002);
            // The fitted Rp is an output parameter a later command can link to.
            Assert.Equal(fitted[1].Value, fit.CommandParameters13["Output Rp.R"].ValueAsDouble);
            Assert.Equal(Frequencies, fit.Frequency);
            Assert.All(fit.RealPartResponseError, e => Assert.InRange(e, -0.2, 0.2));
            Assert.InRange(fit.ChiSquare, 0, 1e-4);
        }

        [Fact]
        public void AFitOfTwoTimeConstantsStopsOnceChiSquareNoLongerChanges()
        {
            // R(RC)(RC): Rs, R1 parallel to C1 (time constant 10 ms), R2 parallel to C2 (50 us),
            // with +-0.1 % scatter; the fit starts from the elements' defaults.
            Func<double, Complex> z = f => 100 + 1.0 / new Complex(1.0 / 1000, Omega(f) * 1e-5)
                                              + 1.0 / new Complex(1.0 / 500, Omega(f) * 1e-7);
            var data = Impedance(Frequencies.Select((f, i) => z(f) * (i % 2 == 0 ? 1.001 : 0.999)));
            var fit = FromCatalogue<FitAndSimulationCommand>();
            fit.InConnection = Circuit("[R(RC)(RC)]");
            // As the editor's box of iterations without improvement sets it.
            fit.MaxNumberOfIterationNoImprovement = 5;

            Assert.Empty(data.Analyse(fit));

            // A step that lowers chi-square by less than the set fraction ends the fit.
            Assert.True(fit.Convergence);
            Assert.InRange(fit.NumberOfIterations, 1, fit.MaxNumberOfIterations - 1);
            Assert.All(fit.RealPartResponseError, e => Assert.InRange(e, -0.2, 0.2));
            Assert.All(fit.ImaginaryPartResponseError, e => Assert.InRange(e, -0.5, 0.5));
        }

        [Fact]
        public void ASimulationReturnsTheImpedanceOfItsCircuitAtTheGivenFrequencies()
        {
            // Two time constants: Rs, R1 parallel to a CPE, C parallel to Rct in series with a
            // Warburg element; the first frequency is simulated on the circuit as it was parsed.
            var circuit = Circuit("[R(RQ)(C[RW])]");
            var values = new[] { 20, 100, 2e-5, 0.9, 1e-5, 500, 1e-3 }; // Rs, R1, Q: Y0 N, C, Rct, W: Y0
            var p = Parameters(circuit);
            for (int i = 0; i < values.Length; i++)
                p[i].StartValue = values[i];
            var simulation = FromCatalogue<FitAndSimulationCommand>();
            simulation.InConnection = circuit;
            simulation.FitOrSimulation = FitAndSimulationCommand.EnumFitOrSimulation.Simulation;
            var frequencies = new Measurement("Frequency") { ["Frequency"] = Frequencies };

            Assert.Empty(frequencies.Analyse(simulation));

            Assert.Equal(Frequencies, simulation.Frequency);
            Assert.Equal("[R(RQ)(C[RW])]", simulation.CircuitValues);
            for (int i = 0; i < Frequencies.Count; i++)
            {
                double w = Omega(Frequencies[i]);
                var q = 2e-5 * Math.Pow(w, 0.9) * new Complex(Math.Cos(0.45 * Math.PI), Math.Sin(0.45 * Math.PI));
                var warburg = 1.0 / (1e-3 * Math.Sqrt(w / 2) * new Complex(1, 1));
                var z = 20 + 1.0 / (1.0 / 100 + q) + 1.0 / (new Complex(0, w * 1e-5) + 1.0 / (500 + warburg));
                Assert.Equal(z.Real, simulation.RealPartResponse[i], 1e-9 * z.Modulus);
                Assert.Equal(-z.Imaginary, simulation.NegativeImaginaryPartResponse[i], 1e-9 * z.Modulus);
                Assert.Equal(z.Modulus, simulation.Modulus[i], 1e-9 * z.Modulus);
            }
            Assert.True(double.IsNaN(simulation.ChiSquare));
        }

        [Fact]
        public void AGroupOfOneElementIsSimulatedAsThatElement()
        {
            // "[C]" is a serial group of one capacitor: the circuit is the same as R(RC).
            var grouped = FromCatalogue<FitAndSimulationCommand>();
            grouped.InConnection = Circuit("[R(R[C])]");
            grouped.FitOrSimulation = FitAndSimulationCommand.EnumFitOrSimulation.Simulation;
            var plain = FromCatalogue<FitAndSimulationCommand>();
            plain.InConnection = Circuit("[R(RC)]");
            plain.FitOrSimulation = FitAndSimulationCommand.EnumFitOrSimulation.Simulation;

            Assert.Empty(new Measurement("Frequency") { ["Frequency"] = Frequencies }.Analyse(grouped));
            Assert.Empty(new Measurement("Frequency") { ["Frequency"] = Frequencies }.Analyse(plain));

            Assert.Equal("[R(RC)]", grouped.CircuitValues);
            Assert.Equal(plain.RealPartResponse, grouped.RealPartResponse);
            Assert.Equal(plain.NegativeImaginaryPartResponse, grouped.NegativeImaginaryPartResponse);
            Assert.True(plain.NegativeImaginaryPartResponse.Max() > 1);
        }

        [Fact]
        public void ACircuitDescriptionThatDoesNotParseIsRefused()
        {
            // An unknown element letter: the circuit editor catches this and shows "Invalid CDC.".
            var refused = Assert.Throws<ArgumentException>(() => Circuit("[R(RX)]"));
            Assert.Equal("X", refused.Message);

            // A fit without a circuit is flagged when the procedure is validated and leaves no result.
            var fit = FromCatalogue<FitAndSimulationCommand>();
            var data = new SimulatedData();
            fit.GetSimulator().Validate(data, false);
            Assert.Contains(data.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Warning && r.Message == "The Circuit description has no elements.");
            Assert.Empty(Impedance(Frequencies.Select(RRC)).Analyse(fit));
            Assert.Empty(fit.RealPartResponse);
            Assert.True(double.IsNaN(fit.ChiSquare));
        }

        [Theory]
        [InlineData(KronigKramersCommand.EnumTestType.Complex)]
        [InlineData(KronigKramersCommand.EnumTestType.Real)]
        [InlineData(KronigKramersCommand.EnumTestType.Imaginary)]
        public void KronigKramersPassesAnRRCCircuitAndFlagsADriftingOne(KronigKramersCommand.EnumTestType testType)
        {
            var valid = FromCatalogue<KronigKramersCommand>();
            valid.TestType = testType;
            Assert.Empty(Impedance(Frequencies.Select(RRC)).Analyse(valid));
            // The real part drifts by 2 ohm a point while the scan runs: no causal system does that.
            var drifting = FromCatalogue<KronigKramersCommand>();
            drifting.TestType = testType;
            Assert.Empty(Impedance(Frequencies.Select((f, i) => RRC(f) + 2.0 * i)).Analyse(drifting));

            Assert.Equal(Frequencies.Count, valid.RealPartResponse.Count);
            Assert.InRange(Residual(valid, Frequencies.Select(RRC).ToList()), 0, 1e-3);
            Assert.InRange(valid.ChiSquareComplex, 0, 1e-8);
            Assert.True(Residual(drifting, Frequencies.Select((f, i) => RRC(f) + 2.0 * i).ToList()) > 1e-2);
            Assert.True(drifting.ChiSquareComplex > 1e-4);
        }

        [Fact]
        public void KronigKramersGivesItsComplexResultsInTheOrderOfTheFrequencies()
        {
            var test = FromCatalogue<KronigKramersCommand>();
            var z = Frequencies.Select(RRC).ToList();
            Assert.Empty(Impedance(z).Analyse(test));

            // Point i of the results is the fit at frequency i, as its modulus and -Z'' are.
            Assert.Equal(Frequencies.Count, test.ComplexResults.Count);
            Assert.InRange(z.Select((v, i) => (test.ComplexResults[i] - v).Modulus / v.Modulus).Max(), 0, 1e-3);
            Assert.Equal(test.Modulus, test.ComplexResults.Select(c => c.Modulus));
        }

        /// <summary>The largest difference between the test's fit and the data, relative to |Z|.</summary>
        private static double Residual(KronigKramersCommand test, List<Complex> z)
        {
            return z.Select((v, i) => Math.Max(Math.Abs(test.RealPartResponse[i] - v.Real),
                                               Math.Abs(test.NegativeImaginaryPartResponse[i] + v.Imaginary)) / v.Modulus).Max();
        }

        [Fact]
        public void KronigKramersWithMoreCircuitsThanFrequenciesReportsAnErrorUntilSetRight()
        {
            var test = FromCatalogue<KronigKramersCommand>();
            test.UseDefaultNumberOfCircuits = false;
            test.NumberOfCircuits = Frequencies.Count + 1;

            var results = Impedance(Frequencies.Select(RRC)).Analyse(test);

            Assert.Equal("Number of circuits may not exceed the number of measurements", Assert.Single(results).Message);
            Assert.Empty(test.RealPartResponse);
            // Set right again (as the editor does), the rerun reports nothing.
            test.NumberOfCircuits = Frequencies.Count;
            Assert.Empty(CommandModel.ReRun(test, false));
            Assert.Equal(Frequencies.Count, test.RealPartResponse.Count);
        }

        // 1024 samples at 100 Hz: 1 mV sine at 12.5 Hz (bin 128) plus 0.1 mV white noise on the
        // potential, 1 uA white noise on the current.
        private static Measurement NoiseRecord()
        {
            var random = new Random(1);
            Func<double> gauss = () => Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            var t = Enumerable.Range(0, 1024).Select(i => i * 0.01).ToList();
            var record = new Measurement("CalcTime", "Potential", "Current");
            record["CalcTime"] = t;
            record["Potential"] = t.Select(x => 1e-3 * Math.Sin(2 * Math.PI * 12.5 * x) + 1e-4 * gauss()).ToList();
            record["Current"] = t.Select(x => 1e-6 * gauss()).ToList();
            return record;
        }

        private static NoiseAnalysisCommand Noise(Measurement record, WindowFunction window, NoiseAnalysisMethod method = NoiseAnalysisMethod.FFT)
        {
            var noise = FromCatalogue<NoiseAnalysisCommand>();
            noise.WindowFunction = window;
            noise.NoiseAnalysisMethod = method;
            Assert.Empty(record.Analyse(noise));
            return noise;
        }

        private static int Peak(IList<double> spectrum, int count)
        {
            var part = spectrum.Take(count).ToList();
            return part.IndexOf(part.Max());
        }

        [Fact]
        public void NoiseAnalysisOfASinePlusWhiteNoiseFindsTheSineAndTheNoiseLevel()
        {
            var record = NoiseRecord();
            var fft = Noise(record, WindowFunction.Square);
            var mem = Noise(record, WindowFunction.Square, NoiseAnalysisMethod.MEM);

            // FFT: the sine's power A^2/4 in its bin; the white noise spreads its variance over all bins.
            int peak = Peak(fft.OutputE, fft.OutputE.Count / 2);
            Assert.Equal(12.5, fft.OutputF[peak], 6);
            Assert.InRange(fft.OutputE[peak], 0.95 * 2.5e-7, 1.05 * 2.5e-7);
            Assert.InRange(fft.OutputI.Sum(), 0.9e-12, 1.1e-12);
            Assert.Equal(fft.OutputF.Count, fft.OutputZ.Count);
            // Noise resistance: sd(E) / sd(I), about sqrt(0.5e-6 + 1e-8) / 1e-6.
            Assert.InRange((double)fft.CommandParameters13["NoiseResistance"].Value, 680, 760);

            // MEM: the peak at the same frequency; white noise gives a flat level of its variance.
            Assert.Equal(12.5, mem.OutputF[Peak(mem.OutputE, mem.OutputE.Count)], 6);
            Assert.InRange(mem.OutputI.Average(), 0.9e-12, 1.1e-12);
        }

        [Theory]
        // window, coherent gain^2 (the sine's peak), mean of w^2 (the white noise's power)
        [InlineData(WindowFunction.Square, 1.0, 1.0)]
        [InlineData(WindowFunction.Bartlett, 0.25, 1 / 3.0)]
        [InlineData(WindowFunction.Hamming, 0.2916, 0.3974)]
        [InlineData(WindowFunction.Hanning, 0.25, 0.375)]
        [InlineData(WindowFunction.Blackman, 0.1764, 0.3046)]
        public void EachWindowFunctionScalesTheSineAndTheNoiseByItsGains(WindowFunction window, double peakGain, double noiseGain)
        {
            var record = NoiseRecord();
            var square = Noise(record, WindowFunction.Square);
            var windowed = Noise(record, window);

            int peak = Peak(square.OutputE, square.OutputE.Count / 2);
            Assert.Equal(peak, Peak(windowed.OutputE, windowed.OutputE.Count / 2));
            Assert.InRange(windowed.OutputE[peak] / square.OutputE[peak], 0.98 * peakGain, 1.02 * peakGain);
            Assert.InRange(windowed.OutputI.Sum() / square.OutputI.Sum(), 0.9 * noiseGain, 1.1 * noiseGain);
            // Statistics come from the record itself, not from the windowed copy.
            Assert.Equal(square.CommandParameters13["NoiseResistance"].Value, windowed.CommandParameters13["NoiseResistance"].Value);
        }

        private static T Find<T>(Control editor, string name) where T : Control
        {
            return (T)editor.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// As the data tab opens an editor: the procedure's data tree is built, the analysis's
        /// first plot is selected, and the editor of the analysis shows in the editor panel.
        /// </summary>
        private static Control OpenInDataTab(IExecCommand analysis, DataDisplayControl display)
        {
            var tree = CommandDataController.BuildCommandData(CommandModel.FindRootOfCommandModel(analysis), null);
            var plot = CommandDataController.FindCommandData(analysis, tree).CommandDataCollection[0];
            Assert.IsType<SignalSetCommand>(plot.Command);
            display.SetSelectedCommandData(plot, false);
            return display.Controls.Find("analysisEditorPanel", true).Single().Controls.Cast<Control>().Single();
        }

        /// <summary>
        /// As the data tab's plot menu adds the E vs log i plot of the catalogue under a record
        /// (its axes auto-linked to the record's signals): the current goes on the logarithmic X,
        /// the potential on Y.
        /// </summary>
        [Fact]
        public void TheELogIPlotAddedUnderARecordPlotsThePotentialAgainstTheCurrent()
        {
            var record = NoiseRecord();
            var plot = FromCatalogue<SignalSetCommand>("PlotsEvsLogi");
            Assert.True(CommandHelper.CanAutoLinkParameters(plot, record));
            CommandHelper.AutoLinkParameters(plot, record);
            record.Commands.Add(plot);

            Assert.Same(record.CommandParameters13["Current"].Parameter, plot.CommandParameters13["X"].Parameter);
            Assert.Same(record.CommandParameters13["Potential"].Parameter, plot.CommandParameters13["Y"].Parameter);
        }

        [Fact]
        public void TheDataTabOpensTheEditorsAndAChangeThereRerunsTheAnalysis()
        {
            using (var display = new DataDisplayControl())
            {
                var fit = FromCatalogue<FitAndSimulationCommand>();
                fit.InConnection = Circuit("[R(RC)]");
                Impedance(Frequencies.Select(RRC)).Analyse(fit);
                var fitEditor = OpenInDataTab(fit, display);
                Assert.IsType<FitAndSimulationEditorControl>(fitEditor);
                Assert.Equal("[R(RC)]", Find<TextBox>(fitEditor, "textBoxCircuit").Text);
                Assert.Equal("300", Find<TextBox>(fitEditor, "textBoxMaxNumberOfIterations").Text);

                var kk = FromCatalogue<KronigKramersCommand>();
                Impedance(Frequencies.Select(RRC)).Analyse(kk);
                var kkEditor = OpenInDataTab(kk, display);
                var before = kk.RealPartResponse.ToList();
                var testType = Find<ComboBox>(kkEditor, "comboBoxTestType");
                Assert.Equal(KronigKramersCommand.EnumTestType.Complex, testType.SelectedItem);
                testType.SelectedItem = KronigKramersCommand.EnumTestType.Real;
                Assert.Equal(KronigKramersCommand.EnumTestType.Real, kk.TestType);
                Assert.NotEqual(before, kk.RealPartResponse);

                var noise = Noise(NoiseRecord(), WindowFunction.Square);
                var noiseEditor = OpenInDataTab(noise, display);
                before = noise.OutputE.ToList();
                Find<ComboBox>(noiseEditor, "windowComboBox").SelectedItem = WindowFunction.Hanning;
                Assert.Equal(WindowFunction.Hanning, noise.WindowFunction);
                Assert.NotEqual(before, noise.OutputE);
            }
        }
    }
}

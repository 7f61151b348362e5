/*
 * Computes electrochemical noise spectra and summary statistics from potential, current and time
 * records stored as command parameters. OnStart copies the inputs, optionally removes a
 * straight-line fit against time, and applies a window. It then builds power spectra either from
 * MathFft output or from an autoregressive maximum-entropy model; their per-frequency square-root
 * ratio gives an impedance spectrum. Skewness, kurtosis, noise resistance and localization index
 * come from the unmodified inputs. All values live in CommandParameters13, which the properties
 * and OnStart read and write, and error messages collected during a run are exposed through
 * IResultInfoSupport.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Shared.Analysis;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Shared.Analysis.NoiseAnalysis
{
    /// <summary>
    /// This class calculates the Electrochemical Noise Spectrum Density from time records of potential and current.
    /// It also calculates the noise resistance, skewness, kurtosis and localization index.
    /// </summary>
    [Serializable]
    public class NoiseAnalysisCommand : ExecCommandBase, IRerunableExecCommand, IResultInfoSupport, IEditable
    {
        /// <summary>
        /// Containing all parameter names of the command.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Keys into CommandParameters13; the constructor also uses the input and spectrum key
            /// strings as their display names.
            /// </summary>
            public const string InputE = "InputE";
            public const string InputI = "InputI";
            public const string InputT = "InputT";
            public const string SubtractBaseline = "SubtractBaseline";
            public const string WindowFunction = "WindowFunction";
            public const string NoiseAnalysisMethod = "NoiseAnalysisMethod";
            public const string NrOfMemsCoefficients = "NrOfMemsCoefficients";

            /// <summary>
            /// The first four keys hold spectra as lists, and the remaining six hold scalar results
            /// that OnStart overwrites on every run.
            /// </summary>
            public const string OutputF = "OutputF";
            public const string OutputE = "OutputE";
            public const string OutputI = "OutputI";
            public const string OutputZ = "OutputZ";
            public const string SkewnessE = "SkewnessE";
            public const string KurtosisE = "KurtosisE";
            public const string SkewnessI = "SkewnessI";
            public const string KurtosisI = "KurtosisI";
            public const string NoiseResistance = "NoiseResistance";
            public const string LocalizationIndex = "LocalizationIndex";
        }

        /// <summary>
        /// Not serialized, so after deserialization this is null until OnStart runs again; the
        /// interface getter at the end returns it as it stands.
        /// </summary>
        [NonSerialized]
        List<ResultInfo> _resultInfoList;

        public NoiseAnalysisCommand()
            : base()
        {
            // One string serves as name, localized text and view data id.
            Name = LocalizedText = ViewDataID = "NoiseAnalysisCommand";

            CommandParameters13.Add(new CommandParameter(ParameterNames.InputE, "InputE", new ParameterObject(new List<double>()), IParameterDirection.In, "V", ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(ParameterNames.InputI, "InputI", new ParameterObject(new List<double>()), IParameterDirection.In, "A", ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(ParameterNames.InputT, "InputT", new ParameterObject(new List<double>()), IParameterDirection.In, "s", ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.SubtractBaseline, "SubtractBaseline", new ParameterObject(false), IParameterDirection.In));
            // The defaults are the Square window (no weighting), the FFT method and 20 MEM
            // coefficients.
            CommandParameters13.Add(new CommandParameter(ParameterNames.WindowFunction, "WindowFunction", new ParameterObject(LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Square), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseAnalysisMethod, "NoiseAnalysisMethod", new ParameterObject(LanvaVan.Shared.Analysis.NoiseAnalysis.NoiseAnalysisMethod.FFT), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfMemsCoefficients, "NrOfMemsCoefficients", new ParameterObject(20), IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(ParameterNames.OutputF, "OutputF", new ParameterObject(new List<double>()), IParameterDirection.Out, "Hz", ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(ParameterNames.OutputE, "OutputE", new ParameterObject(new List<double>()), IParameterDirection.Out, String.Format("V{0}/Hz", Symbols.Power2), ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(ParameterNames.OutputI, "OutputI", new ParameterObject(new List<double>()), IParameterDirection.Out, String.Format("A{0}/Hz", Symbols.Power2), ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(ParameterNames.OutputZ, "OutputZ", new ParameterObject(new List<double>()), IParameterDirection.Out, Symbols.Ohm, ParameterType.Signal));
            // Scalar outputs have an empty display name and ParameterType.None, and start at 0.0.
            CommandParameters13.Add(new CommandParameter(ParameterNames.SkewnessE, "", new ParameterObject(0.0), IParameterDirection.Out, ParameterType.None));
            CommandParameters13.Add(new CommandParameter(ParameterNames.KurtosisE, "", new ParameterObject(0.0), IParameterDirection.Out, ParameterType.None));
            CommandParameters13.Add(new CommandParameter(ParameterNames.SkewnessI, "", new ParameterObject(0.0), IParameterDirection.Out, ParameterType.None));
            CommandParameters13.Add(new CommandParameter(ParameterNames.KurtosisI, "", new ParameterObject(0.0), IParameterDirection.Out, ParameterType.None));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseResistance, "", new ParameterObject(0.0), IParameterDirection.Out, Symbols.Ohm, ParameterType.None));
            CommandParameters13.Add(new CommandParameter(ParameterNames.LocalizationIndex, "", new ParameterObject(0.0), IParameterDirection.Out, ParameterType.None));

            CommandParameters13.SetParent(this);
        }


        /// <summary>
        /// Gets/sets the potential time record (in V).
        /// </summary>
        public IList<double> InputE
        {
            // Because of the `as` cast, this returns null if the stored value is not an
            // IList<double>.
            get { return CommandParameters13[ParameterNames.InputE].Value as IList<double>; }
            set { CommandParameters13[ParameterNames.InputE].Value = value; }
        }

        /// <summary>
        /// Gets/sets the current time record (in A).
        /// </summary>
        public IList<double> InputI
        {
            get { return CommandParameters13[ParameterNames.InputI].Value as IList<double>; }
            set { CommandParameters13[ParameterNames.InputI].Value = value; }
        }

        /// <summary>
        /// Gets/sets the time coordinates (in s).
        /// </summary>
        public IList<double> InputT
        {
            get { return CommandParameters13[ParameterNames.InputT].Value as IList<double>; }
            set { CommandParameters13[ParameterNames.InputT].Value = value; }
        }

        /// <summary>
        /// Gets/sets whether a linear regression through the data points is subtracted before analysis.
        /// </summary>
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool SubtractBaseline
        {
            get { return CommandParameters13[ParameterNames.SubtractBaseline].ValueAsBoolean; }
            set { CommandParameters13[ParameterNames.SubtractBaseline].Value = value; }
        }

        /// <summary>
        /// Gets/sets the window function that is applied before analysis.
        /// </summary>
        public WindowFunction WindowFunction
        {
            // This is an unboxing cast, so it throws InvalidCastException if the stored value is
            // not a WindowFunction.
            get { return (WindowFunction)CommandParameters13[ParameterNames.WindowFunction].Value; }
            set { CommandParameters13[ParameterNames.WindowFunction].Value = value; }
        }

        /// <summary>
        /// Gets/sets the analysis method.
        /// </summary>
        public NoiseAnalysisMethod NoiseAnalysisMethod
        {
            get { return (NoiseAnalysisMethod)CommandParameters13[ParameterNames.NoiseAnalysisMethod].Value; }
            set { CommandParameters13[ParameterNames.NoiseAnalysisMethod].Value = value; }
        }

        /// <summary>
        /// Gets/sets the number of MEMS coefficients.
        /// </summary>
        public int NrOfMemsCoefficients
        {
            get { return CommandParameters13[ParameterNames.NrOfMemsCoefficients].ValueAsInt; }
            set { CommandParameters13[ParameterNames.NrOfMemsCoefficients].Value = value; }
        }

        /// <summary>
        /// Gets the frequency coordinates (in Hz).
        /// </summary>
        public IList<double> OutputF
        {
            get { return CommandParameters13[ParameterNames.OutputF].Value as IList<double>; }
            // The output setters are private, so only OnStart writes the spectra.
            private set { CommandParameters13[ParameterNames.OutputF].Value = value; }
        }

        /// <summary>
        /// Gets the potential noise spectrum density (in V²/Hz).
        /// </summary>
        public IList<double> OutputE
        {
            get { return CommandParameters13[ParameterNames.OutputE].Value as IList<double>; }
            private set { CommandParameters13[ParameterNames.OutputE].Value = value; }
        }

        /// <summary>
        /// Gets the current noise spectrum density (in A²/Hz).
        /// </summary>
        public IList<double> OutputI
        {
            get { return CommandParameters13[ParameterNames.OutputI].Value as IList<double>; }
            private set { CommandParameters13[ParameterNames.OutputI].Value = value; }
        }

        /// <summary>
        /// Gets the impedance (in Ω).
        /// </summary>
        public IList<double> OutputZ
        {
            get { return CommandParameters13[ParameterNames.OutputZ].Value as IList<double>; }
            private set { CommandParameters13[ParameterNames.OutputZ].Value = value; }
        }

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);

            // A fresh list on each run keeps errors from an earlier run from being reported again.
            _resultInfoList = new List<ResultInfo>();

            // The inputs are copied so that detrending and windowing never modify the caller's
            // lists. The statistics further down read InputE and InputI directly and therefore see
            // raw, unwindowed data.
            List<double> inputE = new List<double>(InputE);
            List<double> inputI = new List<double>(InputI);
            List<double> inputT = new List<double>(InputT);

            if(SubtractBaseline)
            {
                // The line is fitted to E against T and its value at each time is subtracted. For
                // example, E = 0.1 + 0.01·t leaves all-zero residuals.
                Polynomial<double> linearRegressionE = Regression.LinearRegression(inputT, inputE);
                for (int sample = 0; sample < inputT.Count; sample++)
                {
                    inputE[sample] = inputE[sample] - linearRegressionE.Value(inputT[sample]);
                }
                Polynomial<double> linearRegressionI = Regression.LinearRegression(inputT, inputI);
                for (int sample = 0; sample < inputT.Count; sample++)
                {
                    inputI[sample] = inputI[sample] - linearRegressionI.Value(inputT[sample]);
                }
            }

            // Windowing runs after detrending, so the window tapers the residuals rather than the
            // raw signal.
            inputE = ApplyWindow(inputE, WindowFunction);
            inputI = ApplyWindow(inputI, WindowFunction);

            List<double> f = new List<double>();
            List<double> noiseE = new List<double>();
            List<double> noiseI = new List<double>();
            List<double> z = new List<double>();

            // Any method value other than FFT or MEM leaves f and both spectra empty, so every
            // spectrum output ends up as an empty list.
            if (NoiseAnalysisMethod == LanvaVan.Shared.Analysis.NoiseAnalysis.NoiseAnalysisMethod.FFT)
            {
                // ShowDC is false, so the zero-frequency bin is left out. The frequency axis is
                // taken only from the E transform and reused for I, since both use the same
                // inputT.
                MathFft mathFftE = new MathFft { InputX = inputT, InputY = inputE, ShowDC = false };
                mathFftE.Start();
                f = mathFftE.FftResultX.ToList();
                for (int sample = 0; sample < mathFftE.FftResultYReal.Count; sample++)
                {
                    // Each bin's value is the squared magnitude Re² + Im² of the FFT result; no
                    // scaling by sample count or spacing is applied here.
                    noiseE.Add(Math.Pow(mathFftE.FftResultYReal[sample], 2) + Math.Pow(mathFftE.FftResultYImaginary[sample], 2));
                }

                MathFft mathFftI = new MathFft { InputX = inputT, InputY = inputI, ShowDC = false };
                mathFftI.Start();
                for (int sample = 0; sample < mathFftI.FftResultYReal.Count; sample++)
                {
                    noiseI.Add(Math.Pow(mathFftI.FftResultYReal[sample], 2) + Math.Pow(mathFftI.FftResultYImaginary[sample], 2));
                }
            }
            else if (NoiseAnalysisMethod == LanvaVan.Shared.Analysis.NoiseAnalysis.NoiseAnalysisMethod.MEM)
            {
                // dt is the mean sample spacing taken from the span of the time record. For
                // example, T running from 0 to 9 s over 10 samples gives dt = 9/9 = 1 s.
                double dt = (InputT.Max() - InputT.Min()) / (InputT.Count - 1);
                // The frequencies are k/(N·dt) for k from 1 to N/2 − 1 (integer division), so DC
                // is skipped. For example, N = 10 and dt = 1 give 0.1, 0.2, 0.3 and 0.4 Hz.
                for (int sample = 1; sample < InputT.Count / 2; sample++)
                {
                    f.Add(sample / (InputT.Count * dt));
                }

                // Each channel has its own try block, so a singular matrix for one channel still
                // lets the other be computed. The failed channel's spectrum stays empty, which in
                // turn leaves z empty.
                try
                {
                    List<double> coefficients = DetermineMemsCoefficients(inputE, NrOfMemsCoefficients);
                    foreach(double freq in f)
                    {
                        noiseE.Add(DetermineMemsValue(coefficients, freq, dt));
                    }
                }
                catch(SingularMatrixException)
                {
                    _resultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Unable to determine MEM coefficients for potential.", this));
                }

                try
                {
                    List<double> coefficients = DetermineMemsCoefficients(inputI, NrOfMemsCoefficients);
                    foreach(double freq in f)
                    {
                        noiseI.Add(DetermineMemsValue(coefficients, freq, dt));
                    }
                }
                catch(SingularMatrixException)
                {
                    _resultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Unable to determine MEM coefficients for current.", this));
                }
            }

            // z stops at the shorter spectrum. Abs keeps Sqrt away from negative values. For
            // example, noiseE = 4e-6 and noiseI = 1e-12 give z = 2e-3 / 1e-6 = 2000 Ω.
            for (int sample = 0; sample < noiseE.Count && sample < noiseI.Count; sample++)
            {
                z.Add(Math.Sqrt(Math.Abs(noiseE[sample])) / Math.Sqrt(Math.Abs(noiseI[sample])));
            }

            OutputF = f;
            OutputE = noiseE;
            OutputI = noiseI;
            OutputZ = z;

            #region Skewness and kurtosis

            // Skewness is the mean of cubed standardized deviations and kurtosis the mean of their
            // fourth powers, taken over the raw InputE. An empty list makes Average throw
            // InvalidOperationException.
            double sdE = Statistics.StdDev(InputE);
            double meanE = InputE.Average();
            var skewE = InputE.Select(e => Math.Pow((e - meanE) / sdE, 3));
            CommandParameters13[ParameterNames.SkewnessE].Value = skewE.Sum() / skewE.Count();
            var kurtosisE = InputE.Select(e => Math.Pow((e - meanE) / sdE, 4));
            CommandParameters13[ParameterNames.KurtosisE].Value = kurtosisE.Sum() / kurtosisE.Count();

            double sdI = Statistics.StdDev(InputI);
            double meanI = InputI.Average();
            var skewI = InputI.Select(i => Math.Pow((i - meanI) / sdI, 3));
            CommandParameters13[ParameterNames.SkewnessI].Value = skewI.Sum() / skewI.Count();
            var kurtosisI = InputI.Select(i => Math.Pow((i - meanI) / sdI, 4));
            CommandParameters13[ParameterNames.KurtosisI].Value = kurtosisI.Sum() / kurtosisI.Count();

            #endregion

            // The noise resistance is the ratio of standard deviations. For example, σE = 1e-3 V
            // and σI = 1e-6 A give 1000 Ω.
            CommandParameters13[ParameterNames.NoiseResistance].Value = sdE / sdI;

            #region Localization index

            // The localization index is σI divided by the root mean square of the raw current. A
            // current whose mean is large compared with its spread has a large RMS, which pushes
            // the index toward 0.
            var localizationIndexPart2 = InputI.Select(i => Math.Pow(i, 2));
            double localizationIndexPart2s = Math.Sqrt(localizationIndexPart2.Sum() / localizationIndexPart2.Count());
            CommandParameters13[ParameterNames.LocalizationIndex].Value = sdI / localizationIndexPart2s;

            #endregion
        }

        /// <summary>
        /// Reports this command as a Math command.
        /// </summary>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        /// <summary>
        /// Apply user-defined window function.
        /// </summary>
        /// <param name="input">The time record.</param>
        /// <param name="windowFunction">The window function.</param>
        /// <returns>List of doubles containing the time record after applying the window function.</returns>
        private List<double> ApplyWindow(List<double> input, WindowFunction windowFunction)
        {
            // ApplyWindow returns a new list and every branch divides by N − 1. For example,
            // Bartlett with N = 5 centres at 2 and gives the weights 0, 0.5, 1, 0.5, 0.
            int N = input.Count;
            List<double> result = new List<double>();
            double w = 0.0;

            switch (windowFunction)
            {
                case LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Bartlett:
                    for (int sample = 0; sample < N; sample++)
                    {
                        w = 1 - Math.Abs((sample - (N - 1) / 2.0) / ((N - 1) / 2.0));
                        result.Add(input[sample] * w);
                    }
                    break;
                case LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Hamming:
                    for (int sample = 0; sample < N; sample++)
                    {
                        // Hamming weights run from 0.54 − 0.46 = 0.08 at both ends to 1 at the
                        // centre.
                        w = 0.54 - 0.46 * Math.Cos((2 * Math.PI * sample) / (N - 1));
                        result.Add(input[sample] * w);
                    }
                    break;
                case LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Hanning:
                    for (int sample = 0; sample < N; sample++)
                    {
                        // Hanning weights run from 0 at both ends to 1 at the centre.
                        w = 0.5 - 0.5 * Math.Cos((2 * Math.PI * sample) / (N - 1));
                        result.Add(input[sample] * w);
                    }
                    break;
                case LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Blackman:
                    for (int sample = 0; sample < N; sample++)
                    {
                        // Blackman uses three cosine terms; at sample 0 the weight is 0.42 − 0.5 +
                        // 0.082.
                        w = 0.42 - 0.5 * Math.Cos((2 * Math.PI * sample) / (N - 1)) + 0.082 * Math.Cos((4 * Math.PI * sample) / (N - 1));
                        result.Add(input[sample] * w);
                    }
                    break;
                // Any unrecognised window value falls through to Square and returns an unweighted
                // copy of the input.
                default:
                case LanvaVan.Shared.Analysis.NoiseAnalysis.WindowFunction.Square:
                    result = new List<double>(input);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds autocorrelations for lags 0 to M and solves the M×M system R·a = −r[1..M] for M
        /// autoregressive coefficients. It then returns [P, a1..aM], where P = r0 + Σ a_m·r_m. M
        /// must be below N, or the lag-N average divides by zero; a singular R surfaces as the
        /// SingularMatrixException that OnStart catches.
        /// </summary>
        private List<double> DetermineMemsCoefficients(List<double> input, int M)
        {
            int N = input.Count;
            List<double> r = new List<double>();

            // Each lag is averaged over its N − m overlapping products, without removing the mean.
            // For example, input [1, 2, 3] gives r0 = 14/3 and r1 = (2 + 6)/2 = 4.
            for (int m = 0; m <= M; m++)
            {
                double sum = 0.0;
                for (int n = 0; n < N - m; n++)
                {
                    sum += input[n] * input[n + m];
                }
                r.Add(sum / (N - m));
            }

            // Each element is r at lag |column − row|, which makes the matrix symmetric and
            // constant along its diagonals.
            Matrix sMat = new Matrix(M, M);
            for (int row = 0; row < M; row++)
            {
                for (int column = 0; column < M; column++)
                {
                    sMat[row, column] = r[Math.Abs(column - row)];
                }
            }

            Vector rVec = new Vector(M);
            for (int m = 0; m < M; m++)
            {
                // The right-hand side is the negated lags 1 to M, so the solution gives the
                // coefficients that follow the implicit leading 1.
                rVec[m] = -r[m + 1];
            }

            List<double> A = new List<double>(sMat.Solve(rVec).ToArray());

            Matrix tMat = new Matrix(1, M + 1);
            for (int m = 0; m <= M; m++)
            {
                tMat[0, m] = r[m];
            }

            Vector aVec = new Vector(M + 1);
            aVec[0] = 1;
            for (int m = 1; m <= M; m++)
            {
                aVec[m] = A[m - 1];
            }

            // A 1×(M+1) row times the vector [1, a1..aM] yields a 1×1 matrix holding P = r0 + Σ
            // a_m·r_m.
            Matrix result = tMat * aVec;

            // P is placed at index 0 because DetermineMemsValue reads index 0 as the numerator and
            // indices 1..M as the autoregressive terms.
            A.Insert(0, result[0, 0]);

            return A;
        }

        /// <summary>
        /// Evaluates the maximum-entropy spectrum at frequency f. It starts sigma at 1 for the
        /// implicit leading term, adds each coefficient k combined with w through the Complex ^
        /// operator, and divides coefficients[0] by |sigma|². With all autoregressive coefficients
        /// zero, sigma stays 1 and the result equals coefficients[0] at every frequency.
        /// </summary>
        private double DetermineMemsValue(List<double> coefficients, double f, double dt)
        {
            // w is the complex exponential for the phase step of one sample interval at frequency
            // f.
            Complex w = Complex.Exp(2 * Math.PI * Complex.I * f * dt);

            Complex sigma = new Complex(1);

            for (int coefficient = 1; coefficient < coefficients.Count; coefficient++)
            {
                sigma += coefficients[coefficient] * (w ^ coefficient);
            }

            return coefficients[0] / (sigma.Modulus * sigma.Modulus);
        }

        /// <summary>
        /// Each call returns a new editor bound to this command.
        /// </summary>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new NoiseAnalysisEditor(this);
        }


        /// <summary>
        /// Returns null before the first run or after deserialization, and otherwise the messages
        /// from the latest OnStart.
        /// </summary>
        List<ResultInfo> IResultInfoSupport.ResultInfo
        {
            get { return _resultInfoList; }
        }
    }
}

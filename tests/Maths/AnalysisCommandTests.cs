/*
 * Runs the maths commands as a procedure does: inputs go in through properties or
 * CommandParameters13, Start runs the command, and results come back from properties, named
 * parameters and ResultInfo. Synthetic signals with known answers give closed forms to check
 * against: parabolas, lines with alternating ±0.1 noise, two Gaussians, a sine and a Butler-Volmer
 * polarisation curve. Bad input is expected to show up as a single Error entry in ResultInfo, not
 * as an exception. Range, ButlerVolmer and SelectTafelPoints build the inputs, and file tests use
 * GUID-named temp files deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands.CorrosionRate;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Maths.Commands.Functions;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Commands.PeakSearch;
using LanvaVan.Maths.CurveFitting;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Maths
{
    /// <summary>
    /// The analysis commands run as a procedure runs them: inputs set on the command, then Start()
    /// (Prepare, Start, Complete), results read from its parameters.
    /// </summary>
    public class AnalysisCommandTests
    {
        private static List<double> Range(double start, double step, int count)
        {
            // Each value is start + i·step rather than a running sum, so rounding does not build
            // up. For example, Range(−1.0, 0.05, 41) runs from −1 to 1.
            return Enumerable.Range(0, count).Select(i => start + i * step).ToList();
        }

        // Butler-Volmer curve: i0 = 1e-6 A, Ecorr = -0.3 V, anodic 0.06 V/dec, cathodic 0.12 V/dec.
        private static List<double> ButlerVolmer(List<double> e)
        {
            // At v = −0.3 both terms are 1, so the current is zero at Ecorr. At v = −0.24 it is
            // 1e-6 × (10 − 10^−0.5) ≈ 9.68e-6.
            return e.Select(v => 1e-6 * (Math.Pow(10, (v + 0.3) / 0.06) - Math.Pow(10, -(v + 0.3) / 0.12))).ToList();
        }

        private static void SelectTafelPoints(CorrosionRateBaseCommand command, params double[] potentials)
        {
            // Each pick is a potential with index −1 and y 0. AddXandYParameters runs only after
            // the whole list is filled.
            foreach (double e in potentials)
                command.SelectedPoints.Add(new XYPosition(-1, e, 0.0));
            command.AddXandYParameters();
        }

        [Fact]
        public void SavitzkyGolaySmoothingBringsANoisyParabolaCloserToTheParabola()
        {
            var x = Range(-1.0, 0.05, 41);
            var clean = x.Select(v => 3 * v * v + 1).ToList();
            // Alternating +0.1 and −0.1 gives noise with zero mean over any even stretch.
            var noisy = clean.Select((v, i) => v + (i % 2 == 0 ? 0.1 : -0.1)).ToList();
            // Spike rejection is off, so only the polynomial smoothing changes the values.
            var smooth = new MathSmoothSavitzkyGolay { InputX = x, InputY = noisy, SpikeRejection = false };

            smooth.Start();

            Assert.Empty(smooth.ResultInfo);
            Assert.Equal(x, smooth.SmoothResultX);
            Assert.Equal(41, smooth.SmoothResultY.Count);
            // A quadratic over the 9-point window keeps the parabola and averages the +-0.1 noise.
            for (int i = 4; i < 37; i++)
                Assert.InRange(smooth.SmoothResultY[i] - clean[i], -0.02, 0.02);
        }

        [Fact]
        public void SavitzkyGolayFirstDerivativeOfAParabolaIsItsSlope()
        {
            var x = Range(-1.0, 0.05, 41);
            var y = x.Select(v => 3 * v * v + 1).ToList();
            var derivative = new MathSmoothSavitzkyGolay { InputX = x, InputY = y, SpikeRejection = false, DerivativeOrder = 1 };

            derivative.Start();

            Assert.Empty(derivative.ResultInfo);
            // dy/dx = 6x, the per-sample slope divided by the 0.05 spacing.
            for (int i = 4; i < 37; i++)
                Assert.Equal(6 * x[i], derivative.SmoothResultY[i], 6);
        }

        [Fact]
        public void ALinearRegressionReportsTheSlopeAndInterceptDeviations()
        {
            var x = Range(0.0, 1.0, 11);
            var y = x.Select((v, i) => 2 * v + 1 + (i % 2 == 0 ? 0.1 : -0.1)).ToList();
            var regression = new MathRegression { InputX = x, InputY = y };

            regression.Start();

            // Numerical Recipes: sigma_b = sigma / sqrt(Sxx), sigma_a = sigma * sqrt(1/n + mean^2/Sxx),
            // here with n = 11, mean 5 and Sxx = 110.
            var line = regression.Result;
            // σ is the residual standard deviation with n − 2 = 9 degrees of freedom. It must be
            // positive, because the noise keeps the points off the line.
            double sigma = Math.Sqrt(line.ChiSquare / (11 - 2));
            Assert.True(sigma > 0);
            Assert.Equal(sigma / Math.Sqrt(110), line.SigmaSlope, 12);
            Assert.Equal(sigma * Math.Sqrt(1.0 / 11 + 25.0 / 110), line.SigmaIntercept, 12);
        }

        [Fact]
        public void APolynomialRegressionOverARangeWithTooFewPointsGivesNoFunction()
        {
            // Up to the given order with one point in the range, and of fixed order with none.
            var x = Range(0.0, 1.0, 11);
            // The range 4.5 to 5.5 holds only x = 5, and 4.2 to 4.8 holds no sample at all. Both
            // commands must then leave Result null.
            var upTo = new MathRegression { InputX = x, InputY = x.Select(v => v * v).ToList(), RegressionMethod = MathRegression.RegressionType.PolynomialMaximumOrder, PolynomialOrder = 2, StartX = 4.5, EndX = 5.5 };
            var fixedOrder = new MathRegression { InputX = x, InputY = x.Select(v => v * v).ToList(), RegressionMethod = MathRegression.RegressionType.PolynomialFixedOrder, PolynomialOrder = 2, StartX = 4.2, EndX = 4.8 };

            upTo.Start();
            fixedOrder.Start();

            Assert.Null(upTo.Result);
            Assert.Null(fixedOrder.Result);
        }

        [Fact]
        public void ShrinkDifferentialOfACurveBendingOneWayKeepsToTheNewSize()
        {
            // The curvature of -x^2 is negative everywhere; the selection compares its magnitude.
            var x = Range(0.0, 0.01, 1000).ToArray();
            var y = x.Select(v => -v * v).ToArray();
            var values = new Dictionary<string, object> { { "x", x }, { "y", y } };

            var shrunkX = new ExpressionParserArray().Parse("shrinkdifferential(x;y;100)", values);
            var shrunkY = new ExpressionParserArray().Parse("shrinkdifferential_ordinate(x;y;100)", values);

            Assert.InRange(shrunkX.Length, 2, 100);
            Assert.Equal(shrunkX.Length, shrunkY.Length);
            // The first and last abscissa must survive the reduction, and both outputs must have
            // the same length.
            Assert.Equal(0.0, shrunkX[0]);
            Assert.Equal(x[999], shrunkX[shrunkX.Length - 1]);
        }

        [Fact]
        public void PeakSearchFindsTwoGaussianPeaksWithTheirHeights()
        {
            var x = Range(0.0, 0.01, 201);
            // Peaks at 0.6 (height 2) and 1.4 (height 1) with width 0.08. At either peak the other
            // term is exp(−100), so the heights read off directly.
            var y = x.Select(v => 2.0 * Math.Exp(-Math.Pow((v - 0.6) / 0.08, 2)) + 1.0 * Math.Exp(-Math.Pow((v - 1.4) / 0.08, 2))).ToList();
            var search = new PeakSearchCommand { DataAbscissa = x, DataOrdinate = y };

            search.Start();

            // Peaks are numbered from 1, in order along x.
            Assert.Equal(new[] { 1, 2 }, search.Index);
            Assert.Equal(0.6, search.Position[0], 2);
            Assert.Equal(1.4, search.Position[1], 2);
            Assert.Equal(2.0, search.Height[0], 1);
            Assert.Equal(1.0, search.Height[1], 1);
        }

        [Fact]
        public void APolynomialFitOfFixedOrderReturnsTheCoefficients()
        {
            // 17 points from −2 to 2. The picks below sit at indices 0, 4, 8, 12 and 16, which are
            // x = −2, −1, 0, 1 and 2.
            var x = Range(-2.0, 0.25, 17);
            var y = x.Select(v => 1 + 2 * v + 3 * v * v).ToList();
            var fit = new PolynomialFixedOrderFitCommand { InputX = x, InputY = y, PolynomialFixedOrder = 2 };
            // Picks as a loaded procedure holds them: point selections plus their "X n"/"Y n" inputs.
            // The coefficients come out as the parameters a, b, c of y = a + bx + cx^2.
            var picks = new[] { 0, 4, 8, 12, 16 }.Select(i => new XYPosition(i, x[i], y[i])).ToList();
            foreach (var p in picks)
                fit.PointSelections.Add(p, PointSelection.SnapToDataset);
            fit.AddXandYParameters(picks);

            fit.Start();

            Assert.Equal(1.0, fit.CommandParameters13["a"].ValueAsDouble, 6);
            Assert.Equal(2.0, fit.CommandParameters13["b"].ValueAsDouble, 6);
            Assert.Equal(3.0, fit.CommandParameters13["c"].ValueAsDouble, 6);
            Assert.Equal(y.Count, fit.FittedY.Count);
            // The data are an exact quadratic, so every corrected value (data minus fit) is zero.
            Assert.All(fit.CorrectedY, r => Assert.Equal(0.0, r, 6));
        }

        [Fact]
        public void TafelSlopesOfAButlerVolmerCurveGiveItsSlopesAndCorrosionCurrent()
        {
            // 121 potentials from −0.6 to 0. The picks −0.55 and −0.45 lie on the cathodic branch,
            // and −0.2 and −0.1 on the anodic branch, at least 0.1 V from Ecorr.
            var e = Range(-0.6, 0.005, 121);
            var tafel = new CorrosionRateTafelSlopeCommand { InputX = e, InputY = ButlerVolmer(e) };
            SelectTafelPoints(tafel, -0.55, -0.45, -0.2, -0.1);

            tafel.Start();

            Assert.Equal(-0.3, tafel.ECorrosionObserved, 3);
            Assert.Equal(0.06, tafel.SlopeAnodic, 3);
            Assert.Equal(0.12, tafel.SlopeCathodic, 3);
            Assert.Equal(-0.3, tafel.ECorrosionCalc, 2);
            Assert.InRange(tafel.iCorrosion, 0.95e-6, 1.05e-6);
            // Stern-Geary: Rp = ba*bc / (2.303 * icorr * (ba + bc)).
            Assert.InRange(tafel.PolarizationResistance, 0.95 * 17372, 1.05 * 17372);
            // The rate must be exactly iCorrosion scaled by this fixed factor, to 3 decimals.
            Assert.Equal(tafel.iCorrosion * 3270.6446388643085 * 27.925 / 7.86, tafel.CorrosionRate, 3);
        }

        [Fact]
        public void TheCorrosionRateFitRefinesTheTafelSeedsOnAButlerVolmerCurve()
        {
            var e = Range(-0.6, 0.005, 121);
            var fit = new CorrosionRateFitCommand { InputX = e, InputY = ButlerVolmer(e) };
            // Points close to Ecorr bend the straight lines; the fit over the whole range takes that out.
            SelectTafelPoints(fit, -0.45, -0.38, -0.24, -0.18);

            fit.Start();

            // At least one iteration shows that the seeds were refined, not just passed through.
            Assert.True(fit.NumberOfIterations > 0);
            Assert.InRange(fit.iCorrosion, 0.99e-6, 1.01e-6);
            Assert.Equal(0.06, fit.SlopeAnodic, 3);
            Assert.Equal(0.12, fit.SlopeCathodic, 3);
            Assert.NotNull(fit.PlotFunctionFit);
        }

        [Fact]
        public void IntegratingAndDifferentiatingASineGiveOneMinusCosineAndCosine()
        {
            // 101 samples over 0 to π. The area of sin there is 2, and its running integral is 1 −
            // cos x.
            var x = Range(0.0, Math.PI / 100, 101);
            var sine = x.Select(Math.Sin).ToList();
            var integrate = new MathIntegration { InputX = x, InputY = sine };
            var differentiate = new MathDifferentiation { InputX = x, InputY = sine };

            integrate.Start();
            differentiate.Start();

            Assert.Empty(integrate.ResultInfo);
            Assert.Equal(2.0, integrate.Area, 0.001);
            for (int i = 0; i < x.Count; i++)
                Assert.Equal(1 - Math.Cos(x[i]), integrate.ResultY[i], 0.001);
            Assert.Empty(differentiate.ResultInfo);
            Assert.Equal(x, differentiate.DerivativeResultX);
            // The two samples at each end are left out of the tight 0.0001 comparison.
            for (int i = 2; i < x.Count - 2; i++)
                Assert.Equal(Math.Cos(x[i]), differentiate.DerivativeResultY[i], 0.0001);
        }

        [Fact]
        public void AShortLineDifferentiatesToItsSlopeAndAWideMovingAverageToItsMean()
        {
            // Fewer than 9 samples take the 3-point stencils; a line's derivative is its slope
            // everywhere, at the edges as well as inside.
            var x = Range(0.0, 0.5, 7);
            var differentiate = new MathDifferentiation { InputX = x, InputY = x.Select(v => 1 + 2 * v).ToList() };
            differentiate.Start();
            Assert.Empty(differentiate.ResultInfo);
            Assert.All(differentiate.DerivativeResultY, d => Assert.Equal(2.0, d, 9));

            // A window wider than the signal gives one average: the fit is that mean, flat.
            var average = new MovingAverageFitCommand { InputX = Range(0, 1, 5), InputY = new List<double> { 1, 2, 3, 4, 5 }, WindowSize = 10 };
            average.Start();
            Assert.Equal(new[] { 3.0, 3.0, 3.0, 3.0, 3.0 }, average.FittedY);
            // CorrectedY is the input minus the fit: 1 − 3 = −2 up to 5 − 3 = 2.
            Assert.Equal(new[] { -2.0, -1.0, 0.0, 1.0, 2.0 }, average.CorrectedY);
        }

        [Fact]
        public void ALinearRegressionTableShowsEachSigmaUnderItsOwnCoefficient()
        {
            // y = 1 + 2x with +-0.1 noise on x = 0..9: the intercept is less certain than the slope.
            var x = Range(0, 1, 10);
            // x runs from 0 to 9, so n = 10, the mean is 4.5 and Sxx = 82.5. Below, 0.1 is 1/n and
            // 4.5²/82.5 is mean²/Sxx.
            var regression = new MathRegression { InputX = x, InputY = x.Select((v, i) => 1 + 2 * v + (i % 2 == 0 ? 0.1 : -0.1)).ToList(), RegressionMethod = MathRegression.RegressionType.Linear };
            regression.Start();

            var lines = new RegressionLineCollection();
            lines.Add(regression.Result);
            // The table holds strings formatted to NrOfSignificants, so the values are parsed back
            // and compared to 3 decimals only.
            var row = RegressionLineCollection.GetResultDataTable(lines, regression.NrOfSignificants).Rows[0];
            // Sum of squared residuals over n - 2, and Sxx = 82.5 for x = 0..9 with mean 4.5.
            double chiSquare = regression.Result.ChiSquare;
            double sigma = Math.Sqrt(chiSquare / 8);
            // Each σ is read from the column named for its own coefficient, so swapped columns
            // would fail, because the intercept's σ is the larger one.
            Assert.Equal(sigma * Math.Sqrt(0.1 + 4.5 * 4.5 / 82.5), double.Parse((string)row[LanvaVan.Utils.Symbols.Sigma + " of Intercept"]), 3);
            Assert.Equal(sigma / Math.Sqrt(82.5), double.Parse((string)row[LanvaVan.Utils.Symbols.Sigma + " of Slope"]), 3);
        }

        [Fact]
        public void TheParserKeepsTheTermsAfterASignInParentheses()
        {
            // As the MathParser command evaluates its function: a group that starts with a sign
            // and has more terms after it.
            var parser = new ExpressionParserArray();
            // (−2 + 5) × 2 = 6. With x = [1, 2], 2 × (−x + 3) works element-wise and gives [4, 2].
            Assert.Equal(new[] { 6.0 }, parser.Parse("(-2+5)*2", new Dictionary<string, object>()));
            Assert.Equal(new[] { 4.0, 2.0 }, parser.Parse("2*(-x+3)", new Dictionary<string, object> { { "x", new List<double> { 1, 2 } } }));
        }

        [Fact]
        public void OnlyCommasBetweenFunctionArgumentsBecomeSemicolons()
        {
            // As an older stored MathParser function is read back.
            Assert.Equal("2,5*x", LanvaVan.Maths.Parser.ExpressionParser.ConvertFunctionArgumentSeparators("2,5*x"));
            // Commas that separate the arguments of a call become semicolons, even when calls are
            // nested. Decimal commas outside calls, such as 2,5 and 1,5, stay as they are.
            Assert.Equal("nlog(x;2)+1,5", LanvaVan.Maths.Parser.ExpressionParser.ConvertFunctionArgumentSeparators("nlog(x,2)+1,5"));
            Assert.Equal("nlog(nlog(x;2);3)", LanvaVan.Maths.Parser.ExpressionParser.ConvertFunctionArgumentSeparators("nlog(nlog(x,2),3)"));
        }

        [Fact]
        public void AnAsciiSignalWrittenIsReadBackAsTheSameColumns()
        {
            var file = Path.Combine(Path.GetTempPath(), "AnalysisCommandTests_" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                var x = new List<double> { 0.0, 0.5, 1.0, 1.5 };
                var y = new List<double> { -1.25, 2.5e-6, 3.0, 1234.5 };
                var writer = new MathSignalAsciiWriter { Filename = file };
                // The writer takes its columns from named command parameters, not from properties.
                writer.CommandParameters13["Column 1"].Value = x;
                writer.CommandParameters13["Column 2"].Value = y;

                writer.Start();

                // The reader skips one line and splits on tabs. The exact round trip holds only if
                // that first line is not data and the columns are tab-separated.
                var reader = new MathSignalAsciiReader { Filename = file, SkipNrOfLines = 1, Delimiter = DelimiterType.Tab };
                reader.Start();

                Assert.Empty(writer.ResultInfo);
                Assert.Empty(reader.ResultInfo);
                Assert.Equal(x, (List<double>)reader.CommandParameters13["Column 1"].Value);
                // Values such as 2.5e-6 and 1234.5 must come back unchanged, so the file must keep
                // full precision.
                Assert.Equal(y, (List<double>)reader.CommandParameters13["Column 2"].Value);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CommandsReportTooFewPointsABadWindowAndAMissingFile()
        {
            // A signal shorter than the 9-point window passes through unsmoothed.
            var shortY = new List<double> { 1, 5, 2, 6, 3, 7, 4, 8 };
            var shortSmooth = new MathSmoothSavitzkyGolay { InputX = Range(0, 1, 8), InputY = shortY, SpikeRejection = false };
            shortSmooth.Start();
            Assert.Equal(shortY, shortSmooth.SmoothResultY);
            Assert.Empty(shortSmooth.ResultInfo);

            // A derivative order above the polynomial order is an error entry, not an exception.
            var badOrder = new MathSmoothSavitzkyGolay { InputX = Range(0, 1, 20), InputY = Range(0, 1, 20), SpikeRejection = false, DerivativeOrder = 3 };
            badOrder.Start();
            Assert.Equal(ResultInfo.ResultLevel.Error, Assert.Single(badOrder.ResultInfo).Level);

            // Fewer than 5 samples cannot be differentiated: every value is NaN.
            var tooFew = new MathDifferentiation { InputX = Range(0, 1, 4), InputY = Range(0, 2, 4) };
            tooFew.Start();
            // The result keeps one entry per input sample, each NaN, so its length still matches
            // X.
            Assert.Equal(4, tooFew.DerivativeResultY.Count);
            Assert.All(tooFew.DerivativeResultY, d => Assert.True(double.IsNaN(d)));

            // X and Y of different lengths cannot be integrated.
            var mismatch = new MathIntegration { InputX = Range(0, 1, 5), InputY = Range(0, 1, 4) };
            // Five X values against four Y values must be reported as a single Error entry.
            mismatch.Start();
            Assert.Equal(ResultInfo.ResultLevel.Error, Assert.Single(mismatch.ResultInfo).Level);

            // A fresh GUID name makes sure the file does not exist.
            var missing = new MathSignalAsciiReader { Filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt") };
            missing.Start();
            Assert.Equal(ResultInfo.ResultLevel.Error, Assert.Single(missing.ResultInfo).Level);
        }
    }
}

/*
 * Fits a curve to an input Y signal against an input X signal over an x range and exposes the fit
 * as command outputs. The constructor registers the fixed in and out parameters in
 * CommandParameters13, then a dynamic section with one output per coefficient. The
 * RegressionMethod and PolynomialOrder setters resize that section through
 * UpdateCoefficientParameters, so its size keeps following NumberOfCoefficients. OnStart clears
 * every output and checks the inputs. It then takes any open range end from the data and calls the
 * Regression routine for the chosen method. When a function comes back, it fills the result, plot,
 * text, correlation and coefficient outputs, and in every completed case it ends by calling the
 * base OnStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using LanvaVan.Maths.Functions;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Maths.Commands.Functions
{
    /// <summary>
    /// Performs a regression on two signals between StartX and EndX. The fitted function is
    /// published as Result (a <see cref="RegressionLine"/>), PlotFunction and FunctionDescription,
    /// and its coefficients as the outputs a, b, c, ... in coefficient order (for a straight line
    /// a is the intercept and b the slope).
    /// </summary>
    [Serializable]
    public class MathRegression : ExecCommandBase, IRerunableExecCommand, IEditable
    {
        /// <summary>
        /// Each constant is passed twice to the CommandParameter constructor and is the key the
        /// properties and OnStart use to look parameters up; the coefficient outputs a, b, c, ...
        /// are not listed here because they are created dynamically.
        /// </summary>
        public class ParameterNames
        {
            public const string InputX = "InputX";
            public const string InputY = "InputY";
            public const string StartX = "StartX";
            public const string EndX = "EndX";
            public const string RegressionMode = "RegressionMode";
            public const string RegressionMethod = "RegressionMethod";
            public const string PolynomialOrder = "PolynomialOrder";
            public const string Direction = "Direction";
            public const string NrOfSignificants = "NrOfSignificants";
            public const string Result = "Result";
            public const string PlotFunction = "PlotFunction";
            public const string FunctionDescription = "FunctionDescription";
            public const string CorrelationCoefficient = "CorrelationCoefficient";
        }

        /// <summary>
        /// OnStart switches on these members to pick the Regression routine, and
        /// NumberOfCoefficients switches on them to size the coefficient outputs.
        /// </summary>
        public enum RegressionType
        {
            Linear,
            LinearThroughOrigin,
            PolynomialFixedOrder,
            PolynomialMaximumOrder,
            ExponentialNoOffset,
            Exponential,
            Circle
        }

        public MathRegression()
        {
            this.Name = "MathRegression";
            this.ViewDataID = this.Name;

            // Inputs start as empty lists, so a fresh command fails the input check in OnStart and
            // only clears its outputs.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputX, ParameterNames.InputX, new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputY, ParameterNames.InputY, new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            // NaN leaves the end open: the regression then starts or ends at the data's extremes.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.StartX, ParameterNames.StartX, new ParameterObject(double.NaN)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.EndX, ParameterNames.EndX, new ParameterObject(double.NaN)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.RegressionMode, ParameterNames.RegressionMode, new ParameterObject(AnalysisMode.Automatic)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.RegressionMethod, ParameterNames.RegressionMethod, new ParameterObject(RegressionType.Linear)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PolynomialOrder, ParameterNames.PolynomialOrder, new ParameterObject(1)));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Direction, ParameterNames.Direction, new ParameterObject(LanvaVan.Maths.Direction.All)));
            // NrOfSignificants is handed to function.ToString when FunctionDescription is built.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, ParameterNames.NrOfSignificants, new ParameterObject(5), IParameterDirection.In, ParameterType.None));
            // Result and PlotFunction start null and are reassigned on every run; they stay null
            // when no fit is found.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Result, ParameterNames.Result, new ParameterObject(null), IParameterDirection.Out));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.PlotFunction, ParameterNames.PlotFunction, new ParameterObject(null), IParameterDirection.Out, ParameterType.Drawable));
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.FunctionDescription, ParameterNames.FunctionDescription, new ParameterObject(string.Empty), IParameterDirection.Out, ParameterType.None));
            // Filled from the RegressionLine after a fit; only the Linear and LinearThroughOrigin
            // branches assign that line value.
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.CorrelationCoefficient, ParameterNames.CorrelationCoefficient, new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));

            this.CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
            this.CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;

            this.CommandParameters13.SetParent(this);

            // Coefficient outputs are created last, after the fixed parameters have their parent
            // set; with the default Linear method this adds a and b.
            this.UpdateCoefficientParameters();
        }

        public override EnumCommandType Type => EnumCommandType.Math;

        #region properties

        [Category("Data")]
        public IList InputX
        {
            // The as cast yields null when the stored value is not a list, and OnStart then treats
            // the input as missing.
            get => this.CommandParameters13[ParameterNames.InputX].Value as IList;
            set => this.CommandParameters13[ParameterNames.InputX].Value = value;
        }

        [Category("Data")]
        public IList InputY
        {
            get => this.CommandParameters13[ParameterNames.InputY].Value as IList;
            set => this.CommandParameters13[ParameterNames.InputY].Value = value;
        }

        [Category("Configuration")]
        public double StartX
        {
            get => this.CommandParameters13[ParameterNames.StartX].ValueAsDouble;
            set => this.CommandParameters13[ParameterNames.StartX].Value = value;
        }

        [Category("Configuration")]
        public double EndX
        {
            get => this.CommandParameters13[ParameterNames.EndX].ValueAsDouble;
            set => this.CommandParameters13[ParameterNames.EndX].Value = value;
        }

        [Category("Configuration")]
        public AnalysisMode RegressionMode
        {
            get => (AnalysisMode)this.CommandParameters13[ParameterNames.RegressionMode].Value;
            set => this.CommandParameters13[ParameterNames.RegressionMode].Value = value;
        }

        [Category("Configuration")]
        public RegressionType RegressionMethod
        {
            // The cast throws InvalidCastException if the stored value is not a boxed
            // RegressionType.
            get => (RegressionType)this.CommandParameters13[ParameterNames.RegressionMethod].Value;
            set
            {
                this.CommandParameters13[ParameterNames.RegressionMethod].Value = value;
                // The number of coefficients follows the method.
                this.UpdateCoefficientParameters();
            }
        }

        [Category("Configuration")]
        public int PolynomialOrder
        {
            get => this.CommandParameters13[ParameterNames.PolynomialOrder].ValueAsInt;
            set
            {
                this.CommandParameters13[ParameterNames.PolynomialOrder].Value = value;
                // Resizes the coefficient outputs even when the method is not polynomial; the
                // count then stays 2 or 3 and nothing visible changes.
                this.UpdateCoefficientParameters();
            }
        }

        [Category("Configuration")]
        [TypeConverter(typeof(DirectionTypeConverter))]
        public Direction Direction
        {
            get => (Direction)this.CommandParameters13[ParameterNames.Direction].Value;
            set => this.CommandParameters13[ParameterNames.Direction].Value = value;
        }

        [Category("Configuration")]
        public int NrOfSignificants
        {
            get => this.CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt;
            set => this.CommandParameters13[ParameterNames.NrOfSignificants].Value = value;
        }

        [Category("Result")]
        public RegressionLine Result
        {
            get => this.CommandParameters13[ParameterNames.Result].Value as RegressionLine;
            set => this.CommandParameters13[ParameterNames.Result].Value = value;
        }

        [Category("Graphical result")]
        public ResultFunction<double> PlotFunction
        {
            get => this.CommandParameters13[ParameterNames.PlotFunction].Value as ResultFunction<double>;
            set => this.CommandParameters13[ParameterNames.PlotFunction].Value = value;
        }

        [Category("Result")]
        public string FunctionDescription
        {
            get => this.CommandParameters13[ParameterNames.FunctionDescription].ValueAsString;
            set => this.CommandParameters13[ParameterNames.FunctionDescription].Value = value;
        }

        [Category("Result")]
        public double CorrelationCoefficient
        {
            get => this.CommandParameters13[ParameterNames.CorrelationCoefficient].ValueAsDouble;
            set => this.CommandParameters13[ParameterNames.CorrelationCoefficient].Value = value;
        }

        #endregion properties

        /// <summary>
        /// Number of coefficients the chosen method yields: a straight line has two, a polynomial
        /// of order n has n + 1 (at most, for the maximum-order fit), an exponential a + b*e^(cx)
        /// and a circle (radius, centre x, centre y) have three.
        /// </summary>
        private int NumberOfCoefficients()
        {
            switch (RegressionMethod)
            {
                case RegressionType.PolynomialFixedOrder:
                case RegressionType.PolynomialMaximumOrder:
                    // Worked: PolynomialOrder 3 gives 4 outputs, a to d; an order of 0 or below is
                    // clamped so that at least the single output a remains.
                    return Math.Max(1, PolynomialOrder + 1);
                case RegressionType.ExponentialNoOffset:
                case RegressionType.Exponential:
                case RegressionType.Circle:
                    // ExponentialNoOffset reserves three outputs as well; after a fit only as many
                    // are filled as the returned function has coefficients, so any extra stay NaN.
                    return 3;
                default:
                    return 2;
            }
        }

        private static string CoefficientName(int index)
        {
            // Index 0 gives 'a' and index 2 gives 'c'; names stay letters only for indexes 0 to
            // 25, that is up to polynomial order 25.
            return ((char)('a' + index)).ToString();
        }

        /// <summary>
        /// Keeps one output parameter per coefficient, named a, b, c, ... Existing ones keep their
        /// links; surplus ones are dropped from the end.
        /// </summary>
        private void UpdateCoefficientParameters()
        {
            // The current dynamic outputs are lifted out as one section, resized here and handed
            // back with AddDynamic, so the fixed parameters are not touched.
            CommandParameters13 section = this.CommandParameters13.RemoveDynamic(this);
            int count = NumberOfCoefficients();

            while (section.Count > count)
            {
                // Trimming from the end keeps a, b, ... in place; going from order 3 (a to d) to
                // Linear removes d, then c.
                section.RemoveAt(section.Count - 1);
            }

            while (section.Count < count)
            {
                // Each new output is named after its position, which is section.Count before the
                // Add, so names stay consecutive; it holds NaN until a fit fills it.
                section.Add(new CommandParameter(CoefficientName(section.Count), string.Empty, new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result | ParameterType.Dynamic));
            }

            this.CommandParameters13.AddDynamic(this, section);
        }

        protected override void OnStart(object[] args)
        {
            // All outputs are cleared first, so an early return, a failed fit or a singular system
            // never leaves values of a previous run behind.
            Result = null;
            PlotFunction = null;
            FunctionDescription = string.Empty;
            CorrelationCoefficient = double.NaN;
            // Relies on the coefficient section matching the current method, which the
            // RegressionMethod and PolynomialOrder setters keep true.
            for (int i = 0; i < NumberOfCoefficients(); i++)
            {
                this.CommandParameters13[CoefficientName(i)].Value = double.NaN;
            }

            IList xs = InputX;
            IList ys = InputY;
            // No fit for null inputs, an empty X list or lists of different lengths; the outputs
            // stay cleared and the base OnStart still runs.
            if (xs == null || ys == null || xs.Count == 0 || xs.Count != ys.Count)
            {
                base.OnStart(args);
                return;
            }

            // An open end of the range is taken from the data.
            double min, max;
            // Worked: with xs from 2 to 15, StartX NaN and EndX 10, the fit runs from x1 = 2 to x2
            // = 10.
            Statistics.GetMinMax(xs, out min, out max);
            double x1 = double.IsNaN(StartX) ? min : StartX;
            double x2 = double.IsNaN(EndX) ? max : EndX;

            RegressionLine line = new RegressionLine();
            Function<double, double> function = null;
            int nrOfPoints = 0;
            // These are only set by the two linear branches, through their out arguments.
            double chiSquare, deviationIntercept, deviationSlope, correlationCoefficient;

            // A SingularMatrixException from any fit is turned into no result; any other exception
            // leaves OnStart without the base OnStart running.
            try
            {
                // There is no default branch: a value outside the enum leaves function null, which
                // is then handled like a failed fit.
                switch (RegressionMethod)
                {
                    case RegressionType.Linear:
                        function = Regression.LinearRegression(xs, ys, x1, x2, Direction, out nrOfPoints, out chiSquare, out deviationIntercept, out deviationSlope, out correlationCoefficient);
                        line.ChiSquare = chiSquare;
                        line.SigmaIntercept = deviationIntercept;
                        line.SigmaSlope = deviationSlope;
                        line.CorrelationCoefficient = correlationCoefficient;
                        break;

                    case RegressionType.LinearThroughOrigin:
                        function = Regression.LinearRegressionOrigin(xs, ys, x1, x2, Direction, out nrOfPoints, out chiSquare, out deviationSlope, out correlationCoefficient);
                        line.ChiSquare = chiSquare;
                        line.SigmaSlope = deviationSlope;
                        line.CorrelationCoefficient = correlationCoefficient;
                        break;

                    case RegressionType.PolynomialFixedOrder:
                        // Fixed order passes PolynomialOrder alone, where the maximum-order call
                        // below passes 1 and PolynomialOrder.
                        function = Regression.PolynomialRegression(xs, ys, PolynomialOrder, x1, x2, Direction, out nrOfPoints);
                        break;

                    case RegressionType.PolynomialMaximumOrder:
                        function = Regression.PolynomialRegression(xs, ys, 1, PolynomialOrder, x1, x2, Direction, out nrOfPoints);
                        break;

                    case RegressionType.ExponentialNoOffset:
                        function = Regression.ExponentialRegressionNoOffset(xs, ys, x1, x2, Direction, out nrOfPoints);
                        break;

                    case RegressionType.Exponential:
                        function = Regression.ExponentialRegression(xs, ys, x1, x2, Direction, out nrOfPoints);
                        break;

                    case RegressionType.Circle:
                        function = Regression.CircleRegression(xs, ys, x1, x2, Direction, out nrOfPoints);
                        break;
                }
            }
            catch (LinearAlgebra.SingularMatrixException)
            {
                function = null;
            }

            // function is null when the method fell through the switch, the fit returned nothing
            // or a singular matrix was caught.
            if (function != null)
            {
                line.NumberOfPointsUsed = nrOfPoints;
                // Min and max make the plotted range ascending even when StartX is larger than
                // EndX; the last argument is nrOfPoints but never below 2.
                line.PlotFunction = new ResultFunction<double>(function, Math.Min(x1, x2), Math.Max(x1, x2), Math.Max(2, nrOfPoints));
                line.IsDrawn = true;

                Result = line;
                PlotFunction = line.PlotFunction;
                // The text form of the fitted function is produced by function.ToString with
                // NrOfSignificants.
                FunctionDescription = function.ToString(NrOfSignificants);
                CorrelationCoefficient = line.CorrelationCoefficient;

                // Only outputs that exist and have a coefficient are filled: four outputs a to d
                // and a function with three coefficients fill a to c and leave d NaN.
                int count = Math.Min(NumberOfCoefficients(), function.Coefficients.Count);
                for (int i = 0; i < count; i++)
                {
                    this.CommandParameters13[CoefficientName(i)].Value = function.Coefficients[i];
                }
            }

            // Reached both after a successful fit and when the fit gave no function.
            base.OnStart(args);
        }

        /// <summary>
        /// Gets the <see cref="IAnalysisEditor"/> control for the <see cref="MathRegression"/>.
        /// </summary>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new Overall.MathRegressionEditorControl(this);
        }
    }
}

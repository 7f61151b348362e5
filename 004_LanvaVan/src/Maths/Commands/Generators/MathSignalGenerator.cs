/*
 * Produces an X list and a matching Y list for the sequencer. X values always come from
 * SignalGenerator.GetAbscissaList over MinimumX to MaximumX. For the polynomial, circle and
 * exponential types, Y values come from a user-editable Function evaluated at those X values; for
 * the other types they come from SignalGenerator.GetSignalList. Settings and results live in
 * CommandParameters13 and are read through properties, and the periodic settings report NaN while
 * a function type is selected, without losing their stored values. Setting SignalType keeps
 * Function of the kind that type needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Maths.Commands.Generators
{
    /// <summary>
    /// Generates various types of signals for a given set of abscissa values.
    /// </summary>
    [Serializable]
    public class MathSignalGenerator : ExecCommandBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MathSignalGenerator"/> class.
        /// </summary>
        public MathSignalGenerator()
        {
            Name = "MathSignalGenerator";
            ViewDataID = Name;
            // The defaults give 100 samples of a sine with one period between Y of -1 and 1, X
            // from 0 to 1 and no phase shift.
            CommandParameters13.Add(new CommandParameter("ResultLength", "ResultLength", new ParameterObject(100)));
            CommandParameters13.Add(new CommandParameter("NumberOfPeriods", "NumberOfPeriods",
                                                       new ParameterObject(1.0d)));
            CommandParameters13.Add(new CommandParameter("Phase", "Phase",
                                                       new ParameterObject(0.0d)));
            CommandParameters13.Add(new CommandParameter("MinimumY", "MinimumY", new ParameterObject(-1.0d)));
            CommandParameters13.Add(new CommandParameter("MaximumY", "MaximumY",
                                                       new ParameterObject(1.0d)));
            CommandParameters13.Add(new CommandParameter("SignalType", "SignalType",
                                                       new ParameterObject(SignalGenerator.SignalType.Sine)));
            CommandParameters13.Add(new CommandParameter("MinimumX", "MinimumX", new ParameterObject(0.0d)));
            CommandParameters13.Add(new CommandParameter("MaximumX", "MaximumX",
                                                       new ParameterObject(1.0d)));
            // ResultX and ResultY are the only parameters marked Out; all the others are settings.
            CommandParameters13.Add(new CommandParameter("ResultX", "ResultX",
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("ResultY", "ResultY",
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out, ParameterType.Signal));
            CommandParameters13.SetParent(this);
        }
        #endregion

        #region Private members
        /// <summary>
        /// Values must match the order of the CommandParameters13.Add calls in the constructor, since
        /// the properties index the collection by these numbers.
        /// </summary>
        private enum ParameterIndices
        {
            ResultLength,
            NumberOfPeriods,
            Phase,
            MinimumY,
            MaximumY,
            SignalType,
            MinimumX,
            MaximumX,            
            ResultX,
            ResultY
        }

        /// <summary>
        /// Parameter names
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// In this class the properties index by position rather than by these names, but each
            /// name still has to equal the one passed to the constructor.
            /// </summary>
            public const string ResultLength = "ResultLength";

            public const string SamplingRate = "SamplingRate";

            public const string NumberOfPeriods = "NumberOfPeriods";

            public const string Phase = "Phase";

            public const string MinimumY = "MinimumY";

            public const string MaximumY = "MaximumY";

            public const string SignalType = "SignalType";

            public const string MinimumX = "MinimumX";

            public const string MaximumX = "MaximumX";

            public const string ResultX = "ResultX";

            public const string ResultY = "ResultY";
        }

        /// <summary>
        /// Backing store for Function, starting as the same Polynomial the SignalType setter
        /// installs for PolynomialFunction. It is kept while a periodic type is selected, so a
        /// configured function survives switching away and back.
        /// </summary>
        private Function<double, double> _function = new Polynomial<double>(new[] {0.0d, 1.0d});
        #endregion

        /// <summary>
        /// Gets or sets the function.
        /// </summary>
        /// <value>
        /// The function.
        /// </value>
        [DisplayName("Function Description")]
        [Editor(typeof(MathFunctionEditorHelper), typeof(UITypeEditor))]
        public Function<double, double> Function
        {
            // Returns null for the periodic types, so a function is exposed only when one will be
            // evaluated.
            get
            {
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return _function;
                }
                return null;
            }
            // The setter stores any function regardless of SignalType; only the SignalType setter
            // swaps it for one of the matching kind.
            set { _function = value; }
        }

        #region Overridden methods

        /// <summary>
        /// Called when [start].
        /// </summary>
        /// <param name="args">The args.</param>
        protected override void OnStart(object[] args)
        {
            // X is computed for every type, and the ResultLength setter never stores less than 1.
            var resultX = SignalGenerator.GetAbscissaList(ResultLength, MinimumX, MaximumX);
            ResultX = resultX;
            if (SignalType == SignalGenerator.SignalType.PolynomialFunction
                || (SignalType == SignalGenerator.SignalType.CircleFunction)
                || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
            {
                // For the function types, Y is Function evaluated at each X value, so MinimumX,
                // MaximumX and ResultLength shape the curve.
                ResultY = Function.Values(resultX);
            }
            else
            {
                // Periodic types ignore the X range: Y depends only on length, periods, phase, the
                // Y bounds and the type, and ResultLength fills two of the arguments.
                ResultY = SignalGenerator.GetSignalList(ResultLength, ResultLength, NumberOfPeriods, Phase, MinimumY,
                                                        MaximumY, SignalType);
            }
            base.OnStart(args);
        }
        #endregion

        #region Parameters

        /// <summary>
        /// Length of array to generate.
        /// </summary>
        [Description("Length of array to generate.")]
        [Category("Configuration")]
        public int ResultLength
        {
            get { return CommandParameters13[(int)ParameterIndices.ResultLength].Parameter.ValueAsInt; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 is stored as 1.
                if (value < 1)
                {
                    value = 1;
                }
                CommandParameters13[(int)ParameterIndices.ResultLength].Parameter.ValueAsInt = value;
            }
        }

        /// <summary>
        /// Number of periods
        /// </summary>
        [Description("Number of periods")]
        [Category("Configuration")]
        public Double NumberOfPeriods
        {
            get
            {
                // For the function types the getter reports NaN while the stored count stays
                // untouched; Phase, PhaseInDegrees, MinimumY and MaximumY follow the same pattern.
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return Double.NaN;
                }

                return CommandParameters13[(int)ParameterIndices.NumberOfPeriods].Parameter.ValueAsDouble;
            }
            set
            {
                // The sign is dropped, so -2.5 is stored as 2.5.
                CommandParameters13[(int)ParameterIndices.NumberOfPeriods].Parameter.ValueAsDouble = Math.Abs(value);
            }
        }

        /// <summary>
        /// Phase
        /// </summary>
        [Browsable(false)]
        public double Phase
        {
            // Hidden from the property grid; PhaseInDegrees is the editable form and reads and
            // writes through this property.
            get
            {
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return Double.NaN;
                }

                return CommandParameters13[(int)ParameterIndices.Phase].Parameter.ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.Phase].Parameter.ValueAsDouble = value;
            }
        }

        /// <summary>
        /// Phase shift in degrees
        /// </summary>
        [Description("Phase shift in degrees")]
        [Category("Configuration")]
        public double PhaseInDegrees
        {
            get
            {
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return Double.NaN;
                }

                // PhaseInDegrees has no parameter of its own: it converts Phase on read and
                // converts back on write, so both views rest on the same stored value.
                return Trigonometry.RadiantToDegree(Phase);
            }
            set
            {
                Phase = Trigonometry.DegreeToRadiant(value);
            }
        }
        
        /// <summary>
        /// Lowest possible Y value
        /// </summary>
        [Description("Lowest possible Y value")]
        [Category("Configuration")]
        public double MinimumY
        {
            get
            {
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return Double.NaN;
                }

                return CommandParameters13[(int)ParameterIndices.MinimumY].Parameter.ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.MinimumY].Parameter.ValueAsDouble = value;
            }
        }

        /// <summary>
        /// Highest possible Y value
        /// </summary>
        [Description("Highest possible Y value")]
        [Category("Configuration")]
        public double MaximumY
        {
            get
            {
                if ((SignalType == SignalGenerator.SignalType.PolynomialFunction)
                    || (SignalType == SignalGenerator.SignalType.CircleFunction)
                    || (SignalType == SignalGenerator.SignalType.ExponentialFunction))
                {
                    return Double.NaN;
                }

                return CommandParameters13[(int)ParameterIndices.MaximumY].Parameter.ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.MaximumY].Parameter.ValueAsDouble = value;
            }
        }

        /// <summary>
        /// Signal type
        /// </summary>
        [Description("Signal type")]
        [Category("Configuration")]
        public SignalGenerator.SignalType SignalType
        {
            get
            {
                // The enum is stored as an int through a short cast and cast back the same way on
                // read.
                return (SignalGenerator.SignalType)(short)CommandParameters13[(int)ParameterIndices.SignalType].Parameter.ValueAsInt;
            }
            set
            {
                // The new type is stored before Function is consulted, because Function returns
                // null unless the stored type is a function type. In this order, a switch from
                // Sine to PolynomialFunction sees the existing _function and keeps it when it
                // already is a Polynomial.
                CommandParameters13[(int)ParameterIndices.SignalType].Parameter.ValueAsInt = (short)value;
                // Periodic types match none of the branches below and leave the stored function
                // unchanged.
                if (value == SignalGenerator.SignalType.CircleFunction)
                {
                    // The function is replaced only when its kind differs, so coefficients already
                    // set for a circle survive repeated assignments of CircleFunction.
                    if (Function as CircleTopHalf<double> == null)
                    {
                        Function = new CircleTopHalf<double>(new[] { 1.0d, 0.0d, 0.0d });
                    }
                }
                else if (value == SignalGenerator.SignalType.PolynomialFunction)
                {
                    if (Function as Polynomial<double> == null)
                    {
                        Function = new Polynomial<double>(new[] { 0.0d, 1.0d });
                    }
                }
                else if (value == SignalGenerator.SignalType.ExponentialFunction)
                {
                    if (Function as Exponential<double> == null)
                    {
                        Function = new Exponential<double>(new[] { 0.0d, 1.0d, 1.0d });
                    }
                }
            }
        }

        /// <summary>
        /// First X value
        /// </summary>
        [Description("First X value")]
        [Category("Configuration")]
        public double MinimumX
        {
            // Used for every signal type, but only the function types evaluate Y at these X
            // values.
            get { return CommandParameters13[(int)ParameterIndices.MinimumX].Parameter.ValueAsDouble; }
            set { CommandParameters13[(int)ParameterIndices.MinimumX].Parameter.ValueAsDouble = value; }
        }

        /// <summary>
        /// Last X value
        /// </summary>
        [Description("Last X value")]
        [Category("Configuration")]
        public double MaximumX
        {
            get { return CommandParameters13[(int)ParameterIndices.MaximumX].Parameter.ValueAsDouble; }
            set { CommandParameters13[(int)ParameterIndices.MaximumX].Parameter.ValueAsDouble = value; }
        }

        /// <summary>
        /// Abscissa result (X-values).
        /// </summary>
        [Description("Abscissa result (X-values).")]
        [Category("Data")]
        public List<double> ResultX
        {
            // OnStart assigns both results as whole new lists on each run.
            get { return CommandParameters13[(int)ParameterIndices.ResultX].Parameter.Value as List<double>; }
            set { CommandParameters13[(int)ParameterIndices.ResultX].Parameter.Value = value; }
        }

        /// <summary>
        /// Ordinate result (Y-values).
        /// </summary>
        [Description("Ordinate result (Y-values).")]
        [Category("Data")]
        public List<double> ResultY
        {
            get { return CommandParameters13[(int)ParameterIndices.ResultY].Parameter.Value as List<double>; }
            set { CommandParameters13[(int)ParameterIndices.ResultY].Parameter.Value = value; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }
        #endregion

        /// <summary>
        /// Gets the simulator.
        /// </summary>
        /// <returns></returns>
        public override SimulatorBase GetSimulator()
        {
            // SimMathSignalGenerator adds 16 bytes per sample to the base estimate, 8 for X and 8
            // for Y, so a ResultLength of 100 adds 1600 bytes.
            return new SimMathSignalGenerator(this);
        }
    }
}

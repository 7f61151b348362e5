using System;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// Performs an interpolation.
    /// </summary>
    [Serializable]
// ReSharper disable once InconsistentNaming
    public class MathInterpolate : ExecCommandBase, IRerunableExecCommand
    {
        /// <summary>
        /// Defines names for the command parameters.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Defines how many data points will be computed.
            /// </summary>
            public const string InterpolationFactor = "InterpolationFactor";

            /// <summary>
            /// X Input.
            /// </summary>
            public const string InputX = "InputX";

            /// <summary>
            /// Y Input, will be interpolated.
            /// </summary>
            public const string InputY = "InputY";

            /// <summary>
            /// X Result data.
            /// </summary>
            public const string InterpolationResultX = "InterpolationResultX";

            /// <summary>
            /// Y Result data.
            /// </summary>
            public const string InterpolationResultY = "InterpolationResultY";

            /// <summary>
            /// Plot of the interpolation function.
            /// </summary>
            public const string PlotInterpolate = "PlotInterpolate";
        }

        /// <summary>
        /// Defines available types of the interpolation method.
        /// </summary>
        public enum InterpolationMethod
        {
            /// <summary>
            /// Linear method of the interpolation method.
            /// </summary>
            Linear,

            /// <summary>
            /// Polynomial method of the interpolation method.
            /// </summary>
            Polynomial
        }

        /// <summary>
        /// Defines indexes of the parameters in the CommandParameters13 registry.
        /// </summary>
        private enum ParameterIndices
        {
            /// <summary>
            /// Defines how many data points will be computed.
            /// </summary>
            InterpolationFactor,

            /// <summary>
            /// X Input.
            /// </summary>
            InputX,

            /// <summary>
            /// Y Input, will be interpolated.
            /// </summary>
            InputY,

            /// <summary>
            /// X Result data.
            /// </summary>
            ResultX,

            /// <summary>
            /// Y Result data.
            /// </summary>
            ResultY
        }

        public MathInterpolate()
            : base()
        {
            Name = nameof(MathInterpolate);
            // Registration order must match ParameterIndices, because InterpolationFactor, InputX
            // and InputY are read by position. The factor starts at 2.
            CommandParameters13.Add(new CommandParameter(
                                        "InterpolationFactor",
                                        "InterpolationFactor",
                                        new ParameterObject(2)));
            CommandParameters13.Add(new CommandParameter(
                                        "InputX",
                                        "InputX",
                                        new ParameterObject(new List<double>()),
                                        IParameterDirection.In,
                                        ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(
                                        "InputY",
                                        "InputY",
                                        new ParameterObject(new List<double>()),
                                        IParameterDirection.In,
                                        ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(
                        ParameterNames.InterpolationResultX,
                        "InterpolationResultX",
                        new ParameterObject(new List<double>()),
                        IParameterDirection.Out,
                        ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(
                        ParameterNames.InterpolationResultY,
                        "InterpolationResultY",
                        new ParameterObject(new List<double>()),
                        IParameterDirection.Out,
                        ParameterType.Signal));

            // propagate unit for x-axis and add unit of x-axis to y-axis
            CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
            // Both inputs copy their unit when linked. PlotInterpolate is added after the indexed
            // parameters, so it never shifts their positions.
            CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;
            CommandParameters13.Add(new CommandParameter(
                                    ParameterNames.PlotInterpolate,
                                    "PlotInterpolate",
                                    new ParameterObject(null),
                                    IParameterDirection.Out, ParameterType.Drawable));
            // Runs last so that every parameter, including the plot, gets this command as its
            // parent.
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Called when the command starts.
        /// </summary>
        /// <param name="args">Arguments.</param>
        protected override void OnStart(params object[] args)
        {
            List<double> inputX;
            List<double> inputY;
            // The interpolation always uses the linear expansion, whatever InterpolationMethod
            // lists. It produces new lists for both axes.
            Expand.ExpandLinear(InputX, InputY, InterpolationFactor, out inputX, out inputY);
            InterpolationResultX = inputX;
            InterpolationResultY = inputY;
            // The third coordinate is a list as long as the result, generated with both bounds
            // zero.
            PlotInterpolate = new ResultFreeDraw(InterpolationResultX, InterpolationResultY,
                                                SignalGenerator.GetAbscissaList(InterpolationResultX.Count, 0.0d, 0.0d));
            base.OnStart(args);
        }

        /// <summary>
        /// Defines how many data points will be computed.
        /// </summary>
        [System.ComponentModel.Category("Configuration")]
        [System.ComponentModel.Description("InterpolationFactor.")]
        // ReSharper disable once PossibleNullReferenceException
        public int InterpolationFactor { get { return CommandParameters13[(int)ParameterIndices.InterpolationFactor].Parameter.ValueAsInt; } set { if (value < 2) value = 2; CommandParameters13[(int)ParameterIndices.InterpolationFactor].Parameter.ValueAsInt = value; } }

        /// <summary>
        /// X Input.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InputX")]
        public IList InputX { get { return CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value as IList; } set { CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value = value; } }

        /// <summary>
        /// Y Input, will be interpolated.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InputY")]
        public IList InputY { get { return CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value as IList; } set { CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value = value; } }

        /// <summary>
        /// X Result data.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InterpolationResultX.")]
        public List<double> InterpolationResultX { get { return CommandParameters13[ParameterNames.InterpolationResultX].Parameter.Value as List<double>; } set { CommandParameters13[ParameterNames.InterpolationResultX].Parameter.Value = value; } }

        /// <summary>
        /// Y Result data.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InterpolationResultY.")]
        public List<double> InterpolationResultY { get { return CommandParameters13[ParameterNames.InterpolationResultY].Parameter.Value as List<double>; } set { CommandParameters13[ParameterNames.InterpolationResultY].Parameter.Value = value; } }

        /// <summary>
        /// Plot of the interpolation function.
        /// </summary>
        [System.ComponentModel.Category("Graphical result")]
        [System.ComponentModel.Description("Interpolation drawable.")]
        public ResultFreeDraw PlotInterpolate { get { return (ResultFreeDraw)CommandParameters13[ParameterNames.PlotInterpolate].Value; } set { CommandParameters13[ParameterNames.PlotInterpolate].Value = value; } }
        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        /// <summary>
        /// Returns the plugin simulator.
        /// </summary>
        /// <returns>Plugin simulator.</returns>
        public override SimulatorBase GetSimulator()
        {
            return new MathInterpolateSimulator(this);
        }
    }
}

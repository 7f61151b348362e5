using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Maths.Generators;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// Performs an Integration.
    /// </summary>
    [Serializable]
// ReSharper disable once InconsistentNaming
    public class MathIntegration : ExecCommandBase, IRerunableExecCommand, IResultInfoSupport, IEditable
    {
        /// <summary>
        /// Defines names for the command parameters.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// X Input.
            /// </summary>
            public const string InputX = "InputX";

            /// <summary>
            /// Y Input, will be integrated.
            /// </summary>
            public const string InputY = "InputY";

            /// <summary>
            /// The type of the integration method.
            /// </summary>
            public const string IntegrationType = "IntegrationType";

            /// <summary>
            /// X Result data.
            /// </summary>
            public const string ResultX = "IntegratedResultX";

            /// <summary>
            /// Y Result data.
            /// </summary>
            public const string ResultY = "IntegratedResultY";

            /// <summary>
            /// The area below the y result function. Set after run by command.
            /// </summary>
            public const string Area = "Area";

            /// <summary>
            /// Plot of the integration function.
            /// </summary>
            public const string PlotIntegrate = "PlotIntegrate";

            /// <summary>
            /// The selected point 1.
            /// </summary>
            public const string SelectedPoint1 = "SelectedPoint1";

            /// <summary>
            /// The selected point 2.
            /// </summary>
            public const string SelectedPoint2 = "SelectedPoint2";
        }

        /// <summary>
        /// Defines available types of the integration method.
        /// </summary>
        public enum IntegrationMethod
        {
            /// <summary>
            /// Trapezoidal method.
            /// </summary>
            Trapezoidal
        }

        /// <summary>
        /// Defines indexes of the parameters in the CommandParameters13 registry.
        /// </summary>
        private enum ParameterIndices
        {
            /// <summary>
            /// X Input.
            /// </summary>
            InputX,

            /// <summary>
            /// Y Input, will be integrated.
            /// </summary>
            InputY,

            /// <summary>
            /// An index of the IntegrationType parameter.
            /// </summary>
            IntegrationType,

            /// <summary>
            /// X Result data.
            /// </summary>
            ResultX,

            /// <summary>
            /// Y Result data.
            /// </summary>
            ResultY
        }

        /// <summary>
        /// Registers every parameter in a fixed order. InputX, InputY, ResultX and ResultY must
        /// stay first because the InputX and InputY properties read the registry by position
        /// through ParameterIndices. Note that ParameterIndices also lists IntegrationType at
        /// position two, but no such parameter is added, so only the first two indices match what
        /// is registered.
        /// </summary>
        public MathIntegration()
            : base()
        {
            Name = nameof(MathIntegration);
            ViewDataID = Name;
            // Inputs start as empty lists, so an unlinked command reads an empty signal rather
            // than null.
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
                        ParameterNames.ResultX,
                        "ResultX",
                        new ParameterObject(new List<double>()),
                        IParameterDirection.Out,
                        ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter(
                        ParameterNames.ResultY,
                        "ResultY",
                        new ParameterObject(new List<double>()),
                        IParameterDirection.Out,
                        ParameterType.Signal));
            // Area starts at zero and is only overwritten when an integration succeeds.
            CommandParameters13.Add(new CommandParameter(
                                    ParameterNames.Area,
                                    "Area",
                                    new ParameterObject(0.0d),
                                    IParameterDirection.Out, ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(
                                    ParameterNames.PlotIntegrate,
                                    "PlotIntegrate",
                                    new ParameterObject(null),
                                    IParameterDirection.Out, ParameterType.Drawable));
            // The selected points start null. OnStart integrates the full signal unless both
            // points are set.
            CommandParameters13.Add(new CommandParameter(
                                    ParameterNames.SelectedPoint1,
                                    "SelectedPoint1",
                                    new ParameterObject(null),
                                    IParameterDirection.Out, ParameterType.Drawable));
            CommandParameters13.Add(new CommandParameter(
                                    ParameterNames.SelectedPoint2,
                                    "SelectedPoint2",
                                    new ParameterObject(null),
                                    IParameterDirection.Out, ParameterType.Drawable));

            // propagate unit for x-axis and add unit of x-axis to y-axis
            CommandParameters13[ParameterNames.InputX].CopyUnitWhenLinking = true;
            // Both inputs copy their unit when linked. RenameParameters later combines the y unit
            // and the x unit into the result unit.
            CommandParameters13[ParameterNames.InputY].CopyUnitWhenLinking = true;
            // Runs after all parameters are added, so each one gets this command as its parent.
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Called when the command starts.
        /// </summary>
        /// <param name="args">Arguments.</param>
        protected override void OnStart(params object[] args)
        {
            // A fresh list on every run, so errors from a previous run are not reported again.
            ResultInfo = new List<ResultInfo>();
            // OfType silently drops elements that are not double, so X and Y can end up with
            // different lengths if a source holds other types.
            var inputX = InputX.OfType<double>().ToList();
            var inputY = InputY.OfType<double>().ToList();

            // Both points are needed. With only one selected, the whole signal is integrated.
            if (SelectedPoint1 != null && SelectedPoint2 != null)
            {
                // The points may be picked in either order. The range is inclusive of both. For
                // example, indices 7 and 3 give start 3 and count 5, which covers samples 3 to 7.
                var start = Math.Min(SelectedPoint1.Point.Index, SelectedPoint2.Point.Index);
                var count = Math.Max(SelectedPoint1.Point.Index, SelectedPoint2.Point.Index) - start + 1;
                // Skip and Take clamp at the list end, so an index past the end shortens the range
                // without throwing.
                inputX = inputX.Skip(start).Take(count).ToList();
                inputY = inputY.Skip(start).Take(count).ToList();
            }

            var integration = new Integration();
            try
            {
                if (Fast)
                {
                    // Fast is true by default, so the trapezium routine is the usual path.
                    ResultY = integration.IntegrateTrapezium(inputY, inputX);
                }
                else
                {
                    ResultY = integration.Integrate(inputY, inputX);
                }

                // Copied so that the later padding of inputX for the plot does not change ResultX.
                ResultX = inputX.ToList();
                // The result is cumulative, so its last value is the total area over the range. An
                // empty result makes Last throw, and the catch block turns that into an error
                // entry.
                Area = ResultY.Last();

                // This uses the non-short-circuit &, which has the same outcome as the check above
                // because both sides are plain null tests.
                if (SelectedPoint1 != null & SelectedPoint2 != null)
                {
                    // Pads the range into a closed outline. With x values a to b the outline
                    // becomes x: a, a, ..., b, b, a and y: 0, y(a), ..., y(b), 0, 0. It drops from
                    // the curve to the axis and returns to the start. The order matters: Add after
                    // Insert reads the already shifted ends.
                    inputX.Insert(0, inputX[0]);
                    inputX.Add(inputX.Last()); //repeat last element to conclude region
                    inputX.Add(inputX[0]);
                    inputY.Insert(0, 0.0d); //zero beginning
                    inputY.Add(0.0d); //zero end
                    inputY.Add(0.0d);
                    // A constant zero third coordinate is supplied for every outline point.
                    PlotIntegrate = new ResultFreeDraw(inputX, inputY, Enumerable.Repeat(0.0d, inputX.Count).ToList());
                }
                else
                {
                    // Without a selection no region is drawn, which clears any region left from an
                    // earlier run.
                    PlotIntegrate = null;
                }
            }
            catch (Exception ex)
            {
                // Integration failures are reported as results instead of being thrown, so the run
                // still continues to base.OnStart.
                var item = new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, ex.Message, this);
                ResultInfo.Add(item);
            }
            // Renaming runs even when integration failed, so labels follow the current y source.
            var sp = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            RenameParameters(sp);
            base.OnStart(args);
        }

        /// <summary>
        /// Called when the command is reset.
        /// </summary>
        protected override void OnReset()
        {
            // Detaches the injected result from the destination before the base reset.
            RemoveDestination();
            base.OnReset();
        }

        /// <summary>
        /// Renames parameters only when there is a command parameter parent.
        /// </summary>
        /// <param name="dataProviderCommandParameter"></param>
        private void RenameParameters(ICommandParameter dataProviderCommandParameter)
        {
            // Labels are only renamed when Y comes from another command. A missing source or a
            // self-link leaves them unchanged.
            var parameterParent = dataProviderCommandParameter?.Parent;
            if ((parameterParent != null) && (parameterParent != this))
            {
                CommandParameters13[ParameterNames.InputY].Text = "Input " + dataProviderCommandParameter.Text;
                CommandParameters13[ParameterNames.ResultY].Text = "Integrated " + dataProviderCommandParameter.Text;
                // The result unit is the y unit followed by the x unit. If both are empty the
                // joining space leaves only whitespace, and the next check clears it.
                CommandParameters13[ParameterNames.ResultY].Unit = dataProviderCommandParameter.Unit + ' ' + CommandParameters13[ParameterNames.InputX].Unit;
                if (string.IsNullOrWhiteSpace(CommandParameters13[ParameterNames.ResultY].Unit))
                    CommandParameters13[ParameterNames.ResultY].Unit = string.Empty;
                var sp = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13[ParameterNames.InputX]).FirstOrDefault();
                // Without an x source the X labels fall back to the resource defaults.
                CommandParameters13[ParameterNames.InputX].Text = sp != null ? "Input " + sp.Text : Resource.InputX;
                CommandParameters13[ParameterNames.ResultX].Text = sp != null ? sp.Text : Resource.ResultX;
                CommandParameters13[ParameterNames.ResultX].Unit = sp != null ? sp.Unit : string.Empty;
            }
        }

        /// <summary>
        /// Removes the destiantion.
        /// </summary>
        public void RemoveDestination()
        {
            // Removes this command's injected parameters from the old destination before
            // forgetting it. Labels are always restored to their defaults, even when there was no
            // destination.
            if (DestinationCommand != null)
            {
                DestinationCommand.CommandParameters13.RemoveDynamic(this);
            }
            DestinationCommand = null;
            //rename parameters
            CommandParameters13[ParameterNames.ResultX].Text = Resource.ResultX;
            CommandParameters13[ParameterNames.ResultX].Unit = string.Empty;
            CommandParameters13[ParameterNames.InputX].Text = Resource.InputX;
            CommandParameters13[ParameterNames.InputY].Text = Resource.InputY;
            CommandParameters13[ParameterNames.ResultY].Text = Resource.MathIntegration_ResultY;
            CommandParameters13[ParameterNames.ResultY].Unit = String.Empty;
        }

        /// <summary>
        /// Adds the destination.
        /// </summary>
        public void AddDestination()
        {
            // The destination is the data parent of the command feeding InputY. Without an
            // external feeder the output is detached instead.
            var sp = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13[ParameterNames.InputY]).FirstOrDefault();
            var pp = sp?.Parent;
            if ((pp == null) || (pp == this))
            {
                RemoveDestination();
                return;
            }
            RenameParameters(sp);
            ICommand parentCommand = null;
            parentCommand = CommandModel.FindDataParent(pp, sp);


            DestinationCommand = (IExecCommand)parentCommand;
            var injectParameter = CommandParameters13[ParameterNames.ResultY];
            // RemoveDynamic returns this command's current injected set. ResultY is added once,
            // then the set is re-registered, so repeated calls do not duplicate it.
            var cp = DestinationCommand.CommandParameters13.RemoveDynamic(this);
            if (!cp.Contains(injectParameter))
            {
                cp.Add(injectParameter);
            }
            DestinationCommand.CommandParameters13.AddDynamic(this, cp);
        }

        /// <summary>
        /// Gets or sets the execution command that is the parent of this item.
        /// </summary>
        /// <value>
        /// The parent of this item.
        /// </value>
        public override IExecCommand Parent
        {
            get { return base.Parent; }
            set
            {
                // Detach from the old destination before changing the parent, then attach under
                // the new one. Assigning the same parent does nothing.
                if (Parent != value)
                {
                    RemoveDestination();
                    base.Parent = value;
                    AddDestination();
                }
            }
        }
        /// <summary>
        /// The execution command that owns the y output.
        /// </summary>
        public IExecCommand DestinationCommand { get; private set; }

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
        /// When set to true, the integration will be performed with the trapezium method.
        /// When set to false the general integration routine is used.
        /// </summary>
        private bool _fast = true;
        public bool Fast
        {
            get { return _fast; }
            set { _fast = value; }
        }

        #region CommandParameter

        /// <summary>
        /// X Input.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InputX")]
// ReSharper disable once PossibleNullReferenceException
        public IList InputX { get { return CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value as IList; } set { CommandParameters13[(int)ParameterIndices.InputX].Parameter.Value = value; } }

        /// <summary>
        /// Y Input, will be integrated.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("InputY")]
        public IList InputY { get { return CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value as IList; } set { CommandParameters13[(int)ParameterIndices.InputY].Parameter.Value = value; } }

        /// <summary>
        /// X Result data.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("ResultX.")]
        public List<double> ResultX { get { return CommandParameters13[ParameterNames.ResultX].Parameter.Value as List<double>; } set { CommandParameters13[ParameterNames.ResultX].Parameter.Value = value; } }

        /// <summary>
        /// Y Result data.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("ResultY.")]
        public List<double> ResultY { get { return CommandParameters13[ParameterNames.ResultY].Parameter.Value as List<double>; } set { CommandParameters13[ParameterNames.ResultY].Parameter.Value = value; } }

        /// <summary>
        /// The area below the y result function. Set after run by command.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        public double Area { get { return CommandParameters13[ParameterNames.Area].ValueAsDouble; } private set { CommandParameters13[ParameterNames.Area].Value = value; } }

        /// <summary>
        /// Plot of the integration function.
        /// </summary>
        [System.ComponentModel.Category("Graphical result")]
        [System.ComponentModel.Description("Area drawable.")]
        public ResultFreeDraw PlotIntegrate { get { return (ResultFreeDraw)CommandParameters13[ParameterNames.PlotIntegrate].Value; } set { CommandParameters13[ParameterNames.PlotIntegrate].Value = value; } }

        /// <summary>
        /// The selected point 1.
        /// </summary>
        /// <value>
        /// The selected point 1.
        /// </value>
        public ResultPoint SelectedPoint1 { get { return CommandParameters13[ParameterNames.SelectedPoint1].Value as ResultPoint; } set { CommandParameters13[ParameterNames.SelectedPoint1].Value = value; } }

        /// <summary>
        /// The selected point 2.
        /// </summary>
        /// <value>
        /// The selected point 2.
        /// </value>
        public ResultPoint SelectedPoint2 { get { return CommandParameters13[ParameterNames.SelectedPoint2].Value as ResultPoint; } set { CommandParameters13[ParameterNames.SelectedPoint2].Value = value; } }
        #endregion
        /// <summary>
        /// Null until the first OnStart, so readers before a run get null rather than an empty
        /// list.
        /// </summary>
        private List<ResultInfo> _resultInfo;

        /// <remarks>
        /// If everything is fine no ResultInfo objects has to be set (return empty list).
        /// </remarks>
        public List<ResultInfo> ResultInfo
        {
            get
            {
                return _resultInfo;
            }
            private set
            {
                _resultInfo = value;
            }
        }
        /// <summary>
        /// Returns the plugin simulator.
        /// </summary>
        /// <returns>Plugin simulator.</returns>
        public override SimulatorBase GetSimulator()
        {
            return new MathIntegrationSimulator(this);
        }

        /// <summary>
        /// Gets the analysis editor.
        /// </summary>
        /// <returns></returns>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new Overall.MathIntegrationEditor(this);
        }
        /// <summary>
        /// Adds the missing command parameters to the registry.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnDeserialized(StreamingContext context)
        {
            // Streams saved before these parameters existed lack them. They are added with this
            // command as parent so that the named lookups in OnStart work after loading.
            if (!CommandParameters13.Contains(ParameterNames.Area))
            {
                CommandParameters13.Add(new CommandParameter(
                                            ParameterNames.Area,
                                            "Area",
                                            new ParameterObject(0.0d),
                                            IParameterDirection.Out, ParameterType.Result) { Parent = this });
            }
            if (!CommandParameters13.Contains(ParameterNames.SelectedPoint1))
            {
                CommandParameters13.Add(new CommandParameter(
                               ParameterNames.SelectedPoint1,
                                "SelectedPoint1",
                                new ParameterObject(null),
                                IParameterDirection.Out, ParameterType.Drawable) { Parent = this });
            }
            if (!CommandParameters13.Contains(ParameterNames.SelectedPoint2))
            {
                CommandParameters13.Add(new CommandParameter(
                                ParameterNames.SelectedPoint2,
                                "SelectedPoint2",
                                new ParameterObject(null),
                                IParameterDirection.Out, ParameterType.Drawable)
                                      {
                                          Parent = this
                                      });
            }
            // Older streams may store PlotIntegrate with another type. Its value is cleared
            // because it may not be a ResultFreeDraw, which the property casts to.
            if (CommandParameters13[ParameterNames.PlotIntegrate].ParameterType != ParameterType.Drawable)
            {
                CommandParameters13[ParameterNames.PlotIntegrate].ParameterType = ParameterType.Drawable;
                CommandParameters13[ParameterNames.PlotIntegrate].Value = null;
            }
            // Older streams used the short names ResultY and ResultX. Renaming them keeps the
            // stored data under the current names.
            if (!CommandParameters13.Contains(ParameterNames.ResultY))
            {
                CommandParameters13["ResultY"].Name = ParameterNames.ResultY;
            }

            if (!CommandParameters13.Contains(ParameterNames.ResultX))
            {
                CommandParameters13["ResultX"].Name = ParameterNames.ResultX;
            }
        }
    }
}

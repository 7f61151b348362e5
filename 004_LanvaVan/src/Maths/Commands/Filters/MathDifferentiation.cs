/*
 * Differentiates a Y signal with respect to an X signal to a configurable order and publishes the
 * X values, the derivative and a free-draw plot as output parameters. Every value lives in the
 * CommandParameters13 collection, and the typed properties only read and write its entries by
 * name. OnStart derives result units, runs Differentiation.Differentiate, turns any exception into
 * an error ResultInfo instead of letting it propagate, and then relabels parameters after the
 * command feeding InputY. Changing Parent detaches the derivative from its old destination and
 * registers it as a dynamic parameter on the data parent of the Y source, and OnReset detaches it
 * again. A companion simulator reports when either input is left unlinked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// Serializable, so any state kept outside the parameter collection must survive serialization:
    /// _resultInfo and DestinationCommand are instance data alongside the parameters.
    /// </summary>
    [Serializable]
    public class MathDifferentiation : ExecCommandBase, IRerunableExecCommand
    {
        #region Parameter handling

        /// <summary>
        /// Holds the parameter keys; the constructor and several properties use matching string
        /// literals, so renaming a constant alone does not rename the parameter.
        /// </summary>
        public class ParameterNames
        {
            #region Parameters

            public const string Order = "Order";
            public const string InputY = "InputY";
            public const string InputX = "InputX";
            public const string DerivativeResultX = "DerivativeResultX";
            public const string DerivativeResultY = "DerivativeResultY";
            public const string PlotDerivative = "PlotDerivative";
            #endregion Parameters
        }
        #endregion Parameter handling

        /// <summary>
        /// Stays null until the first OnStart, which replaces it with a new list on every run.
        /// </summary>
        private List<ResultInfo> _resultInfo;

        /// <summary>
        /// Registers six parameters: two input signals that start as empty lists, Order defaulting
        /// to 1, two output signals and the plot slot.
        /// </summary>
        public MathDifferentiation()
        {
            Name = "MathDifferentiation";

            //Input

            CommandParameters13.Add(new CommandParameter("InputX", "InputX", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("InputY", "InputY", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("Order", "Order", new ParameterObject(1)));

            // Result
            CommandParameters13.Add(new CommandParameter(ParameterNames.DerivativeResultX, ParameterNames.DerivativeResultX,
                                                          new ParameterObject(new List<double>()), IParameterDirection.Out,
                                                          ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.DerivativeResultY, ParameterNames.DerivativeResultY,
                                                          new ParameterObject(new List<double>()), IParameterDirection.Out,
                                                          ParameterType.Signal));

            // Typed None and initialised to null because it holds a ResultFreeDraw object rather
            // than a signal; it stays null until a run succeeds.
            CommandParameters13.Add(new CommandParameter(ParameterNames.PlotDerivative, ParameterNames.PlotDerivative,
                                                         new ParameterObject(null), IParameterDirection.Out,
                                                         ParameterType.None));

            // Both inputs are flagged CopyUnitWhenLinking; OnStart reads their units to build the
            // result units.
            CommandParameters13["InputX"].CopyUnitWhenLinking = true;
            CommandParameters13["InputY"].CopyUnitWhenLinking = true;

            // Called after every Add so that all six parameters are included.
            CommandParameters13.SetParent(this);
        }

        #region Execution handling

        protected override void OnStart(object[] args)
        {
            string u1 = CommandParameters13["InputX"].Unit;
            string u2 = CommandParameters13["InputY"].Unit;
            CommandParameters13["DerivativeResultX"].Unit = u1;
            // The Y unit is only replaced when both units exist: X in "s" and Y in "m" gives
            // "m/s". If either is empty the previous DerivativeResultY unit is left unchanged
            // here.
            if (!string.IsNullOrEmpty(u1) && !string.IsNullOrEmpty(u2))
            {
                CommandParameters13["DerivativeResultY"].Unit = string.Format("{0}/{1}", u2, u1);
            }
            // A new list on each run keeps errors from earlier runs out of the current result.
            ResultInfo = new List<ResultInfo>();
            try
            {
                // The derivative is computed first, so when Differentiate throws, neither output
                // nor the plot is reassigned and the previous values remain.
                DerivativeResultY = Differentiation.Differentiate(InputY, InputX, Order);
                DerivativeResultX = LanvaVan.Maths.Generators.SignalGenerator.ConvertToListDoubles(InputX);
                PlotDerivative = new ResultFreeDraw(DerivativeResultX, DerivativeResultY,
                        LanvaVan.Maths.Generators.SignalGenerator.GetAbscissaList(DerivativeResultX.Count, 0, 0));
            }
            catch (Exception ex)
            {
                // The error is recorded and execution carries on, so renaming and base.OnStart
                // still run after a failed differentiation.
                ResultInfo resultInfo = new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, ex.Message, this);
                ResultInfo.Add(resultInfo);
            }

            // sets the analyzed with the measurement parameter
            ICommandParameter sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
            // Uses the first provider found for InputY; when InputY is unlinked this is null and
            // RenameParameters changes nothing.
            RenameParameters(sourceParameterY);

            // The base start is called last, after the outputs have been written.
            base.OnStart(args);
        }

        /// <summary>
        /// Detaching first restores the default labels and removes the dynamic parameter before the
        /// base reset runs.
        /// </summary>
        protected override void OnReset()
        {
            RemoveDestination();
            base.OnReset();
        }

        /// <summary>
        /// Acts only when InputY is fed by another command. It overrides the unit set in OnStart: a
        /// source unit "V" with InputX in "s" gives "V/s", and if either unit is missing the unit
        /// is cleared.
        /// </summary>
        private void RenameParameters(ICommandParameter sourceParameterY)
        {
            var sourceCommandY = sourceParameterY == null ? null : sourceParameterY.Parent;
            if (sourceCommandY != null && sourceCommandY != this)
            {
                CommandParameters13["InputY"].Text = "Input " + sourceParameterY.Text;
                CommandParameters13["DerivativeResultY"].Text = "Derived " + sourceParameterY.Text;
                if (!string.IsNullOrEmpty(CommandParameters13["InputX"].Unit) && !string.IsNullOrEmpty(sourceParameterY.Unit))
                {
                    CommandParameters13["DerivativeResultY"].Unit = sourceParameterY.Unit + "/" + CommandParameters13["InputX"].Unit;
                }
                else
                {
                    CommandParameters13["DerivativeResultY"].Unit = string.Empty;
                }

                // Without an X provider the X labels fall back to resource defaults and the result
                // X unit is emptied; with one, DerivativeResultX copies the provider's unit.
                var sourceParameterX = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputX"]).FirstOrDefault();
                CommandParameters13["InputX"].Text = sourceParameterX != null
                                                         ? "Input " + sourceParameterX.Text
                                                         : Properties.Resource.InputX;
                CommandParameters13["DerivativeResultX"].Text = sourceParameterX != null
                                                             ? sourceParameterX.Text
                                                             : Properties.Resource.ResultX;
                CommandParameters13["DerivativeResultX"].Unit = sourceParameterX != null
                                                             ? sourceParameterX.Unit
                                                             : string.Empty;
            }
        }

        /// <summary>
        /// When no destination is set, it only restores the default labels and clears both result
        /// units.
        /// </summary>
        public void RemoveDestination()
        {
            if (DestinationCommand != null)
                DestinationCommand.CommandParameters13.RemoveDynamic(this);
            DestinationCommand = null;
            CommandParameters13["DerivativeResultX"].Text = Properties.Resource.ResultX;
            CommandParameters13["DerivativeResultX"].Unit = string.Empty;
            CommandParameters13["InputX"].Text = Properties.Resource.InputX;
            CommandParameters13["InputY"].Text = Properties.Resource.InputY;
            CommandParameters13["DerivativeResultY"].Text = Properties.Resource.MathDifferentiation_DerivativeResultY;
            CommandParameters13["DerivativeResultY"].Unit = string.Empty;
        }

        /// <summary>
        /// Falls back to RemoveDestination when InputY has no provider or is fed by this command
        /// itself.
        /// </summary>
        public void AddDestination()
        {
            ICommandParameter sourceParameterY = CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13["InputY"]).FirstOrDefault();
            var sourceCommandY = sourceParameterY == null ? null : sourceParameterY.Parent;
            if (sourceCommandY == null || sourceCommandY == this)
            {
                RemoveDestination();
                return;
            }
            RenameParameters(sourceParameterY);

            // The destination is the data parent of the Y source, not this command's own Parent.
            var destinationCommand = CommandModel.FindDataParent(sourceCommandY, sourceParameterY);
            DestinationCommand = (IExecCommand)destinationCommand;

            var fittedY = CommandParameters13["DerivativeResultY"];
            // RemoveDynamic returns the list registered for this command, so the derivative is
            // appended only if it is absent and the list is registered again; repeated calls do
            // not duplicate it.
            var parameters = DestinationCommand.CommandParameters13.RemoveDynamic(this);
            if (!parameters.Contains(fittedY))
                parameters.Add(fittedY);
            DestinationCommand.CommandParameters13.AddDynamic(this, parameters);
        }

        /// <summary>
        /// Only a real change of Parent triggers work; the old destination is removed before the
        /// base parent changes, and the new one is resolved afterwards.
        /// </summary>
        public override IExecCommand Parent
        {
            get { return base.Parent; }
            set
            {
                if (Parent != value)
                {
                    RemoveDestination();
                    base.Parent = value;
                    AddDestination();
                }
            }
        }

        /// <summary>
        /// Written only by AddDestination and RemoveDestination.
        /// </summary>
        public IExecCommand DestinationCommand { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Stored as an int parameter and passed straight to Differentiate; the value is not
        /// range-checked here.
        /// </summary>
        [Description("Order of differentation.")]
        [Category("Configuration")]
        public int Order
        {
            get
            {
                return CommandParameters13["Order"].Parameter.ValueAsInt;
            }
            set
            {
                CommandParameters13["Order"].Parameter.ValueAsInt = value;
            }
        }

        /// <summary>
        /// Gets or sets the input x values.
        /// </summary>
        [Description("InputX")]
        [Category("Data")]
        public IList InputX
        {
            get
            {
                // Yields null when the stored value is not an IList.
                return CommandParameters13["InputX"].Parameter.Value as IList;
            }
            set
            {
                CommandParameters13["InputX"].Parameter.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the input y values.
        /// </summary>
        [Description("InputY")]
        [Category("Data")]
        public IList InputY
        {
            get
            {
                return CommandParameters13["InputY"].Parameter.Value as IList;
            }
            set
            {
                CommandParameters13["InputY"].Parameter.Value = value;
            }
        }


        /// <summary>
        /// Gets or sets the x values of the derivation.
        /// </summary>
        [Description("DerivativeResultX")]
        [Category("Data")]
        public List<double> DerivativeResultX
        {
            get
            {
                // Yields null when the stored value is not a List<double>.
                return CommandParameters13["DerivativeResultX"].Parameter.Value as List<double>;
            }
            set
            {
                CommandParameters13["DerivativeResultX"].Parameter.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the derivation of y over x.
        /// </summary>
        [Description("DerivativeResultY")]
        [Category("Data")]
        public List<double> DerivativeResultY
        {
            get
            {
                return CommandParameters13["DerivativeResultY"].Parameter.Value as List<double>;
            }
            set
            {
                CommandParameters13["DerivativeResultY"].Parameter.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the drawable of the derivation.
        /// </summary>
        [Description("Derivative drawable.")]
        [Category("Graphical result")]
        public ResultFreeDraw PlotDerivative
        {
            get
            {
                // Hard cast: a stored value of another type throws, while null passes through.
                return (ResultFreeDraw)CommandParameters13["PlotDerivative"].Value;
            }
            set
            {
                CommandParameters13["PlotDerivative"].Value = value;
            }
        }

        /// <summary>
        /// Reports the command as a Math command.
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Math;
            }
        }

        /// <summary>
        /// Publicly readable, so callers can inspect the errors from the last run; only this class
        /// replaces the list.
        /// </summary>
        public List<ResultInfo> ResultInfo
        {
            get { return _resultInfo; }
            private set { _resultInfo = value; }
        }

        #endregion Properties

        public override SimulatorBase GetSimulator()
        {
            // Returns a new simulator on every call.
            return new MathDifferentiationSimulator(this);
        }
    }

    public class MathDifferentiationSimulator : SimulatorBase
    {
        public MathDifferentiationSimulator(MathDifferentiation cmd)
            : base(cmd)
        {
        }

        /// <summary>
        /// Adds one validation result set for InputX and one for InputY, passing fix through,
        /// before the base validation.
        /// </summary>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked
                (ExecCommand.CommandParameters13["InputX"], Properties.Resource.ValidationStringInputXNotLinked, fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked
                (ExecCommand.CommandParameters13["InputY"], Properties.Resource.ValidationStringInputYNotLinked, fix));

            base.Validate(simulatorData, fix);
        }
    }
}

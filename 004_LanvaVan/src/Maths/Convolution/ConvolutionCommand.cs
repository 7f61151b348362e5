/*
 * Turns a sampled current signal into a convolved current and exposes the result as an output
 * signal parameter. Current, Time, the selected ConvolutionType and the output are all held in
 * CommandParameters13, and the properties below read and write those entries. Setting
 * ConvolutionType swaps in the extra dynamic parameters that the chosen method needs. OnStart
 * derives the sample spacing from Time and dispatches to a Convolution routine. Setting Parent
 * links a child SignalSetCommand to signals of the nearest enclosing command that is not a
 * ConvolutionCommand, and ConvolutionSimulator reports unlinked inputs and negative physical
 * constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Convolution
{
    /// <summary>
    /// Performs a convolution math function
    /// </summary>
    [Serializable]
    public class ConvolutionCommand : ExecCommandBase, IRerunableExecCommand, IRealtimeBehaviorSupport, ISimulatable, IEditable
    {
        #region Class ConvolutionCommandParameterNames
        /// <summary>
        /// These names equal the keys that the constructor, the properties and the simulator use as
        /// string literals for CommandParameters13 lookups.
        /// </summary>
        public class ParameterNames
        {
            public const string Current = "Current";
            public const string Time = "Time";
            public const string ConvolutionType = "ConvolutionType";
            public const string Order = "Order";
            public const string Radius = "Radius";
            public const string Diffusion = "Diffusion";
            public const string RateConstant = "RateConstant";
            public const string ConvolutedCurrent = "ConvolutedCurrent";
        }
        #endregion

        #region Constructor

        //-------------------------------------------------------
        public ConvolutionCommand()
            : base()
        {
            // The chained assignment gives Name, ViewDataID and LocalizedText the same string.
            LocalizedText = ViewDataID = Name = "ConvolutionCommand";

            // Current and Time are input signals in amperes and seconds, and OnStart expects them
            // to be sampled in step.
            CommandParameters13.Add(new CommandParameter("Current", "Current", new ParameterObject(new List<double>()) { }, IParameterDirection.In, "A", ParameterType.Signal));
            CommandParameters13.Add(new CommandParameter("Time", "Time", new ParameterObject(new List<double>()) { }, IParameterDirection.In, "s", ParameterType.Signal));

            // The constructor stores SemiDerivative directly and does not go through the
            // ConvolutionType setter, so no dynamic parameters exist yet. SemiDerivative needs
            // none.
            CommandParameters13.Add(new CommandParameter("ConvolutionType", "ConvolutionType", new ParameterObject(ConvolutionTypes.SemiDerivative), IParameterDirection.In));

            // This is the only output parameter, and OnStart replaces its list on each run.
            CommandParameters13.Add(new CommandParameter("ConvolutedCurrent", "ConvolutedCurrent", new ParameterObject(new List<double>()) { }, IParameterDirection.Out, ParameterType.Signal));
            CommandParameters13["ConvolutedCurrent"].Text = Resource.ConvolutionCommand_ConvolutedCurrent;
            // This runs after every parameter has been added, so that all four get this command as
            // their parent.
            CommandParameters13.SetParent(this);
        }
        #endregion

        #region Method OnStart
        protected override void OnStart(object[] args)
        {
            base.OnStart(args);

            // Empty or null inputs end the run early, and ConvolutedCurrent keeps whatever value
            // it held before.
            if (Current == null || Current.Count == 0 || Time == null || Time.Count == 0)
                return;
            // This is the mean spacing between time samples, not a frequency. For example, Time
            // from 0 to 1 s over 11 samples gives (1 - 0) / 10 = 0.1 s.
            double sampleRate = (Time.Last() - Time.First()) / (Time.Count - 1);
            // There is no default branch, so a value outside the enum leaves ConvolutedCurrent
            // unchanged.
            switch (ConvolutionType)
            {
                // The semi-derivative and the semi-integral are the Frlt routine with a fixed
                // order of +0.5 and -0.5, and neither reads the Order parameter.
                case ConvolutionTypes.SemiDerivative:
                    ConvolutedCurrent = Convolution.FrltDifferintegration(0.5, Current, sampleRate);
                    break;
                case ConvolutionTypes.SemiIntegral:
                    ConvolutedCurrent = Convolution.FrltDifferintegration(-0.5, Current, sampleRate);
                    break;
                case ConvolutionTypes.G0Differintegration:
                    // Order returns NaN when no Order parameter exists, so this case relies on the
                    // ConvolutionType setter having added it.
                    ConvolutedCurrent = Convolution.G0Differintegration(Order, Current, sampleRate);
                    break;
                case ConvolutionTypes.FrltDifferintegration:
                    ConvolutedCurrent = Convolution.FrltDifferintegration(Order, Current, sampleRate);
                    break;
                case ConvolutionTypes.Spherical:
                    // Radius and Diffusion are passed through as stored, together with the literal
                    // 1.
                    ConvolutedCurrent = Convolution.Spherical(Current, sampleRate, 1, Radius, Diffusion);
                    break;
                case ConvolutionTypes.Kinetic:
                    ConvolutedCurrent = Convolution.Kinetic(Current, sampleRate, RateConstant);
                    break;
            }
        }
        #endregion

        #region Property ConvolutionType
        /// <summary>
        /// The converter below supplies the localized display names shown for these values.
        /// </summary>
        [TypeConverter(typeof(ConvolutionTypesConverter))]
        public enum ConvolutionTypes
        {
            SemiDerivative,
            SemiIntegral,
            G0Differintegration,
            FrltDifferintegration,
            Spherical,
            Kinetic
        }

        public class ConvolutionTypesConverter : EnumTypeConverter<ConvolutionTypes>
        {
            /// <summary>
            /// This starts from the base mapping and adds one localized display string per enum
            /// value. Dictionary.Add throws if two resource strings are equal or if the base
            /// already holds one of the keys.
            /// </summary>
            protected override Dictionary<string, ConvolutionTypes> GetDictionary()
            {
                Dictionary<string, ConvolutionTypes> result = base.GetDictionary();
                result.Add(Resource.ConvolutionTypes_SemiDerivative, ConvolutionTypes.SemiDerivative);
                result.Add(Resource.ConvolutionTypes_SemiIntegral, ConvolutionTypes.SemiIntegral);
                result.Add(Resource.ConvolutionTypes_G0Differintegration, ConvolutionTypes.G0Differintegration);
                result.Add(Resource.ConvolutionTypes_FrltDifferintegration, ConvolutionTypes.FrltDifferintegration);
                result.Add(Resource.ConvolutionTypes_Spherical, ConvolutionTypes.Spherical);
                result.Add(Resource.ConvolutionTypes_Kinetic, ConvolutionTypes.Kinetic);
                return result;
            }
        }

        #endregion

        #region Command parameter Current
        public IList<double> Current
        {
            get
            {
                return (IList<double>)CommandParameters13["Current"].Value;
            }
            set
            {
                CommandParameters13["Current"].Value = value;
            }
        }
        #endregion

        #region Command parameter Time
        public IList<double> Time
        {
            get
            {
                return (IList<double>)CommandParameters13["Time"].Value;
            }
            set
            {
                CommandParameters13["Time"].Value = value;
            }
        }
        #endregion

        #region Command parameter Type
        public ConvolutionTypes ConvolutionType
        {
            get
            {
                // The stored object is cast straight to the enum, so the parameter must hold a
                // ConvolutionTypes value.
                return (ConvolutionTypes)CommandParameters13["ConvolutionType"].Value;
            }
            set
            {
                CommandParameters13["ConvolutionType"].Value = value;
                // All dynamic parameters are removed first, and only the ones the new type needs
                // are added back. Parameters of the same name are reused, so their values survive.
                // For example, switching from G0 to Frlt keeps Order, but going Spherical, then
                // Kinetic, then Spherical drops Radius and Diffusion at the Kinetic step and
                // recreates them with their defaults.
                CommandParameters13 parameters = CommandParameters13.RemoveDynamic(this);
                CommandParameters13 list = new CommandParameters13();
                // SemiDerivative and SemiIntegral add nothing, which leaves no dynamic parameters
                // at all.
                switch (value)
                {
                    case ConvolutionTypes.G0Differintegration:
                    case ConvolutionTypes.FrltDifferintegration:
                        // When Order is not being reused, it starts at -0.5.
                        list.Add(parameters.FirstOrDefault(cp => cp.Name == "Order") ?? new CommandParameter("Order", "Order", new ParameterObject<double>(-0.5), IParameterDirection.In));
                        break;
                    case ConvolutionTypes.Spherical:
                        list.Add(parameters.FirstOrDefault(cp => cp.Name == "Radius") ?? new CommandParameter("Radius", "Radius", new ParameterObject<double>(0.001), IParameterDirection.In));
                        list.Add(parameters.FirstOrDefault(cp => cp.Name == "Diffusion") ?? new CommandParameter("Diffusion", "Diffusion", new ParameterObject<double>(0.000000001), IParameterDirection.In));
                        break;
                    case ConvolutionTypes.Kinetic:
                        list.Add(parameters.FirstOrDefault(cp => cp.Name == "RateConstant") ?? new CommandParameter("RateConstant", "RateConstant", new ParameterObject<double>(0.001), IParameterDirection.In));
                        break;
                }
                // The reduced list is added back even when it is empty, and even when the type did
                // not change.
                CommandParameters13.AddDynamic(this, list);
            }
        }

        #region Property Order
        /// <summary>
        /// Returns NaN when the current ConvolutionType has no Order parameter. The setter silently
        /// ignores the value in that case, so ConvolutionType must be set before Order. The same
        /// rule holds for Radius, Diffusion and RateConstant.
        /// </summary>
        public double Order
        {
            get
            {
                if (!CommandParameters13.Contains("Order"))
                    return double.NaN;
                return CommandParameters13["Order"].ValueAsDouble;
            }
            set
            {
                if (CommandParameters13.Contains("Order"))
                    CommandParameters13["Order"].Value = value;
            }
        }
        #endregion

        #region Property Radius
        public double Radius
        {
            get
            {
                if (!CommandParameters13.Contains("Radius"))
                    return double.NaN;
                return CommandParameters13["Radius"].ValueAsDouble;
            }
            set
            {
                if (CommandParameters13.Contains("Radius"))
                    CommandParameters13["Radius"].Value = value;
            }
        }
        #endregion

        #region Property Diffusion
        public double Diffusion
        {
            get
            {
                if (!CommandParameters13.Contains("Diffusion"))
                    return double.NaN;
                return CommandParameters13["Diffusion"].ValueAsDouble;
            }
            set
            {
                if (CommandParameters13.Contains("Diffusion"))
                    CommandParameters13["Diffusion"].Value = value;
            }
        }
        #endregion

        #region Property RateConstant
        public double RateConstant
        {
            get
            {
                if (!CommandParameters13.Contains("RateConstant"))
                    return double.NaN;
                return CommandParameters13["RateConstant"].ValueAsDouble;
            }
            set
            {
                if (CommandParameters13.Contains("RateConstant"))
                    CommandParameters13["RateConstant"].Value = value;
            }
        }
        #endregion

        #endregion

        #region Command parameter ConvolvedCurrent
        public IList<double> ConvolutedCurrent
        {
            get
            {
                return (IList<double>)CommandParameters13["ConvolutedCurrent"].Value;
            }
            set
            {
                CommandParameters13["ConvolutedCurrent"].Value = value;
            }
        }
        #endregion

        #region Commandparameter EnumCommandType

        /// <summary>
        /// Reports this command as a math command.
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Math;
            }
        }
        #endregion

        #region Property Parent
        public override LanvaVan.Utils.Sequencer.IExecCommand Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // The base parent is stored first, so that the walk below starts from the new
                // value.
                base.Parent = value;
                // Nested ConvolutionCommands are skipped so that linking uses the signals of the
                // first non-convolution ancestor. If every ancestor is a ConvolutionCommand, the
                // walk reaches null and nothing is linked.
                IExecCommand currentChain = Parent;
                while (currentChain is ConvolutionCommand)
                    currentChain = currentChain.Parent;
                if (currentChain != null)
                {
                    // Only the first child named SignalSetCommand is linked, and a command without
                    // such a child is left alone.
                    ICommand command = Commands.FirstOrDefault(child => child.Name == "SignalSetCommand");
                    if (command != null)
                    {         
                        // target is always EI_0.CalcPotential, SetpointApplied or CalcTime                 
                        ICommandParameter signalCommandParameter = currentChain.CommandParameters13.FindSignal("EI_0.CalcPotential");
                        if(signalCommandParameter == null)
                        {
                            // SetpointApplied is used only when its unit is exactly "V". The
                            // null-conditional operator makes a missing parameter fail this test
                            // instead of throwing.
                            ICommandParameter potentialCommandParameter = currentChain.CommandParameters13.FindSignal("SetpointApplied");
                            if(potentialCommandParameter?.Unit == "V")
                                signalCommandParameter = potentialCommandParameter;
                        }
                        ICommandParameter timeCommandParameter = currentChain.CommandParameters13.FindSignal("CalcTime");
                        // X prefers the potential signal and falls back to CalcTime. For example,
                        // with only CalcTime present, both X and Z link to CalcTime.
                        if(signalCommandParameter != null)
                            command.CommandParameters13["X"].LinkTo(signalCommandParameter);
                        else if(timeCommandParameter != null)
                            command.CommandParameters13["X"].LinkTo(timeCommandParameter);
                        // Z is linked only to CalcTime, and it stays unlinked when that signal is
                        // absent.
                        if (timeCommandParameter != null)
                            command.CommandParameters13["Z"].LinkTo(timeCommandParameter);
                    }
                }
            }
        }
        #endregion

        #region Implementation of IEditable
        /// <summary>
        /// Each call builds a new editor bound to this command.
        /// </summary>
        public IAnalysisEditor GetAnalysisEditor()
        {
            return new ConvolutionEditorControl(this);
        }
        #endregion

        #region Implementation of ISimulatable
        /// <summary>
        /// Each call builds a new simulator that validates this command.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new ConvolutionSimulator(this);
        }
        #endregion
    }

    /// <summary>
    /// Validates a ConvolutionCommand through the base simulator, which exposes the command as
    /// ExecCommand.
    /// </summary>
    public class ConvolutionSimulator : SimulatorBase
    {
        #region Konstruktor
        public ConvolutionSimulator(ConvolutionCommand command)
            : base(command)
        {
            // nothing todo
        }
        #endregion

        #region implementation of Simulatable

        #region Method Validate
        /// <summary>
        /// Problems are added to simulatorData as Error results, and Validate does not stop at the
        /// first one. The fix flag is not used here and is only forwarded to the base validation.
        /// </summary>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            ICommandParameter currentICommandParameter = ExecCommand.CommandParameters13["Current"];
            // Current counts as unlinked when every referencing parameter is an input. Because All
            // returns true on an empty sequence, a parameter with no references at all is also
            // reported.
            if (CommandModel.FindAllReferencingCommandParameters(ExecCommand, currentICommandParameter.Parameter).All(
                cp => cp.Direction == IParameterDirection.In))
            {
                string message = Resource.ConvolutionSimulator_CurrentNotLinked;
                simulatorData.ResultInfoList.Add(new LanvaVan.Utils.Sequencer.ResultInfo(
                    LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error,
                    message, ExecCommand));
            }
            ICommandParameter timeICommandParameter = ExecCommand.CommandParameters13["Time"];
            // Time follows the same rule as Current, because OnStart needs both signals to derive
            // the spacing and feed the routine.
            if (CommandModel.FindAllReferencingCommandParameters(ExecCommand, timeICommandParameter.Parameter).All(
                cp => cp.Direction == IParameterDirection.In))
            {
                string message = Resource.ConvolutionSimulator_TimeNotLinked;
                simulatorData.ResultInfoList.Add(new LanvaVan.Utils.Sequencer.ResultInfo(
                    LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error,
                    message, ExecCommand));
            }
            // Radius is checked only when the Spherical type has added it. Zero passes, and only
            // negative values are errors.
            if (ExecCommand.CommandParameters13.Contains("Radius") && ExecCommand.CommandParameters13["Radius"].ValueAsDouble < 0)
            {
                string message = Resource.ConvolutionSimulator_RadiusTooSmall;
                simulatorData.ResultInfoList.Add(new LanvaVan.Utils.Sequencer.ResultInfo(
                    LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error,
                    message, ExecCommand));
            }
            // Diffusion is checked only while the parameter exists, and, as with Radius, zero is
            // accepted.
            if (ExecCommand.CommandParameters13.Contains("Diffusion") && ExecCommand.CommandParameters13["Diffusion"].ValueAsDouble < 0)
            {
                string message = Resource.ConvolutionSimulator_DiffusionTooSmall;
                simulatorData.ResultInfoList.Add(new LanvaVan.Utils.Sequencer.ResultInfo(
                    LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error,
                    message, ExecCommand));
            }
            // RateConstant exists only for the Kinetic type, and only negative values are flagged.
            if (ExecCommand.CommandParameters13.Contains("RateConstant") && ExecCommand.CommandParameters13["RateConstant"].ValueAsDouble < 0)
            {
                string message = Resource.ConvolutionSimulator_RateConstantTooSmall;
                simulatorData.ResultInfoList.Add(new LanvaVan.Utils.Sequencer.ResultInfo(
                    LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error,
                    message, ExecCommand));
            }
            // The base validation runs after the convolution-specific checks, so its results
            // follow these messages in ResultInfoList.
            base.Validate(simulatorData, fix);
        }
        #endregion

        #endregion
    }
}

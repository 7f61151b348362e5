using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// FunctionHandler that applies a DC setpoint on the electrochemical interface of an
    /// <see cref="Instrument"/>. One class serves the four flavours of the procedure editor
    /// (FHSetSetpointPotential, FHSetSetpointCurrent, FHSetSetpointPower and
    /// FHSetSetpointResistance); they differ only in their view data id, which gives the
    /// <see cref="Mode"/> the step requires.
    /// </summary>
    [Serializable]
    [MainParameter("SetpointValue", "Setpoint value", false)]
    public class FHSetSetpoint : FunctionHandler, ISetElectroChemicalInterface, ISimulatable, ISetpointApplier
    {
        /// <summary>
        /// Id the embedded function handler is created from (see <see cref="Function.Autolab_SetSetpoint"/>).
        /// </summary>
        private const int FunctionIdSetSetpoint = 0x20201;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetSetpoint" /> class.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />.</param>
        public FHSetSetpoint(Instrument instrument)
            : base("FHSetSetpoint", FunctionIdSetSetpoint)
        {
            ViewDataID = "FHSetSetpoint";

            // The order of the adds gives the embedded slots and must match ParameterIndices.
            CommandParameters13.Add(new CommandHParameter(ParameterNames.ElectroChemicalInterface, "ElectroChemicalInterface", new HObjectParameter(null)));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.SetpointInput, "SetpointInput", new HObjectParameter(null), true));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.SetpointValue, "SetpointValue", new HSetpointParameter(0.0), IParameterDirection.In, ModeTypeConverter.ToUnit(Mode)));

            // Linking replaces the parameters at the interface and input indices, so it runs after
            // the adds.
            SetElectroChemicalInterface(instrument);

            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetSetpoint"/> class on the default instrument.
        /// </summary>
        public FHSetSetpoint()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetSetpoint"/> class with the specified setpoint value.
        /// </summary>
        /// <param name="setpointValue">The setpoint to apply, in the unit of the step's mode.</param>
        public FHSetSetpoint(double setpointValue)
            : this()
        {
            this.SetpointValue = setpointValue;
        }
        #endregion Constructors

        /// <summary>
        /// Links the interface and its dynamic setpoint of the given instrument.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />.</param>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            // Without an instrument or interface both links are reset rather than left pointing at
            // a previous interface.
            if (instrument != null && instrument.ElectrochemicalInterface != null)
            {
                EIParameters eiParameters = instrument.ElectrochemicalInterface.EIParameters;
                UnLinkAndLinkWithCommandHParameter((int)ParameterIndices.ElectroChemInterface, eiParameters.ElectrochemicalInterfaceAsCommandParameter);
                CommandHParameter setpoint = eiParameters.SetpointParameters.GetAsCommandHParameter(SystemSignal.FastSetpoint.ToString());
                if (setpoint != null)
                {
                    UnLinkAndLinkWithCommandHParameter((int)ParameterIndices.SetpointInput, setpoint);
                }
                else
                {
                    UnLinkAndResetParameter((int)ParameterIndices.SetpointInput);
                }
            }
            else
            {
                UnLinkAndResetParameter((int)ParameterIndices.ElectroChemInterface);
                UnLinkAndResetParameter((int)ParameterIndices.SetpointInput);
            }
        }

        [Description("Specifies the electrochemical interface.")]
        [Category("Configuration")]
        public HEI ElectroChemicalInterface
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.ElectroChemInterface].Value as HEI;
            }
        }

        /// <summary>
        /// The setpoint of the interface the value is applied to.
        /// </summary>
        [Description("Setpoint input of the electrochemical interface.")]
        [Category("Configuration")]
        public HEISetpoint SetpointInput
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.SetpointInput].Value as HEISetpoint;
            }
            set
            {
                UnLinkAndLinkWithHObject((int)ParameterIndices.SetpointInput, value);
            }
        }

        /// <summary>
        /// The setpoint to apply, in the unit of <see cref="Mode"/>.
        /// </summary>
        [Description("Setpoint to apply.")]
        [Category("Configuration")]
        public double SetpointValue
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.SetpointValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.SetpointValue].Value = value;
            }
        }

        /// <summary>
        /// The mode of the interface this step requires, taken from its view data id; a plain
        /// FHSetSetpoint sets a potential.
        /// </summary>
        [Browsable(false)]
        public Mode Mode
        {
            get
            {
                switch (ViewDataID)
                {
                    case "FHSetSetpointCurrent":
                        return Mode.Galvanostatic;
                    case "FHSetSetpointPower":
                        return Mode.Constant_Power;
                    case "FHSetSetpointResistance":
                        return Mode.Constant_Resistance;
                    default:
                        return Mode.Potentiostatic;
                }
            }
        }

        /// <summary>
        /// Only a potential can be given relative to the reference or the open circuit potential.
        /// </summary>
        public bool CanApplyRelativeSetpoints => Mode == Mode.Potentiostatic;

        #region ISimulatable Members

        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimFHSetSetpoint(this);
        }

        #endregion ISimulatable Members

        /// <summary>
        /// These values must match the order of the CommandParameters13.Add calls in the constructor.
        /// </summary>
        private enum ParameterIndices
        {
            ElectroChemInterface = 0,
            SetpointInput,
            SetpointValue
        }

        /// <summary>
        /// Parameter names associated with inputs and outputs.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameter name for the <see cref="FHSetSetpoint.ElectroChemicalInterface"/>.
            /// </summary>
            public const string ElectroChemicalInterface = "Electrochemical interface";
            /// <summary>
            /// Parameter name for the <see cref="FHSetSetpoint.SetpointInput"/>.
            /// </summary>
            public const string SetpointInput = "Setpoint input";
            /// <summary>
            /// Parameter name for the <see cref="FHSetSetpoint.SetpointValue"/>.
            /// </summary>
            public const string SetpointValue = "Setpoint value";
        }
    }
}

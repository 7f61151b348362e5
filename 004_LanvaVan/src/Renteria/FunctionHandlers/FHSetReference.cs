using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// FunctionHandler to set a new reference for a specific <see cref="Instrument"/>.
    /// </summary>
    [Serializable]
    [MainParameter("ReferencePotential", "ReferenceValue", false)]
    public class FHSetReference : FunctionHandler, ISetElectroChemicalInterface, ISimulatable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetReference" /> class.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />.</param>
        public FHSetReference(Instrument instrument)
            : base("FHSetReference", 132354)
        {
            // Registration order matters: the ElectroChemInterface parameter must be added first
            // and the reference value second, because ParameterIndices addresses them by position
            // 0 and 1.
            ViewDataID = "FHSetReference";

            CommandParameters13.Add(new CommandHParameter(ParameterNames.ParamName_ElectroChemicalInterface, "ElectroChemicalInterface", new HObjectParameter(null)));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.ParamName_Value, "ReferencePotential", new HDoubleParameter(0.0), IParameterDirection.In));

            // This runs after the parameters are added, because linking replaces the parameter at
            // index 0. A null instrument, or one with no interface, leaves that parameter reset.
            SetElectroChemicalInterface(instrument);

            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetReference"/> class.
        /// </summary>
        public FHSetReference()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetReference"/> class with the specified instrument and setpoint value.
        /// </summary>
        /// <param name="setpointValue">A double value to set.</param>
        public FHSetReference(double setpointValue)
            : this()
        {
            // The value is written after the chained constructor has linked the interface, so it
            // lands on the parameter at ReferenceValue's index.
            this.ReferencePotential = setpointValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSetReference"/> class with the specified value.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />.</param>
        /// <param name="setpointValue">A double value to set.</param>
        public FHSetReference(Instrument instrument, double setpointValue)
            : this(instrument)
        {
            this.ReferencePotential = setpointValue;
        }
        #endregion Constructors

        /// <summary>
        /// Sets the electro chemical interface.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />.</param>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            // Both the instrument and its interface must be non-null before linking. Otherwise the
            // parameter is unlinked and reset rather than left pointing at a previous interface.
            if (instrument != null && instrument.ElectrochemicalInterface != null)
            {
                UnLinkAndLinkWithCommandHParameter((int)ParameterIndices.ElectroChemInterface, instrument.ElectrochemicalInterface.EIParameters.ElectrochemicalInterfaceAsCommandParameter);
            }
            else
            {
                UnLinkAndResetParameter((int)ParameterIndices.ElectroChemInterface);
            }
        }

        [Description("Specifies the electrochemical interface.")]
        [Category("Configuration")]
        public HEI ElectroChemicalInterface
        {
            get
            {
                // The "as" cast yields null when the parameter holds no HEI, for example after a
                // reset.
                return CommandParameters13[(int)ParameterIndices.ElectroChemInterface].Value as HEI;
            }
            private set
            {
                if (value != null)
                {
                    UnLinkAndLinkWithCommandHParameter((int)ParameterIndices.ElectroChemInterface, value.EIParameters.ElectrochemicalInterfaceAsCommandParameter);
                }
                else
                {
                    UnLinkAndResetParameter((int)ParameterIndices.ElectroChemInterface);
                }
            }
        }

        [Description("Reference potential on ElectrInt.")]
        [Category("Configuration")]
        public double ReferencePotential
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.ReferenceValue].ValueAsDouble;
            }
            set
            {
                // The value is stored in the command parameter itself, so it travels with the
                // parameter list rather than living in a field.
                CommandParameters13[(int)ParameterIndices.ReferenceValue].Value = value;
            }
        }
        #region ISimulatable Members

        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimFHSetReference(this);
        }

        #endregion ISimulatable Members

        /// <summary>
        /// These values must match the order of the CommandParameters.Add calls in the constructor.
        /// </summary>
        private enum ParameterIndices
        {
            ElectroChemInterface = 0,
            ReferenceValue
        }

        protected override CommandUpdater CreateCommandUpdater()
        {
            // The command updater is created with a poll time of 1000.
            return new CommandUpdater(this, 1000);
        }

        /// <summary>
        /// Parameter names associated with inputs and outputs.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameter name for the <see cref="FHSetReference.ElectroChemicalInterface"/>.
            /// </summary>
            public const string ParamName_ElectroChemicalInterface = "Electrochemical interface";
            /// <summary>
            /// Parameter name for <see cref="FHSetReference.ReferencePotential"/>
            /// </summary>
            public const string ParamName_Value = "ReferenceValue";
        }
    }
}

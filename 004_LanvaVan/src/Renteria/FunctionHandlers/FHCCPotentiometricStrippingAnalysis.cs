using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using LanvaVan.Renteria.Simulation;
using System.Xml.Schema;


namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
	/// Implementation of the function handler FHCCPotentiometricStrippingAnalysis.
	/// </summary>
    [Serializable]
    public class FHCCPotentiometricStrippingAnalysis : FHPotentiometricStrippingAnalysis, ISetElectroChemicalInterface
    {

        #region Constructors
        /// <summary>
        /// Constructor using the default command name.
        /// </summary>
        public FHCCPotentiometricStrippingAnalysis(Instrument instrument)
            : this("CCPotentiostaticStrippingAnalysis", instrument)
        { 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FHCCPotentiometricStrippingAnalysis(string name, Instrument instrument)
            : base(name , instrument)
        {
            // These parameters are added after the base ones, so they must stay in the order given
            // by ParameterIndicesCC.
            CommandParameters13.Add ( new CommandHParameter (ParameterNames.ConstantCurrent , 
                "ConstantCurrent" , new HDoubleParameter ( -0.000001 ) , IParameterDirection.In ) );
            CommandParameters13.Add(new CommandHParameter(ParameterNames.ElectroChemicalInterface,
                "ElectroChemicalInterface",
                new HObjectParameter(null)));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.Setpoint,
                "SetpointInput" , new HObjectParameter (null), true));
            CommandParameters13.SetParent(this);
            // Set the EI to main EI
            this.SetElectroChemicalInterface(instrument);
            // Set the autocurrentrange to on as default
            AutoCurrentRangeOnOff = OnOff.On;
        }
        /// <summary>
        /// Default constructor for the Paired functions. Do not use it for optimization reasons.
        /// It is only needed for deserialization of the pairing function.
        /// </summary>
        public FHCCPotentiometricStrippingAnalysis()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }

        #endregion Constructors


        #region Parameter indices
        /// <summary>
        /// Wrapping parameter indices as enum.
        /// </summary>
        private enum ParameterIndicesCC
        {
            /// <summary>
            /// Indices go on after the seven base parameters in add order; SetpointValue is the
            /// index of the constant current parameter.
            /// </summary>
            SetpointValue = 7,
            ElectroChemInterface = 8,
            SetpointInput = 9,
        }
        #endregion parameter indices

        #region Parameter names
        /// <summary>
        /// Collecting parameter names as constants.
        /// </summary>
        public class ParameterNames
        {

            /// <summary>
            /// Name of parameter ConstantCurrent
            /// </summary>
            public const string ConstantCurrent = "Constant current";
            /// <summary>
            /// Name of parameter Electrochemical Interface to use
            /// </summary>
            public const string ElectroChemicalInterface = "Electrochemical interface";
            /// <summary>
            /// Name of parameter Setpoint input
            /// </summary>
            public const string Setpoint = "Setpoint input";
        }
        #endregion parameter names

        #region Properties

        /// <summary>
        /// Constant current signal
        /// </summary>
        [Description("Get or set the constant current.")]
        [Category("Configuration")]
        public double ConstantCurrent
        {
            get
            {
                return ( this.CommandParameters13[ParameterNames.ConstantCurrent].ValueAsDouble);
            } set
            {
                this.CommandParameters13 [ParameterNames.ConstantCurrent].Value = value;
            }
        }

        /// <summary>
        /// Input Setpoint
        /// </summary>
        [Description("Specifies setpoint to use.")]
        [Category("Parameters - optional")]
        public HEISetpoint SetpointInput
        {
            get
            {
                return CommandParameters13[(int)ParameterIndicesCC.SetpointInput].Value as HEISetpoint;
            }
            set
            {
                // Linking a setpoint also links its interface; clearing it also clears the
                // interface.
                this.UnLinkAndLinkWithHObject((int)ParameterIndicesCC.SetpointInput, value);

                if (value == null)
                {
                    this.ElectroChemicalInterface = null;
                    return;
                }
                this.ElectroChemicalInterface = value.HEI;
            }
        }

        #endregion Properties

        /// <summary>
        /// See derived function for details.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            // Set before the base sync so the embedded object is in constant-current mode when the
            // shared fields are sent.
            this.EPotentiometricStrippingAnalysis.Ccmode = true;
            base.SyncHostToEmbedded();
        }

        /// <summary>
        /// Prepares the Pair. Change command state to restart when ok, return false when pair cannot be restarted.
        /// </summary>
        public override bool PreStart()
        {
            // Now that we know the constant current we can set the current range
            if (this.AutoCurrentRangeOnOff == OnOff.On)
            {
                // The range is chosen from the size of the current, since the default current is
                // negative.
                CurrentRange current = LanvaVan.Renteria.AutolabHardware.CurrentRangeProperties.FindBestCurrentRange(this.ElectroChemicalInterface.FindSignalModuleCurrentRangeProperties(), Math.Abs(ConstantCurrent));
                this.EPotentiometricStrippingAnalysis.AutoCurrentRange = current;
            }
            return base.PreStart();
        }


        /// <summary>
        /// Function to obtain correct Simulator object
        /// </summary>
        /// <returns>Simulator object</returns>
        public override SimulatorBase GetSimulator()
        {
            return new SimFHCCPotentiometricStrippingAnalysis(this);
        }

        /// <summary>
        /// Link electro chemical interface both in the command and in the embedded object level.
        /// </summary>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            if (instrument != null)
            {
                // Realize the EI connection via actual Setpoint of instrument
                UnLinkAndLinkWithCommandHParameter((int)ParameterIndicesCC.ElectroChemInterface, instrument.ElectrochemicalInterface.EIParameters.ElectrochemicalInterfaceAsCommandParameter );
                // The interface's fast setpoint is the default setpoint input.
                UnLinkAndLinkWithCommandHParameter((int)ParameterIndicesCC.SetpointInput, instrument.ElectrochemicalInterface.EIParameters.SetpointParameters.GetAsCommandHParameter(SystemSignal.FastSetpoint.ToString()));
            }
            else
            {
                UnLinkAndResetParameter((int)ParameterIndicesCC.ElectroChemInterface);
                UnLinkAndResetParameter((int)ParameterIndicesCC.SetpointInput);
            }
        }

        /// <summary>
        /// Get the electro chemical interface to use, might be set via SetpointInput
        /// </summary>
        [Description("Specifies the electrochemical interface.")]
        [Category("Configuration")]
        public HEI ElectroChemicalInterface
        {
            get
            {
                // An interface that is linked directly comes first; otherwise it is taken from the
                // setpoint and cached in the parameter.
                HEI currentEI = CommandParameters13[(int)ParameterIndicesCC.ElectroChemInterface].Value
                    as HEI;
                if (currentEI != null)
                {
                    return currentEI;
                }
                // No input EI linked, Obtain EI from setpoint
                HEISetpoint sp = SetpointInput;
                if (sp == null)
                {   // reset CP
                    // With neither an interface nor a setpoint, the interface parameter is reset
                    // so no stale link is left.
                    this.ElectroChemicalInterface = null;
                    return null;
                }

                currentEI = sp.HEI;
                this.ElectroChemicalInterface = currentEI;
                return currentEI;
            }
            private set
            {
                if (value != null)
                {
                    // Realize the EI connection via actual Setpoint of instrument
                    UnLinkAndLinkWithCommandHParameter((int)ParameterIndicesCC.ElectroChemInterface, value.EIParameters.ElectrochemicalInterfaceAsCommandParameter);
                }
                else
                {
                    UnLinkAndResetParameter((int)ParameterIndicesCC.ElectroChemInterface);
                }
            }
        }


       

    }
}

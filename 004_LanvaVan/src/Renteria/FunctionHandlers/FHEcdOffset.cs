using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Renteria.FunctionHandlers.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
        
namespace LanvaVan.Renteria.FunctionHandlers
{       
    /// <summary>
    /// Writes a single offset current into the ECD module during a hold. The ECD is looked up from
    /// the interface when the handler is built and again after deserialization.
    /// </summary>
    [Serializable]
    public class FHEcdOffset : FHHold, IDeserializationCallback
    {        
        HECD _hEcd;
        HEI _hei;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FHEcdOffset"/> class.
        /// </summary>
        public FHEcdOffset()
            : this(TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHEcdOffset"/> class.
        /// </summary>
        /// <param name="hei">The electrochemical interface.</param>
        public FHEcdOffset(HEI hei)
        {
            HEI = hei;
            // The ECD stays null when the interface has none; ActOnCommandInHold2 then throws and
            // the simulator reports an error.
            if (hei.AdditionalRenteriaModules.Contains<HECD>())
            {
                HEcd = hei.AdditionalRenteriaModules.FindModule<HECD>();
            }
            LocalizedText = Name = "FHEcdOffset";
            // The default offset is 0 A. The value is stored as a double, and the OffsetCurrent
            // getter depends on that cast.
            CommandParameters13.Add(
                new CommandParameter(
            "OffsetCurrent", "OffsetCurrent", new ParameterObject(0d), IParameterDirection.In, 
                    ParameterType.None));
            // sets parent for all parameters
            CommandParameters13.SetParent(this);

        }

        #endregion


        /// <summary>
        /// Sets or gets the HEcd property
        /// </summary>
        public HECD HEcd
        {
            get { return _hEcd; }
            set { _hEcd = value; }
        }

        /// <summary>
        /// Sets or gets the HEi.
        /// </summary>
        public HEI HEI
        {
            get { return _hei; }
            set { _hei = value; }
        }

        #region CommandParameter Members
        /// <summary>
        /// Gets or sets the offset current.
        /// Command parameter.
        /// </summary>
        /// <value>The offset current.</value>
        [Description("Offset current")]
        [Category("Parameters")]
        public double OffsetCurrent
        {
            get
            {                
                return (double) CommandParameters13["OffsetCurrent"].Value;
            }
            set
            {                
                CommandParameters13["OffsetCurrent"].Value = value;
            }
        }

        /// <summary>
        /// Names of the function handler's configurable parameters.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Name FHEcdOffset parameter <see cref="FHEcdOffset.OffsetCurrent"/>.
            /// </summary>
            public const string OffsetCurrent = "OffsetCurrent";
        }

        #endregion


        /// <summary>
        /// Execute hold 2 commands. Sets the offset current
        /// directly to the object model
        /// </summary>
        public override void ActOnCommandInHold2()
        {
            if (HEcd == null)
            {
                throw new ApkException("No ECD available");
            }

            // Connects and initializes the ECD only for this step, then releases it after Done, so
            // the step does not keep a reference open.
            this.HEcd.CreateOrAddRefEmbObject(EFunctionHandler.FunctionCallLayer);
            if (!HEcd.IsInitialized)
            {
                HEcd.Initialize();
                }
            var eEcd = this.HEcd.ECD;    
            // The value is sent in amperes; the simulator rejects any value outside ±1e-6 A.
            eEcd.OffsetCurrent = OffsetCurrent; // value is checked to be inside a specified range.
              
            Done();
            HEcd.ReleaseConnection();
        }

        /// <summary>
        /// Gets the simulator.
        /// </summary>
        /// <returns></returns>
        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHEcdOffset(this);
        }


        #region IDeserializationCallback Members

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // Needs _hei to be restored by this point; the ECD is found again only if it was not
            // serialized along with the handler.
            if ((_hEcd == null) && (_hei.AdditionalRenteriaModules.Contains<HECD>()))
            {
                HEcd = _hei.AdditionalRenteriaModules.FindModule<HECD>();
            }
        }

        #endregion

        /// <inheritdoc />
        public override bool AlwaysNeedsEmbeddedObject
        {
            get
            {
                return true;
            }
        }
    }


}

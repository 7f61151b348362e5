using System;
using System.ComponentModel;

using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Apk;


namespace LanvaVan.Renteria
{
    /// <summary> BasePGStat (no BaseStat) </summary>
    [DefaultProperty("CellOnOff")]
    public class BasePGStat : BasePgstatBase, IBasePgstat
    {
        /// <summary>
        /// Each monitor remembers the last value seen so the matching Changed event fires only on a
        /// transition; all start at Off, so a first read of On raises the event.
        /// </summary>
        private readonly VariableMonitor _ecd = new VariableMonitor(OnOff.Off); //internal variable to store the actual state of the ecd property
        private readonly VariableMonitor _irComp = new VariableMonitor(OnOff.Off);  //internal variable to store the actual state of the IRCompenstation property
        private readonly VariableMonitor _manualCellSwitch = new VariableMonitor(OnOff.Off);    //internal variable to store the actual state of the manualcell switch
        private readonly VariableMonitor _oscillation = new VariableMonitor(OnOff.Off); //internal variable to store the actual state of the Oscillationproperty
        private readonly VariableMonitor _temperatureOvl = new VariableMonitor(OnOff.Off);  //internal variable to store the actual state of the temperatureoverload property
        private readonly VariableMonitor _voltageOverload = new VariableMonitor(OnOff.Off); //internal variable to store the actual state of the voltageoverload property

        /// <summary> IDs for static settings of the base pgstat </summary>
        private enum ID_SETTING : int 
        {          
            /// <summary> Setting of IRCompensation </summary>
            ID_IRCOMPENSATION = 1,
            /// <summary> Setting of I-Interrupt </summary>
            ID_I_INTERRUPT = 3,
            /// <summary> Setting of Oscillation protection </summary>
            ID_OSC_PROTECTION = 4,
            /// <summary> Setting of Feedback control </summary>
            ID_ENABLE_FBCTRL = 5,
            /// <summary> Setting of DSG </summary>
            ID_ENABLE_E_DSG = 6,
            /// <summary> Setting of E-SG </summary>
            ID_ENABLE_E_SG = 7,
            /// <summary> Setting of E-Ext </summary>
            ID_ENABLE_E_EXT = 8,
            /// <summary> Setting of ECD Mode </summary>
            ID_ECD_MODE = 9,
            /// <summary> Setting of display </summary>
            ID_ENABLE_DISPLAY = 10
        }

        /// <summary> IDs for readings of the base pgstat </summary>
        private enum ID_READ : int
        {
            /// <summary> Reading of oscillation </summary>
            ID_READ_OSC = 1,
            /// <summary> Reading of temperature overload </summary>
            ID_READ_TOVL = 2,
            /// <summary> Reading of manual cell switch status </summary>
            ID_READ_MANCELLSWITCH = 3,
            /// <summary> Reading of voltage overload </summary>
            ID_READ_VOVL = 4,
            /// <summary> Reading of current overload </summary>
            ID_READ_IOVL = 5
        }

        /// <summary> Ctor </summary>
        /// <param name="baseStatModule">BaseStat module (specific)</param>
        /// <param name="fcl">FCL</param>
        public BasePGStat(RenteriaModule baseStatModule, FunctionCallLayer fcl) : base (fcl)
        {
            // The embedded object is created as CBA only for CBA; every other basestat type is
            // created with the PGSTAT30 firmware code, regardless of what ToADKEmbeddedID would
            // give.
            if (baseStatModule == RenteriaModule.CBA)
                New(RenteriaModuleConvert.RENTERIA_MODULE.CBA);
            else
                New(RenteriaModuleConvert.RENTERIA_MODULE.PGSTAT30);
                
            // Set after New succeeds, so a failed creation throws before the type is recorded.
            TypeBaseStat = baseStatModule;
        }

        /// <summary> Release object </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // A zero handle means the embedded object was never created, so there is nothing to
            // delete.
            if (_handle != 0)
                Delete();
        }

        #region interface IBasePgstat

        /// <summary> Initialized the object using module properties of the first module, standard settings are used </summary>
        public void Initialize()
        {
            // Uses the factory properties at index 0 for this basestat type; if the lookup yields
            // something other than SignalModuleProperties, the "as" cast passes null on.
            SignalModuleProperties prop = RenteriaFactory.FindRenteriaModuleProperties(TypeBaseStat, 0) as SignalModuleProperties;
            Initialize(prop);
        }

        /// <summary> Initialized the object using module properties of the given module, standard settings are used </summary>
        /// <param name="p">Properties of the device</param>
        public void Initialize(SignalModuleProperties p)
        {
            // Defaults: potentiostatic mode, high-stability bandwidth, 1 mA current range, cell
            // off.
            Initialize(p, Mode.Potentiostatic, Bandwidth.High_Stability, CurrentRange.CR10_1mA, OnOff.Off);
        }

        /// <summary> Initialized the object using the standard renteria factory info of the module </summary>
        /// <param name="p">Properties of the device</param>
        /// <param name="mode">Control mode [Potentiostatic, Galvanostatic]</param>
        /// <param name="bandwidth"> Bandwidth [High, Normal]</param>
        /// <param name="currentRange"> Current Range </param>
        /// <param name="onoff">OnOff</param>
        public void Initialize(SignalModuleProperties p, Mode mode, Bandwidth bandwidth, CurrentRange currentRange, OnOff onoff)
        {
            // Hardware data settings are loaded before the mode, bandwidth, range and cell state
            // are written.
            InitializeHardwareDataSettings(p);
            Initialize(mode, BandwidthConvert.ToAdk(bandwidth), currentRange, OnOffConvert.ToADKOnOff(onoff));
        }
        #endregion

        // Checks if the module is a basepgstat
        public static bool IsBasePGStat(RenteriaModule module)
        {
            // This list differs from RenteriaModuleConvert.IsBasePGStat: it includes CBA and omits
            // PGSTAT100_9, PGSTAT30_9 and does not throw for non-main modules.
            if ((module == RenteriaModule.PGSTAT12) ||
                 (module == RenteriaModule.PGSTAT20) ||
                 (module == RenteriaModule.PGSTAT30) ||
                 (module == RenteriaModule.PGSTAT302) ||
                 (module == RenteriaModule.PGSTAT302N) ||
                 (module == RenteriaModule.PGSTAT302F) ||

                 (module == RenteriaModule.PGSTAT128N) ||

                 (module == RenteriaModule.PGSTAT100) ||
                 (module == RenteriaModule.PGSTAT100N) ||

                 (module == RenteriaModule.PGSTAT101) ||
                 (module == RenteriaModule.M101) ||

                 (module == RenteriaModule.PGSTAT204) ||
                 (module == RenteriaModule.M204) ||

                 (module == RenteriaModule.RENTERIA_IMP) ||

                 (module == RenteriaModule.CBA))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
		/// <c>EcdMode</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EcdMode</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Set ecd mode of the pgstat")]
        public OnOff EcdMode
        {
            get
            {
                // The monitor is updated on reads as well as writes, so a change made on the
                // device outside this object raises EcdModeChanged on the next read.
                OnOff result = this.GetSetting(ID_SETTING.ID_ECD_MODE);
                if (_ecd.Differs(result))
                    OnEcdModeChanged(_ecd.ValueChangeEventArgs());
                return result;
            }
            set
            {
                // The event is raised only after the device accepted the write; a failed write
                // throws before the monitor is updated.
                SetSetting(ID_SETTING.ID_ECD_MODE, value);
                if (_ecd.Differs(value))
                    OnEcdModeChanged(_ecd.ValueChangeEventArgs());
            }
        }
        /// <summary>Occurs when the value of the <see cref="EcdMode"/> property changes.</summary>
        public event ValueChangeEventHandler EcdModeChanged;

        #region CFactory - Helper
        protected void OnEcdModeChanged(ValueChangeEventArgs e)
        {
            if (EcdModeChanged != null)
                EcdModeChanged(this, e);
        }
        #endregion
        

        /// <summary>
		/// <c>Enable_E_Dsg</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableEDsg</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable/Disable the DSG-input on the PGStat")]
        public OnOff Enable_E_Dsg
        {
            get
            {
                return GetSetting(ID_SETTING.ID_ENABLE_E_DSG);
            }
            set
            {
                SetSetting(ID_SETTING.ID_ENABLE_E_DSG, value);
            }
        }
        /// <summary>
		/// <c>Enable_E_Ext</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableE_Ext</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable the external-input the pgstat")]
        public OnOff Enable_E_Ext
        {
            get
            {
                return GetSetting(ID_SETTING.ID_ENABLE_E_EXT);
            }
            set
            {
                SetSetting(ID_SETTING.ID_ENABLE_E_EXT, value);
            }
        }
        /// <summary>
		/// <c>Enable_E_SG</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableE_SG</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable the scangen-input the pgstat")]
        public OnOff Enable_E_SG
        {
            get
            {
                return GetSetting(ID_SETTING.ID_ENABLE_E_SG);
            }
            set
            {
                SetSetting(ID_SETTING.ID_ENABLE_E_SG, value);
            }
        }

        /// <summary>
        /// <c>Enable_FeedbackRelayControl</c> property of the potentiostat.
        /// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property 
        ///<i>EnableFeedbackRelayControl</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enables the software-control of the feedback- and cellrelay")]
        public OnOff Enable_FeedbackRelayControl
        {
            get
            {
                return GetSetting(ID_SETTING.ID_ENABLE_FBCTRL);
            }
            set
            {
                SetSetting(ID_SETTING.ID_ENABLE_FBCTRL, value);
            }
        }
        /// <summary>
		/// <c>Enable_I_interrupt</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableIInterrupt</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable I interrupt of the pgstat")]
        public OnOff Enable_I_interrupt
        {
            get
            {
                return GetSetting(ID_SETTING.ID_I_INTERRUPT);
            }
            set
            {
                SetSetting(ID_SETTING.ID_I_INTERRUPT, value);
            }
        }
        /// <summary>
		/// <c>Enable_IRcompensation</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableIrcompensation</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable the IR compensation the pgstat")]
        public OnOff Enable_IRcompensation
        {
            get
            {
                // Raises Enable_IRcompensationChanged when a read differs from the last value seen
                // here.
                OnOff result = GetSetting(ID_SETTING.ID_IRCOMPENSATION);
                if (_irComp.Differs(result))
                    OnEnable_IRcompensationChanged(_irComp.ValueChangeEventArgs());
                return result;
            }
            set
            {
                // Written first so a rejected write leaves the monitor and the event untouched.
                SetSetting(ID_SETTING.ID_IRCOMPENSATION, value);
                if (_irComp.Differs(value))
                    OnEnable_IRcompensationChanged(_irComp.ValueChangeEventArgs());
            }
        }
        /// <summary>
		/// <c>IRCompensationValue</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status from the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>Int16</c> class.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property 
        ///<i>IRCompensation</i>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Set the IR-Compensation value")]
        public Int16 IRCompensationValue
        {
            get
            {
                // Item 2 is the IR compensation value; it is not in ID_SETTING, so it cannot be
                // read through GetSetting. The device returns the value in slot 2 and the status
                // in slot 3.
                object[] parameter = new object[4] { _handle, 2, 0, 0 };
                this._fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_GetItem, ref parameter);
                EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[3]));
                if (retval != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error reading setting of embedded BasePGStat object.",retval);
                // Convert.ToInt16 throws OverflowException if the device returns a value outside
                // -32768..32767.
                return System.Convert.ToInt16(parameter[2]);
            }
            set
            {
                // The Int16 is widened to int for the call; slot 3 receives the status.
                object[] parameter = new object[4] { _handle, 2, (int)value, 0 };
                this._fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_SetItem, ref parameter);
                EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[3]));
                if (retval != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error writing setting of embedded BasePGStat object.", retval);
            }
        }
        /// <summary>Occurs when the value of the <see cref="Enable_IRcompensation"/> property changes.</summary>
        public event ValueChangeEventHandler Enable_IRcompensationChanged;
        #region CFactory - Helper
        protected void OnEnable_IRcompensationChanged(ValueChangeEventArgs e)
        {
            if (Enable_IRcompensationChanged != null)
                Enable_IRcompensationChanged(this, e);
        }
        #endregion
        /// <summary>
		/// <c>Enable_OscProtection</c> property of the potentiostat.
		/// </summary>
        /// <value>
        ///The get part of this property reads the status, which was last written on the potentiostat for this
        ///property.
        ///The set part of this property writes the value specified to the potentiostat.
        ///For possible values see the <c>OnOff</c> enumeration.
        ///</value>
        ///<remarks>
        ///<para>This property can be used to read or write the device property <i>EnableOscProtection</i>.
        ///</para>
        ///<para>The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</para>
        ///</remarks>
        [Category("Settings"), Description("Enable the oscillation protection the pgstat")]
        public OnOff Enable_OscProtection
        {
            get
            {
                return this.GetSetting(ID_SETTING.ID_OSC_PROTECTION);
            }
            set
            {
                this.SetSetting(ID_SETTING.ID_OSC_PROTECTION, value);
            }
        }
        /// <summary>
		/// Method to set the <c>Settings</c> of the pgstat.
		/// </summary>
        /// <param name="id">Setting which should be changed.</param>
        /// <param name="onoff">New setting.</param>
        /// <remarks>
        ///<para>This method can be used to set the <i>Settings</i> of the pgstat.
        ///</para>
        ///<para>To read the current configuration from the pgstat use the appropriate <c>Get</c> methods.
        ///</para>
        ///</remarks>
        private void SetSetting(ID_SETTING id, OnOff onoff)
        {
            // Parameter layout: handle, item id, value, status slot written by the firmware.
            object[] parameter = new object[4] { _handle, (int)id, (int)OnOffConvert.ToADKOnOff(onoff), 0 };
            _fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_SetItem, ref parameter);
            EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[3]));
            if (retval != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error writing setting of embedded BasePGStat object.", retval);
        }
        /// <summary>
		/// Method to get the current settings of the pgstat.
		/// </summary>
        /// <param name="id">The setting of the pgstat which should be retrieved.</param>
        /// <returns>Returns the configuration of the pgstat which was requested.</returns>
        /// <remarks>
        ///<para>This method can be used to retrieve the configuration of the BasePGStat.
        ///</para>
        ///</remarks>
        private OnOff GetSetting(ID_SETTING id)
        {
            object[] parameter = new object[4] { _handle, (int)id, 0, 0 };
            _fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_GetItem, ref parameter);
            EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[3]));
            if (retval != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error reading setting of embedded BasePGStat object.", retval);
            // The raw firmware value in slot 2 is cast to ON_OFF before conversion, so an
            // unexpected number is passed on to ToOnOff unchecked.
            return (OnOffConvert.ToOnOff((OnOffConvert.ON_OFF)(System.Convert.ToInt32(parameter[2]))));
        }
        /// <summary>
        /// <c>ManualCellSwitch</c> property of the potentiostat.
        /// </summary>
        /// <value>
        ///The get part of this property reads the status from the potentiostat for this
        ///property.
        ///For possible values see the <c>OnOff</c> class.
        ///</value>
        ///<remarks>
        ///The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</remarks>
        [Category("Readings"), Description("Reads the status of the manual cell switch")]
        public OnOff ManualCellSwitch
        {
            get
            {
                // Read live from the device; a change between reads raises
                // ManualCellSwitchChanged.
                OnOff result = OnOffConvert.ToOnOff(this.ReadStatus(ID_READ.ID_READ_MANCELLSWITCH));
                if (_manualCellSwitch.Differs(result))
                    OnManualCellSwitchChanged(_manualCellSwitch.ValueChangeEventArgs());
                return result;
            }
        }
        /// <summary>Occurs when the value of the <see cref="ManualCellSwitch"/> property changes.</summary>
        public event ValueChangeEventHandler ManualCellSwitchChanged;
        #region CFactory - Helper
        protected void OnManualCellSwitchChanged(ValueChangeEventArgs e)
        {
            if (ManualCellSwitchChanged != null)
                ManualCellSwitchChanged(this, e);
        }
        #endregion
        /// <summary>
        /// <c>Oscillation</c> property of the potentiostat.
        /// </summary>
        /// <value>
        ///The get part of this property reads the status from the potentiostat for this
        ///property.
        ///For possible values see the <c>OnOff</c> class.
        ///</value>
        ///<remarks>
        ///The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</remarks>
        [Category("Readings"), Description("Reads the (occured)status of the oscillation detection")]
        public OnOff Oscillation
        {
            get
            {
                OnOff result = OnOffConvert.ToOnOff(this.ReadStatus(ID_READ.ID_READ_OSC));
                if (_oscillation.Differs(result))
                    OnOscillationChanged(_oscillation.ValueChangeEventArgs());
                return result;
            }
        }
        /// <summary>Occurs when the value of the <see cref="Oscillation"/> property changes.</summary>
        public event ValueChangeEventHandler OscillationChanged;
        #region CFactory - Helper
        protected void OnOscillationChanged(ValueChangeEventArgs e)
        {
            if (OscillationChanged != null)
                OscillationChanged(this, e);
        }
        #endregion
        /// <summary>
        /// <c>TemperatureOverload</c> property of the potentiostat.
        /// </summary>
        /// <value>
        ///The get part of this property reads the status from the potentiostat for this
        ///property.
        ///For possible values see the <c>OnOff</c> class.
        ///</value>
        ///<remarks>
        ///The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</remarks>
        [Category("Readings"), Description("Reads the status of the TemperatureOverload")]
        public OnOff TemperatureOverload
        {
            get
            {
                OnOff result = OnOffConvert.ToOnOff(this.ReadStatus(ID_READ.ID_READ_TOVL));
                if (_temperatureOvl.Differs(result))
                    OnTemperatureOverloadChanged(_temperatureOvl.ValueChangeEventArgs());
                return result;
            }
        }
        /// <summary>Occurs when the value of the <see cref="TemperatureOverload"/> property changes.</summary>
        public event ValueChangeEventHandler TemperatureOverloadChanged;
        #region CFactory - Helper
        protected void OnTemperatureOverloadChanged(ValueChangeEventArgs e)
        {
            if (TemperatureOverloadChanged != null)
                TemperatureOverloadChanged(this, e);
        }
        #endregion
        /// <summary>
        /// <c>VoltageOverload</c> property of the potentiostat.
        /// </summary>
        /// <value>
        ///The get part of this property reads the status from the potentiostat for this
        ///property.
        ///For possible values see the <c>OnOff</c> class.
        ///</value>
        ///<remarks>
        ///The minimum value for this property is <c>OnOff.Off</c>. The maximum value is <c>OnOff.On</c>.
        ///</remarks>
        [Category("Readings"), Description("Reads the status of the VoltageOverload")]
        public OnOff VoltageOverload
        {
            get
            {
                OnOff result = OnOffConvert.ToOnOff(this.ReadStatus(ID_READ.ID_READ_VOVL));
                // Unlike the other readings, this event carries OnOffChangeEventArgs with the new
                // value rather than the monitor's change args.
                if (_voltageOverload.Differs(result))
                    OnVoltageOverloadChanged(new OnOffChangeEventArgs(result));
                return result;
            }
        }
        /// <summary>Occurs when the value of the <see cref="VoltageOverload"/> property changes.</summary>
        public event OnOffChangeEventHandler VoltageOverloadChanged;
        #region CFactory - Helper
        protected void OnVoltageOverloadChanged(OnOffChangeEventArgs e)
        {
            if (VoltageOverloadChanged != null)
                VoltageOverloadChanged(this, e);
        }
        #endregion

        protected override OnOff CurrentOverloadProperty
        {
            get
            {
                // Read live on every access and raises no change event here.
                return OnOffConvert.ToOnOff(this.ReadStatus(ID_READ.ID_READ_IOVL));
            }
        }
        private OnOffConvert.ON_OFF ReadStatus(ID_READ id)
        {
            object[] parameter = new object[4] { _handle, (int)id, 0, 0 };
            // Readings use GetRetValue, not GetItem, so their ids are a separate numbering from
            // ID_SETTING even where the numbers overlap.
            _fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_GetRetValue, ref parameter);
            EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[3]));
            if (retval != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error reading status of embedded BasePGStat object.", retval);
            return (OnOffConvert.ON_OFF)(System.Convert.ToInt32(parameter[2]));
        }

        private void New(RenteriaModuleConvert.RENTERIA_MODULE module)
        {
            // Slot 0 receives the new handle, slot 1 is the firmware module code and slot 2 the
            // status.
            object[] parameter = new object[3] { 0, (int)module, 0 };
            _fcl.CallEmbeddedFunction(EMBED_FUNCTION.EF_BasePgstat, EMBED_METHOD.BasePGStat_New, ref parameter);
            EmbRetVal retval = (EmbRetVal)(System.Convert.ToInt32(parameter[2]));
            // The handle is stored only on success, so it stays 0 on failure and
            // ReleaseEmbeddedObjects then skips Delete.
            if (retval == EmbRetVal.S_OK)
                _handle = System.Convert.ToInt32(parameter[0]);
            else
                throw ApkException.CreateException("Error creating embedded BasePGStat object.", retval);
        }
    }
}

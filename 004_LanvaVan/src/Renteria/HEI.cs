/*
 * Represents one electrochemical interface on the host side. Once connected, it owns an embedded
 * EEI created through a FunctionCallLayer and forwards most settings to it. CreateSubComponents
 * connects the helper objects, main module, additional modules and current properties in a fixed
 * order, and ReleaseSubComponents releases them again. Cell, mode, bandwidth, range and status
 * flags are read from the EEI when connected and cached in Monitor objects that raise change
 * events; while disconnected these properties return a cached or fixed value, and most of their
 * setters do nothing. Simulated values live only on this object, and the nested descriptor exposes
 * the settings as named get/set values filtered by instrument model.
 */
namespace LanvaVan.Renteria
{
	#region using
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using LanvaVan.Utils;
	using LanvaVan.Utils.Collections;
	using LanvaVan.Utils.ComponentModel;
	using System.Linq;
	using LanvaVan.Renteria.Ats;
	using LanvaVan.Renteria.RenteriaHardware;
	using LanvaVan.Renteria.AutolabHardware;
	using LanvaVan.Renteria.Collections;

	#endregion
	//-----------------------------------------------------------------------
	/// <summary>LanvaVan Renteria HEI object.</summary>
	//-----------------------------------------------------------------------
	[global::System.Serializable()]
	[TypeConverter(typeof(ExpandableNullObjectConverter))]
	[Editor(typeof(LanvaVan.Renteria.HEIEditorHelper), typeof(System.Drawing.Design.UITypeEditor))]
	public class HEI : HRenteriaModuleBase, IGetSetValueDescriptor
	{
		#region Constructor, Initialize HEI 

		//-----------------------------------------------------------------------

		[NonSerialized]
		private readonly HEIControl m_HEIControl;
		/// <summary>
		/// The control, setpoint-control and So helpers and the parameter collection are created
		/// once in the internal constructor, each holding this HEI as its owner; being
		/// NonSerialized, they are not part of the serialized state.
		/// </summary>
		[NonSerialized]
		private readonly HEISetpointControl m_HEISetpointControl;
		[NonSerialized]
		private readonly HEISo m_HEISo;

		/// <summary>
		/// Its SetpointParameters list mirrors HEISetpointControl.HEISetpointCollection through the
		/// three collection handlers in the events region.
		/// </summary>
		[NonSerialized]
		private readonly EIParameters _eiParameters;
		/// <summary>
		/// Null until the EIUpdater getter first creates it, and set back to null by
		/// DisposeUpdater.
		/// </summary>
		[NonSerialized]
		private EIUpdater m_EIUpdater;

		/// <summary>
		/// Optional current properties set by other code through the internal accessors below; the
		/// raw ones and the plain, ECD and Pgstat calc ones, when non-null, are connected in
		/// CreateSubComponents and released in ReleaseSubComponents.
		/// </summary>
		private HRawProperty _currentRawProperty;
		private HRawProperty _ecdCurrentRawProperty;
		private HRawProperty _pgstatCurrentRawProperty;
		private HCalcProperty _currentCalcProperty;
		private HCalcProperty _currentEcdCalcProperty;
		private HCalcProperty _currentPgstatCalcProperty;
		private HCalcProperty _currentPowerPStatCalcProperty;
		/// <summary>
		/// The handlers attached in the constructor refuse clearing and removal while connected,
		/// and connect a newly inserted module at once if the HEI is already connected.
		/// </summary>
		private readonly AdditionalModules _additionalRenteriaModules;
		private string _name = string.Empty;
		
        /// <summary>
        /// Stored as HEIObjectBase but read back through MainModule with an as-cast to HBaseStat,
        /// so a value of another type would read as null.
        /// </summary>
        private HEIObjectBase _mainModule;

            /// <summary>
            /// Each Monitor caches the last value read from or written to the EEI so that
            /// disconnected getters can return it, and raises ValueChanged only when that cached
            /// value actually changes; InitializeMonitors gives them their starting values.
            /// </summary>
            [NonSerialized]
		private Monitor<bool> _cellOn;
            	[NonSerialized]
		private Monitor<Mode> _mode;
		[NonSerialized]
		private Monitor<Bandwidth> _bandwidth;
		[NonSerialized]
		private Monitor<OperationMode> _operationMode;
            [NonSerialized]
		private Monitor<LanvaVan.Utils.CurrentRange> _currentRange;
	            [NonSerialized]
		private Monitor<bool> _irCompensation;
		[NonSerialized]
		private Monitor<bool> _currentOverload;
            	[NonSerialized]
		private Monitor<bool> _potentialOverload;
            	[NonSerialized]
		private Monitor<bool> _temperatureOverload;
		[NonSerialized]
		private Monitor<bool> _manualCellSwitch;
            	[NonSerialized]
		private Monitor<bool> _oscillation;
            	[NonSerialized]
		private Monitor<bool> _adcFilters;

		/// <summary>
		/// The simulated values are held only on this object and are never sent to the EEI by this
		/// class.
		/// </summary>
		[NonSerialized]
		private Mode _simulated_Mode;
		[NonSerialized]
		private CurrentRange _simulated_CurrentRange = CurrentRange.CR13_1uA;
		/// <summary>
		/// Kept in step with _simulated_CurrentRange: both start from CR13_1uA, and the
		/// Simulated_CurrentRange setter recomputes this factor on every change of range.
		/// </summary>
		[NonSerialized]
		private double _simulated_CurrentRangeConversionFactor = CurrentRangeConverter.ConvertToMultiplierApplied(CurrentRange.CR13_1uA);
           	[NonSerialized]
		private double _simulated_ReferencePotential;

		/// <summary>Creates a new HEI enviroment object without a assosiated MainModule.</summary>
		[Obsolete("plz use RenteriaFactory", true)]
		public HEI(HBaseStat mainModule)
			: this()
		{
			// Obsolete with error set to true, so any compiled use of this constructor is a
			// compile error; it chains to the internal constructor and only adds the main module
			// assignment.
			MainModule = mainModule;
		}

          	/// <summary>Creates a new HEI enviroment object without a assosiated MainModule.</summary>
		internal HEI()
		{
			// Index is read before any helper exists; the default name is the resource format
			// string with the index filled in.
			Name = String.Format(Properties.Resource.EI_DefaultName, Index);

			// Each helper receives this HEI; they exist from construction on, but none is linked
			// to an embedded object until CreateSubComponents runs.
			m_HEIControl = new HEIControl(this);
			m_HEISetpointControl = new HEISetpointControl(this);
			m_HEISo = new HEISo(this);
			_eiParameters = new EIParameters(this);

			// These subscriptions keep EIParameters.SetpointParameters in step with the setpoint
			// collection, so setpoints added or removed later are reflected in the parameters.
			m_HEISetpointControl.HEISetpointCollection.Clearing += HEISetpointCollection_Clearing;
			m_HEISetpointControl.HEISetpointCollection.InsertComplete += HEISetpointCollection_InsertComplete;
			m_HEISetpointControl.HEISetpointCollection.RemoveComplete += HEISetpointCollection_RemoveComplete;

			// The additional-module collection checks the connection state on its own changes; see
			// the three handlers that follow the constructor.
			_additionalRenteriaModules = new AdditionalModules();
			_additionalRenteriaModules.InsertComplete += _additionalRenteriaModules_InsertComplete;
			_additionalRenteriaModules.RemoveComplete += _additionalRenteriaModules_RemoveComplete;
			_additionalRenteriaModules.Clearing += _additionalRenteriaModules_Clearing;

			// Monitors are created last; their starting values are what the disconnected getters
			// report before any hardware read.
			InitializeMonitors();
		}

		/// <summary>
		/// Throwing from the Clearing event makes a clear of the additional modules fail while
		/// connected; when disconnected the clear goes ahead.
		/// </summary>
		private void _additionalRenteriaModules_Clearing(GenericCollectionWithEvents<HRenteriaModuleBase> sender, GenericCollectionEventArgs<HRenteriaModuleBase> e)
		{
			if (this.IsConnected)
			{
				throw new ApkException("Cannot remove modules while connected");
			}
		}

		/// <summary>
		/// Runs after a single removal has completed; while connected it raises the same exception
		/// to the caller of the removal.
		/// </summary>
		private void _additionalRenteriaModules_RemoveComplete(GenericCollectionWithEvents<HRenteriaModuleBase> sender, GenericCollectionEventArgs<HRenteriaModuleBase> e)
		{
			if (this.IsConnected)
			{
				throw new ApkException("Cannot remove modules while connected");
			}
		}

		/// <summary>
		/// While disconnected a new module is only stored, because CreateSubComponents connects
		/// every additional module at connect time; while connected it is created on the EEI's
		/// FunctionCallLayer and registered with HEIControl right away, the same two steps
		/// CreateSubComponents performs.
		/// </summary>
		private void _additionalRenteriaModules_InsertComplete(GenericCollectionWithEvents<HRenteriaModuleBase> sender, GenericCollectionEventArgs<HRenteriaModuleBase> e)
		{
			if (!this.IsConnected)
			{
				return;
			}

			e.Value.CreateOrAddRefEmbObject(EEI.FunctionCallLayer);
			HEIControl.AddModule(e.Value);
		}

		/// <summary>
		/// Used by the serialization formatter; it passes the data to the base constructor and
		/// assigns nothing itself.
		/// </summary>
		private HEI(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	

		/// <summary>
		/// Called when the embedded side is built; a MainModule is required, and its absence is
		/// reported as a NullReferenceException before any EEI is constructed.
		/// </summary>
		protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
		{
			if (MainModule == null)
			{
				throw new NullReferenceException("HEI does not have set a MainModule");
			}

			return CreateEEI(fcl);
		}

		/// <summary>
		/// Order matters here: the EEI already exists, so its control and setpoint-control objects
		/// can be fetched; setpoints are created after their control is linked, modules after the
		/// helpers, and each property hands its Handle to the EEI only after it has created its own
		/// embedded object. The base call runs last.
		/// </summary>
		protected override void CreateSubComponents(Apk.FunctionCallLayer fcl)
		{
			m_HEIControl.ConnectWithEmbObject(EEI.GetEEIControl());
			m_HEISo.CreateOrAddRefEmbObject(fcl);

			m_HEISetpointControl.ConnectWithEmbObject(EEI.GetEEISetpointControl(), false);
			m_HEISetpointControl.CreateEmbeddedSetpoints(fcl);

			MainModule.CreateOrAddRefEmbObject(fcl);
			// Modules added before connecting get the same two steps the InsertComplete handler
			// applies to modules added while connected.
			foreach (HRenteriaModuleBase module in AdditionalRenteriaModules)
			{
				module.CreateOrAddRefEmbObject(fcl);
				HEIControl.AddModule(module);
			}

			// Handle is read after CreateOrAddRefEmbObject, so the EEI receives the handle of the
			// embedded property just created.
			if (HRawPropertyCurrent != null)
			{
				HRawPropertyCurrent.CreateOrAddRefEmbObject(true, fcl);
				EEI.RawCurrentPropertyHandle = HRawPropertyCurrent.Handle;
			}

			if (HCalcPropertyCurrent != null)
			{
				HCalcPropertyCurrent.CreateOrAddRefEmbObject(true, fcl);
				EEI.CalcCurrentPropertyHandle = HCalcPropertyCurrent.Handle;
			}

			// The ECD raw and calc properties are only connected; nothing about them is passed to
			// the EEI.
			if (HRawPropertyEcdCurrent != null)
			{
				HRawPropertyEcdCurrent.CreateOrAddRefEmbObject(true, fcl);
			}

			// For the Pgstat raw property the EEI receives the channel rather than the handle.
			if (HRawPropertyPgstatCurrent != null)
			{
				HRawPropertyPgstatCurrent.CreateOrAddRefEmbObject(true, fcl);
				EEI.CurrentChannelPgstat = HRawPropertyPgstatCurrent.Channel;
			}

			if (HCalcPropertyEcdCurrent != null)
			{
				HCalcPropertyEcdCurrent.CreateOrAddRefEmbObject(true, fcl);
			}

			if (HCalcPropertyPgstatCurrent != null)
			{
				HCalcPropertyPgstatCurrent.CreateOrAddRefEmbObject(true, fcl);
			}

			base.CreateSubComponents(fcl);
		}

		internal HRawProperty HRawPropertyCurrent
		{
			get {   return _currentRawProperty; }
			set {   _currentRawProperty = value;}
		}

		internal HRawProperty HRawPropertyEcdCurrent
		{
			get {   return _ecdCurrentRawProperty; }
			set {   _ecdCurrentRawProperty = value;}
		}

		internal HRawProperty HRawPropertyPgstatCurrent
		{
			get {   return _pgstatCurrentRawProperty; }
			set {   _pgstatCurrentRawProperty = value;}
		}

		internal HCalcProperty HCalcPropertyCurrent
		{
			get { return _currentCalcProperty; }
			set { _currentCalcProperty = value; }
		}

		internal HCalcProperty HCalcPropertyEcdCurrent
		{
			get { return _currentEcdCalcProperty; }
			set { _currentEcdCalcProperty = value; }
		}

		internal HCalcProperty HCalcPropertyPgstatCurrent
		{
			get { return _currentPgstatCalcProperty; }
			set { _currentPgstatCalcProperty = value; }
		}

		internal HCalcProperty HCalcPropertyPowerPStatCurrent
		{
			get { return _currentPowerPStatCalcProperty; }
			set { _currentPowerPStatCalcProperty = value; }
		}

		/// <summary>
		/// Releases the main module and helper objects first, then every additional module, then
		/// the current properties, and calls the base last.
		/// </summary>
		protected override void ReleaseSubComponents()
		{
			MainModule.ReleaseConnection();
			m_HEISetpointControl.ReleaseConnection();
			m_HEISo.ReleaseConnection();
			m_HEIControl.ReleaseConnection();

			foreach (HRenteriaModuleBase module in AdditionalRenteriaModules)
			{
				module.ReleaseConnection();
			}

			// The EEI's raw current handle is set to 0 before the property itself is released; if
			// the link to the embedded side is already gone, the three listed exceptions are
			// traced and swallowed so that this property's ReleaseConnection and the remaining
			// releases still run.
			if (HRawPropertyCurrent != null)
			{
				try
				{
					EEI.RawCurrentPropertyHandle = 0;
				}
                catch (global::System.AccessViolationException)
                {
					EcoTrace.TraceInfo("Connection (AccessViolationException) unavailable during HEI.ReleaseSubComponents");
                }
			    catch (ApkException)
				{
					EcoTrace.TraceInfo("Connection (ApkException) unavailable during HEI.ReleaseSubComponents");
                }
                catch (global::System.NullReferenceException)
                {
					    EcoTrace.TraceInfo("Connection (NullReferenceException) unavailable during HEI.ReleaseSubComponents");
                }
            HRawPropertyCurrent.ReleaseConnection();
			}

			if (HRawPropertyEcdCurrent != null)
			{
				HRawPropertyEcdCurrent.ReleaseConnection();
			}

			if (HRawPropertyPgstatCurrent != null)
			{
				HRawPropertyPgstatCurrent.ReleaseConnection();
			}

			// Only the raw current handle is cleared on the EEI; the calc properties are just
			// released.
			if (HCalcPropertyCurrent != null)
			{
				HCalcPropertyCurrent.ReleaseConnection();
			}

			if (HCalcPropertyEcdCurrent != null)
			{
				HCalcPropertyEcdCurrent.ReleaseConnection();
			}

			if (HCalcPropertyPgstatCurrent != null)
			{
				HCalcPropertyPgstatCurrent.ReleaseConnection();
			}

			base.ReleaseSubComponents();
		}

		#endregion

		#region properties

		/// <summary>
		/// Name of the interface.
		/// </summary>
		[Category("Electrochemical interface")]
		[Description("Name of the interface")]
		public string Name
		{
			get{return _name;}
			set{_name=value;}
		}

		/// <summary>
		/// A checksum failure from the main module is held back so the rest still runs: booster
		/// initialization when present and not yet done, feedback software control on, cell off,
		/// potentiostatic mode, high-stability bandwidth, range CR13_1uA and every connected
		/// setpoint set to zero. The held exception is rethrown at the end; any other exception
		/// from the main module escapes at once.
		/// </summary>
		protected override void OnInitialize()
		{
			InvalidCheckSumException ex = null;

			try
			{
				MainModule.Initialize();
			}
			catch (InvalidCheckSumException iex)
			{
				ex = iex;
			}
            // HBooster is null when no booster-type module is among the additional modules.
            if(HBooster != null && !HBooster.IsInitialized)
            {
                HBooster.Initialize();
            }
	        // A NotSupportedException raised while switching feedback software control on is
	        // ignored so initialization continues; other exceptions propagate.
	        try
	        {
	            EnableFeedBackSoftwareControl = OnOff.On;
	        }
	        catch (NotSupportedException)
	        {
	        }
            // The cell is switched off before mode, bandwidth and current range are changed.
            Cell = OnOff.Off;
			Mode = Mode.Potentiostatic;
			Bandwidth = Bandwidth.High_Stability;
			CurrentRange = CurrentRange.CR13_1uA;

            // Setpoints not yet connected are skipped; each connected one gets future value 0.0
            // and then ApplyFutureValue(1.0) on its embedded setpoint.
            foreach (HEISetpoint setpoint in HEISetpointControl.HEISetpointCollection)
            {
                if (setpoint.IsConnected)
                {
                    setpoint.FutureValue = 0.0;
                    setpoint.EEISetpoint.ApplyFutureValue(1.0);
                }
            
            }
            // Rethrown only after all settings above have been written.
            if (ex != null)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs the parameterless Initialize and then writes the requested settings, switching the
		/// cell last so that mode, bandwidth and range are already in place. A checksum failure is
		/// held and rethrown only after the settings are written; the setters themselves do nothing
		/// while disconnected.
		/// </summary>
		public void Initialize(OnOff cellOnOff, Mode mode, 
			Bandwidth bandwidth, 
			CurrentRange currentRange)
		{
			InvalidCheckSumException ex = null;
			try
			{
				Initialize();
			}
			catch (InvalidCheckSumException myex)
			{
				ex = myex;
			}


			Mode = mode;
			Bandwidth = bandwidth;
			CurrentRange = currentRange ;
			Cell = cellOnOff;

			if (ex != null)
			{
				throw ex;
			}

		}


		//-----------------------------------------------------------------------
		/// <summary>Returns the current Reference Potential.</summary>
		/// <value>Value of the current Reference Potential</value>
		/// <returns>Value of the current Reference Potential</returns>
		/// <remarks>See firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------
		public double ReferencePotential
		{
			// Unlike the cached properties, this one has no disconnected fallback and throws
			// ApkExceptionNotConnected.
			get
			{
				if (IsConnected == false)
				{
					throw new ApkExceptionNotConnected();
				}
				return EEI.ReferencePotential;
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the current open circuit potential.</summary>
		/// <value>Value of the current open circuit potential</value>
		/// <returns>Value of the current open circuit potential</returns>
		/// <remarks>See firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------
		public double OpenCircuitPotential
		{
			get
			{
				if (IsConnected == false)
				{
					throw new ApkExceptionNotConnected();
				}
				return EEI.OpenCircuitPotential;
			}
			// The setter also requires a connection and throws rather than ignoring the value.
			set
			{
				if (IsConnected == false)
				{
					throw new ApkExceptionNotConnected();
				}

				EEI.OpenCircuitPotential = value;
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the connected embedded setpoint default.</summary>
		/// <remarks>See firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------
		public double GetSetpoint()
		{
			if (IsConnected == false)
			{
				throw new ApkExceptionNotConnected();
			}
			return EEI.GetSetpoint();
		}

		//-----------------------------------------------------------------------
		/// <summary>Sets the value of the given setpoint.</summary>
		/// <param name="voltage">The setpoints voltage</param>
		/// <remarks>See firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------

		public double SetSetpoint(HEISetpoint sp, double voltage)
		{
			// Passes the setpoint's embedded object and the voltage to the EEI and returns its
			// result; no connection check is made before the call.
			return EEI.SetSetpoint(sp.EEISetpoint, voltage);
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the current DC Setpoint.</summary>
		/// <value>Value of the current DC Setpoint.</value>
		/// <returns>Value of the current DC Setpoint</returns>
		/// <remarks>See firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------
		public double Setpoint
		{
			// The getter reads through GetSetpoint, which requires a connection; the setter writes
			// the dynamic setpoint from GetDefaultHEISetpoint and discards the value SetSetpoint
			// returns.
			get 
			{
				return GetSetpoint();
			}
			set
			{
				SetSetpoint(GetDefaultHEISetpoint(), value);
			}
		}


		//-----------------------------------------------------------------------
		/// <summary>Returns the default (dynamic) setpoint.</summary>
		/// <returns>The dynamic setpoint of the setpoint control</returns>
		//-----------------------------------------------------------------------
		internal HEISetpoint GetDefaultHEISetpoint()
		{
			// The dynamic setpoint of the setpoint control is the one the Setpoint property writes
			// to.
			return HEISetpointControl.SetpointDynamic;
		}



		//--------------------------------------------------------------
		/// <summary>Creates an instance of an Embedded EI.</summary>
		/// <param name="fcl">The to be used FunctionCallLayer object 
		/// (You must have called Authorize in advance if you are using a
		/// not serializable FCL. </param>
		/// <returns>A new Embedded EI instance object</returns>
		//--------------------------------------------------------------
		private EEI CreateEEI(Apk.FunctionCallLayer fcl)
		{
			// Any failure in the EEI constructor is wrapped in an ApkException whose text includes
			// the original message and whose inner exception is the original.
			EEI eei = null;
			try
			{
				eei = new EEI(fcl);
			}
			catch(Exception ex)
			{
				throw new ApkException("Could not create EEI (" +ex.Message + ")", ex);
			}
			return eei;
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the connected EEI object.</summary>
		/// <value>Value of the connected EEI object.</value>
		/// <returns>Value of the connected EEI object</returns>
		/// <remarks>see firmware documentation for more details</remarks>
		//-----------------------------------------------------------------------
		[Browsable(false)]
		[Category("Embedded")]
		[Description("Returns the connected EEI")]
		public EEI EEI
		{
				get
				{
					// The as-cast yields null when there is no embedded object or it is not an
					// EEI, so the many members that dereference EEI need a connection first.
					return EObjectBase as EEI;
				}
			}

		//-----------------------------------------------------------------------
		/// <summary>Returns an object instance to control basic properties of
		/// the hardware settings</summary>
		/// <value>The requested object instance.</value>
		/// <returns> The requested object instance.</returns>
		//-----------------------------------------------------------------------
		[Category("Control components")]
		[Description("Control of digital settings.")]
		public HEIControl HEIControl
		{
			get
			{
				return m_HEIControl;
			}						
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns an object instance of HEISetpointControl.</summary>
		/// <value>The requested object instance.</value>
		/// <returns> The requested object instance.</returns>
		//-----------------------------------------------------------------------
		[Category("Control components")]
		[Description("Control of analog setpoint")]
		public HEISetpointControl HEISetpointControl
		{
			get
			{
				return m_HEISetpointControl;
			}						
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns an object instance of HEISo.</summary>
		/// <value>The requested object instance.</value>
		/// <returns> The requested object instance.</returns>
		//-----------------------------------------------------------------------
		[Category("Control components")]
		[Description("Properties of this electrochemical interface.")]
		public HEISo HEISo
		{
			get
			{
				return m_HEISo;
			}						
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the collection of parameters.</summary>
		/// <value>The requested object instance.</value>
		/// <returns> The requested object instance.</returns>
		//-----------------------------------------------------------------------
		[Category("Control components")]
		[Description("Collection of parameters connected with the HObjects/properties of this electrochemical interface.")]
		public EIParameters EIParameters
		{
			get
			{
				return _eiParameters;
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>Returns the EIUpdater control object.</summary>
		/// <value>The requested object instance.</value>
		/// <returns> The requested object instance.</returns>
		//-----------------------------------------------------------------------
		[Category("Control components")]
		[Description("Control of realtime updates.")]
		public EIUpdater EIUpdater
		{
			get
			{
				// Created on first access with 1000.0 and this HEI; later reads return the same
				// instance until DisposeUpdater clears it.
				if (m_EIUpdater == null)
				{
					m_EIUpdater = new EIUpdater(1000.0, this);
				}
				return m_EIUpdater;
			}
		}

		/// <summary>
		/// The reference is cleared after disposal, so a later EIUpdater call creates a new
		/// instance.
		/// </summary>
		internal void DisposeUpdater()
		{
			// Calling this when no updater exists does nothing.
			if (m_EIUpdater != null)
			{
				m_EIUpdater.Dispose();
				m_EIUpdater = null;
			}
		}
		#endregion

		#region events

		private void HEISetpointCollection_Clearing(object sender, CollectionEventArgs e)
		{
			// A clear of the setpoint collection empties the parameter list as well.
			_eiParameters.SetpointParameters.Clear();
		}

		private void HEISetpointCollection_InsertComplete(object sender, CollectionEventArgs e)
		{
			// Each inserted setpoint is appended to the parameters.
			_eiParameters.SetpointParameters.Add(e.Value as HEISetpoint);
		}

		private void HEISetpointCollection_RemoveComplete(object sender, CollectionEventArgs e)
		{
			// Relies on the insert handler having added this setpoint earlier: IndexOf returns -1
			// for a missing item, and RemoveAt then throws.
			int index = _eiParameters.SetpointParameters.IndexOf(e.Value as HEISetpoint);
			_eiParameters.SetpointParameters.RemoveAt(index);
		}

		#endregion events

		#region Diverse functions
		//-----------------------------------------------------------------------
		/// <summary>Returns the string representation of the object</summary>
		//-----------------------------------------------------------------------
		public override string ToString()
		{
			// For Name "EI 1" this returns "HEI (EI 1)".
			return string.Format("HEI ({0})", Name);
		}
		#endregion Diverse functions

		protected override string GetRoleUri()
		{
			// For _index 2 this yields "EI_2".
			return string.Format("{0}_{1}", "EI", _index);
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.ElectroChemInterface;
		}

		public override RenteriaModule RenteriaModule
		{
			// Reports the module type of the main module, so MainModule must be set before this is
			// read.
			get { return MainModule.RenteriaModule; }
		}

	   	public AdditionalModules AdditionalRenteriaModules
		{
			get { return _additionalRenteriaModules; }
		}

        public HBooster HBooster
        {
            get
            {
                // Checks the three booster types in a fixed priority, HBooster10a, then
                // HStackBooster, then HPowerPStat; the first one present is returned, and null
                // means none of them is among the additional modules.
                if(AdditionalRenteriaModules.Contains<HBooster10a>())
                {
                    return AdditionalRenteriaModules.FindModule<HBooster10a>();
                }

                if (AdditionalRenteriaModules.Contains<HStackBooster>())
                {
                    return AdditionalRenteriaModules.FindModule<HStackBooster>();
                }

                if (AdditionalRenteriaModules.Contains<HPowerPStat>())
                {
                    return AdditionalRenteriaModules.FindModule<HPowerPStat>();
                }

                return null;
            }
        }

		/// <value>Mainmodule connected with this HEI instance.</value>
		/// <returns>Mainmodule connected with this HEI instance.</returns>
		[Category("Electrochemical interface")]
		[Description("The main module object")]
		public HBaseStat MainModule
		{
			get
			{
				return _mainModule as HBaseStat;
			}
			set
			{
				_mainModule = value;
				// HEIControl is given the same module, so both always refer to one main module.
				m_HEIControl.MainModule = value;
			}
		}

		public SignalModuleProperties GetSignalModuleProperties()
		{
			// Looks up the main module's properties through RenteriaFactory; the as-cast gives
			// null if they are not SignalModuleProperties.
			return RenteriaFactory.FindRenteriaModuleProperties(MainModule) as SignalModuleProperties;
		}

		public SignalModuleProperties GetBoosterModuleProperties()
		{
			// Without a booster there are no booster properties, and null is returned.
			if(HBooster == null)
			{
				return null;
			}

			return RenteriaFactory.FindRenteriaModuleProperties(HBooster) as SignalModuleProperties;
		}

		public CurrentRangeProperties FindSignalModuleCurrentRangeProperties(CurrentRange currentRange)
		{
			// The main module is searched first and the booster only when that gives null; the
			// result stays null if neither knows the range.
			CurrentRangeProperties result = GetSignalModuleProperties().FindCurrentRangeProperties(currentRange);

			if(result == null)
			{
				// try booster
				SignalModuleProperties boosterProperties = GetBoosterModuleProperties();
				if(boosterProperties != null)
				{
					result = boosterProperties.FindCurrentRangeProperties(currentRange);
				}
			}

			return result;
		}

		public CurrentRangeProperties[] FindSignalModuleCurrentRangeProperties()
		{
			// With a booster, builds a new array holding the booster's ranges first and then the
			// main module's, without removing duplicates: booster ranges [A, B] and main ranges
			// [C] give [A, B, C]. Without a booster, the main module's own array is returned.
			CurrentRangeProperties[] embeddedProperties = (RenteriaFactory.FindRenteriaModuleProperties(
				MainModule) as SignalModuleProperties).CurrentRangeProperties;
			if (HBooster != null)
			{
				var combinedProperties =
					new List<CurrentRangeProperties>(GetBoosterModuleProperties().CurrentRangeProperties);
				foreach (CurrentRangeProperties crp in embeddedProperties)
				{
					combinedProperties.Add(crp);
				}
				return combinedProperties.ToArray();

			}
			else
			{
				return embeddedProperties;
			}
		}

		private void InitializeMonitors()
		{
			// These values stand for the disconnected state; the range monitor starts at CR07_1A,
			// while the disconnected CurrentRange getter reports CR10_1mA and OnInitialize sets
			// CR13_1uA.
			_cellOn = new Monitor<bool>(false);
			_mode = new Monitor<Mode>(Mode.Potentiostatic);
			_bandwidth = new Monitor<Bandwidth>(Bandwidth.High_Stability);
			_operationMode = new Monitor<OperationMode>(OperationMode.Mode_Normal);
			_currentRange = new Monitor<CurrentRange>(CurrentRange.CR07_1A);
			_irCompensation = new Monitor<bool>(false);
			_currentOverload = new Monitor<bool>(false);
			_potentialOverload = new Monitor<bool>(false);
			_temperatureOverload = new Monitor<bool>(false);
			_manualCellSwitch = new Monitor<bool>(false);
			_oscillation = new Monitor<bool>(false);
			_adcFilters = new Monitor<bool>(false);
		}

		public double IRCompensationValue
		{
			get
			{
				// Reads the double field of the embedded value; there is no disconnected fallback
				// or cache for this value.
				return EEI.GetValue(EEI.ValueId_IrCompensationValue).dblVal;
			}
			set
			{
				// The setter does nothing while disconnected and skips the write when the hardware
				// already holds exactly this value, compared with ==.
				if (!IsConnected)
				{
					return;
				}

				if (IRCompensationValue == value)
				{
					return;
				}
				
				EEI.SetValue(EEI.ValueId_IrCompensationValue, new EmbValue(value));
			}
		}

		/// <summary>
		/// The following OnOff switches share one pattern: the getter reads the EEI directly with
		/// no cache, and the setter is ignored while disconnected and skips a write equal to the
		/// current hardware value.
		/// </summary>
		public OnOff IInterrupt
		{
			get { return EEI.GetOnOffValue(EEI.ValueId_IInterrupt); }
			set
			{
                if (!IsConnected)
                {
                    return;
                }
                if (IInterrupt == value)
				{
					return;
				}
				
				EEI.SetOnOffValue(EEI.ValueId_IInterrupt, value);
			}
		}

		public OnOff EnableDsgInput
		{
			get { return EEI.GetOnOffValue(EEI.ValueId_E_Dsg); }
			set
			{
                if (!IsConnected)
                {
                    return;
                }
                if (EnableDsgInput == value)
				{
					return;
				}
				
				EEI.SetOnOffValue(EEI.ValueId_E_Dsg, value);
			}
		}

		public OnOff EnableExternalInput
		{
			get { return EEI.GetOnOffValue(EEI.ValueId_E_Extern); }
			set
			{
                if (!IsConnected)
                {
                    return;
                }
                if (EnableExternalInput == value)
				{
					return;
				}
				
				EEI.SetOnOffValue(EEI.ValueId_E_Extern, value);
			}
		}

		public OnOff EnableScangenInput
		{
            get { return EEI.GetOnOffValue(EEI.ValueId_E_Scangen); }
			set
			{
                if (!IsConnected)
                {
                    return;
                }
                if (EnableScangenInput == value)
				{
					return;
				}
				
				EEI.SetOnOffValue(EEI.ValueId_E_Scangen, value);
			}
		}

        	public OnOff EnableFeedBackSoftwareControl
        	{
        		get { return EEI.GetOnOffValue(EEI.ValueId_FeedbackControl); }
        		set
        		{
        			if (!IsConnected)
        			{
        				return;
        			}
        			if (EnableFeedBackSoftwareControl == value)
        			{
        				return;
        			}
        			
        			EEI.SetOnOffValue(EEI.ValueId_FeedbackControl, value);
        		}
        	}

		/// <summary>
		/// Disconnected reads return the cached value; connected reads refresh the cache, which
		/// raises IrCompensationChanged if the hardware value differs. The setter writes without
		/// comparing first and then updates the cache.
		/// </summary>
		public bool IrCompensation
		{
			get
			{
				if (!IsConnected)
				{
					return _irCompensation.Value;
				}

				return _irCompensation.SetValue(EEI.GetBoolValue(EEI.ValueId_IrCompensation));
			}

			set
			{
				if (!IsConnected)
				{
					return;
				}

				EEI.SetBoolValue(EEI.ValueId_IrCompensation, value);
				_irCompensation.SetValue(value);
			}
		}

		/// <summary>
		/// Handlers attach to the monitor, which invokes them synchronously inside the read or
		/// write that changes the cached value.
		/// </summary>
		public event ValueChangeEventHandler<bool> IrCompensationChanged
		{
			add { _irCompensation.ValueChanged += value; }
			remove { _irCompensation.ValueChanged -= value; }
		}

		public OnOff OscillationProtection
		{
			get
			{
				if (!IsConnected)
				{
					// Reports On while disconnected and keeps no cache; the setter writes whenever
					// connected, without comparing first.
					return OnOff.On;
				}
				
				return EEI.GetOnOffValue(EEI.ValueId_OscillationProtection);
			}

			set
			{
				if (!IsConnected)
				{
					return;
				}

				EEI.SetOnOffValue(EEI.ValueId_OscillationProtection, value);
			}
		}
		
		/// <summary>
		/// A disconnected read stores CR10_1mA into the cache and returns it, which can itself
		/// raise CurrentRangeChanged; a connected read casts the EEI's integer value to
		/// CurrentRange. The setter compares integers, writes only on a change and then updates the
		/// cache.
		/// </summary>
		public CurrentRange CurrentRange
		{
			get
			{
				if (!IsConnected)
				{
					return _currentRange.SetValue(CurrentRange.CR10_1mA);
				}

				return _currentRange.SetValue((CurrentRange)EEI.GetIntValue(EEI.ValueId_CurrentRange));
			}

			set
			{
				if (!IsConnected)
				{
					return;
				}

				if (EEI.GetIntValue(EEI.ValueId_CurrentRange) == (int) value)
				{
					return;
				}

				EEI.SetValue(EEI.ValueId_CurrentRange, (int)value);
				_currentRange.SetValue(value);
			}
		}

		public event ValueChangeEventHandler<CurrentRange> CurrentRangeChanged
		{
			add { _currentRange.ValueChanged += value; }
			remove { _currentRange.ValueChanged -= value; }
		}

		public IEnumerable<CurrentRange> CurrentRanges
		{
			get
			{
				// Union drops duplicates and keeps first-seen order: booster ranges, then
				// main-module ranges, then HECD ranges. For booster [X, Y] and main [Y, Z] the
				// result is X, Y, Z.
				IEnumerable<CurrentRange> result = MainModule.CurrentRanges;

				if (HBooster != null)
				{
					result = HBooster.CurrentRanges.Union(result);
				}

				if (AdditionalRenteriaModules.Contains<HECD>())
				{
					result = result.Union(AdditionalRenteriaModules.FindModule<HECD>().CurrentRanges);
				}

				return result;
			}
		}

		public IEnumerable<CurrentRange> AvailableCurrentRanges
		{
			get
			{
				// With an HECD present and the operation mode at ECD, only the HECD's ranges are
				// offered; otherwise it is the main and booster ranges without the HECD.
				// OperationMode is read, from the EEI when connected, only if an HECD is present.
				if (AdditionalRenteriaModules.Contains<HECD>() && (OperationMode == OperationMode.Mode_ECD))
				{
					return AdditionalRenteriaModules.FindModule<HECD>().CurrentRanges;
				}

				IEnumerable<CurrentRange> result = MainModule.CurrentRanges;

				if (HBooster != null)
				{
					result = HBooster.CurrentRanges.Union(result);
				}

				return result;
			}
		}

		public OperationMode OperationMode
		{
			get
			{
				if (!IsConnected)
				{
					return _operationMode.Value;	
				}

				return _operationMode.SetValue((OperationMode)EEI.GetIntValue(EEI.ValueId_OperationMode));
			}

			// Unlike the other cached setters, this one also works while disconnected and then
			// updates only the cache; when connected and the hardware already holds the value, it
			// returns before touching the cache.
			set
			{
				if (IsConnected)
				{
					if (EEI.GetIntValue(EEI.ValueId_OperationMode) == (int) value)
					{
						return;
					}

					EEI.SetValue(EEI.ValueId_OperationMode, (int) value);
				}

				_operationMode.SetValue(value);
			}
		}

		public event ValueChangeEventHandler<OperationMode> OperationModeChanged
		{
			add { _operationMode.ValueChanged += value; }
			remove { _operationMode.ValueChanged -= value; }
		}

		public FI20Mode FI20Mode
		{
			get
			{
				// Reports ModeFI20_Off while disconnected and keeps no cache; the setter compares
				// with the current hardware value before writing.
				if (!IsConnected)
				{
					return FI20Mode.ModeFI20_Off;	
				}

				return (FI20Mode)EEI.GetIntValue(EEI.ValueId_FI20Mode);
			}

			set
			{
				if (!IsConnected)
				{
					return;
				}

				if (FI20Mode == value)
				{
					return;
				}

				EEI.SetValue(EEI.ValueId_FI20Mode, (int)value);
			}
		}

		public OnOff AdcFilters
		{
			get
			{
				// OnOff view of AdcFiltersOn; both share the same monitor and change event.
				return AdcFiltersOn ? OnOff.On : OnOff.Off;
			}

			set { AdcFiltersOn = (value == OnOff.On); }
		}

		public bool AdcFiltersOn
		{
			get
			{
				if (!IsConnected)
				{
					return _adcFilters.Value;
				}

				return _adcFilters.SetValue(EEI.GetBoolValue(EEI.ValueId_AdcFilters));
			}

			set
			{
				if (!IsConnected)
				{
					return;
				}

				// Writes only on a change; the comparison reads the hardware through the getter,
				// which also refreshes the cache.
				if (AdcFiltersOn != value)
				{
					EEI.SetBoolValue(EEI.ValueId_AdcFilters, value);
					_adcFilters.SetValue(value);
				}
			}
		}

		public event ValueChangeEventHandler<bool> AdcFiltersOnChanged
		{
			add { _adcFilters.ValueChanged += value; }
			remove { _adcFilters.ValueChanged -= value; }
		}
		
		public OnOff SyncBit
		{
			get
			{
				// Off while disconnected; the setter writes unconditionally when connected, with
				// no comparison and no cache.
				if (!IsConnected)
				{
					return OnOff.Off;	
				}

				return EEI.GetOnOffValue(EEI.ValueId_SyncBit);
			}

			set
			{
				if (IsConnected)
				{
					EEI.SetOnOffValue(EEI.ValueId_SyncBit, value);
				}
			}
		}
        		/// <summary>
		/// Gets or Sets the status of the cell.
		/// </summary>
		public OnOff Cell
		{
			get
			{
				// OnOff view of the virtual CellOn, so an override of CellOn also changes what
				// Cell reports and writes.
				return CellOn ? OnOff.On : OnOff.Off;
			}

			set
			{
				CellOn = (value == OnOff.On);
			}
		}

		public virtual bool CellOn
		{
			get
			{
				if (!IsConnected)
				{
					return _cellOn.Value;
				}
				
				// The EEI is read once per get; the setter reads it again for its own comparison
				// and skips both the write and the cache update when the value already matches.
				return _cellOn.SetValue(EEI.CellOn);
			}
			set
			{
				if (!IsConnected)
				{
					return;
				}

				if (EEI.CellOn == value)
				{
					return;
				}					

				EEI.CellOn = value;
				_cellOn.SetValue(value);
			}
		}

		public event ValueChangeEventHandler<bool> CellOnChanged
		{
			add { _cellOn.ValueChanged += value; }
			remove { _cellOn.ValueChanged -= value; }
		}

		public virtual Mode Mode
		{
			get
			{
				if (!IsConnected)
				{
					return _mode.Value;
				}

				return _mode.SetValue(EEI.Mode);
			}

			// Mode and Bandwidth setters write to the EEI on every connected call without
			// comparing first, then update the cache, which raises the change event only when the
			// value differs.
			set
			{
				if (!IsConnected)
				{
					return;
				}

				EEI.Mode = value;
				_mode.SetValue(value);
			}
		}

		public event ValueChangeEventHandler<Mode> ModeChanged
		{
			add { _mode.ValueChanged += value; }
			remove { _mode.ValueChanged -= value; }
		}

		public Bandwidth Bandwidth
		{
			get
			{
				if (!IsConnected)
				{
					return _bandwidth.Value;
				}

				Bandwidth result = EEI.Bandwidth;
				_bandwidth.SetValue(result);
				return result;
			}
			set
			{
				if (!IsConnected)
				{
					return;
				}

				EEI.Bandwidth = value;
				_bandwidth.SetValue(value);
			}
		}

		public event ValueChangeEventHandler<Bandwidth> BandwidthChanged
		{
			add { _bandwidth.ValueChanged += value; }
			remove { _bandwidth.ValueChanged -= value; }
		}

		/// <summary>
		/// Read-only status flags. Each connected read refreshes its monitor, so the matching
		/// change events fire only when some code reads these properties and sees a new value;
		/// nothing in this class polls them.
		/// </summary>
		public bool Oscillation
		{
			get
			{
				if (!IsConnected)
				{
					return _oscillation.Value;
				}

				return _oscillation.SetValue(EEI.Oscillation);
			}
		}

		public event ValueChangeEventHandler<bool> OscillationChanged
		{
			add { _oscillation.ValueChanged += value; }
			remove { _oscillation.ValueChanged -= value; }
		}

		public bool CurrentOverload
		{
			get
			{
				if (!IsConnected)
				{
					return _currentOverload.Value;
				}

				return _currentOverload.SetValue(EEI.CurrentOverload);
			}
		}

		public event ValueChangeEventHandler<bool> CurrentOverloadChanged
		{
			add { _currentOverload.ValueChanged += value; }
			remove { _currentOverload.ValueChanged -= value; }
		}

		public bool PotentialOverload
		{
			get
			{
				if (!IsConnected)
				{
					return _potentialOverload.Value;
				}

				return _potentialOverload.SetValue(EEI.PotentialOverload);
			}
		}

		public event ValueChangeEventHandler<bool> PotentialOverloadChanged
		{
			add { _potentialOverload.ValueChanged += value; }
			remove { _potentialOverload.ValueChanged -= value; }
		}

		public bool TemperatureOverload
		{
			get
			{
				if (!IsConnected)
				{
					return _temperatureOverload.Value;
				}

				return _temperatureOverload.SetValue(EEI.TemperatureOverload);
			}
		}

		public event ValueChangeEventHandler<bool> TemperatureOverloadChanged
		{
			add { _temperatureOverload.ValueChanged += value; }
			remove { _temperatureOverload.ValueChanged -= value; }
		}

		public bool ManualCellswitch
		{
			get
			{
				if (!IsConnected)
				{
					return _manualCellSwitch.Value;
				}

				return _manualCellSwitch.SetValue(EEI.ManualCellswitch);
			}
		}

		public event ValueChangeEventHandler<bool> ManualCellswitchChanged
		{
			add { _manualCellSwitch.ValueChanged += value; }
			remove { _manualCellSwitch.ValueChanged -= value; }
		}

		/// <summary>
		/// Used by Simulated_Setpoint to decide whether the simulated setpoint is scaled.
		/// </summary>
		public Mode Simulated_Mode
		{
			get { return _simulated_Mode; }
			set { _simulated_Mode = value; }
		}

		public CurrentRange Simulated_CurrentRange
		{
			get
			{
				return _simulated_CurrentRange;
			}
			set
			{
				// The factor is recomputed on every set, so it always matches the stored simulated
				// range.
				_simulated_CurrentRange = value;
				_simulated_CurrentRangeConversionFactor = CurrentRangeConverter.ConvertToMultiplierApplied(value);
			}
		}

		public double Simulated_Setpoint
		{
			get
			{
				// The setpoint control stores the unscaled resulting setpoint. In potentiostatic
				// mode it is returned as is; in galvanostatic mode the setter divides by the range
				// factor and the getter multiplies again, so with a factor of 0.5, writing 3.0
				// stores 6.0 and reading returns 3.0.
				double setpoint = HEISetpointControl.Simulated_ResultingSetpoint;
				if (Simulated_Mode == Mode.Potentiostatic)
				{
					return setpoint;
				}

				return setpoint * _simulated_CurrentRangeConversionFactor;
			}
			set
			{
				if (Simulated_Mode == Mode.Galvanostatic)
				{
					value = value / _simulated_CurrentRangeConversionFactor;
				}

				HEISetpointControl.Simulated_ResultingSetpoint = value;
			}
		}

		public double Simulated_ReferencePotential
		{
			get { return _simulated_ReferencePotential; }
			set { _simulated_ReferencePotential = value; }
		}

		#region IGetSetValueDescriptor Members

        public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			// Each call returns a new descriptor bound to this HEI.
			return new EIGetSetValueDescriptor(this);
		}

		#endregion

		#region Nested type: Monitor

		/// <summary>
		/// Holds one value and raises ValueChanged synchronously, with the monitor as sender, when
		/// the value is replaced by one that object.Equals says differs; writes go only through
		/// SetValue, which returns the value now held.
		/// </summary>
		internal class Monitor<T>
		{
			[NonSerialized]
			private ValueChangeEventHandler<T> _valueChanged;
			private T _value;

			public Monitor(T value)
			{
				_value = value;
			}

			public event ValueChangeEventHandler<T> ValueChanged
			{
				add { _valueChanged += value; }
				remove { _valueChanged -= value; }
			}

			public T SetValue(T value)
			{
				Value = value;
				return _value;
			}

			public T Value
			{
				get
				{
					return _value;
				}

				private set
				{
					// Equal values, including two nulls, return early, so repeated reads of an
					// unchanged hardware value raise no event.
					if (Equals(value, _value))
					{
						return;
					}

					_value = value;
					FireOnValueChanged(new ValueChangeEventArgs<T>(_value));
				}
			}

			protected void FireOnValueChanged(ValueChangeEventArgs<T> e)
			{
				// With no subscribers the field is null and nothing is raised.
				if (_valueChanged != null)
				{
					_valueChanged(this, e);
				}
			}

			public delegate void OnValueChanged(ValueChangeEventArgs<T> e);
		}

		#endregion

		#region Nested type: EIGetSetValueDescriptor
        /// <summary>
        /// Describes the HEI's settings as named get/set values: GetSetValues lists them with
        /// defaults, GetValueID maps a name to its EEI value id, GetSupportValueNames filters the
        /// names by instrument model and modules, and GetExecutionRanking orders them.
        /// </summary>
        public class EIGetSetValueDescriptor : GetSetValueDescriptor
		{
			public EIGetSetValueDescriptor(HEI ei)
                : base(ei)
			{
			}

			private HEI HEI
			{
				get { return Target as HEI; }
			}

			public override GetSetValue CreateGetSetValue(string name)
			{
				// Only the Cell name is built here, with On as its default, which differs from the
				// Off default used in GetSetValues; every other name goes to the base.
				switch (name)
				{
					case ValueNames.CellOnOff:
						return new GetSetValueOnOff(HEI, EEI.ValueId_CellOnOff, name, OnOff.On);
				}

				return base.CreateGetSetValue(name);
			}

		    
			public override GetSetValues GetSetValues()
			{
				// Adds one entry for every name in ValueNames regardless of hardware support, then
				// the values of each setpoint's own descriptor; model-specific filtering happens
				// in GetSupportValueNames. Entries created with EnumReadWriteMode.Read are the
				// read-only status flags.
				GetSetValues result = base.GetSetValues();
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_CellOnOff, ValueNames.CellOnOff, OnOff.Off));
				result.Add(new HEIGetSetValueCurrentRange(HEI, EEI.ValueId_CurrentRange, ValueNames.CurrentRange, CurrentRange.CR10_1mA));
				result.Add(new HEIGetSetValueBandwidth(HEI, EEI.ValueId_Bandwidth, ValueNames.Bandwidth,
                    Bandwidth.High_Stability));
				result.Add(new GetSetValueMode(HEI, EEI.ValueId_Mode, ValueNames.Mode, global::LanvaVan.Renteria.Mode.Potentiostatic));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_IrCompensation, ValueNames.IrCompensation, OnOff.Off));
				result.Add(new GetSetValueDouble(HEI, EEI.ValueId_IrCompensationValue, ValueNames.IrCompensationValue, 0.0));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_IInterrupt, ValueNames.IInterrupt, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_E_Dsg, ValueNames.E_Dsg, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_E_Extern, ValueNames.E_Extern, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_E_Scangen, ValueNames.E_Scangen, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI,EEI.ValueId_ManualCellswitch, ValueNames.ManualCellswitch, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_OscillationProtection, ValueNames.OscillationProtection, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_TemperatureOverload, ValueNames.TemperatureOverload, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_Oscillation, ValueNames.Oscillation, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_CurrentOverload, ValueNames.CurrentOverload, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_PotentialOverload, ValueNames.PotentialOverload, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValue(HEI, EEI.ValueId_CheckOverloadUnderload, ValueNames.CheckOverloadUnderload, GetSetValue.EnumReadWriteMode.Read));
				result.Add(new GetSetValueDouble(HEI, EEI.ValueId_ReferencePotential, ValueNames.ReferencePotential, 0.0));
				result.Add(new GetSetValueDouble(HEI, EEI.ValueId_OpenCircuitPotential, ValueNames.OpenCircuitPotential, 0.0));
				result.Add(new HEIGetSetValueOperationMode(HEI, EEI.ValueId_OperationMode, ValueNames.OperationMode, OperationMode.Mode_Normal));
				result.Add(new HEIGetSetValueFI20Mode(HEI, EEI.ValueId_FI20Mode, ValueNames.FI20Mode, global::LanvaVan.Renteria.FI20Mode.ModeFI20_Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_InternalDummyCell, ValueNames.InternalDummyCell, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_AdcFilters, ValueNames.AdcFilters, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_SyncBit,ValueNames.SyncBit, OnOff.Off));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_EnableDisplay, ValueNames.EnableDisplay, OnOff.On));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_Switch_CellRelay, ValueNames.SwitchCellRelay, OnOff.On));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_Switch_FeedBackRelay,ValueNames.SwitchFeedBackRelay, OnOff.On));
				result.Add(new GetSetValueOnOff(HEI, EEI.ValueId_FeedbackControl, ValueNames.FeedBackSoftwareControl, OnOff.Off));
				
				
				// Each setpoint contributes its own values, so the list grows with the setpoint
				// collection.
				foreach (HEISetpoint setpoint in HEI.HEISetpointControl.HEISetpointCollection)
				{
					result.AddRange(setpoint.GetGetSetValueDescriptor().GetSetValues());
				}

				return result;
			}

			public override int GetValueID(string name)
			{
				// Each ValueNames constant maps to its EEI value id; any other name returns -1.
				switch (name)
				{
					case ValueNames.CellOnOff:
						return EEI.ValueId_CellOnOff;

					case ValueNames.CurrentRange:
						return EEI.ValueId_CurrentRange;

					case ValueNames.Bandwidth:
						return EEI.ValueId_Bandwidth;

					case ValueNames.Mode:
						return EEI.ValueId_Mode;

					case ValueNames.IrCompensation:
						return EEI.ValueId_IrCompensation;

					case ValueNames.IrCompensationValue:
						return EEI.ValueId_IrCompensationValue;

					case ValueNames.IInterrupt:
						return EEI.ValueId_IInterrupt;

					case ValueNames.E_Dsg:
						return EEI.ValueId_E_Dsg;

					case ValueNames.E_Extern:
						return EEI.ValueId_E_Extern;

					case ValueNames.E_Scangen:
						return EEI.ValueId_E_Scangen;

					case ValueNames.ManualCellswitch:
						return EEI.ValueId_ManualCellswitch;

					case ValueNames.OscillationProtection:
						return EEI.ValueId_OscillationProtection;

					case ValueNames.TemperatureOverload:
						return EEI.ValueId_TemperatureOverload;

					case ValueNames.Oscillation:
						return EEI.ValueId_Oscillation;

					case ValueNames.CurrentOverload:
						return EEI.ValueId_CurrentOverload;

					case ValueNames.PotentialOverload:
						return EEI.ValueId_PotentialOverload;

					case ValueNames.CheckOverloadUnderload:
						return EEI.ValueId_CheckOverloadUnderload;

						case ValueNames.ReferencePotential:
						return EEI.ValueId_ReferencePotential;

						case ValueNames.OpenCircuitPotential:
						return EEI.ValueId_OpenCircuitPotential;

					case ValueNames.OperationMode:
						return EEI.ValueId_OperationMode;

					case ValueNames.FI20Mode:
						return EEI.ValueId_FI20Mode;

					case ValueNames.InternalDummyCell:
						return EEI.ValueId_InternalDummyCell;

					case ValueNames.AdcFilters:
						return EEI.ValueId_AdcFilters;

					case ValueNames.SyncBit:
						return EEI.ValueId_SyncBit;

					case ValueNames.EnableDisplay:
						return EEI.ValueId_EnableDisplay;

					case ValueNames.SwitchCellRelay:
						return EEI.ValueId_Switch_CellRelay;

					case ValueNames.SwitchFeedBackRelay:
						return EEI.ValueId_Switch_FeedBackRelay;

					case ValueNames.FeedBackSoftwareControl:
                        		return EEI.ValueId_FeedbackControl;
				}

				return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				// Nine names are always listed; the rest depend on the optional modules found on
				// the instrument, the main module type and, when connected, the firmware version,
				// followed by each setpoint's own names.
				var result = new List<string>()
                {
                    ValueNames.CellOnOff, 
                    ValueNames.CurrentRange, 
                    ValueNames.Bandwidth, 
                    ValueNames.CheckOverloadUnderload, ValueNames.ReferencePotential, ValueNames.OpenCircuitPotential,
                    ValueNames.SwitchCellRelay, ValueNames.SwitchFeedBackRelay, ValueNames.FeedBackSoftwareControl
                };

			    // True when an HECD is among the additional modules; below, it decides whether
			    // OperationMode is offered.
			    bool hasBooster = HEI.AdditionalRenteriaModules.Contains<HECD>();
				bool embeddedFra = false;
				bool hasEmbeddedAWG = false;
				// When the HEI belongs to no instrument, embeddedFra and hasEmbeddedAWG stay false
				// and FI20Mode is not offered.
				Instrument instrument = TheRenteria.GetInstrument(HEI);
				if (instrument != null)
				{
					RenteriaModulesHelper helper = instrument.RenteriaModules.GetRenteriaModulesHelper();
					// embeddedFra becomes true if either an HIA or an HFra2 module is available.
					if (helper.AvailableRenteriaModules<HIA>().Count > 0)
					{
						embeddedFra = true;
					}

					if (helper.AvailableRenteriaModules<HFra2>().Count > 0)
					{
						embeddedFra = true;
					}

					if (helper.AvailableRenteriaModules<HScangen>().Count > 0)
					{
						hasEmbeddedAWG = true;
					}

					if (helper.AvailableRenteriaModules<HF20>().Count > 0)
					{
						result.Add(ValueNames.FI20Mode);
					}
				}

				// Module types not listed here add nothing beyond the common names.
				switch (HEI.RenteriaModule)
				{
					case RenteriaModule.µRenteria_II:
						result.Add(ValueNames.Mode);
						break;

					case RenteriaModule.µRenteria_III:
						result.Add(ValueNames.Mode);
						break;

					case RenteriaModule.PGSTAT797:
						result.Add(ValueNames.Mode);
						break;

					case RenteriaModule.PGSTAT_MP:
						result.Add(ValueNames.Mode);
						break; 

					// The inner break and the outer one both end this case; OperationMode is added
					// only when an HECD is present.
					case RenteriaModule.PGSTAT10:
						result.Add(ValueNames.Mode);
						if (hasBooster)
						{
						result.Add(ValueNames.OperationMode);
                        break;
						}
					 break;

					case RenteriaModule.PGSTAT20:
						result.Add(ValueNames.Mode);
						result.Add(ValueNames.IrCompensation);
						result.Add(ValueNames.IrCompensationValue);
						result.Add(ValueNames.IInterrupt);
						if (hasBooster)
						{
							result.Add(ValueNames.OperationMode);
						}
					 break;

					// The largest group: Mode, E_Extern, ManualCellswitch and the full set of
					// compensation and status names, plus E_Dsg with an FRA module, E_Scangen with
					// a scan generator, and OperationMode with an HECD.
					case RenteriaModule.PGSTAT12:
					case RenteriaModule.PGSTAT30:
					case RenteriaModule.PGSTAT100:
					case RenteriaModule.PGSTAT302N:
					case RenteriaModule.PGSTAT128N:
					case RenteriaModule.PGSTAT302:
					case RenteriaModule.PGSTAT302F:
                    case RenteriaModule.PGSTAT100N:
                    case RenteriaModule.PGSTAT30_9:
                    case RenteriaModule.PGSTAT100_9:
						result.Add(ValueNames.Mode);

						if (embeddedFra)
						{
							result.Add(ValueNames.E_Dsg);
						}

						result.Add(ValueNames.E_Extern);

						if (hasEmbeddedAWG)
						{
							result.Add(ValueNames.E_Scangen);
						}

						if (hasBooster)
						{
							result.Add(ValueNames.OperationMode);
						}

						result.Add(ValueNames.ManualCellswitch);
						result.Add(ValueNames.IrCompensation);
						result.Add(ValueNames.IrCompensationValue);
						result.Add(ValueNames.IInterrupt);
						result.Add(ValueNames.OscillationProtection);
						result.Add(ValueNames.TemperatureOverload);
						result.Add(ValueNames.Oscillation);
						result.Add(ValueNames.CurrentOverload);
						result.Add(ValueNames.PotentialOverload);
						break;

                    // No E_Dsg, E_Extern or TemperatureOverload here, but InternalDummyCell,
                    // AdcFilters and SyncBit are added.
                    case RenteriaModule.PGSTAT101:
                    case RenteriaModule.M101:
						result.Add(ValueNames.Mode);
						
						if (hasBooster)
						{
							result.Add(ValueNames.OperationMode);
						}

						result.Add(ValueNames.IrCompensation);
						result.Add(ValueNames.IrCompensationValue);
						result.Add(ValueNames.IInterrupt);
						result.Add(ValueNames.CurrentOverload);
						result.Add(ValueNames.PotentialOverload);
						result.Add(ValueNames.InternalDummyCell);
						result.Add(ValueNames.AdcFilters);
						result.Add(ValueNames.SyncBit);
						break;
                        
					// Like the PGSTAT101 group, plus TemperatureOverload, and E_Dsg when an FRA
					// module is present.
					case RenteriaModule.PGSTAT204:
					case RenteriaModule.M204:
					case RenteriaModule.RENTERIA_IMP:
						result.Add(ValueNames.Mode);

						if (embeddedFra)
						{
							result.Add(ValueNames.E_Dsg);
						}

						if (hasBooster)
						{
							result.Add(ValueNames.OperationMode);
						}

						result.Add(ValueNames.IrCompensation);
						result.Add(ValueNames.IrCompensationValue);
						result.Add(ValueNames.IInterrupt);
						result.Add(ValueNames.CurrentOverload);
						result.Add(ValueNames.PotentialOverload);
						result.Add(ValueNames.TemperatureOverload);
						result.Add(ValueNames.InternalDummyCell);
						result.Add(ValueNames.AdcFilters);
						result.Add(ValueNames.SyncBit);
						break;

					// Mode, E_Dsg with an FRA module, and the three overload flags only.
					case RenteriaModule.CBA:
						result.Add(ValueNames.Mode);

						if (embeddedFra)
						{
							result.Add(ValueNames.E_Dsg);
						}

						result.Add(ValueNames.CurrentOverload);
						result.Add(ValueNames.PotentialOverload);
						result.Add(ValueNames.TemperatureOverload);

						break;
				}

				if (HEI.IsConnected)
				{
					// && binds tighter than ||, so the test reads (major 9 and minor at least 1)
					// or major above 9: version 9.0 is excluded, while 9.1 and 10.0 qualify.
					if ((HEI.EEI.PGxxxDigMajorVersion == 9) && (HEI.EEI.PGxxxDigMinorVersion >= 1) || (HEI.EEI.PGxxxDigMajorVersion > 9))
					{
						result.Add(ValueNames.EnableDisplay);
					}

				}

				//add setpoint properties
                foreach (HEISetpoint setpoint in HEI.HEISetpointControl.HEISetpointCollection)
				{
					// Setpoint names are appended after all interface names.
					result.AddRange(setpoint.GetGetSetValueDescriptor().GetSupportValueNames());
				}


				return result;
			}

			public override void SyncValuesWithActualCurrentSettings(GetSetValues gsValues)
			{
				// While disconnected no hardware values are read; only the Cell entry is forced to
				// Off, which needs gsValues to hold a Cell entry, as lists from GetSetValues do.
				// When connected, the base does the synchronisation.
				if (!HEI.IsConnected)
				{
					gsValues.Find<OnOff>(ValueNames.CellOnOff).ValueT = OnOff.Off;
					return;
				}

				base.SyncValuesWithActualCurrentSettings(gsValues);
			}

			/// <summary>
			/// The ranks place InternalDummyCell lowest, then Mode, Bandwidth, OperationMode,
			/// FI20Mode, CurrentRange, the IR compensation value before its switch, and Cell. The
			/// three input switches share -550, so their order among themselves is not set here;
			/// any other name takes the base ranking.
			/// </summary>
			public override int GetExecutionRanking(GetSetValue gsv)
			{
				if (gsv.Name == ValueNames.InternalDummyCell)
				{
					return -1010;
				}

				if (gsv.Name == ValueNames.Mode)
				{
					return -1000;
				}

				if (gsv.Name == ValueNames.Bandwidth)
				{
					return -950;
				}

				if (gsv.Name == ValueNames.OperationMode)
				{
					return -900;
				}

				if (gsv.Name == ValueNames.FI20Mode)
				{
					return -890;
				}

				if (gsv.Name == ValueNames.CurrentRange)
				{
					return -875;
				}

				if (gsv.Name == ValueNames.IrCompensationValue)
				{
					return -850;
				}

				if (gsv.Name == ValueNames.IrCompensation)
				{
					return -800;
				}

				if (gsv.Name == ValueNames.CellOnOff)
				{
					return -650;
				}

				if (gsv.Name == ValueNames.E_Dsg)
				{
					return -550;
				}

				if (gsv.Name == ValueNames.E_Extern)
				{
					return -550;
				}

				if (gsv.Name == ValueNames.E_Scangen)
				{
					return -550;
				}

				return base.GetExecutionRanking(gsv);
			}

			/// <summary>
			/// String keys used by the descriptor; CellOnOff, whose text is "Cell", is the only
			/// constant whose value differs from its own name.
			/// </summary>
			public class ValueNames
			{
				public const string CellOnOff = "Cell";
				public const string CurrentRange = "CurrentRange";
				public const string Bandwidth = "Bandwidth";
				public const string Mode = "Mode";
				public const string IrCompensation = "IrCompensation";
				public const string IrCompensationValue = "IrCompensationValue";
				public const string IInterrupt = "IInterrupt";
				public const string E_Dsg = "E_Dsg";
				public const string E_Extern = "E_Extern";
				public const string E_Scangen = "E_Scangen";
				public const string ManualCellswitch = "ManualCellswitch";
				public const string OscillationProtection = "OscillationProtection";
				public const string TemperatureOverload = "TemperatureOverload";
				public const string Oscillation = "Oscillation";
				public const string CurrentOverload = "CurrentOverload";
				public const string PotentialOverload = "PotentialOverload";
				public const string CheckOverloadUnderload = "CheckOverloadUnderload";
				public const string ReferencePotential = "ReferencePotential";
				public const string OpenCircuitPotential = "OpenCircuitPotential";
				public const string OperationMode = "OperationMode";
				public const string FI20Mode = "FI20Mode";
				public const string InternalDummyCell = "InternalDummyCell";
				public const string AdcFilters = "AdcFilters";
				public const string SyncBit = "SyncBit";
				public const string EnableDisplay = "EnableDisplay";
				public const string SwitchCellRelay = "SwitchCellRelay";
				public const string SwitchFeedBackRelay = "SwitchFeedBackRelay";
				public const string FeedBackSoftwareControl = "FeedBackSoftwareControl";

				internal static List<string> GetSupportValueNames()
				{
					// Returns all 28 names unfiltered, unlike the instance GetSupportValueNames,
					// which limits them by hardware.
					return new List<string>
                                  {
                                      CellOnOff, 
                                      CurrentRange, 
                                      Bandwidth, 
                                      Mode, 
                                      IrCompensation, IrCompensationValue, IInterrupt, E_Dsg, E_Extern, E_Scangen, ManualCellswitch, OscillationProtection, TemperatureOverload, Oscillation, CurrentOverload, PotentialOverload, CheckOverloadUnderload, ReferencePotential, OpenCircuitPotential, OperationMode,FI20Mode, InternalDummyCell, AdcFilters, SyncBit, EnableDisplay, SwitchCellRelay, SwitchFeedBackRelay, FeedBackSoftwareControl
                                  };
				}
			}
		}

        

		#endregion
	}
}

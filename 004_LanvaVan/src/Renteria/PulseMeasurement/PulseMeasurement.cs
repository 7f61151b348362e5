/*
 * Defines an abstract measurement command that steps a setpoint from a start value to a stop value
 * over an ordered list of pulses, each with its own property buffers. The constructor sets up the
 * command parameters and two dependancies: scan rate, step and interval time, and the sign of the
 * step from start and stop. Adding or removing a pulse fires collection events that create or tear
 * down that pulse's parameters and calculated host buffers. CreateSubComponents and
 * SyncHostToEmbedded pass HEI, setpoint, options, stop pulse and pulse handles to the embedded
 * object. PreStart sizes the buffers before a run, PostStart computes client-side buffers and the
 * Index signal, and deserialization rebuilds event wiring and parameter bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils.Sequencer;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Utils.Collections;
using System.Linq;
using System.Collections;
using LanvaVan.Renteria.Options;
using LanvaVan.Maths.Functions;
using Console = System.Console;

namespace LanvaVan.Renteria.PulseMeasurement
{
	[Serializable]
	public abstract class PulseMeasurement : FunctionHandler, IScanRateSupport, IPropertyBufferSupport, IGlobalSamplerSupport, ILocalSamplerSupport, IOptionSupport, IDeserializationCallback, IPrePostExecute, IDiscreteStepSupport, ISetpointApplier
	{
        /// <summary>
        /// Writes a console summary: the setpoint module with its hash code and channel, every
        /// pulse, and each sampled raw property of HVAPulseBase pulses that have a sampler.
        /// SyncHostToEmbedded calls it at the end of every sync.
        /// </summary>
        public void DumpShort()
        {
            Console.WriteLine(string.Format("PulseMeasurement[{0:x}] using", GetHashCode()));
            Console.WriteLine(string.Format("  > Dac({0}, {1:x}). Channel = {2}", HEISetpoint.RawProperty.HRenteriaModule, HEISetpoint.RawProperty.HRenteriaModule.GetHashCode(), HEISetpoint.RawProperty.Channel)); 
            foreach (var pulse in Pulses)
            {
               Console.WriteLine(string.Format("  > Pulse[{0}]", pulse));
               if (pulse is HVAPulseBase)
               {
                   var hvapulse = pulse as HVAPulseBase;
                   if (hvapulse.Sampler != null)
                   {
                       foreach (var prop in hvapulse.Sampler.CollectProperties<HRawProperty>())
                       {
                           // A property with no ERawProperty is printed with channel 0, and
                           // Channel is not read for it.
                           Console.WriteLine(string.Format("    > Sampling({0},{1}). Channel = {2}", prop.Name, prop.HRenteriaModule, prop.ERawProperty == null ? 0 : prop.Channel));
                       }
                   }
               }
            }
        }

        #region Constructor
		/// <summary>
		/// Binds to the main electrochemical interface of the default instance, so all the setup in
		/// the HEI constructor still runs.
		/// </summary>
		public PulseMeasurement()
			: this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface()) { }

		/// <summary>
		/// Both flags start true; SetSampler sets the sampler flag to false once a local sampler is
		/// stored.
		/// </summary>
		private bool _isGlobalOption = true;
		private bool _isGlobalSampler = true;

		public PulseMeasurement(HEI ei)
		{
			// Pulses must exist before HEISetpoint is assigned, because that setter walks the
			// pulse list; the list is empty here, so the walk does nothing.
			Pulses = new GenericCollectionWithEvents<HPulseBase>();
			DiffPulses = new List<DiffPulse>();
            //
            // FIX: the commandparamters must be on construction time! other they will be lost 
            // after serialisation / seriaization
            //
            CommandParameters13.Add(new CommandHParameter("Stop value", "StopValue", new HSetpointParameter(1.0), "V"));
            // Out parameter; the command updater watches it and uses it as its indexer.
            CommandParameters13.Add(new CommandHParameter("Number of datapoints", "NrOfDataPoints", new HLongParameter(0), IParameterDirection.Out));
            CommandParameters13.Add(new CommandParameter("Interval time", "IntervalTime", new ParameterObject(0.100), "s"));
            CommandParameters13.Add(new CommandParameter("Step", "StepValue", new ParameterObject(0.01), "V"));
            CommandParameters13.Add(new CommandParameter("Scanrate", "ScanRate", new ParameterObject(0.09999999999999999), "V/s"));
            CommandParameters13.Add(new CommandHParameter("Start value", "StartValue", new HSetpointParameter(0.0), "V"));

			HEI = ei;
			HEISetpoint = ei.HEISetpointControl.SetpointDynamic;

		    // The parameter and calculator lists are matched by position: Scanrate, Step and
		    // Interval time each get one calculator. ValuesChanged from the dependancy is routed
		    // to OnValuesChanged.
		    var parameters = new List<ICommandParameter>();
		    parameters.Add(CommandParameters13["Scanrate"]);
		    parameters.Add(CommandParameters13["Step"]);
		    parameters.Add(CommandParameters13["Interval time"]);

		    var calculators = new List<CommandParameterDependancy.CalculateParameter>();
		    calculators.Add(CommandParameterDependancy.CalculateIntervalTime);
		    calculators.Add(CommandParameterDependancy.CalculateScanRate);
		    calculators.Add(CommandParameterDependancy.CalculateScanRate);
		    ScanRateDependancy = new CommandParameterDependancy(parameters, calculators);

			parameters = new List<ICommandParameter>();
			parameters.Add(CommandParameters13["Step"]);
			parameters.Add(CommandParameters13["Start value"]);
			parameters.Add(CommandParameters13["Stop value"]);

			// A change to Step, Start value or Stop value runs CalculateInitialDirection, which
			// sets the sign of Step from the order of start and stop.
			calculators = new List<CommandParameterDependancy.CalculateParameter>();
			calculators.Add(CalculateInitialDirection);
			calculators.Add(CalculateInitialDirection);
			calculators.Add(CalculateInitialDirection);
			InitialDirectionDependancy = new CommandParameterDependancy(parameters, calculators);

			SubscribeToParameterChangeEvents();

            // Index is added after both dependancies are built; PostStart fills it with 1..N.
            CommandParameters13.Add(new CommandParameterDataArray("Index", new ParameterObject(new List<int>()), IParameterDirection.Out, "", ParameterType.Signal));
			// SetParent runs after every parameter, Index included, has been added, so all of them
			// get this command as parent.
			CommandParameters13.SetParent(this);
			UseDynamicHostBuffers = true;
		}
		#endregion

		#region Create SubComponents

		/// <summary>
		/// The EPulseMeasurement property casts EFunctionHandler back with "as", so it is null if
		/// the base holds an object of another type.
		/// </summary>
		protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
		{
			return new EPulseMeasurement(fcl);
		}

		internal EPulseMeasurement EPulseMeasurement
		{
			get { return EFunctionHandler as EPulseMeasurement; }
		}

		/// <summary>
		/// Builds a new list on each call with the host objects that own embedded counterparts.
		/// Null HEI, setpoint, options and stop pulse are skipped, and pulses come in list order.
		/// </summary>
		private List<HObjectBase> GetSubComponents()
		{
			var components = new List<HObjectBase>();
			if (HEI != null)
				components.Add(HEI);
			if (HEISetpoint != null)
				components.Add(HEISetpoint);
			if (Options != null)
				components.Add(Options);

			components.AddRange(Pulses);
			if (StopPulse != null)
				components.Add(StopPulse);
			return components;
		}

		protected override void OnCreateSubcomponents(EFunctionHandler fh, Apk.FunctionCallLayer fcl)
		{
		    // Pulse-owned parameters are kept out of the collection while the base creates
		    // subcomponents, then added back with Add, so their position in the collection may
		    // change.
		    var reAddHparameters = CollectNotOwnedCommandHParameters();
            foreach (var p in reAddHparameters)
            { 
                CommandParameters13.Remove(p);
            }

			base.OnCreateSubcomponents(fh, fcl);

            foreach (var p in reAddHparameters)
            {
                CommandParameters13.Add(p);
            }
        }

        /// <summary>
        /// For each pulse, gathers the CommandHParameters it reports and, when present, the raw
        /// setpoint-applied parameter that PulseAdded registered under the pulse's renamed name.
        /// </summary>
        List<ICommandParameter> CollectNotOwnedCommandHParameters()
        {
            var list = new List<ICommandParameter>();
            foreach (var pulse in Pulses)
            {
                foreach (var hcommand in pulse.GetCommandParameters<CommandHParameter>())
                {
                    list.Add(hcommand);
                }

                var name = pulse.Rename("Raw" + SystemSignal.SetpointApplied);
                if (CommandParameters13.Contains(name))
                {
                    list.Add(CommandParameters13[name]);
                }
            }

            return list;
        }

		protected override void CreateSubComponents(Apk.FunctionCallLayer fcl)
		{
			// Each subcomponent's embedded object is created or reference-added before the base
			// call. PostCreation13 runs only when that call returns 1 and the item is
			// IPostCreatable.
			AddPreSampleGetSetValues(HEI);
			foreach (var item in GetSubComponents())
			{
				if (item.CreateOrAddRefEmbObject(fcl) == 1)
				{
					if (item is IPostCreatable)
						(item as IPostCreatable).PostCreation13();
				}
			}
			base.CreateSubComponents(fcl);
		}

		protected override void ReleaseSubComponents()
		{
			// Releases the connection of every subcomponent, then keeps pulse-owned parameters out
			// of the collection during the base release, as OnCreateSubcomponents does.
			foreach (var item in GetSubComponents())
			{
				item.ReleaseConnection();
			}

            var reAddHparameters = CollectNotOwnedCommandHParameters();
            foreach (var p in reAddHparameters)
            {
                CommandParameters13.Remove(p);
            }

			base.ReleaseSubComponents();

            foreach (var p in reAddHparameters)
            {
                CommandParameters13.Add(p);
            }
		}

		public override void SyncHostToEmbedded()
		{
			// Handles are set before the base sync. Pulse handles are indexed by position in
			// Pulses, so reordering the list changes the slot each pulse takes.
			EPulseMeasurement.EIHandle = GetHandle(HEI);
			EPulseMeasurement.EISetpointHandle = GetHandle(HEISetpoint);
			EPulseMeasurement.OptionsHandle = GetHandle(Options);
			EPulseMeasurement.StopPulseHandle = GetHandle(StopPulse);
			EPulseMeasurement.TaskBased = TaskBased;
			var index = 0;
			foreach (var item in Pulses)
			{
				EPulseMeasurement.SetPulseHandle(index++, GetHandle(item));
				item.SyncHostToEmbedded();
			}

			base.SyncHostToEmbedded();
            DumpShort();
		}

		public override void SyncEmbeddedToHost()
		{
			// Base state is pulled first, then each pulse pulls its own.
			base.SyncEmbeddedToHost();
			foreach (var pulse in Pulses)
			{
				pulse.SyncEmbeddedToHost();
			}
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Builds one pulse's setpoint buffer with the given point count, bound to the current
		/// HEISetpoint, with unit V.
		/// </summary>
		private CalculatedSetpointBuffer CreateSetpointBuffer(string cpName, string displayText, int calculatedNrOfPoints)
		{
			HWordBufferParameter bufferParameter = new HWordBufferParameter(calculatedNrOfPoints, true);
			return new CalculatedSetpointBuffer(this, HEISetpoint, bufferParameter, cpName, displayText, "V");
		}
		#endregion

		#region Public methods and properties
		#region Single Public methods
		private HVAPulseBase _stopPulse;

		[Category("aPulse measurement - Advanced")]
		public HVAPulseBase StopPulse
		{
			get { return _stopPulse; }
			set { _stopPulse = value; }
		}

		/// <summary>
		/// The cast relies on the first pulse being an HVAPulseBase, which AddPulse makes true for
		/// the first pulse it creates; on an empty list the indexer throws.
		/// </summary>
		protected HVAPulseBase BasePulse
		{
			get { return (HVAPulseBase)Pulses[0]; }
		}

		/// <summary>
		/// Passes the value through a SetpointCalculator built for HEI in potentiostatic mode,
		/// relative to the dynamic setpoint, and reads the converted Setpoint back. Step, start and
		/// stop all go through it, so the point count uses one set of units.
		/// </summary>
		protected double GetRealValue(double value)
		{
			return new SetpointCalculator(HEI, Mode.Potentiostatic, CurrentRange.CR00_1000A, false, ActiveEI.PrimaryEI) { MainSetpoint = new Setpoint(HEI.HEISetpointControl.SetpointDynamic, false), Setpoint = value }.Setpoint;
		}

		[Category("aPulse measurement")]
		public int CalculatedNrOfPoints { get { return CalculateRequiredNrOfPoints(); } }
        /// <summary>
        /// Adds 10 spare points to the computed count, so 100 becomes 110. A zero step returns
        /// Int32.MaxValue directly and adds nothing.
        /// </summary>
        internal int CalculatedNrOfPointsInDatabuffer
        { get {
            if (StepValue == 0)
            {
                return Int32.MaxValue;
            }
            return CalculatedNrOfPoints + 10;
        } }

		/// <summary>
		/// Computes |stop − start| / |step| on converted values, rounded to the nearest integer by
		/// Convert.ToInt32, with ties going to even. For example, converted values of start 0, stop
		/// 1 and step 0.01 give 100. A zero step returns Int32.MaxValue before any division.
		/// </summary>
		protected virtual int CalculateRequiredNrOfPoints()
		{
            if (StepValue == 0)
            {
                return Int32.MaxValue;
            }
			double step = GetRealValue(StepValue);
			double stop = GetRealValue(StopValue);
			double start = GetRealValue(StartValue);
			return Convert.ToInt32((Math.Abs(stop - start) / Math.Abs(step)));
		}

		/// <summary>
		/// For example, 100 points at an interval of 0.1 s give 10 s; a zero step gives
		/// Int32.MaxValue times the interval.
		/// </summary>
		public override double GetEstimatedDuration()
		{
			return CalculatedNrOfPoints * IntervalTime;
		}

		/// <summary>
		/// Used by PreStart to give every pulse buffer the same required size.
		/// </summary>
		private void SetSizeBufferParameterBase(HBufferParameterBase buffer, int nrofPoints)
		{
			buffer.SizeRequired = nrofPoints;
			buffer.SetRequiredSize = true;
		}
		#endregion
		#region Command Parameter Wrappers
		/// <summary>
		/// The wrappers look parameters up by display name, so these strings must match the names
		/// given in the constructor.
		/// </summary>
		[Category("aPulse measurement - Advanced")]
		public int NrOfDataPoints
		{
			get { return CommandParameters13["Number of datapoints"].ValueAsInt; }
			set { CommandParameters13["Number of datapoints"].Value = value; }
		}

		[Category("aPulse measurement")]
		public double ScanRate
		{
			get { return CommandParameters13["Scanrate"].ValueAsDouble; }
			set { CommandParameters13["Scanrate"].Value = value; }
		}

		[Category("aPulse measurement")]
		public double StartValue
		{
			get { return CommandParameters13["Start value"].ValueAsDouble; }
			set { CommandParameters13["Start value"].Value = value; }
		}
        [Category("aPulse measurement")]
        internal SetpointReference StartValueReference
        {
            // The casts require Start value to be a CommandHParameter holding an
            // HSetpointParameter; OnDeserialization restores that shape for data that lacks it.
            get { return ((HSetpointParameter)((CommandHParameter)CommandParameters13["Start value"]).HParameter).RelativeTo; }
            set { ((HSetpointParameter)((CommandHParameter)CommandParameters13["Start value"]).HParameter).RelativeTo = value; }
        }

		[Category("aPulse measurement")]
		public double StopValue
		{
			get { return CommandParameters13["Stop value"].ValueAsDouble; }
			set { CommandParameters13["Stop value"].Value = value; }
		}

        [Category("aPulse measurement")]
        internal SetpointReference StopValueReference
        {
            get { return ((HSetpointParameter)((CommandHParameter)CommandParameters13["Stop value"]).HParameter).RelativeTo; }
            set { ((HSetpointParameter)((CommandHParameter)CommandParameters13["Stop value"]).HParameter).RelativeTo = value; }
        }

		[Category("aPulse measurement")]
		public double StepValue
		{
			get { return CommandParameters13["Step"].ValueAsDouble; }
			set { CommandParameters13["Step"].Value = value; }
		}

		[Category("aPulse measurement")]
		public double IntervalTime
		{
			get { return CommandParameters13["Interval time"].ValueAsDouble; }
			set { CommandParameters13["Interval time"].Value = value; }
		}
		#endregion
		#region Command Parameter Dependancies
		/// <summary>
		/// Routes ValuesChanged of both dependancies to handlers that forward to OnValuesChanged;
		/// the constructor calls it and so does OnDeserialization.
		/// </summary>
		private void SubscribeToParameterChangeEvents()
		{
			ScanRateDependancy.ValuesChanged += new EventHandler(scanrateDependancy_ValuesChanged);
			InitialDirectionDependancy.ValuesChanged += new EventHandler(initialDirectionDependancy_ValuesChanged);
		}
		#endregion

		#region Function Handlers
		/// <summary>
		/// Throws before the base start if HEI or HEISetpoint is null.
		/// </summary>
		public override void OnStart()
		{
            if (HEI == null)
            {
                throw new NullReferenceException("No HEI specified");
            }
            if (HEISetpoint == null)
            {
                throw new NullReferenceException("No HEISetpoint specified");
            }
			base.OnStart();
		}
		#endregion
		#region IScanRateSupport Members
		private HEI _hei;
		private HEISetpoint _heiSetpoint;
		private bool _taskBased;
        public HOption _options;

		/// <summary>
		/// The cyclic voltammetry uses the EI and its associated channel to work.
		/// </summary>
		public HEI HEI
		{
			get { return _hei; }
			set
			{
				// The change args capture the old and new values before the field is overwritten,
				// then the virtual OnHEIChanged hook runs; the base hook does nothing.
				var e = new ValueChangeEventArgs<HEI>(_hei, value);
				_hei = value;
                OnHEIChanged(this, e);
			}
		}
		protected virtual void OnHEIChanged(object sender, ValueChangeEventArgs<HEI> e)
		{
		}

		public HEISetpoint HEISetpoint
		{
			get { return _heiSetpoint; }
			set
			{
				// Pushes the new setpoint into the calculated setpoint buffer of every
				// HVAPulseBase, so buffers created earlier follow the change.
				_heiSetpoint = value;
                
                foreach (var pa in Pulses.OfType<HVAPulseBase>())
                {
                    pa.CalculatedSetpointBuffer.HEISetpoint = value;
                }
			}
		}

        [Category("aPulse measurement - Advanced")]
		public bool TaskBased
		{
			get { return _taskBased; }
			set { _taskBased = value; }
		}
		#endregion

		#region IScanRateSupport Members

		/// <summary>
		/// The updater watches the datapoint count and uses it as its indexer; PreStart adds
		/// calculated buffer names to the watch list when dynamic buffers are on.
		/// </summary>
		protected override CommandUpdater CreateCommandUpdater()
		{
			var cu = new PulseMeasurementCommandUpdater(this, 150);
			cu.AddParameterToWatch("Number of datapoints");
			cu.Indexer = "Number of datapoints";
			return cu;
		}


		/// <summary>
		/// When true, PreStart watches each calculated buffer and PostStart trims or calculates the
		/// buffers one at a time; when false, PostStart calculates all host buffers per container.
		/// The constructor and OnDeserializing set it to true.
		/// </summary>
		[Description("Whether or not to dynamically buffer all datapoints.")]
		public bool UseDynamicHostBuffers
		{ get; set; }
		#endregion

		#region IRegularOptions Members

		[Category("aPulse measurement - Advanced")]
		public HOption Options
		{
			get { return _options; }
			set { _options = value; }
		}

		/// <summary>
		/// Returns the first automatic current ranging option in Options, or null when Options is
		/// null or holds none.
		/// </summary>
		public HOptionAutomaticCurrentRanging OptionAcr
		{
			get
			{
				HOptionAutomaticCurrentRanging acr = null;
                if (Options != null)
                {
                    var options = Options.Find<HOptionAutomaticCurrentRanging>();
                    if (options.Count > 0)
                    {
                        acr = options[0];
                    }
                }

               return acr;
			}
		}

		/// <summary>
		/// After HOption.SetOption stores the option, any ACR options inside it are bound to the
		/// pulses' current properties.
		/// </summary>
		public virtual void SetOption(HOption option)
		{
			HOption.SetOption(option, this);
			BindAutomaticCurrentranging(Options);
		}

		private void BindAutomaticCurrentranging(HOption option)
		{
            if (option == null)
                return;

			foreach (var acr in option.Find<HOptionAutomaticCurrentRanging>())
			{
				BindAutomaticCurrentranging(acr);
			}
		}

		/// <summary>
		/// Fills each CalculatedCurrentProperties slot with the pulse current property at the same
		/// index. Slots past the number found, and found values that are not HCalcCurrentProperty,
		/// get null; for example, 3 slots and 2 found give [p0, p1, null].
		/// </summary>
		private void BindAutomaticCurrentranging(HOptionAutomaticCurrentRanging acr)
		{
			var properties = CollectCurrentProperties(acr.RenteriaModule);
			for (var i = 0; i < acr.CalculatedCurrentProperties.Count; i++)
			{
				var property = (HCalcCurrentProperty)null;
				if (i < properties.Count)
					property = properties[i] as HCalcCurrentProperty;

				acr.CalculatedCurrentProperties[i] = property;
			}
		}

		/// <summary>
		/// Adds one entry for each pulse that has a current property for the module, in pulse
		/// order, so indexes shift when a pulse has none.
		/// </summary>
		private IList<HCalcProperty> CollectCurrentProperties(HRenteriaModuleBase hRenteriaModuleBase)
		{
			List<HCalcProperty> result = new List<HCalcProperty>();
			HCalcProperty current;
			foreach (var pulse in Pulses)
			{
				if ((current = pulse.FindCurrentProperty(hRenteriaModuleBase)) != null)
				{
					result.Add(current);
				}
			}
			return result;
		}
		#endregion

		#region IGlobalOptionSupport Members

		[Category("aPulse measurement - Advanced")]
		public bool IsGlobalOption
		{
			get { return _isGlobalOption; }
			set { _isGlobalOption = value; }
		}
		#endregion

		#region IScanRateSupport Members

		/// <summary>
		/// Pre- and post-scan options are reported unsupported: the flags return false, and the
		/// accessors and setters throw ApkException.
		/// </summary>
		public HOption PreScanOptions
		{
			get { throw new ApkException("The method or operation is not implemented."); }
			set { throw new ApkException("The method or operation is not implemented."); }
		}

		public HOption PostScanOptions
		{
			get { throw new ApkException("The method or operation is not implemented."); }
			set { throw new ApkException("The method or operation is not implemented."); }
		}

		public bool IsPreScanOptionSupported
		{
			get { return false; }
		}

		public bool IsPostScanOptionSupported
		{
			get { return false; }
		}

		public void SetPreScanOption(HOption option)
		{
			throw new ApkException("The method or operation is not implemented.");
		}

		public void SetPostScanOption(HOption option)
		{
			throw new ApkException("The method or operation is not implemented.");
		}
		#endregion

		#region Internal commandparameter dependancies
		protected CommandParameterDependancy InitialDirectionDependancy
		{
			get { return _initialDirectionDependancy; }
			// The old dependancy is unsubscribed before the new one is stored. The value must not
			// be null, because the setter subscribes to it.
			private set
			{
				if (_initialDirectionDependancy != null)
				{
					_initialDirectionDependancy.ValuesChanged -= new System.EventHandler(initialDirectionDependancy_ValuesChanged);
				}
				_initialDirectionDependancy = value;
				_initialDirectionDependancy.ValuesChanged += new System.EventHandler(initialDirectionDependancy_ValuesChanged);
			}
		}

		void initialDirectionDependancy_ValuesChanged(object sender, EventArgs e)
		{
			OnValuesChanged();
		}

		private CommandParameterDependancy _initialDirectionDependancy;

		/// <summary>
		/// values holds Step, Start value and Stop value, in that order. Start 0 with stop 1 turns
		/// a step of −0.01 into 0.01; start 1 with stop 0 turns 0.01 into −0.01. When start equals
		/// stop both tests match and the second wins, so the step ends up positive.
		/// </summary>
		public static void CalculateInitialDirection(List<ICommandParameter> values)
		{
			if (values[1].ValueAsDouble >= values[2].ValueAsDouble)
				values[0].Value = -(Math.Abs(values[0].ValueAsDouble));
			if (values[1].ValueAsDouble <= values[2].ValueAsDouble)
				values[0].Value = Math.Abs(values[0].ValueAsDouble);

		}
		#endregion
		#region Internal commandparameter dependancies

		private CommandParameterDependancy _scanrateDependancy;

		protected CommandParameterDependancy ScanRateDependancy
		{
			get { return _scanrateDependancy; }
			private set
			{
				if (_scanrateDependancy != null)
				{
					_scanrateDependancy.ValuesChanged -= new System.EventHandler(scanrateDependancy_ValuesChanged);
				}
				_scanrateDependancy = value;
				_scanrateDependancy.ValuesChanged += new System.EventHandler(scanrateDependancy_ValuesChanged);
			}
		}

		void scanrateDependancy_ValuesChanged(object sender, EventArgs e)
		{
			OnValuesChanged();
		}


		/// <summary>
		/// Sampler times are only recomputed when the command is not Running, so parameter edits
		/// during a run leave the sampler unchanged.
		/// </summary>
		protected virtual void OnValuesChanged()
		{
            if (CommandState != CommandState.Running)
            {
                ReflectToNewSamplerTimes();
            }
		}
        #endregion

        #region Deserialisation callbacks

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            //prevent this serialized for new versions to become true. Old versions don't deserialize
            //this property, so the defaultparameter for 'UseDynamicHostBuffers' (as defined in the constructor)
            //will apply
            UseDynamicHostBuffers = true;
        }

        /// <summary>
        /// Rebuilds what deserialization does not carry: event subscriptions, the event-raising
        /// pulse collection, the binding of the dependancies to the current parameter objects, and
        /// setpoint parameters for start and stop.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {
            //
            // Subscribe to parameterchange events.
            //
            SubscribeToParameterChangeEvents();
            // Stored pulses may come back as another IEnumerable. They are copied into a new
            // GenericCollectionWithEvents before it is subscribed, so the copying does not fire
            // PulseAdded, which would create each pulse's parameters and buffers again.
            var pulses = _pulses as GenericCollectionWithEvents<HPulseBase>;
            if (pulses == null)
            {
                pulses = new GenericCollectionWithEvents<HPulseBase>();
                foreach (HPulseBase item in _pulses)
                {
                    pulses.Add(item);
                }

                _pulses = pulses;
            }
            SubscribeToPulsesCollection(pulses);

            // Older data stored Start value as a plain parameter. It is replaced at the same index
            // by an H-parameter linked to the old one, so its position and value are kept;
            // this comes before the dependancies below, so they bind the new parameter.
            if (!(CommandParameters13["Start value"] is CommandHParameter))
            {
                var oldParameter = CommandParameters13["Start value"];
                var index = CommandParameters13.IndexOf(oldParameter);
                CommandParameters13.Remove(oldParameter);
                // This will insert a complete new commandparameter based on the meta data in the constructor
                CommandParameters13.Insert(index, new CommandHParameter("Start value", "StartValue", new HDoubleParameter(0.0), "V"));
                CommandParameters13["Start value"].Parent = this;
                CommandParameters13["Start value"].LinkTo(oldParameter);
            }

            //
            // Setup for backwardscompatibility
            //
            if (ScanRateDependancy != null)
            {
                // The dependancies are rebound to the parameter objects now in the collection, in
                // the same positional order as in the constructor, so the replaced Start value is
                // the one that is watched.
                var parameters = new List<ICommandParameter>();
                parameters.Add(CommandParameters13["Scanrate"]);
                parameters.Add(CommandParameters13["Step"]);
                parameters.Add(CommandParameters13["Interval time"]);

                var calculators = new List<CommandParameterDependancy.CalculateParameter>();
                calculators.Add(CommandParameterDependancy.CalculateIntervalTime);
                calculators.Add(CommandParameterDependancy.CalculateScanRate);
                calculators.Add(CommandParameterDependancy.CalculateScanRate);

                ScanRateDependancy.SetDependancies(parameters, calculators);
                ScanRateDependancy.ValuesChanged += new EventHandler(scanrateDependancy_ValuesChanged);
            }
            if (InitialDirectionDependancy != null)
            {
                var parameters = new List<ICommandParameter>();
                parameters.Add(CommandParameters13["Step"]);
                parameters.Add(CommandParameters13["Start value"]);
                parameters.Add(CommandParameters13["Stop value"]);

                var calculators = new List<CommandParameterDependancy.CalculateParameter>();
                calculators.Add(CalculateInitialDirection);
                calculators.Add(CalculateInitialDirection);
                calculators.Add(CalculateInitialDirection);

                InitialDirectionDependancy.SetDependancies(parameters, calculators);
                InitialDirectionDependancy.ValuesChanged += new System.EventHandler(initialDirectionDependancy_ValuesChanged);
            }
            //
            // this command-parameter is marked as hidden MathParserIndexer
            // due some magic in the servercode
            // when the task is based on this command.
            // cvcmd.xml:
            //  <parameter name="Index" type="INTDATA_ARRAY" PARAMETER_DIRECTION="OUT" display="" displayed="false"
            //           default="" isMathParserIndexer="true">
            //
            RemoveHiddenMathParserIndexers("Index");

            // Runs last, after the Start value swap above, so it acts on the parameter now in the
            // collection.
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13["Start value"]);
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13["Stop value"]);
        }

        #endregion	
		
		#region IAcmCommand Members
		/// <summary>
		/// Does nothing without a sampler. The interval time in seconds is turned into whole
		/// microseconds, so 0.1 s gives 100000.
		/// </summary>
		protected void ReflectToNewSamplerTimes()
		{
			if (Sampler == null)
				return;
			Sampler.ConfigureAdmeanTimes(4, 2, Convert.ToInt32(IntervalTime * 1000000), 0);
		}
		#endregion

		#region ISampleCommand Members

		public HEISampler _sampler;

		[Category("aPulse measurement - Advanced")]
		public HEISampler Sampler
		{
			get { return _sampler; }
			set
			{
				// Detaches the old sampler by clearing its parent and attaches the new one. The
				// sampler then goes to every HVAPulseBase, with the data buffer size, and to every
				// diff pulse. ACR binding is redone at the end because it reads current properties
				// from the pulses.
				if (_sampler != null)
				{
					_sampler.Parent = null;
				}
				_sampler = value;
				if (_sampler != null)
				{
					_sampler.Parent = this;
				}
                var calculatedNrOfPointsInDatabuffer = CalculatedNrOfPointsInDatabuffer;
				foreach (var pulse in Pulses.OfType<HVAPulseBase>())
				{
					pulse.SetSampler(Sampler, calculatedNrOfPointsInDatabuffer);
				}
				foreach (var diffPulse in DiffPulses)
				{
					diffPulse.SetSampler(Sampler);
				}
				BindAutomaticCurrentranging(Options);
			}
		}

		/// <summary>
		/// Stores a clone, not the passed instance, updates the sampler times and marks the sampler
		/// as local; passing null clears it.
		/// </summary>
		public void SetSampler(HEISampler sampler)
		{
			if (sampler == null)
			{
				Sampler = null;
			}
			else
			{
				Sampler = sampler.Clone();
			}
			ReflectToNewSamplerTimes();
			IsGlobalSampler = false;
		}

		public bool IsGlobalSampler
		{
			get { return _isGlobalSampler; }
			set { _isGlobalSampler = value; }
		}

		#endregion

		#region DiffPulses
		/// <summary>
		/// The new diff pulse is built from p2 and p1 in that argument order and appended, so
		/// PropertyBufferContainers and the Sampler setter include it.
		/// </summary>
		public DiffPulse AddDiffPulse(string formatRename, HVAPulseBase p2, HVAPulseBase p1)
		{
			var pulse = new DiffPulse(this, formatRename, p2, p1);
			DiffPulses.Add(pulse);
			return pulse;
		}

		private IList<DiffPulse> _diffPulses;

		[Category("aPulse measurement - Advanced")]
		public IList<DiffPulse> DiffPulses
		{
			get { return _diffPulses; }
			private set
			{
				_diffPulses = value;
			}
		}
		#endregion
		#region Add Pulse methods
		private HVAPulseBase AddPulse()
		{
			return AddPulse(NewPulseName());
		}

		public HVAPulseBase AddPulse(string formatRename)
		{
			return AddPulse(formatRename, 0, 0.01, 0.05);
		}

		/// <summary>
		/// The first pulse added is an HVAPulseBase and later ones are HVAPulse. Adding to Pulses
		/// fires PulseAdded, which creates the pulse's parameters and buffers.
		/// </summary>
		public HVAPulseBase AddPulse(string formatRename, double value, double step, double pulseTime)
		{
            HVAPulseBase pulse;
            if (Pulses.Count == 0)
            {
                pulse = new HVAPulseBase(this, formatRename, value, step, pulseTime);
            }
            else
            {
			    pulse = new HVAPulse(this, formatRename, value, step, pulseTime);
            }
			Pulses.Add(pulse);
			return pulse;
		}

		/// <summary>
		/// At least one pulse must already exist, otherwise InvalidOperationException is thrown.
		/// </summary>
		public HACPulse AddACPulse(string formatRename)
		{
			if (Pulses.Count == 0)
			{
				throw new InvalidOperationException();
			}
			var acPulse = new HACPulse(this, formatRename);
			Pulses.Add(acPulse);
			return acPulse;
		}
		#endregion
		#region Pulse Collection
		private IEnumerable _pulses;

		/// <summary>
		/// The sequence of datapoints that together form the measurementform
		/// </summary>
		[Category("aPulse measurement - Advanced")]
		public IList<HPulseBase> Pulses
		{
			get { return (IList<HPulseBase>)_pulses; }
			private set
			{
				// The old collection is unsubscribed first. A value that is not a
				// GenericCollectionWithEvents leaves _pulses null and nothing subscribed.
				if (_pulses != null)
                {
                    UnsubscribeToPulsesCollection((GenericCollectionWithEvents<HPulseBase>)_pulses);
                }
				_pulses = value as GenericCollectionWithEvents<HPulseBase>;
                if (_pulses != null)
                {
                    SubscribeToPulsesCollection((GenericCollectionWithEvents<HPulseBase>)_pulses);
                }
			}
		}

		private void SubscribeToPulsesCollection(GenericCollectionWithEvents<HPulseBase> pulses)
		{
			pulses.InsertComplete += PulseAdded;
			pulses.RemoveComplete += PulseRemoved;
        }

		private void UnsubscribeToPulsesCollection(GenericCollectionWithEvents<HPulseBase> pulses)
		{
			pulses.InsertComplete -= PulseAdded;
			pulses.RemoveComplete -= PulseRemoved;
		}

		/// <summary>
		/// With 0 pulses the result is "Pulse[base].{0}"; with 2 pulses it is "Pulse[2].{0}". The
		/// {0} is left for Rename to fill.
		/// </summary>
		private string NewPulseName()
		{
			if (Pulses.Count == 0)
			{
				return "Pulse[base].{0}";
			}
			return string.Format("Pulse[{0}].", Pulses.Count) + "{0}";
		}

		/// <summary>
		/// Throws ArgumentException unless the pulse's buffer container belongs to this command;
		/// both PulseAdded and PulseRemoved call it.
		/// </summary>
		private void CheckPulse(HPulseBase pulse)
		{
			if (pulse.PropertyBufferContainer.Command.Equals(this))
			{
				return;
			}
			throw new ArgumentException("Invalid pulse added from wrong command");
		}

		/// <summary>
		/// Undoes PulseAdded: drops the setpoint buffer, removes both setpoint-applied parameters
		/// and clears their values, detaches the sampler, clears every AC buffer, and finally
		/// clears the pulse's command.
		/// </summary>
		private void PulseRemoved(GenericCollectionWithEvents<HPulseBase> sender, GenericCollectionEventArgs<HPulseBase> e)
		{
			var pulse = e.Value;
			CheckPulse(pulse);

			var hvaPulseBase = e.Value as HVAPulseBase;
            if (hvaPulseBase != null)
            {
			    hvaPulseBase.CalculatedSetpointBuffer = null;
			    var rawApplied = pulse.Rename("Raw" + SystemSignal.SetpointApplied);
			    var cp = CommandParameters13[rawApplied];
			    CommandParameters13.Remove(cp);
			    cp.Parameter = null;
			    var applied = pulse.Rename(SystemSignal.SetpointApplied.ToString());
			    var appliedParameter = CommandParameters13[applied];
			    CommandParameters13.Remove(appliedParameter);
			    appliedParameter.Value = null;
			    hvaPulseBase.SetSampler(null, 0);
            }

			var acPulse = e.Value as HACPulse;
            if (acPulse != null)
            {
			    acPulse.CalculatedAdmittanceBuffer = null;
			    acPulse.CalculatedAdmittanceInPhaseBuffer = null;
			    acPulse.CalculatedAdmittanceOutOfPhaseBuffer = null;
			    acPulse.CalculatedACCurrent = null;
			    acPulse.CalculatedACCurrentInPhase = null;
			    acPulse.CalculatedACCurrentOutOfPhase = null;
			    acPulse.CalculatedImpedanceBuffer = null;
			    acPulse.CalculatedImpedanceInPhaseBuffer = null;
			    acPulse.CalculatedImpedanceOutOfPhaseBuffer = null;
			    acPulse.CalculatedPhaseBuffer = null;
			    acPulse.CalculatedCapacityBuffer = null;
			    acPulse.CalculatedReBuffer = null;
			    acPulse.CalculatedImBuffer = null;
			    acPulse.ReBuffer = null;
			    acPulse.ImBuffer = null;
            }
			pulse.Command = null;
		}

		private void PulseAdded(GenericCollectionWithEvents<HPulseBase> sender, GenericCollectionEventArgs<HPulseBase> e)
		{
			var pulse = e.Value;
			CheckPulse(pulse);

			var hvaPulse = pulse as HVAPulseBase;
			if (hvaPulse != null)
			{
				// The raw setpoint-applied Out parameter is named per pulse, and its Parameter is
				// later set to the setpoint buffer's word buffer.
				var property = new CommandHParameter(pulse.Rename("Raw" + SystemSignal.SetpointApplied), "NULL", new HObjectParameter((HObjectBase)null), IParameterDirection.Out, true, "V");
                property.Parent = this;
				CommandParameters13.Add(property);

				string name = "Calc" + pulse.Rename(SystemSignal.SetpointApplied.ToString());
				var displayText = ResourceText.GetDisplayName(name);
				// The buffer is sized from CalculatedNrOfPointsInDatabuffer at the time of adding;
				// PreStart resizes it before a run.
				hvaPulse.CalculatedSetpointBuffer = CreateSetpointBuffer(name, displayText, CalculatedNrOfPointsInDatabuffer);
				property.Parameter = hvaPulse.CalculatedSetpointBuffer.HWordBufferParameter;
				hvaPulse.PropertyBufferContainer.AddCalculatedHostbuffer(hvaPulse.CalculatedSetpointBuffer);
				hvaPulse.SetSampler(Sampler, CalculatedNrOfPointsInDatabuffer);
			}

			var acPulse = pulse as HACPulse;
			if (acPulse != null)
			{
				// The order matters because each calculated buffer takes earlier ones as inputs.
				// The real and imaginary buffers come first, then the in-phase and out-of-phase
				// parts, and each modulus is built from its two parts. Phase lists PhaseCalculator
				// and Multiply(-1), and ZReal has no functions.
				acPulse.CalculatedReBuffer = CreateCalculatedHostBuffer(acPulse, "HReal", "Ω", ParameterType.None, new List<IFunction<double, double>>() { new HACPulse.Multiply() }, acPulse.ReBuffer);
				acPulse.CalculatedImBuffer = CreateCalculatedHostBuffer(acPulse, "HImaginary", "Ω", ParameterType.None, new List<IFunction<double, double>>() { new HACPulse.Multiply() }, acPulse.ImBuffer);
				acPulse.CalculatedImpedanceInPhaseBuffer = CreateCalculatedHostBuffer(acPulse, "ZReal", "Ω", ParameterType.Signal, null, acPulse.CalculatedReBuffer);
				acPulse.CalculatedImpedanceOutOfPhaseBuffer = CreateCalculatedHostBuffer(acPulse, "ZImaginary", "Ω", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.Multiply(-1) }, acPulse.CalculatedImBuffer);
				acPulse.CalculatedImpedanceBuffer = CreateCalculatedHostBuffer(acPulse, "ZModulus", "Ω", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.ModulusCalculator() }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedAdmittanceInPhaseBuffer = CreateCalculatedHostBuffer(acPulse, "YReal", "Mho", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.AdmittanceInPhaseCalculator() }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedAdmittanceOutOfPhaseBuffer = CreateCalculatedHostBuffer(acPulse, "YImaginary", "Mho", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.AdmittanceOutOfPhaseCalculator() }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedAdmittanceBuffer = CreateCalculatedHostBuffer(acPulse, "YModulus", "Mho", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.ModulusCalculator() }, acPulse.CalculatedAdmittanceInPhaseBuffer, acPulse.CalculatedAdmittanceOutOfPhaseBuffer);
				acPulse.CalculatedACCurrentInPhase = CreateCalculatedHostBuffer(acPulse, "IReal", "A", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.CurrentInPhaseCalculator() }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedACCurrentOutOfPhase = CreateCalculatedHostBuffer(acPulse, "IImaginary", "A", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.CurrentOutOfPhaseCalculator() }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedACCurrent = CreateCalculatedHostBuffer(acPulse, "IModulus", "A", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.ModulusCalculator() }, acPulse.CalculatedACCurrentInPhase, acPulse.CalculatedACCurrentOutOfPhase);
				acPulse.CalculatedPhaseBuffer = CreateCalculatedHostBuffer(acPulse, "Phase", "°", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.PhaseCalculator(), new HACPulse.Multiply(-1) }, acPulse.CalculatedReBuffer, acPulse.CalculatedImBuffer);
				acPulse.CalculatedCapacityBuffer = CreateCalculatedHostBuffer(acPulse, "CapacityS", "F", ParameterType.Signal, new List<IFunction<double, double>>() { new HACPulse.CapacityCalculator() }, acPulse.CalculatedImBuffer);
			}
		}

		/// <summary>
		/// Renames the property per pulse and registers the buffer with the pulse's container,
		/// setting the parameter type on the returned entry. Inputs are added in the order given,
		/// then the function list, which may be null, is attached.
		/// </summary>
		private CalculatedHostBuffer CreateCalculatedHostBuffer(HACPulse pulse, string name, string unit, ParameterType pt, List<IFunction<double, double>> calculators, params IBuffer[] inBuffers)
		{
			var buffer = new CalculatedHostBuffer(new HCalcProperty(pulse.Rename(name), unit) { DeserializeFromLookupTable = false });
			pulse.PropertyBufferContainer.AddCalculatedHostbuffer(buffer).ParameterType = pt;
			foreach (var inBuffer in inBuffers)
			{
				buffer.InputBuffers.Add(inBuffer);
			}
			buffer.HCalcProperty.Functions = calculators;
			return buffer;
		}

		#endregion
		#region IPreStartRequest Members

		/// <summary>
		/// it's important for the plot to know the nr of points required
		/// because this is set as soon as the properties are added.
		/// so set pulseProperties have to be set before StartRequest.
		/// </summary>
		/// <returns>true if start must be executed</returns>
		public virtual bool PreStart()
		{
			// Unless overridden, the global size follows the data buffer size, so 100 points give
			// 110.
			if (!GlobalBufferSizeOverride)
			{
				GlobalBufferSize = CalculatedNrOfPointsInDatabuffer;
			}
			var size = GlobalBufferSize;
			foreach (var pulse in Pulses)
			{
				var hvaPulse = pulse as HVAPulseBase;
				if (hvaPulse != null)
				{
					SetSizeBufferParameterBase(hvaPulse.CalculatedSetpointBuffer.HWordBufferParameter, size);
				}
				var acPulse = pulse as HACPulse;
				if (acPulse != null)
				{
					SetSizeBufferParameterBase(acPulse.ReBuffer, size);
					SetSizeBufferParameterBase(acPulse.ImBuffer, size);
				}
			}

			// Every container, diff pulses included, gets the same size and has its host buffers
			// reset before the run.
			foreach (var container in PropertyBufferContainers)
			{
				container.GlobalBufferSize = size;
				container.ResetAllHostBuffers();
			}

			//
			// Register the properties of which we want the values after each datapoint.
			//
			if (UseDynamicHostBuffers)
			{
				// Each calculated buffer's parameter name is watched, so the updater fetches it
				// after every datapoint.
				foreach (var bufferDescr in PropertyBufferContainers.SelectMany(container => container.CalculatedHostBuffers))
				{
					CommandUpdater.AddParameterToWatch(bufferDescr.GetNameForCommandParameter());
				}
			}

			return true;
		}
		#endregion
		#region IPostStartRequest Members

		public void PostStart()
		{
			var previousState = CommandState;
			try
			{
				// State is PostProcessing during the work and is restored in finally, even if a
				// calculation throws.
				CommandState = CommandState.PostProcessing;
				// buffers must be calculated on the client. if the calculation isn't mananaged by the servercode itself.
				if (UseDynamicHostBuffers)
				{
					foreach (var container in PropertyBufferContainers)
					{
						foreach (var buffer in container.CalculatedHostBuffers)
						{
							// the bufferlength is returned by the commandparameters "Log length"
							// so check if this description is because of
							// an update what the gui or in the constructor from a dummy command parameter
							if (buffer.ValueAsArray.Count >= buffer.ElementsAvailable)
							{
								buffer.TrimBuffer();
							}
							else
							{
								buffer.Calculate();
							}
						}
					}
				}
				else
				{
					foreach (var container in PropertyBufferContainers)
					{
						container.CalculateAllHostBuffers();
					}
				}
				//
				// Create an index signal containing the number of datapoints that we got.
				//
				var length = CommandParameters13.SignalCommandParameters.Where(cp => cp.Name != "Index" && cp.Direction != IParameterDirection.In)
										   .Select(signal => signal.Value)
										   .OfType<IList>()
										   .Max(list => list.Count);

				CommandParameters13["Index"].Value = Enumerable.Range(1, length).ToList();
			}
			finally
			{
				CommandState = previousState;
			}
		}
        #endregion

		#region IExecCommand Members

		/// <summary>
		/// Throws a plain Exception on every call.
		/// </summary>
		public void Execute()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
		#region IPropertyBufferSupport Members

        [Editor(typeof(GenericListEditor<HPropertyBufferContainer>), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual IList<HPropertyBufferContainer> PropertyBufferContainers
		{
			get
			{
				// Builds a new list on each call: pulse containers in pulse order, then diff pulse
				// containers.
				var list = new List<HPropertyBufferContainer>();
				foreach (var pulse in Pulses)
				{
					list.Add(pulse.PropertyBufferContainer);
				}
				foreach (var diffPulse in DiffPulses)
				{
					list.Add(diffPulse.PropertyBufferContainer);
				}
				return list;
			}
		}
		#endregion
		#region IPropertyBufferSupport Members

		[Description("Size of all the property buffers.")]
		[Category("Parameters - optional")]
		public int GlobalBufferSize
		{ get; set; }

		/// <summary>
		/// When true, PreStart keeps GlobalBufferSize as it was set and does not recompute it.
		/// </summary>
		[Description("Whether the GlobalBufferSize property overrides the size of all property buffers.")]
		[Category("Parameters - optional")]
		public bool GlobalBufferSizeOverride
		{ get; set; }
		#endregion
		#endregion

        #region ICommand Members

        /// <summary>
        /// The setpoint calculator is created for this command's HEI.
        /// </summary>
        protected override SetpointCalculator CreateSetpointCalculator()
	    {
            return CreateSetpointCalculator(HEI);
	    }

	    #endregion
		#region IScanRateSupport Members

		public double GetScanRate()
		{
			return ScanRate;
		}

		public double GetIntervalTime()
		{
			return IntervalTime;
		}

		public bool IsScanSupported()
		{
			return false;
		}
		#endregion

		#region IDiscreteStepSupport Members

		/// <summary>
		/// The step is converted the same way as in the point count.
		/// </summary>
		public double GetDiscreteStep()
		{
		    return GetRealValue(StepValue);
		}

		#endregion

		#region ISetpointApplier Members

		public bool CanApplyRelativeSetpoints
		{
			get { return true; }
		}
		#endregion
	}
}

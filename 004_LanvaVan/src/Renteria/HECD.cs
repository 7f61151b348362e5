using System;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Represents the ECD-module. The ECD-module must be present and connected before the ECD 
	/// can be used for measurements. The HECD must
	/// be connected to an HAutolab object that represents the physical instrument to which the 
	/// ECD is attached.
	/// </summary>
	[Serializable,
	System.ComponentModel.DefaultProperty("HECD"),
	System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class HECD : HRenteriaModuleBase, IGetSetValueDescriptor, IRedirection
	{
		/// <summary>
		/// Set only through the HDac164 property or the HDac164 constructor; when connected, the
		/// embedded ECD receives its handle in SyncHostToEmbedded.
		/// </summary>
		private HDac164 _dac164;
		/// <summary>
		/// Cached on the host so it can be pushed to the embedded ECD on every sync, even if it was
		/// set before connecting.
		/// </summary>
		private byte _offsetAddressControlRegister2 = 0;

		/// <summary>
		/// Initializes a new instance of the <see cref="HECD"/> class with a specific HAutolabModuleBase index.
		/// </summary>
		/// <param name="index">The index of the HAutolabModuleBase instance at the root of this embedded object.</param>
		public HECD(int index)
			: base(index)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HECD"/> class.
		/// </summary>
		public HECD()
			: this(0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HECD"/> class with an Hdac164.
		/// </summary>
		/// <param name="dac"></param>
		public HECD(HDac164 dac)
			: this (0)
		{
			// Not connected yet at this point, so the setter only stores the reference and takes
			// no embedded reference.
			HDac164 = dac;
		}

		protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
		{
			return new ECD(fcl);
		}

		protected override void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
		{
			// The Dac164 is optional here, and SyncHostToEmbedded only passes its handle when one
			// is set.
			if (HDac164 != null)
				HDac164.CreateOrAddRefEmbObject(fcl);
			// Sub-components get their embedded objects before the base class runs its own step,
			// so the DAC exists when the ECD is wired up.
			base.CreateSubComponents(fcl);
		}

		protected override void ReleaseSubComponents()
		{
			// Drops the reference taken in CreateSubComponents; the counts must stay paired or the
			// DAC's embedded object leaks or is freed early.
			if (HDac164 != null)
				HDac164.ReleaseConnection();

			base.ReleaseSubComponents();
		}		

		/// <summary>
		/// Gets or sets the Dac164 on which this ECD module is physically connected
		/// </summary>
		public HDac164 HDac164
		{
			get {return _dac164;} 
			set 
			{
				// The new DAC is referenced before the old one is released, so assigning the same
				// DAC again never takes its count to zero in between.
				if (IsConnected)
				{
					if (value != null)
						value.CreateOrAddRefEmbObject(ECD.FunctionCallLayer);
					if (_dac164 != null)
						_dac164.ReleaseConnection();
				}
				// When not connected only the reference changes; CreateSubComponents takes the
				// embedded reference later.
				_dac164 = value;
			}
		}

		/// <summary>
		/// Gets the EObject in the embedded environment to which this
		/// object is connected.
		/// </summary>
		[System.ComponentModel.Category("Embedded"),
		System.ComponentModel.DefaultValue(true),
		System.ComponentModel.Description("ECD EObject")]
		public ECD ECD
		{
			get { return this.EObjectBase as ECD;}
		}

		/// <summary>
		/// Returns the name of this module.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "HECD";
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.ECD;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is initialized. An instance is initialized if it is connected to its embedded object and it is really initialized.
		/// </summary>
		public override bool IsInitialized
		{
			// Short-circuits on IsConnected because ECD is null until the embedded object exists.
			get { return IsConnected && ECD.IsInitialized;}
		}

		/// <summary>
		/// Initializes the ECD module an sets all settings to the default values.
		/// </summary>
		protected override void OnInitialize()
		{
			ECD.Initialize();
		}

		public override RenteriaModule RenteriaModule
		{
			get
			{
				return LanvaVan.Renteria.RenteriaModule.ECD;
			}
		}

		public byte OffsetAddressReg2
		{
			get { return _offsetAddressControlRegister2; }
			internal set
			{
				// Stored first so a later sync replays the value even when the write below is
				// skipped while disconnected.
				_offsetAddressControlRegister2 = value;
				if (this.IsConnected)
					ECD.SetControlRegisterOffset(value);
			}
		}

		public override void SyncHostToEmbedded()
		{
			// Order matters: the DAC handle and register offset are given to the ECD before the
			// base sync pushes the other settings.
			if (HDac164 != null)
				ECD.Dac164Handle = HDac164.Dac164.Handle;
			ECD.SetControlRegisterOffset(OffsetAddressReg2);
			base.SyncHostToEmbedded();
		}

			
		#region GetSetValueDescriptor support
		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new ECDGetSetValueDescriptor(this);
		}

		/// <summary>
		/// Represents the Set/Get value descriptor for an HECD object.
		/// </summary>
		public class ECDGetSetValueDescriptor : GetSetValueDescriptor
		{
			public ECDGetSetValueDescriptor(HECD ecd)
				: base(ecd)	
			{

			}

			private HECD HECD
			{
				get { return Target as HECD; }
			}

			/// <summary>
			/// The second argument is the value ID and must match GetValueID below; the last
			/// argument is the default.
			/// </summary>
			public override GetSetValues GetSetValues()
			{
				GetSetValues values = new GetSetValues();
				values.Add(new HECDGetSetValueFilterTime(HECD, ECD.Index_GetSet_FilterTime, ValueNames.FilterTime, LanvaVan.Renteria.ECD.ECD_FILTER.FILTER_Off));
				values.Add(new HECDGetSetValueOffsetCurrentResolution(HECD, ECD.Index_GetSet_OffsetCurrentSensitivity, ValueNames.OffsetCurrentResolution, ECD.ECD_OffsetCurrentSensitivity.Off));
				values.Add(new GetSetValueDouble(HECD, ECD.Index_GetSet_OffsetCurrent, ValueNames.OffsetCurrentDac, 0.0));
				values.Add(new GetSetValueDouble(HECD, ECD.Index_GetSet_OffsetCompensation, ValueNames.OffsetCompensation, 0.0));
				return values;
			}

			public class ValueNames
			{
				public const string FilterTime = "FilterTime";
				public const string OffsetCurrentResolution = "OffsetCurrentResolution";
				public const string OffsetCurrentDac = "OffsetCurrent";
				public const string OffsetCompensation = "OffsetCompensation";

				internal static System.Collections.Generic.List<string> GetSupportValueNames()
				{
					System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
					list.Add(FilterTime);
					list.Add(OffsetCurrentResolution);
					list.Add(OffsetCurrentDac);
					list.Add(OffsetCompensation);
					return list;
				}
			}

			/// <summary>
			/// Returns -1 for any name not listed; callers must treat -1 as unsupported.
			/// </summary>
			public override int GetValueID(string name)
			{
				switch (name)
				{
					case ValueNames.FilterTime:
						return ECD.Index_GetSet_FilterTime;
					case ValueNames.OffsetCurrentResolution:
						return ECD.Index_GetSet_OffsetCurrentSensitivity;
					case ValueNames.OffsetCurrentDac:
						return ECD.Index_GetSet_OffsetCurrent;
					case ValueNames.OffsetCompensation:
						return ECD.Index_GetSet_OffsetCompensation;
					default:
						return -1;
				}
			}

			public override System.Collections.Generic.List<string> GetSupportValueNames()
			{
				return ValueNames.GetSupportValueNames();
			}

			/// <summary>
			/// Lower rankings run first: filter time, then resolution, then offset current DAC,
			/// then offset compensation. Offset compensation is placed right after the DAC value
			/// (-900 versus -899) so it runs on the new offset current.
			/// </summary>
			public override int GetExecutionRanking(GetSetValue gsv)
			{
				if (gsv.Name == HECD.ECDGetSetValueDescriptor.ValueNames.FilterTime)
					return -1000;
				if (gsv.Name == ValueNames.OffsetCurrentResolution)
					return -950;
				if (gsv.Name == ValueNames.OffsetCurrentDac)
					return -900;
				if (gsv.Name == ValueNames.OffsetCompensation)
					return -899;
				return base.GetExecutionRanking(gsv);
			}
		}

		#endregion

		#region IRedirection
		public SystemSignal RedirectionRoleCurrent
		{
			get
			{
				return SystemSignal.CurrentEcd;
			}
		}

		public SystemSignal RedirectionRolePotential
		{
			get
			{
				return SystemSignal.None;
			}
		}

		/// <summary>
		/// Fixed identifier for this redirection source.
		/// </summary>
		public int Signature
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Stays null until set internally; nothing in this class fills it.
		/// </summary>
		public System.Collections.Generic.IEnumerable<LanvaVan.Utils.CurrentRange> CurrentRanges
		{
			get; internal set;
		}
		#endregion
	}

	[Serializable]
	public class HECDGetSetValueFilterTime : LanvaVan.Renteria.GetSetValueEcdFilterTime, LanvaVan.Utils.IValueLimitsSupport
	{
		public HECDGetSetValueFilterTime(HECD target, int valueId, string name, LanvaVan.Renteria.ECD.ECD_FILTER filter)
			: base(target, valueId, name, filter)
		{

		}
		#region IValueLimitsSupport Members

		public LanvaVan.Utils.ValueLimits GetValueLimits()
		{
			LanvaVan.Utils.ValueLimits<LanvaVan.Renteria.ECD.ECD_FILTER> limits = new LanvaVan.Utils.ValueLimits<LanvaVan.Renteria.ECD.ECD_FILTER>();
			// The order of this list is the order shown to the user and does not follow the time constant.
			limits.SupportedValuesT = new System.Collections.Generic.List<ECD.ECD_FILTER>(new ECD.ECD_FILTER[] { ECD.ECD_FILTER.FILTER_620ms, ECD.ECD_FILTER.FILTER_Off, ECD.ECD_FILTER.FILTER_102ms, ECD.ECD_FILTER.FILTER_11ms });
			return limits;
		}

		#endregion
	}

	[Serializable]
	public class HECDGetSetValueOffsetCurrentResolution : LanvaVan.Renteria.GetSetValueEcdOffsetCurrentSensitivity, LanvaVan.Utils.IValueLimitsSupport
	{
		public HECDGetSetValueOffsetCurrentResolution(HECD target, int valueId, string name, LanvaVan.Renteria.ECD.ECD_OffsetCurrentSensitivity offsetCurrent)
			: base(target, valueId, name, offsetCurrent)
		{

		}
		#region IValueLimitsSupport Members

		public LanvaVan.Utils.ValueLimits GetValueLimits()
		{
			LanvaVan.Utils.ValueLimits<LanvaVan.Renteria.ECD.ECD_OffsetCurrentSensitivity> limits = new LanvaVan.Utils.ValueLimits<LanvaVan.Renteria.ECD.ECD_OffsetCurrentSensitivity>();
			limits.SupportedValuesT = new System.Collections.Generic.List<LanvaVan.Renteria.ECD.ECD_OffsetCurrentSensitivity>(
				new LanvaVan.Renteria.ECD.ECD_OffsetCurrentSensitivity[] { 
					ECD.ECD_OffsetCurrentSensitivity.Off, 
					ECD.ECD_OffsetCurrentSensitivity.L, 
					ECD.ECD_OffsetCurrentSensitivity.H });
			return limits;
		}

		#endregion
	}
}

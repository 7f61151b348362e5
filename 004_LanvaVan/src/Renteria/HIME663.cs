/*
 * Host-side counterpart of the IME663 embedded object: it creates the IME663 through a function
 * call layer, holds which HDio, DIO group and port drive it, and pushes those to the embedded
 * side. CreateSubComponents adds a reference on the HDio before the base runs, and
 * ReleaseSubComponents releases it again. SyncHostToEmbedded hands over the DIO handle, group and
 * port, and OnInitialize then sets the DIO port to output and resets purge, stirrer and drop
 * interval. The nested descriptor lists Purge, Stirrer and NewDrop as generic get/set values and
 * estimates how long a NewDrop request takes.
 */
namespace LanvaVan.Renteria
{
	using System;
	using System.Runtime.CompilerServices;
	using LanvaVan.Renteria.Apk;
	using System.Collections.Generic;

	/// <summary>Handles the IME663 on host side; mirror all HIME663 related setting and properties for the embedded object</summary>
	[Serializable]
	public class HIME663 : HRenteriaModuleBase, IGetSetValueDescriptor
	{
		public class IME663GetSetValueDescriptor : GetSetValueDescriptor
		{
			public class ValueNames
			{
				public const string Purge = "Purge";
				public const string Stirrer = "Stirrer";
				public const string NewDrop = "NewDrop";

				internal static List<string> GetSupportValueNames()
				{
					return new List<string> { Purge, Stirrer, NewDrop };
				}
			}

			public IME663GetSetValueDescriptor(HIME663 module)
				: base(module)
			{
			}

			private HIME663 HMDE
			{
				get { return this.Target as HIME663; }
			}

			public override GetSetValues GetSetValues()
			{
				GetSetValues gsvs = base.GetSetValues();

				gsvs.Add(new GetSetValueOnOff(this.HMDE, (int)IME663.ValueId.IME663_GetSet_Purge, ValueNames.Purge, OnOff.Off));
				gsvs.Add(new GetSetValueOnOff(this.HMDE, (int)IME663.ValueId.IME663_GetSet_Stirrer, ValueNames.Stirrer, OnOff.Off));
				// NewDrop is write-only with a default of one drop, while Purge and Stirrer start
				// as Off.
				gsvs.Add(new GetSetValueInt32(this.HMDE, (int)IME663.ValueId.IME663_Set_NewDrop, ValueNames.NewDrop, 1, GetSetValue.EnumReadWriteMode.Write));

				return gsvs;
			}

			public override int GetValueID(string name)
			{
				switch (name)
				{
					case ValueNames.Purge: return (int)IME663.ValueId.IME663_GetSet_Purge;
					case ValueNames.Stirrer: return (int)IME663.ValueId.IME663_GetSet_Stirrer;
					case ValueNames.NewDrop: return (int)IME663.ValueId.IME663_Set_NewDrop;

					default:
						// Any name outside the three supported ones maps to -1.
						return -1;
				}
			}

			public override List<string> GetSupportValueNames()
			{
				return ValueNames.GetSupportValueNames();
			}

			public override double GetEstimatedDuration(GetSetValue gsv)
			{
				double duration = 0;

				if (gsv.Name.Equals(ValueNames.NewDrop))
				{
					// Each drop counts 0.010 and each gap between drops adds _timeBetweenDrops
					// scaled by 0.001; with the default 500 and 3 drops this gives 3 × 0.010 + 2 ×
					// 0.5 = 1.03, plus the base estimate, and a single drop adds no gap.
					int drops = Convert.ToInt32(gsv.Value);
					duration += drops * 0.010; // 10 ms per drop
					drops -= 1;
					if (drops > 0)
					{
						duration += this.HMDE._timeBetweenDrops * 0.001 * drops;
					}
				}

				return duration + base.GetEstimatedDuration(gsv);
			}
		}

		private HDio _dio;
		private DioGroup _group;
		private DioPorts _dioPort;

		public HIME663()
			: this((HDio)null)
		{
		}

		public HIME663(HDio dio)
			: this(dio, 0)
		{
		}

		/// <summary>
		/// The index constructor runs first, so DioGroup P1 and Port_A are already set when the
		/// HDio is assigned.
		/// </summary>
		public HIME663(HDio dio, int index)
			: this(index)
		{
			this.HDio = dio;
		}

		private int _timeBetweenDrops = 500;

		/// <summary>
		/// This defaults to IME663 and can be replaced through SetRenteriaModule.
		/// </summary>
		private RenteriaModule _module = RenteriaModule.IME663; // default IME663; but in some DL Titrino are both modules installed
		public HIME663(int index)
			: base(index)
		{
			// These go through the property setters, which only store the value while not
			// connected.
			this.DioGroup = LanvaVan.Renteria.DioGroup.P1;
			this.DioPort = DioPorts.Port_A;
		}

		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			if (this.HDio != null)
				this.HDio.CreateOrAddRefEmbObject(fcl);

			base.CreateSubComponents(fcl);
		}

		protected override void ReleaseSubComponents()
		{
			if (this.HDio != null)
				this.HDio.ReleaseConnection();

			base.ReleaseSubComponents();
		}



		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new IME663(fcl);
		}

		public override void SyncHostToEmbedded()
		{
			// Needs HDio to be set, because the embedded object receives that DIO's handle.
			this.IME663.DioHandle = this.HDio.Handle;
			// Assigning DioGroup and DioPort to themselves runs their setters, which write
			// connector and port to the embedded object while connected.
			this.DioGroup = this.DioGroup;
			this.DioPort = this.DioPort;
			base.SyncHostToEmbedded();
		}

		protected override void OnInitialize()
		{
			// Needs HDio to be set; it is initialized here only if it is not initialized yet.
			if (this.HDio.IsInitialized == false)
			{
				HDio.Initialize();
			}

			// The DIO port is switched to output before the embedded IME663 is initialized and its
			// purge, stirrer and drop interval are reset.
			GetDioPort().PortDirection = DioPortDirection.Output;

			this.IME663.Initialize();
			this.IME663.Purge = false;
			this.IME663.Stirrer = false;
			this.IME663.TimeBetweenDrops = TimeBetweenDrops;
		}


		/// <summary>
		/// Only stored on the host; it is sent to the embedded object in OnInitialize and used by
		/// the NewDrop duration estimate.
		/// </summary>
		public int TimeBetweenDrops
		{
			get { return this._timeBetweenDrops; }
			set { this._timeBetweenDrops = value; }
		}
		internal override void InitializeMinimal()
		{
		}

		private DioPort GetDioPort()
		{
			return GetDioConnector().GetDioPort(this.DioPort);
		}

		private DioConnector GetDioConnector()
		{
			return this.HDio.Dio.GetDioConnector(DioGroup);
		}

		/// <summary>Returns the autolab module corresponding to this object</summary>
		public override RenteriaModule RenteriaModule
		{
			get
			{
				return this._module;
			}
		}

		internal void SetRenteriaModule(RenteriaModule module)
		{
			this._module = module;
		}

		/// <summary>Returns the module role</summary>
		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Mde;
		}

		public HDio HDio
		{
			get { return this._dio; }
			set
			{
				// While connected, the old DIO's connection is released and the new DIO gets a
				// reference on the IME663's function call layer, so the module keeps a reference
				// only on the current DIO.
				if (IsConnected && HDio != null)
				{
					// release previously set connection (so we don't keep the dio alive longer than necessary)
					HDio.ReleaseConnection();
				}

				this._dio = value;
				if (IsConnected && HDio != null)
				{
					HDio.CreateOrAddRefEmbObject(this.IME663.FunctionCallLayer);
				}
			}
		}
		public DioGroup DioGroup
		{
			get { return this._group; }
			set
			{
				this._group = value;
				if (IsConnected)
				{
					// The enum value is converted to a byte as the embedded connector number.
					IME663.Connector = Convert.ToByte(DioGroup);
				}
			}
		}
		public DioPorts DioPort
		{
			get { return this._dioPort; }
			set
			{
				this._dioPort = value;
				if (IsConnected)
				{
					IME663.Port = Convert.ToByte(DioPort);
				}
			}
		}
		
		public IME663 IME663
		{
			get { return this.EObjectBase as IME663; }
		}

		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new IME663GetSetValueDescriptor(this);
		}
	}

}

namespace LanvaVan.Renteria
{
	using LanvaVan.Renteria.Apk;
	using LanvaVan.Utils;
	using System.ComponentModel;

	/// <summary>
	/// Class providing functions for the IME663.
	/// <remarks>The IME663 is DL46 module.</remarks>
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class IME663 : EmbObjectBase
	{
		/// <summary>
		/// Provides list semantics (mapping) for the IME663 GetValue and SetValue methods defined in the embedded software
		/// </summary>
		public enum ValueId : int
		{
			IME663_GetRelease = 1,
			IME663_GetSet_Purge = 2,
			IME663_GetSet_Stirrer = 3,
			IME663_GetSet_TimeBetweenDrops = 4,
			IME663_Set_NewDrop = 5,
			IME663_Set_Initialize = 6,
			IME663_GetSet_DioHandle = 50,
			IME663_GetSet_Connector = 51,
			IME663_GetSet_Port = 52,
			IME663_GetFunctionPointerGetValue = 200,
			IME663_GetFunctionPointerSetValue = 201,
			IME663_SetDumpData = 202
		}

		private bool _purge;
		private bool _stirrer;

		internal IME663(FunctionCallLayer fcl)
			: base(fcl)
		{
			// initialize value IDs	
			InitializeIndices(FGH.IME663.GroupId, FGH.IME663.FunctionId.SetValue, FGH.IME663.FunctionId.GetValue); // 25 GetValue, SetValue, SetDumpData; 17 GetRelease, GetSet; 16 GetSet

			// create embedded object
			_handle = CreateEmbeddedObject(FGH.IME663.FunctionId.Create);
            // This is written to the firmware straight away; OnInitialize on the host later
            // overwrites it with the host's own setting.
            TimeBetweenDrops = 10;
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Releasing happens through a GetValue on the release id, not through a SetValue.
			GetValue((int)ValueId.IME663_GetRelease);
		}

		// Custom dump data pointer
		public override int PointerToMyGetValueMethod
		{
			get
			{
				// get function pointer for GetValue
				EmbValue retVal = GetValue((int)ValueId.IME663_GetFunctionPointerGetValue);
				return retVal.intVal;
			}
		}

		// Custom dump data pointer
		public override int PointerToMySetValueMethod
		{
			get
			{
				// get function pointer for SetValue
				EmbValue retVal = GetValue((int)ValueId.IME663_GetFunctionPointerSetValue);
				return retVal.intVal;
			}
		}

		#region Properties

		/// <summary>Is fired when property Purge has changed.</summary>
		public event ValueChangeEventHandler<bool> PurgeChanged;
		/// <summary>Fires the PurgeChanged event.</summary>
		protected void OnPurgeChanged(ValueChangeEventArgs<bool> e)
		{
			if (PurgeChanged != null)
				PurgeChanged(this, e);
		}
		/// <summary>Gets or sets the purge state of the IME663</summary>
		public bool Purge
		{
			// Reading always asks the firmware. If the cached flag differs, it is flipped and
			// PurgeChanged is raised, so subscribers can see changes the firmware made alone.
			get
			{
				EmbValue value = GetValue((int)ValueId.IME663_GetSet_Purge);
				bool internalValue = value.boolVal;
				// usually SetPurge just writes this.Purge into _purge
				// but after an alert (e.g. overflow) it doesn't write values (and thus doesn't write _purge)
				// so we need to make sure that we resync _purge and this.Purge (by sending events...)
				if (this._purge != internalValue)
				{
					this._purge = !this._purge;
					this.OnPurgeChanged(new ValueChangeEventArgs<bool>(_purge));
				}
				return _purge;
			}
			set
			{
				// to avoid being out of sync with embedded code we will always send the value
				// even if the value in _purge has not changed. this is because in error situations
				// e.g. over/underflow, "forgotten" internal counters etc we will be out of sync

				SetValue((int)ValueId.IME663_GetSet_Purge, value);

				// we only issue events when value changes!
				if (this._purge != value)
				{
					this._purge = value;
					this.OnPurgeChanged(new ValueChangeEventArgs<bool>(_purge));
				}
			}
		}

		/// <summary>Is fired when property Stirrer has changed.</summary>
		public event ValueChangeEventHandler<bool> StirrerChanged;
		/// <summary>Fires the StirrerChanged event.</summary>
		protected void OnStirrerChanged(ValueChangeEventArgs<bool> e)
		{
			if (StirrerChanged != null)
				StirrerChanged(this, e);
		}

		/// <summary>Gets or sets the stirrer state of the IME663</summary>
		public bool Stirrer
		{
			// Like Purge, a read asks the firmware and raises StirrerChanged when the cached flag
			// has drifted.
			get
			{
				EmbValue value = GetValue((int)ValueId.IME663_GetSet_Stirrer);
				bool internalValue = value.boolVal;
				// usually SetStirrer just writes this.Stirrer into _stirrer
				// but after an alert (e.g. overflow) it doesn't write values (and thus doesn't write _stirrer)
				// so we need to make sure that we resync _stirrer and this.Stirrer (by sending events...)
				if (this._stirrer != internalValue)
				{
					this._stirrer = !this._stirrer;
					this.OnStirrerChanged(new ValueChangeEventArgs<bool>(_stirrer));
				}
				return _stirrer;
			}
			set
			{
				// Writes are always sent, even when the value is unchanged, while the event is
				// raised only when the cached flag actually changes.
				SetValue((int)ValueId.IME663_GetSet_Stirrer, value);

				// we only issue events when value changes!
				if (this._stirrer != value)
				{
					this._stirrer = value;
					this.OnStirrerChanged(new ValueChangeEventArgs<bool>(_stirrer));
				}
			}
		}

		/// <summary>Sets the time between 2 drops</summary>
		public int TimeBetweenDrops
		{
			// There is no host cache here; every read is a round trip to the firmware.
			get
			{
				EmbValue value = GetValue((int)ValueId.IME663_GetSet_TimeBetweenDrops);
				return value.intVal;
			}
			set
			{
				// to avoid being out of sync with embedded code we will always send the value
				SetValue((int)ValueId.IME663_GetSet_TimeBetweenDrops, value);
			}
		}


		#endregion Properties


		#region public functions
		/// <summary>new_drop may issue one or more drops (alert might be turned off while new drops are being issued)</summary>
		/// <param name="nrofDrops">The number of drops to create</param>
		public void NewDrop(int nrofDrops)
		{
			SetValue((int)ValueId.IME663_Set_NewDrop, nrofDrops);
		}

		/// <summary>Creates one drop on the DL46 whose relay is connected to the given dio</summary>
		public void NewDrop()
		{
			NewDrop(1);
		}

		public int DioHandle
		{
			get
			{
				return GetValue((int)ValueId.IME663_GetSet_DioHandle).intVal;
			}
			set
			{
				SetValue((int)ValueId.IME663_GetSet_DioHandle, value);
			}
		}

		public byte Connector
		{
			get
			{
				return GetValue((int)ValueId.IME663_GetSet_Connector).byteVal;
			}
			set
			{
				SetValue((int)ValueId.IME663_GetSet_Connector, value);
			}
		}

		public byte Port
		{
			get
			{
				return GetValue((int)ValueId.IME663_GetSet_Port).byteVal;
			}
			set
			{
				SetValue((int)ValueId.IME663_GetSet_Port, value);
			}
		}

		#endregion public functions

		internal void Initialize()
		{
			// The value 0 is not used; the write itself triggers the initialization.
			SetValue((int)ValueId.IME663_Set_Initialize, 0);
		}

	}
}

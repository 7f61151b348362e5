namespace LanvaVan.Renteria
{
	using System;
	using LanvaVan.Renteria.Apk;
	using LanvaVan.Renteria.Ats;
	using System.ComponentModel;

	/// <summary>
	/// Class providing functions for the pX1000.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class PX1000 : EmbObjectBase, IAtsSupport
	{
		/// <summary>
		/// The mode for the pX1000
		/// </summary>
		[TypeConverterAttribute(typeof(ModepX1000TypeConverter))]
		public enum ModepX1000 : byte
		{
			/// <summary>
			/// pH mode
			/// </summary>
			pH = 0,
			/// <summary>
			/// pX mode
			/// </summary>
			pX = 1
		}

		/// <summary>
		/// The reference mode for the pX1000
		/// </summary>
		[TypeConverterAttribute(typeof(ReferenceModepX1000TypeConverter))]
		public enum ReferenceModepX1000 : byte
		{
			/// <summary>
			/// These are sent as bytes, in order, so UNREF is 0 and REF is 1.
			/// </summary>
			UNREF,
			REF
		}

		/// <summary>
		/// Provides list semantics (mapping) for the pX1000 GetValue and SetValue methods defined in the embedded software
		/// </summary>
		public enum ValueId : int
		{
			/// <summary>
			/// These ids are implicit starting at 0, so reordering them changes the ids sent to the
			/// firmware. SetValuePointer follows 200 and becomes 201.
			/// </summary>
			ModuleIndex,
			Mode,
			ReferenceMode,
			GetValuePointer = 200,
			SetValuePointer
		}

		/// <summary>
		/// The embedded object is created only when no handle exists yet; a failure is rethrown as
		/// ApkException.
		/// </summary>
		public PX1000(FunctionCallLayer fcl) : base(fcl)
		{			
			if (_handle == 0)
			{
				// initialize value IDs
				InitializeIndices(FGH.PX1000.GroupId,FGH.PX1000.FunctionId.SetValue,FGH.PX1000.FunctionId.GetValue); // 27 GetValue, SetValue, SetDumpData; 3 GetRelease, GetSet; 2 GetSet
				
				// create embedded object
				try
				{
					_handle = CreateEmbeddedObject(FGH.PX1000.FunctionId.Create);
				}
				catch
				{
					throw new ApkException("Error in PX1000 (interface not created) ");
				}
			}
		}
	
		/// <summary>
		/// ModuleIndex is written to the firmware as soon as the object is constructed.
		/// </summary>
		public PX1000(int moduleIndex,FunctionCallLayer fcl) : this (fcl)
		{
			ModuleIndex = moduleIndex;
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Release is issued through ReleaseEmbeddedObject with id 1.
			ReleaseEmbeddedObject(1);// release method
		}

		#region Properties

		[Description("The Index for the pX1000 module.")]
		public int ModuleIndex
		{
			get
			{
				return (int) GetValue((int) ValueId.ModuleIndex).intVal;
			}
			set
			{
				SetValue((int) ValueId.ModuleIndex, new EmbValue(value));
			}
		}

		/// <summary>
		/// Gets the mode
		/// </summary>
		[Description("The Mode for the pX1000 module.")]
		public ModepX1000 Mode
		{
			get
			{
				return (ModepX1000) GetValue((int) ValueId.Mode).byteVal;
			}
			set
			{
				SetValue((int) ValueId.Mode, new EmbValue((byte) value));
			}
		}

		[Description("The Reference Mode for the pX1000 module.")]
		public ReferenceModepX1000 ReferenceMode
		{
			get
			{
				return (ReferenceModepX1000) GetValue((int) ValueId.ReferenceMode).byteVal;
			}
			set
			{
				SetValue((int) ValueId.ReferenceMode, new EmbValue((byte) value));
			}
		}

		

		// Custom dump data pointer
		public override int PointerToMyGetValueMethod
		{
			get
			{
				//	Get the function pointer for GetValueA
				EmbValue retVal = GetValue((int) ValueId.GetValuePointer);
				return retVal.intVal;
			}
		}

		// Custom dump data pointer
		public override int PointerToMySetValueMethod
		{
			get
			{
				//	Get the function pointer for SetValueA
				EmbValue retVal = GetValue((int) ValueId.SetValuePointer);
				return retVal.intVal;
			}
		}

		#endregion Properties

		#region IAtsSupport members
		AtsSupport IAtsSupport.GetAtsSupport()
		{
			// The module type 8 and EEProm select 2 are passed on unchanged to the test-system
			// support.
			return new AtsSupportPX1000(8, this.ModuleIndex, 2, this._fcl);
		}
		#endregion IAtsSupport members
	}

}

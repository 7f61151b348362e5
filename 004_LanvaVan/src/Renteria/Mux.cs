namespace LanvaVan.Renteria
{
	using LanvaVan.Renteria.Apk;
	using System.ComponentModel;

	/// <summary>
	/// Class providing functions for the multiplexer.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	internal class Mux : EmbObjectBase
	{
		/// <summary>
		/// Provides list semantics (mapping) for the multiplexer GetValue and SetValue methods defined in the embedded software
		/// </summary>
		public enum ValueId : int
		{
			Mux_GetRelease = 1,
			Mux_GetSet_ModuleIndex = 2,
			Mux_GetSet_Channel = 3,
			Mux_GetFunctionPointerGetValue = 200,
			Mux_GetFunctionPointerSetValue = 201,
			Mux_SetDumpData = 202
		}


		/// <summary>
		/// The index parameter is never used; the module index is set through ModuleIndex instead.
		/// </summary>
		internal Mux(int index, FunctionCallLayer fcl)
			: base(fcl)
		{
			// initialize value IDs	
			InitializeIndices(FGH.Mux.GroupId, FGH.Mux.FunctionId.SetValue, FGH.Mux.FunctionId.GetValue); // 25 GetValue, SetValue, SetDumpData; 17 GetRelease, GetSet; 16 GetSet

			// create embedded object
			_handle = CreateEmbeddedObject(FGH.Mux.FunctionId.Create);
		}

		internal Mux(FunctionCallLayer fcl)
			: this(0, fcl)
		{
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Release is done by reading the release id.
			GetValue((int)ValueId.Mux_GetRelease);
		}

		// Custom dump data pointer
		public override int PointerToMyGetValueMethod
		{
			get
			{
				// get function pointer for GetValue
				EmbValue retVal = GetValue((int)ValueId.Mux_GetFunctionPointerGetValue);
				return retVal.intVal;
			}
		}

		// Custom dump data pointer
		public override int PointerToMySetValueMethod
		{
			get
			{
				// get function pointer for SetValue
				EmbValue retVal = GetValue((int)ValueId.Mux_GetFunctionPointerSetValue);
				return retVal.intVal;
			}
		}
		
		#region Properties

		/// <summary>Gets or sets the module index of the module used for measurement</summary>
		public int ModuleIndex
		{
			get
			{
				return GetValue((int)ValueId.Mux_GetSet_ModuleIndex).intVal;
			}
			set
			{
				SetValue((int)ValueId.Mux_GetSet_ModuleIndex, value);
			}
		}
		
		/// <summary>Gets or sets the Mux channel</summary>
		public int Channel
		{
			get
			{
				return GetValue((int)ValueId.Mux_GetSet_Channel).intVal;
			}
			set
			{
				SetValue((int)ValueId.Mux_GetSet_Channel, value);
			}
		}
		

		
		#endregion Properties
	}
}

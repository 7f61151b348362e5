using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded EIControl object of an EI: the part that controls the modules of the
	/// electrochemical interface. It is owned by the embedded EI and fetched with
	/// <see cref="EEI.GetEEIControl"/>; it lives in the EI group (18) with get 34, set 35 and
	/// release 37 (<see cref="FGH.EIControl"/>).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEIControl : EmbObjectBase
	{
		#region VALUE INDEX CONSTANTS
		private const int valueIndex_AddModule = 0;
		private const int valueIndex_RemoveModule = 1;
		private const int valueIndex_MainModuleHandle = 2;
		private const int valueIndex_GetFunctionPointerGetValue = 200;
		private const int valueIndex_GetFunctionPointerSetValue = 201;
		#endregion

		/// <summary>
		/// Wraps the EIControl of an embedded EI by its handle.
		/// </summary>
		internal EEIControl(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
			InitializeIndices(FGH.EIControl.GroupId, (short)FGH.EIControl.FunctionId.SetValue, (short)FGH.EIControl.FunctionId.GetValue);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject((short)FGH.EI.FunctionId.EIControl_Release);
		}

		/// <summary>
		/// Adds a module (e.g. a booster or an ECD) to the modules the EI controls.
		/// </summary>
		public void AddModule(EObjectBase module)
		{
			SetValue(valueIndex_AddModule, module.Handle);
		}

		/// <summary>
		/// Removes a module from the modules the EI controls.
		/// </summary>
		public void RemoveModule(EObjectBase module)
		{
			SetValue(valueIndex_RemoveModule, module.Handle);
		}

		/// <summary>
		/// Handle of the main module (the potentiostat) of the EI.
		/// </summary>
		public int MainModuleHandle
		{
			get { return GetValue(valueIndex_MainModuleHandle).intVal; }
			set { SetValue(valueIndex_MainModuleHandle, value); }
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(valueIndex_GetFunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(valueIndex_GetFunctionPointerSetValue).intVal; }
		}
	}
}

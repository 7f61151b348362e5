using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The embedded side of a <see cref="GetSetValue"/>: an object in the controller that holds a
	/// value id and a value, and applies them to its target through the target's get/set-value
	/// methods. It lives in the GetSetValue group (create 19, set 18, get 17).
	/// </summary>
	public class GetSetValueEmb : EmbObjectBase
	{
		/// <summary>
		/// Value indices understood by the embedded object. They must match the embedded side.
		/// </summary>
		internal const int Index_Get_Release = 0;
		internal const int Index_Set_TargetHandle = 1;
		internal const int Index_GetSet_TargetsGetValueMethodptr = 2;
		internal const int Index_GetSet_TargetsSetValueMethodptr = 3;
		internal const int Index_GetSet_ValueId = 4;
		internal const int Index_GetSet_Value = 5;
		internal const int Index_Set_Execute = 6;
		internal const int Index_Get_ExecuteGetValue = 7;
		internal const int Index_Set_ExecuteSetValue = 8;
		internal const int Index_Get_FunctionPointerGetValue = 200;
		internal const int Index_Get_FunctionPointerSetValue = 201;

		private EmbObjectBase _target;

		public GetSetValueEmb(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.GetSetValue.GroupId, FGH.GetSetValue.FunctionId.SetValue, FGH.GetSetValue.FunctionId.GetValue);
			_handle = CreateEmbeddedObject(FGH.GetSetValue.FunctionId.Create);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Release is requested by reading index 0.
			GetValue(Index_Get_Release);
		}

		/// <summary>
		/// The embedded object the value is applied to. Setting it passes the target's handle and
		/// its get/set-value methods; a value that is its own target keeps its own methods.
		/// </summary>
		public EmbObjectBase Target
		{
			get { return _target; }
			set
			{
				_target = value;
				if (_target == null)
					return;
				SetValue(Index_Set_TargetHandle, _target.Handle);
				TargetsGetValueMethodptr = _target.PointerToMyGetValueMethod;
				TargetsSetValueMethodptr = _target.PointerToMySetValueMethod;
			}
		}

		/// <summary>
		/// The target's get-value method; 0 disables reading.
		/// </summary>
		public int TargetsGetValueMethodptr
		{
			get { return GetValue(Index_GetSet_TargetsGetValueMethodptr).intVal; }
			set { SetValue(Index_GetSet_TargetsGetValueMethodptr, value); }
		}

		/// <summary>
		/// The target's set-value method; 0 disables writing.
		/// </summary>
		public int TargetsSetValueMethodptr
		{
			get { return GetValue(Index_GetSet_TargetsSetValueMethodptr).intVal; }
			set { SetValue(Index_GetSet_TargetsSetValueMethodptr, value); }
		}

		public int ValueId
		{
			get { return GetValue(Index_GetSet_ValueId).intVal; }
			set { SetValue(Index_GetSet_ValueId, value); }
		}

		public EmbValue Value
		{
			get { return GetValue(Index_GetSet_Value); }
			set { SetValue(Index_GetSet_Value, value); }
		}

		/// <summary>
		/// Applies the held value to the target (set, or get for a read-only value).
		/// </summary>
		public void Execute()
		{
			CallFunction(Index_Set_Execute);
		}

		/// <summary>
		/// Reads the value from the target; the argument is passed to the target's get method.
		/// </summary>
		public EmbValue Execute_GetValue(EmbValue argument)
		{
			return GetValue(Index_Get_ExecuteGetValue, argument);
		}

		public void Execute_SetValue(EmbValue value)
		{
			SetValue(Index_Set_ExecuteSetValue, value);
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerSetValue).intVal; }
		}
	}
}

using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded side of the ECD module (low current detector). It lives in group 25 (create 25,
	/// get 16, set 17) and drives the offset current through the DAC164 whose handle it is given.
	/// The value ids 3, 5, 8 and 10 are the ones of <see cref="HECD.ECDGetSetValueDescriptor"/>.
	/// </summary>
	public class ECD : ERenteriaModuleBase
	{
		internal const int Index_Get_Release = 1;
		internal const int Index_Set_Initialize = 2;
		internal const int Index_GetSet_FilterTime = 3;
		internal const int Index_Get_IsInitialized = 4;
		internal const int Index_GetSet_OffsetCurrentSensitivity = 5;
		internal const int Index_Set_Dac164Handle = 6;
		internal const int Index_Set_ControlRegisterOffset = 7;
		internal const int Index_GetSet_OffsetCompensation = 8;
		internal const int Index_GetSet_OffsetCurrent = 10;
		internal const int Index_Get_FunctionPointerGetValue = 200;
		internal const int Index_Get_FunctionPointerSetValue = 201;

		/// <summary>
		/// The filter of the current signal; the names give the filter's time constant.
		/// </summary>
		public enum ECD_FILTER
		{
			FILTER_Off = 0,
			FILTER_11ms = 1,
			FILTER_102ms = 2,
			FILTER_620ms = 3
		}

		/// <summary>
		/// Resolution of the offset current: off, low or high.
		/// </summary>
		public enum ECD_OffsetCurrentSensitivity
		{
			Off = 0,
			L = 1,
			H = 2
		}

		public ECD(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.ECD.GroupId, (short)FGH.ECD.FunctionId.SetValue, (short)FGH.ECD.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.ECD.FunctionId.Create);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue(Index_Get_Release);
		}

		/// <summary>
		/// Sets filter, offset resolution and offset current to their defaults.
		/// </summary>
		public void Initialize()
		{
			CallFunction(Index_Set_Initialize);
		}

		public bool IsInitialized
		{
			get { return GetValue(Index_Get_IsInitialized).intVal != 0; }
		}

		/// <summary>
		/// Handle of the DAC164 that supplies the offset current (write only).
		/// </summary>
		public int Dac164Handle
		{
			set { SetValue(Index_Set_Dac164Handle, value); }
		}

		/// <summary>
		/// The offset current in amperes (value id 10 of the ECD's descriptor).
		/// </summary>
		public double OffsetCurrent
		{
			get { return GetValue(Index_GetSet_OffsetCurrent).dblVal; }
			set { SetValue(Index_GetSet_OffsetCurrent, new EmbValue(value)); }
		}

		/// <summary>
		/// Address offset of the module's second control register on the instrument bus.
		/// </summary>
		public void SetControlRegisterOffset(byte offset)
		{
			SetValue(Index_Set_ControlRegisterOffset, offset);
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

	/// <summary>
	/// The ECD filter, exchanged as its integer value.
	/// </summary>
	[Serializable]
	public class GetSetValueEcdFilterTime : GetSetValueEnum<ECD.ECD_FILTER>
	{
		public GetSetValueEcdFilterTime(HObjectBase target, int valueId, string name, ECD.ECD_FILTER value)
			: base(target, valueId, name, value)
		{
		}
	}

	/// <summary>
	/// The ECD offset current resolution, exchanged as its integer value.
	/// </summary>
	[Serializable]
	public class GetSetValueEcdOffsetCurrentSensitivity : GetSetValueEnum<ECD.ECD_OffsetCurrentSensitivity>
	{
		public GetSetValueEcdOffsetCurrentSensitivity(HObjectBase target, int valueId, string name, ECD.ECD_OffsetCurrentSensitivity value)
			: base(target, valueId, name, value)
		{
		}
	}
}

/*
 * Wraps one embedded setpoint object reached through a FunctionCallLayer, using the group and
 * set/get function ids registered at construction. Future-value data and function pointers are
 * read or written by passing a ValueId to the inherited GetValue/SetValue and taking the matching
 * field of the returned EmbValue. The resulting and actual setpoints are not read from the
 * embedded object. They are delegated to a parent EEISetpointControl, which
 * SetEEISetpointControlData must supply before those properties are used.
 */
#region

using System;
using System.ComponentModel;

#endregion

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Main setpoint class
	/// </summary>
	[TypeConverter(typeof (ExpandableObjectConverter))]
	public class EEISetpoint : EmbObjectBase
	{
		private double m_SetpointValue;
		/// <summary>
		/// Null until SetEEISetpointControlData is called, and SetpointResulting and SetpointActual
		/// dereference it.
		/// </summary>
		private EEISetpointControl _parent;

		/// <summary>
		/// IDs of the Get/Set methods exposed by EEISetpoint
		/// </summary>
		public enum ValueId
		{
			/// <summary>
			/// Setpoint_GetSet_FutureValue
			/// </summary>
			Setpoint_GetSet_FutureValue = 1,
			/// <summary>
			/// Setpoint_Get_IsFutureValueSet
			/// </summary>
			Setpoint_Get_IsFutureValueSet = 2,
			/// <summary>
			/// Setpoint_Get_FutureSetpointContribution
			/// </summary>
			Setpoint_Get_FutureSetpointContribution = 3,
			/// <summary>
			/// Setpoint_Set_ApplyFutureValue
			/// </summary>
			Setpoint_Set_ApplyFutureValue = 4,

			/// <summary>
			/// Setpoint_GetFunctionPointerGetValue
			/// </summary>
			Setpoint_GetFunctionPointerGetValue = 0xc8,
			/// <summary>
			/// Setpoint_GetFunctionPointerSetValue
			/// </summary>
			Setpoint_GetFunctionPointerSetValue = 0xc9,
			/// <summary>
			/// Setpoint_SetDumpData
			/// </summary>
			Setpoint_SetDumpData = 0xca // 202
		}

		private EEISetpoint(Renteria.Apk.FunctionCallLayer fcl)
			: base(fcl)
		{
			// Registers the group and the set/get function ids so GetValue and SetValue reach this
			// object's embedded functions; both other constructors chain here first.
			InitializeIndices(FGH.EI.GroupId, FGH.EI.FunctionId.EISetpoint_SetValue, FGH.EI.FunctionId.EISetpoint_GetValue);
		}

		internal EEISetpoint(string propertyName, Renteria.Apk.FunctionCallLayer fcl)
			: this(fcl)
		{
			throw new ApplicationException("OOOOPS");
		}

		internal EEISetpoint(int handle, Renteria.Apk.FunctionCallLayer fcl)
			: this(fcl)
		{
			// Binds the wrapper to an embedded object that already exists, identified by its
			// handle.
			_handle = handle;
		}

		internal void SetEEISetpointControlData(EEISetpointControl pIEISetpointCtrl)
		{
			_parent = pIEISetpointCtrl;
		}

		/// <summary>
		/// ReleaseEmbeddedObjects
		/// </summary>
		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject(FGH.EI.FunctionId.EISetpoint_Release);
		}

		private void ReleaseEmbeddedSetpoint()
		{
			object[] args = new object[]
				{
					Handle,
					0
				};
			_fcl.CallEmbeddedFunction(FGH.EI.GroupId, FGH.EI.FunctionId.EISetpoint_Release, ref args);
		}

		internal double SetpointResulting
		{
			// The getter asks the parent for its setpoint without passing this object, while the
			// setter passes this object and also stores the value in m_SetpointValue.
			get { return _parent.GetSetpoint(); }
			set
			{
				_parent.SetResultingSetpoint(this, value);
				m_SetpointValue = value;
			}
		}

		internal double SetpointActual
		{
			get { return _parent.GetActualSetpoint(this); }
			set { _parent.SetActualSetpoint(this, value); }
		}

		/// <summary>
		/// FutureValue
		/// </summary>
		public double FutureValue
		{
			// Reads the double field of the EmbValue for id 1; the setter wraps the double in an
			// EmbValue under the same id.
			get { return GetValue((int) ValueId.Setpoint_GetSet_FutureValue).dblVal; }
			set { SetValue((int) ValueId.Setpoint_GetSet_FutureValue, new EmbValue(value)); }
		}

		/// <summary>
		/// IsFutureValueSet
		/// </summary>
		public bool IsFutureValueSet
		{
			get { return GetValue((int) ValueId.Setpoint_Get_IsFutureValueSet).boolVal; }
		}

		/// <summary>
		/// ApplyFutureValue
		/// </summary>
		public void ApplyFutureValue(double multiplier)
		{
			// The multiplier is sent as a set of id 4, and nothing is returned to the caller.
			SetValue((int) ValueId.Setpoint_Set_ApplyFutureValue, new EmbValue(multiplier));
		}

		/// <summary>
		/// FutureSetpointContribution
		/// </summary>
		public double FutureSetpointContribution
		{
			get { return GetValue((int) ValueId.Setpoint_Get_FutureSetpointContribution).dblVal; }
		}

		/// <summary>
		/// PointerToMyGetValueMethod
		/// </summary>
		public override int PointerToMyGetValueMethod
		{
			get { return GetValue((int) ValueId.Setpoint_GetFunctionPointerGetValue).intVal; }
		}

		/// <summary>
		/// PointerToMySetValueMethod
		/// </summary>
		public override int PointerToMySetValueMethod
		{
			get { return GetValue((int) ValueId.Setpoint_GetFunctionPointerSetValue).intVal; }
		}
	}


}

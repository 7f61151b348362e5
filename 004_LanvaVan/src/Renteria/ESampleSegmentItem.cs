using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded sample segment item: one ADC164 raw property sampled in a segment, with its gain
	/// and, for get-value properties, the get/set-value objects that read it. Created by the
	/// object factory (EI_FIFUNC_CREATE_SEGMENTITEM); lives in the EI group (18).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ESampleSegmentItem : EmbObjectBase
	{
		#region FUNCTION ID CONSTANTS
		private const short groupID = FGH.GroupId.EI;
		private const short functionIndex_Release = 49;
		private const short functionIndex_GetValue = 50;
		private const short functionIndex_SetValue = 51;
		#endregion

		#region VALUE INDEX CONSTANTS
		private const int valueIndex_RawPropertyHandle = 0;
		private const int valueIndex_AdcGain = 1;
		private const int valueIndex_GetSetValueHandle = 2;
		private const int valueIndex_GetSetValueEcdModeHandle = 3;
		private const int valueIndex_DumpObject = 1000;
		#endregion

		private ERawProperty _eRawProperty;
		private GetSetValueEmb _getSetValueObject;
		private GetSetValueEmb _getSetValueEcdMode;

		/// <summary>
		/// Creates a new embedded sample segment item.
		/// </summary>
		public ESampleSegmentItem(FunctionCallLayer fcl)
			: this(fcl, EObjectFactory.CreateESampleSegmentItemHandle(fcl))
		{
		}

		internal ESampleSegmentItem(FunctionCallLayer fcl, int handle)
			: base(handle, fcl)
		{
			InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject(functionIndex_Release);
		}

		/// <summary>
		/// The sampled raw property; null clears it.
		/// </summary>
		public ERawProperty ERawProperty
		{
			get { return _eRawProperty; }
			set
			{
				SetValue(valueIndex_RawPropertyHandle, value == null ? 0 : value.Handle);
				_eRawProperty = value;
			}
		}

		/// <summary>
		/// The ADC gain of the item; with autogain the controller changes it while sampling.
		/// </summary>
		public ADCGain AdcGain
		{
			get { return (ADCGain)GetValue(valueIndex_AdcGain).intVal; }
			set { SetValue(valueIndex_AdcGain, (int)value); }
		}

		/// <summary>
		/// The get/set-value object that reads the value of a get-value raw property; null clears it.
		/// </summary>
		public GetSetValueEmb GetSetValueObject
		{
			get { return _getSetValueObject; }
			set
			{
				SetValue(valueIndex_GetSetValueHandle, value == null ? 0 : value.Handle);
				_getSetValueObject = value;
			}
		}

		/// <summary>
		/// The get/set-value object that reads the ECD mode for the property; null clears it.
		/// </summary>
		public GetSetValueEmb GetSetValueEcdMode
		{
			get { return _getSetValueEcdMode; }
			set
			{
				SetValue(valueIndex_GetSetValueEcdModeHandle, value == null ? 0 : value.Handle);
				_getSetValueEcdMode = value;
			}
		}

		/// <summary>
		/// Lets the controller print the item's settings (debugging only).
		/// </summary>
		public int DumpObject()
		{
			return GetValue(valueIndex_DumpObject).intVal;
		}
	}
}

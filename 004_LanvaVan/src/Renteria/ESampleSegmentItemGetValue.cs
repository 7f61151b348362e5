using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded get-value sample segment item: samples a value through a get/set-value object and
	/// stores it in a raw property. Lives in the EI group (18).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ESampleSegmentItemGetValue : EmbObjectBase
	{
		#region FUNCTION ID CONSTANTS
		private const short groupID = FGH.GroupId.EI;
		private const short functionIndex_Create = 52;
		private const short functionIndex_Release = 53;
		private const short functionIndex_GetValue = 54;
		private const short functionIndex_SetValue = 55;
		#endregion

		#region VALUE INDEX CONSTANTS
		private const int valueIndex_RawPropertyHandle = 0;
		private const int valueIndex_GetValueObjectHandle = 1;
		#endregion

		private ERawProperty _eRawProperty;
		private GetSetValueEmb _getValueObject;

		/// <summary>
		/// Creates a new embedded get-value sample segment item.
		/// </summary>
		public ESampleSegmentItemGetValue(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
			_handle = CreateEmbeddedObject(functionIndex_Create);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject(functionIndex_Release);
		}

		/// <summary>
		/// The raw property the sampled value is stored in; null clears it.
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
		/// The get/set-value object that reads the value; null clears it.
		/// </summary>
		public GetSetValueEmb GetValueObject
		{
			get { return _getValueObject; }
			set
			{
				SetValue(valueIndex_GetValueObjectHandle, value == null ? 0 : value.Handle);
				_getValueObject = value;
			}
		}
	}
}

using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded sample segment: a group of sample segment items sampled together. An ADC164
	/// segment is made by <see cref="EEISampler2.AddSampleSegment(int, bool)"/>, a get-value
	/// segment is created on its own. It lives in the EI group (18).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEISampleSegment : EmbObjectBase
	{
		#region FUNCTION ID CONSTANTS
		private const short groupID = FGH.GroupId.EI;
		private const short functionIndex_Create = 43;
		private const short functionIndex_Release = 44;
		private const short functionIndex_GetValue = 45;
		private const short functionIndex_SetValue = 46;
		#endregion

		#region VALUE INDEX CONSTANTS
		private const int valueIndex_AddItem = 0;
		private const int valueIndex_RemoveItem = 1;
		private const int valueIndex_TimeInMicroseconds = 2;
		private const int valueIndex_AutoGain = 3;
		private const int valueIndex_SampleTechnique = 4;
		#endregion

		/// <summary>
		/// Creates a new embedded (get-value) sample segment.
		/// </summary>
		public EEISampleSegment(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
			_handle = CreateEmbeddedObject(functionIndex_Create);
		}

		/// <summary>
		/// Wraps a segment the sampler has already created.
		/// </summary>
		internal EEISampleSegment(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
			InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject(functionIndex_Release);
		}

		/// <summary>
		/// Adds an item (ESampleSegmentItem or ESampleSegmentItemGetValue) to the segment.
		/// </summary>
		public void Add(EmbObjectBase item)
		{
			SetValue(valueIndex_AddItem, item.Handle);
		}

		/// <summary>
		/// Removes an item from the segment.
		/// </summary>
		public void Remove(EmbObjectBase item)
		{
			SetValue(valueIndex_RemoveItem, item.Handle);
		}

		/// <summary>
		/// The ADC sample time of the segment in microseconds.
		/// </summary>
		public int TimeInMicroseconds
		{
			get { return GetValue(valueIndex_TimeInMicroseconds).intVal; }
			set { SetValue(valueIndex_TimeInMicroseconds, value); }
		}

		/// <summary>
		/// Whether the ADC gain follows the signal during sampling.
		/// </summary>
		public bool AutoGain
		{
			get { return GetValue(valueIndex_AutoGain).intVal != 0; }
			set { SetValue(valueIndex_AutoGain, value ? 1 : 0); }
		}

		/// <summary>
		/// The sample technique as the controller stores it (a <see cref="Renteria.SampleTechnique"/> value).
		/// </summary>
		public int SampleTechnique
		{
			get { return GetValue(valueIndex_SampleTechnique).intVal; }
			set { SetValue(valueIndex_SampleTechnique, value); }
		}
	}
}

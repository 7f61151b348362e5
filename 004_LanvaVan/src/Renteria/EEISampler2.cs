using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded side of <see cref="HEISampler"/>: the EISampler2 object in the controller. It holds
	/// the sample segments, the time property and the derivative list, and samples them all in
	/// one call. It lives in the EI group (18).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEISampler2 : EmbObjectBase
	{
		#region FUNCTION ID CONSTANTS
		private const short groupID = FGH.GroupId.EI;
		private const short functionIndex_Create = 3;
		private const short functionIndex_Release = 4;
		private const short functionIndex_GetValue = 38;
		private const short functionIndex_SetValue = 39;
		private const short functionIndex_AddSampleSegment = 40;
		#endregion

		#region VALUE INDEX CONSTANTS
		private const int valueIndex_AddSampleSegmentObject = 0;
		private const int valueIndex_TimePropertyHandle = 1;
		private const int valueIndex_CalcDerivativesHandle = 2;
		private const int valueIndex_PrepareAndSample = 3;
		private const int valueIndex_GetFunctionPointerGetValue = 200;
		private const int valueIndex_GetFunctionPointerSetValue = 201;
		#endregion

		/// <summary>
		/// Creates a new embedded sampler.
		/// </summary>
		public EEISampler2(FunctionCallLayer fcl)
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
		/// Adds a new ADC164 sample segment to the sampler. The caller owns the returned segment
		/// and releases it when done; the sampler keeps its own reference.
		/// </summary>
		public EEISampleSegment AddSampleSegment(int timeInMicroseconds, bool autoGain)
		{
			EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			int segmentHandle = 0;
			object[] parameters = { _handle, timeInMicroseconds, autoGain ? 1 : 0, segmentHandle, (int)retVal };
			_fcl.CallEmbeddedFunction(groupID, functionIndex_AddSampleSegment, ref parameters);

			retVal = (EmbRetVal)(uint)Convert.ToInt32(parameters[4]);
			if (retVal != EmbRetVal.S_OK)
			{
				throw ApkException.CreateException("EEISampler2.AddSampleSegment failed.", retVal);
			}
			segmentHandle = Convert.ToInt32(parameters[3]);
			if (segmentHandle == 0)
			{
				throw new ApkException("EEISampler2.AddSampleSegment returned null");
			}
			return new EEISampleSegment(segmentHandle, _fcl);
		}

		/// <summary>
		/// Adds an already created sample segment (any segment other than ADC164) to the sampler.
		/// </summary>
		public void AddSampleSegment(EmbObjectBase sampleSegment)
		{
			SetValue(valueIndex_AddSampleSegmentObject, sampleSegment.Handle);
		}

		/// <summary>
		/// Handle of the embedded time property that is sampled with every sample; 0 for none.
		/// </summary>
		public int TimePropertyHandle
		{
			get { return GetValue(valueIndex_TimePropertyHandle).intVal; }
			set { SetValue(valueIndex_TimePropertyHandle, value); }
		}

		/// <summary>
		/// Handle of the embedded list of derivative properties computed after sampling; 0 for none.
		/// </summary>
		public int CalcDerivativesHandle
		{
			get { return GetValue(valueIndex_CalcDerivativesHandle).intVal; }
			set { SetValue(valueIndex_CalcDerivativesHandle, value); }
		}

		/// <summary>
		/// Prepares all segments and samples them once.
		/// </summary>
		public void PrepareAndSample()
		{
			CallFunction(valueIndex_PrepareAndSample);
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

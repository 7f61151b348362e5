namespace LanvaVan.Renteria
{
	using System;
	using System.Collections.Generic;
	using LanvaVan.Utils;

	[Serializable]
	public class HByteBufferParameter : HBufferParameterBase
	{
		#region construction
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated.</summary>
		/// <param name="isCircular"></param>
		public HByteBufferParameter(bool isCircular)
			: this(0, isCircular)
		{
			this.SetRequiredSize = false; // consider default memory allocation; optimize in terms of memory use; (currently not resizeable for some apk buffers (hp4288 -> will be fixed shortly))
		}
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated according to nrofElements</summary>
		/// <param name="nrofBytes">Number of bytes to use for initial buffer allocation</param>
		/// <param name="isCircular"></param>
		public HByteBufferParameter(int nrofBytes, bool isCircular)
			: base(1 /*ExchValueConstants.eVT_UInt8*/, nrofBytes, isCircular)
		{
		}
		#endregion construction

		/// <summary>Initializes the whole host buffer with the given initial value.</summary>
		/// <param name="initialValue"></param>
		public void InitializeHostBuffer(byte initialValue)
		{
			// This fills only the host array; the embedded buffer stays unchanged until it is
			// synced.
			byte[] byteArray = this.ValueAsByteArray;
			for (int n = 0; n < byteArray.Length; n++)
			{
				byteArray[n] = initialValue;
			}
		}

		/// <summary>Indexer to get/set the host buffer values (<strong>dirty manual syncing needed</strong> -> manually syncing to embedded parameter needed after (optional: retrieving from embedded parameter))</summary>
		/// <param name="index">Index of the to-get/set value</param>
		/// <returns></returns>
		public byte this[int index]
		{
			get
			{
				return Get<byte>(index);
			}
			set
			{
				Set<byte>(value, index);
			}
		}

		/// <summary>Gets the current value directly from an embedded buffer (e.g. to check if firmware read out value we expected)</summary>
		/// <param name="index">Index for the desired value in the embedded buffer</param>
		/// <returns></returns>
		public byte GetEmbeddedValue(int index)
		{
			return GetEmbeddedValue<byte>(index);
		}

		/// <summary>Sets the value directly in the embedded buffer</summary>
		/// <param name="index">Index for the desired value in the embedded buffer</param>
		/// <param name="v">Value, one out of set discrete steps from 0 up to maximum, depending on selected fractional resolution</param>
		public void SetEmbeddedValue(int index, byte v)
		{
			SetEmbeddedValue<byte>(v, index);
		}

		/// <summary>Gets the current value from the host buffer (e.g. check if user changed something directly (unsaved) on host layer)</summary>
		/// <param name="index">Index for the desired value in the host buffer</param>
		/// <returns></returns>
		public virtual byte GetHostValue(int index)
		{
			// The index goes through GetIndexToUse, so with circular buffers it may not be the
			// raw array position.
			return this.ValueAsByteArray[GetIndexToUse(index)];
		}

		/// <summary>Sets the value directly in the host buffer (<strong>dirty manual syncing needed</strong> -> manually syncing to embedded parameter needed after)</summary>
		/// <param name="index">Index for the desired value in the host buffer</param>
		/// <param name="iValue">Value to set, one out of the set discrete steps from 0 up to maximum, depending on selected fractional resolution</param>
		public virtual void SetHostValue(int index, byte iValue)
		{
			this.ValueAsByteArray[GetIndexToUse(index)] = iValue;
		}

		/// <summary>Copies byte[] bytes to the host buffer (ONLY HOST LAYER - in practice, BlockCopy will be used (e.g. after async getting all bytes from fw side))</summary>
		protected override int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
		{
			byte[] bytearray = this.ValueAsByteArray;
			// For bytes SizeOfElement is 1, so each source byte becomes one element.
			int valuesToSync = nrofBytes / SizeOfElement;

			valuesToSync = Math.Min(bytearray.Length - destStartIndex, valuesToSync);
			for (int k = 0; k < valuesToSync; k++)
			{
				bytearray[destStartIndex + k] = bytes[k];
			}

			return valuesToSync;
		}

		/// <summary>Copies host values into a byte[], passes on to EParameter.SetParametervalue($args). Some Embedded parameters are resizeable, in these cases the buffer might be resized respectively to fit values.</summary>
		/// <param name="startIndex">Index on the HBC side from where to start sync</param>
		/// <param name="nrofElements">Nr of elements to sync</param>
		/// <returns>Nr of elements actually transmitted (might differns from length of array passed in)</returns>
		protected override int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
		{
			// A byte's element and byte counts are the same, so the index and length can be passed
			// as they are. startIndex+nrofElements must stay inside the host array or BlockCopy
			// throws.
			byte[] destByteArray = new byte[nrofElements];
			System.Buffer.BlockCopy(this.ValueAsByteArray, startIndex, destByteArray, 0, nrofElements);
			// The count returned is what the embedded side accepted, and it may be less than
			// requested.
			return EParameter.Write(startIndex, destByteArray, nrofElements) / SizeOfElement;
		}

		public virtual byte[] ValueAsByteArray
		{
			get 
			{
				return this.ValueAsArray as byte[];
			}
			set
			{
				this.ValueAsArray = value;
			}
		}
		/// <summary>
		/// rather than "CoreData.ActiveMeasurement.Data.Storage["database"].DataDescriptor.NrOfElements ( -> nrofelements )",
		/// which was expensive and non-appealing
		/// </summary>			
		public List<byte> AvailableElements()
		{
			byte[] hbcBuffer = ValueAsByteArray;
			// This is capped by the host length in case ElementsAvailable reports more than is
			// allocated.
			int nrOfAvailableElems = Math.Min(ElementsAvailable, hbcBuffer.Length);

			List<byte> value = new List<byte>( nrOfAvailableElems);
			for (int k = 0; k < nrOfAvailableElems; k++)
				value.Add(hbcBuffer[k]);
			return value;
		}

		protected override Array CreateStronglyTypedArray(int count)
		{
			return new byte[count];
		}

		private byte[] ConvertToByteArray(byte element)
		{
			return new byte[] { element };
		}

		protected override byte[] ConvertToByteArray(object element)
		{
			return ConvertToByteArray((byte)element);
		}

		protected override object ConvertToElement(byte[] elementsInBytes)
		{
			return elementsInBytes[0];
		}
	}
}

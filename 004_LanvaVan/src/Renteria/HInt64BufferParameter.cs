namespace LanvaVan.Renteria
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Utils;

	/// <summary>
	/// Unmanaged 8-byte datatype for use along with its corresponding, on the embedded side managed, speciel EParameterLong.
	/// BufferParameters may be used when large memory is mandatory, for example:
	/// - messages with the crossed boundary of 1,000,000 (or 90M?) ADC values. 
	/// - local debugging & and command-line testing
	/// </summary>
	[Serializable]
	public class HInt64BufferParameter : HBufferParameterBase
	{
		#region construction
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated.</summary>
		/// <param name="isCircular">In circular mode, when new values are being read/written, read/write index will increment and stop at end of buffer, rather than getting new memory</param>
		public HInt64BufferParameter(bool isCircular)
			: this(0, isCircular)
		{
			this.SetRequiredSize = false; // consider default memory allocation; optimize in terms of memory use; (currently not resizeable for some apk buffers (hp4288 -> will be fixed shortly))
		}
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated according to nrOfLongs which is the number of C-like 64-bit int elements in the host and embedded buffer.</summary>
		/// <param name="nrOfLongs">Size will allocate more memory into the host buffer, e.g. nrOfLongs * 8bytes</param>
		/// <param name="isCircular">In circular mode, when new values are being read/written, read/write index will increment and stop at end of buffer, rather than getting new memory</param>
		public HInt64BufferParameter(int nrOfLongs, bool isCircular)
			: base(8 /*ExchValueConstants.eVT_UInt64*/, nrOfLongs, isCircular)
		{
		}
		#endregion construction

		/// <summary>Initializes the whole host buffer with the given initial value.</summary>
		/// <param name="initialValue"></param>
		public void InitializeHostBuffer(long initialValue)
		{
			// get fixed value buffer from base
			Int64[] intArray = this.ValueAsIntArray;
			for (int n = 0; n < intArray.Length; n++)
			{
				intArray[n] = initialValue;
			}
		}

		/// <summary>Indexer to get/set the host buffer values (<strong>dirty manual syncing needed</strong> -> manually syncing to embedded parameter needed after (optional: retrieving from embedded parameter))</summary>
		/// <param name="index">Index of the to-get/set value</param>
		/// <returns></returns>
		public long this[int index]
		{
			get
			{
				return Get<long>(index);
			}
			set
			{
				Set<long>(value, index);
			}
		}

		/// <summary>Gets the current value directly from an embedded buffer (e.g. to check if firmware read out value we expected)</summary>
		/// <param name="index">Index for the desired value in the embedded buffer</param>
		/// <returns></returns>
		public long GetEmbeddedValue(int index) 
		{
			return GetEmbeddedValue<long>(index);
		}

		/// <summary>Sets the value directly in the embedded buffer</summary>
		/// <param name="index">Index for the desired value in the embedded buffer</param>
		/// <param name="v">Value, one out of set discrete steps from 0 up to maximum, depending on selected fractional resolution</param>
		public void SetEmbeddedValue(int index, long v) 
		{
			SetEmbeddedValue<long>(v, index);
		}

		/// <summary>Gets the current value from the host buffer (e.g. check if user changed something directly (unsaved) on host layer)</summary>
		/// <param name="index">Index for the desired value in the host buffer</param>
		/// <returns></returns>
		public virtual long GetHostValue(int index)
		{
			return this.ValueAsIntArray[GetIndexToUse(index)];
		}

		/// <summary>Sets the value directly in the host buffer (<strong>dirty manual syncing needed</strong> -> manually syncing to embedded parameter needed after)</summary>
		/// <param name="index">Index for the desired value in the host buffer</param>
		/// <param name="iValue">Value to set, one out of the set discrete steps from 0 up to maximum, depending on selected fractional resolution</param>
		public virtual void SetHostValue(int index, long iValue)
		{
			this.ValueAsIntArray[GetIndexToUse(index)] = iValue;
		}

		/// <summary>
		/// rather than "CoreData.ActiveMeasurement.Data.Storage["database"].DataDescriptor.NrOfElements ( -> nrofelements )",
		/// which was expensive and non-appealing
		/// </summary>			
		public List<long> AvailableElements()
		{
			long[] longArr = ValueAsIntArray;
			int nrOfAvailableElems = Math.Min(ElementsAvailable, longArr.Length);

			List<long> value = new List<long>(nrOfAvailableElems);
			for (int k = 0; k < nrOfAvailableElems; k++)
			{
				value.Add(longArr[k]);
			}

			return value;
		}

		/// <summary>Copies byte[] bytes to the host buffer (ONLY HOST LAYER - in practice, BlockCopy will be used (e.g. after async getting all bytes from fw side))</summary>
		/// <param name="destStartIndex">Index in the host buffer from which the values are filled in</param>
		/// <param name="nrofBytes">e.g. 2000 to load 250 longs from the fw</param>
		/// <param name="bytes">Takes out a long from an index of 0 to (nrofBytes / sizeOfElement {8}), incrementing in steps of 8 (e.g. bitconvert[0], bitconvert[8], bitconvert[16])</param>
		/// <returns>The number of values which actually got loaded into the host buffer</returns>
		protected override int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
		{
			// Each element uses SizeOfElement (8) bytes in BitConverter's machine order. For
			// example, 2000 bytes give 250 values, capped by the room left after destStartIndex.
			long[] hostValues = this.ValueAsIntArray;
			int valuesToSync = nrofBytes / SizeOfElement;

			valuesToSync = Math.Min(hostValues.Length - destStartIndex, valuesToSync);
			for (int k = 0; k < valuesToSync; k++)
			{
				// we could just convert and store the result but we do this stepwise since its what we do with other types too
				hostValues[destStartIndex + k] = BitConverter.ToInt64(bytes, k * SizeOfElement);
			}	
			return valuesToSync;
		}

		/// <summary>Copies host values into a byte[], passes on to EParameter.SetParametervalue($args). Some Embedded parameters are resizeable, in these cases the buffer might be resized respectively to fit values.</summary>
		/// <param name="startIndex">Index on the HBC side from where to start sync</param>
		/// <param name="nrofElements">Nr of elements to sync</param>
		/// <returns>Nr of elements actually transmitted (might differns from length of array passed in)</returns>
		protected override int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
		{
			// This turns element counts into bytes: 250 elements come to 2000 bytes.
			int nrofBytes = nrofElements * SizeOfElement;
			byte[] destByteArray = new byte[nrofBytes];

			long[] hostValues = this.ValueAsIntArray;
			// The bytes are packed with BitConverter, so the byte order is the host's.
			// destByteArray is indexed from 0 while the source starts at startIndex.
			for (int k = 0; k < nrofElements; k++)
			{
				// we could just convert and store the result but we do this stepwise since its what we do with other types too
				BitConverter.GetBytes(hostValues[startIndex + k]).CopyTo(destByteArray, k * SizeOfElement);
			}

			// The embedded side is addressed in bytes (startIndex*8), and its byte result is
			// turned back into elements.
			return EParameter.Write(startIndex * SizeOfElement, destByteArray, nrofBytes) / SizeOfElement;
		}

		public virtual Int64[] ValueAsIntArray
		{
			get 
			{
				return this.ValueAsArray as Int64[];
			}
			set
			{
				this.ValueAsArray = value;
			}
		}

		protected override Array CreateStronglyTypedArray(int count)
		{
			return new Int64[count];
		}

		private byte[] ConvertToByteArray(Int64 element)
		{
			return BitConverter.GetBytes(element);
		}

		protected override byte[] ConvertToByteArray(object element)
		{
				return ConvertToByteArray((Int64) element);
		}

		protected override object ConvertToElement(byte[] elementsInBytes)
		{
			// will only ever get 8 elements from this container (the others would be ignored anyway, as [0] is returned only...)
			return BitConverter.ToInt64(elementsInBytes, 0);
		}
	}
}

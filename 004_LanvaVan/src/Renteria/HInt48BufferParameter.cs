namespace LanvaVan.Renteria
{
	using System;
	using Utils;

	[Serializable]
	public class HInt48BufferParameter : HBufferParameterBase
	{
		#region construction
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated.</summary>
		/// <param name="isCircular"></param>
		public HInt48BufferParameter(bool isCircular)
			: this(0, isCircular)
		{
			// The default allocation is kept as it is, as with the other buffers.
			this.SetRequiredSize = false; // consider default memory allocation; optimize in terms of memory use; (currently not resizeable for some apk buffers (hp4288 -> will be fixed shortly))
		}
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated. Circularity on</summary>
		/// <param name="nrofElements">Size will allocate more memory into the host buffer, e.g. nrOfLongs * 8bytes</param>
		public HInt48BufferParameter(int nrofElements)
			: this(nrofElements, true)
		{ 
		}
		/// <summary>Creates a buffer of the given type. Internal host buffer will get allocated according to nrofElements</summary>
		/// <param name="nrofElements">Size will allocate more memory into the host buffer, e.g. nrOfLongs * 8bytes</param>
		/// <param name="isCircular"></param>
		public HInt48BufferParameter(int nrofElements, bool isCircular)
			: base(6 /*ExchValueConstants.eVT_UInt48*/, nrofElements, isCircular)
		{
		}
		#endregion construction

		/// <summary>
		/// Array holding the host Int64 values of the 48-bit elements
		/// </summary>
		public virtual Int64[] ValueAsLongArray
		{
			get 
			{
				return this.ValueAsArray as long[];
			}
			set
			{
				this.ValueAsArray = value;
			}
		}        

		/// <summary>Copies byte[] bytes to the host buffer (ONLY HOST LAYER - in practice, BlockCopy will be used (e.g. after async getting all bytes from fw side))</summary>
		protected override int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
		{
			long[] longarr = this.ValueAsLongArray;
			int valuesToSync = nrofBytes / SizeOfElement;

			valuesToSync = Math.Min(longarr.Length - destStartIndex, valuesToSync);

			for (int k = 0; k < valuesToSync; k++)
			{
				// we could just convert and store the result but we do this stepwise since its what we do with other types too
				longarr[destStartIndex + k] = EcoConvert.ToInt48(bytes, k * SizeOfElement);
			}
			return valuesToSync;
		}

		protected override int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
		{
			int nrofBytes = nrofElements * SizeOfElement;
			byte[] destByteArray = new byte[nrofBytes];

			long[] longarr = this.ValueAsLongArray;
			for (int k = 0; k < nrofElements; k++)
			{
				// we could just convert and store the result but we do this stepwise since its what we do with other types too
				CopyToByteArray(longarr[startIndex + k], destByteArray, k * SizeOfElement);
			}

			// The embedded offset is in wire bytes, i.e. startIndex*6, not in host long bytes.
			return EParameter.Write(startIndex * SizeOfElement, destByteArray, nrofBytes) / SizeOfElement;
		}

		/// <summary>
		/// Only the low 6 bytes of BitConverter's output are copied; higher bits are dropped, and
		/// with little-endian order the lower 48 bits are what remains.
		/// </summary>
		private void CopyToByteArray(long value, byte[] array, int dstOffset)
		{
			// "implicit cap" at 6*8 bits
			System.Buffer.BlockCopy(BitConverter.GetBytes(value), 0, array, dstOffset, 6);
		}

		protected override Array CreateStronglyTypedArray(int count)
		{
			return new Int64[count];
		}

		protected override object ConvertToElement(byte[] elementsInBytes)
		{
			return EcoConvert.ToInt48(elementsInBytes);
		}

		protected override Array ConvertToElements(byte[] elementsInBytes, int nrofElements)
		{
			Int64[] arr = (Int64[])CreateStronglyTypedArray(nrofElements);
			
			for (int k = 0; k < nrofElements; k++)
			{
				arr[k] = EcoConvert.ToInt48(elementsInBytes, k * SizeOfElement);
			}

			return arr;
		}

		private byte[] ConvertToByteArray(long element)
		{
			byte[] bytes = new byte[6];
			System.Buffer.BlockCopy(BitConverter.GetBytes(element), 0, bytes, 0, 6);
			return bytes;
		}

		protected override byte[] ConvertToByteArray(object element)
		{
			return ConvertToByteArray((long)element);
		}

		/// <summary>
		/// The output is packed at 6 bytes per element with no gaps: 4 values give 24 bytes.
		/// </summary>
		protected override byte[] ConvertToByteArray(Array elements)
		{
			// create new structur to return
			byte[] bytes = new byte[ToByteSize(elements.Length)];

			int offset = 0;
			foreach (long value in elements)
			{
				CopyToByteArray(value, bytes, offset);
				offset = offset + SizeOfElement;
			}
			return bytes;
		}

		/// <summary>
		/// Byte counts and offsets arrive in 6-byte units but the arrays hold 8-byte longs, so they
		/// are turned into elements and then scaled by 8. For example, 12 bytes become 2 elements,
		/// then 16 bytes.
		/// </summary>
		protected override void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int nrOfBytes)
		{
			// calculate number of elements to transfer
			// copied element count
			int tmpCount = ToElementSize(nrOfBytes);

			// calculate longsize element count
			// 8 is the size of an long element (I know 6 byte, but block copy assumes 8 bytes??)
			tmpCount = tmpCount * 8;

			// calculate dstOffsetIndex
			// dst element count
			int tmpDstOffset = ToElementSize(dstOffset);

			// calculate long dstOffsetIndex
			tmpDstOffset = tmpDstOffset * 8;

			// calculate srcOffsetIndex
			// src element count
			int tmpSrcOffset = ToElementSize(srcOffset);

			// calculate long
			tmpSrcOffset = tmpSrcOffset * 8;

			base.BlockCopy(src, tmpSrcOffset, dst, tmpDstOffset, tmpCount);
		}
	}
}

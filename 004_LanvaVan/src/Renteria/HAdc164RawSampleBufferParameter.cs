/*
 * Keeps a host-side array of Adc164RawSample values in step with an embedded buffer of four-byte
 * elements, supplying the sample-specific pieces that HBufferParameterBase calls into. The base
 * class drives reads, writes and syncing. This class provides array creation, byte-to-sample and
 * sample-to-byte conversion, and element-wise copying. Host accessors go through GetIndexToUse, so
 * a circular buffer maps any index modulo the host size. The embedded accessors need a connected
 * EParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class HAdc164RawSampleBufferParameter : HBufferParameterBase
    {
        /// <summary>
        /// Starts with zero elements and clears SetRequiredSize, so CreateTheEmbObject and
        /// CreateOrAddRefEmbObject leave the embedded buffer size untouched on connect.
        /// </summary>
        public HAdc164RawSampleBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        /// <summary>
        /// The 4 is the byte size of one sample, so every byte offset used below is element index
        /// times 4.
        /// </summary>
        public HAdc164RawSampleBufferParameter(int nrOfSamples, bool isCircular)
            : base(4, nrOfSamples, isCircular)
        {
        }

        #region Own members
        /// <summary>
        /// Expects the host array to exist already, and puts the same sample into every slot.
        /// </summary>
        private void InitializeHostBuffer(Adc164RawSample anAdc164Sample)
        {
            Adc164RawSample[] sampleArray = ValueAsAdc164SampleArray;
            int nrOfSamples = sampleArray.Length;
            for (int i = 0; i < nrOfSamples; ++i)
            {
                sampleArray[i] = anAdc164Sample;
            }
        }
        
        public void InitializeHostBuffer()
        {
            InitializeHostBuffer(new Adc164RawSample(ADCGain.Gain_1, 0));
        }

        /// <summary>
        /// Routes through the base GetValue and SetValue. When connected, a get reads the element
        /// from the embedded buffer and also stores it in the host array. A set updates the host
        /// array first and then writes the embedded buffer if connected.
        /// </summary>
        public Adc164RawSample this[int index]
        {
            get
            {
                return Get<Adc164RawSample>(index);
            }
            set
            {
                Set<Adc164RawSample>(value, index);
            }
        }

        /// <summary>
        /// Gets the value at the given index from the _EMBEDDED_ buffer.
        /// </summary>
        /// <param name = "index">Index of the _EMBEDDED_ buffer.</param>
        /// <returns></returns>
        /// <remarks>
        /// This function needs the current size of the embedded buffer and therefore embedded buffer
        /// must already be created (EParameter needed). Therefore initialization of embedded buffer 
        /// should be done prior to the first readings.
        /// </remarks>
        /// <remarks>
        /// <seealso cref="GetHostValue(int)"/>
        /// </remarks>
        public Adc164RawSample GetEmbeddedValue(int index)
        {
            // Reads one element directly from the embedded buffer and does not update the host
            // array.
            return GetEmbeddedValue<Adc164RawSample>(index);
        }

        public void SetEmbeddedValue(int index, Adc164RawSample v )
        {
            SetEmbeddedValue<Adc164RawSample>(v, index);
        }
        #endregion

        #region HBufferparameterBase members
        public virtual Adc164RawSample GetHostValue(int index)
        {
            // For a circular buffer with host size 8, index 10 resolves to slot 2.
            return ValueAsAdc164SampleArray[GetIndexToUse(index)];
        }
        public virtual void SetHostValue(int index, Adc164RawSample sample)
        {
            ValueAsAdc164SampleArray[GetIndexToUse(index)] = sample;
        }

        public virtual Adc164RawSample[] ValueAsAdc164SampleArray
        {
            get
            {
                return ValueAsArray as Adc164RawSample[];
            }
            set
            {
                ValueAsArray = value;
            }
        }

        protected override int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
        {
            Adc164RawSample[] hostRawSamples = ValueAsAdc164SampleArray;
            // Integer division drops a trailing partial sample. For example, 22 bytes give 5
            // samples.
            int nrOfSamplesRead   = nrofBytes / SizeOfElement;

            // This clamps the count to what fits in the host array. With host length 8 and
            // destStartIndex 6, only 2 of 5 samples are decoded, and 2 is returned.
            nrOfSamplesRead = Math.Min(hostRawSamples.Length - destStartIndex, nrOfSamplesRead);
            for (int i = 0; i < nrOfSamplesRead; ++i)
            {
                hostRawSamples[destStartIndex + i] = new Adc164RawSample(bytes, i * SizeOfElement);
            }

            return nrOfSamplesRead;
        }

        /// <summary>
        /// The caller must keep startIndex plus nrofElements within the host array. The return
        /// value is the embedded byte count divided by 4, so a short write reports fewer elements.
        /// </summary>
        protected override int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            VerifyIfConnected("HAdc164RawSampleBufferParameter.SyncHostToEmbedded");

            int bufferSizeInBytes = nrofElements * SizeOfElement;
            byte[] bufferInBytes = new byte[bufferSizeInBytes];

            // copy samples from host buffer
            Adc164RawSample[] samples = ValueAsAdc164SampleArray;

            for (int i = 0; i < nrofElements; ++i)
                samples[startIndex + i].ToByteArray().CopyTo(bufferInBytes, i * SizeOfElement);

            nrofElements = EParameter.Write(startIndex * SizeOfElement, bufferInBytes, bufferSizeInBytes)
                          / SizeOfElement;

            return nrofElements;
        }

        protected override Array CreateStronglyTypedArray(int count)
        {
            return new Adc164RawSample[count];
        }

        protected override object ConvertToElement(byte[] elementsInBytes)
        {
            return new Adc164RawSample(elementsInBytes);
        }
        
        protected override Array ConvertToElements(byte[] elementsInBytes, int nrofElements)
        {
            return Adc164RawSample.ConvertToArray(elementsInBytes, nrofElements);
        }

        protected override byte[] ConvertToByteArray(object element)
        {
            return  ConvertToByteArray((Adc164RawSample)element);
        }
        protected byte[] ConvertToByteArray(Adc164RawSample element)
        {
            return element.ToByteArray();
        }

        protected override byte[] ConvertToByteArray(Array elements)
        {
            return ConvertToByteArray((Adc164RawSample[])elements);
        }
        private byte[] ConvertToByteArray(Adc164RawSample[] elements)
        {
            // ToByteSize gives length times 4, and each sample's bytes land at consecutive
            // four-byte offsets.
            byte[] bytes = new byte[ToByteSize(elements.Length)];
            int elementSize = this.SizeOfElement;
            long dstOffset = 0;
            foreach (Adc164RawSample element in elements)
            {
                element.ToByteArray().CopyTo(bytes, dstOffset);
                dstOffset += elementSize;
            }
            return bytes;
        }
        
        /// <remarks>
        /// Apparently some calls assume we deal with a byte block copy and some with 
        /// an element copy. This is a hack...
        /// </remarks>
        protected override void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int nrOfBytes)
        {
            // The base GetValues and SetValues pass byte offsets and byte counts, which are
            // converted here to element indices. For example, byte offset 12 with 8 bytes copies
            // two samples starting at element 3.
            int srcElemOffset = ToElementSize(srcOffset);
            int dstElemOffset = ToElementSize(dstOffset);
            int elemSize = ToElementSize(nrOfBytes);
            BlockCopy((Adc164RawSample[])src, srcElemOffset, (Adc164RawSample[])dst, dstElemOffset, elemSize);
        }

        private void BlockCopy(Adc164RawSample[] src, int srcIndex, Adc164RawSample[] dst, int dstIndex, int count)
        {
            // Copies one element at a time, because Buffer.BlockCopy, used by the base version,
            // accepts only arrays of primitive types.
            for (int i = 0; i < count; ++i)
            {
                dst[dstIndex++] = src[srcIndex++];
            }
        }
        #endregion

    }


}

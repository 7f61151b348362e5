using System;

namespace LanvaVan.Renteria
{
    [Serializable]
    [Obsolete("Plz use HAdc164RawSampleBufferParameter",true)]
    public class HAdc164SampleBufferParameter : HBufferParameterBase
    {
        public HAdc164SampleBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            // Clears the size flag after chaining, as in the raw sample class.
            SetRequiredSize = false;
        }

        public HAdc164SampleBufferParameter(int nrOfSamples, bool isCircular)
            : base(4, nrOfSamples, isCircular)
        {
        }

       #region Own members
        public void InitializeHostBuffer(Adc164Sample anAdc164Sample)
        {
            Adc164Sample[] sampleArray = ValueAsAdc164SampleArray;
            int nrOfSamples = sampleArray.Length;
            for (int i = 0; i < nrOfSamples; ++i)
            {
                sampleArray[i] = anAdc164Sample;
            }
        }
        
        public void InitializeHostBuffer()
        {
            InitializeHostBuffer(new Adc164Sample(ADCGain.Gain_1, 0));
        }

        public Adc164Sample this[int index]
        {
            get
            {
                return Get<Adc164Sample>(index);
            }
            set
            {
                Set<Adc164Sample>( value, index);
            }
        }

        /// <summary>
        /// Get value at the given index from the _EMBEDDED_ buffer.
        /// </summary>
        /// <param name="index">Requested index of specified value.</param>
        /// <returns></returns>
        /// <remarks>
        /// This function needs the current size of the embedded buffer and therefore embedded buffer
        /// must already be created (EParameter needed). Therefore initialization of embedded buffer 
        /// should be done prior to the first readings.
        /// </remarks>
        /// <remarks>
        /// <seealso cref="GetHostValue(int)"/>
        /// </remarks>
        public virtual Adc164Sample GetEmbeddedValue(int index)
        {
            // Decodes one 4-byte element read at the wrapped index.
            return new Adc164Sample(GetEmbeddedValueAsByteArray(index), 0);
        }

        public virtual void SetEmbeddedValue(int index, Adc164Sample sample)
        {
            SetEmbeddedValueAsByteArray(index, sample.ToByteArray());
        }
        
       /// <summary>
        /// Gets the value at the given index from the _HOST_ buffer.
        /// </summary>
        /// <param name="index">Index of the _EMBEDDED_ buffer.</param>
        /// <returns></returns>
        /// <see cref="SetEmbeddedValue"/>
        /// <remarks>
        /// <seealso cref="GetEmbeddedValue(int)"/>
        /// </remarks>
        public virtual Adc164Sample GetHostValue(int index)
        {
            return ValueAsAdc164SampleArray[GetIndexToUse(index)];
        }
        public virtual void SetHostValue(int index, Adc164Sample sample)
        {
            ValueAsAdc164SampleArray[GetIndexToUse(index)] = sample;
        }

        protected override int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
        {
            Adc164Sample[] hostRawSamples = ValueAsAdc164SampleArray;
            int nrOfSamplesRead = nrofBytes / SizeOfElement;

            nrOfSamplesRead = Math.Min(hostRawSamples.Length - destStartIndex, nrOfSamplesRead);

            for (int i = 0; i < nrOfSamplesRead; ++i)
            {
                // Each sample is decoded from its own 4-byte slice of the read buffer.
                hostRawSamples[destStartIndex + i] = new Adc164Sample(bytes, i * SizeOfElement);
            }

            return nrOfSamplesRead;
        }

        protected override int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            VerifyIfConnected("HAdc164BufferSampleParameter.SyncHostToEmbedded");

            int bufferSizeInBytes = nrofElements * SizeOfElement;
            byte[] bufferInBytes = new byte[bufferSizeInBytes];
            
            // copy samples from host buffer
            Adc164Sample[] samples = ValueAsAdc164SampleArray;

            for (int i = 0; i < nrofElements; ++i)
                samples[startIndex + i].ToByteArray().CopyTo(bufferInBytes, i * SizeOfElement);

            nrofElements = EParameter.Write(startIndex * SizeOfElement, bufferInBytes, bufferSizeInBytes)
                          / SizeOfElement;
           
            return nrofElements;
        }
       #endregion

        #region HBufferParameterBase Members
        public Adc164Sample[] ValueAsAdc164SampleArray
        {
            get
            {
                return ValueAsArray as Adc164Sample[];
            }
            set
            {
                ValueAsArray = value;
            }
        }
        #endregion

        public override string ToString()
        {
            if (IsConnected)
                return string.Format("HAdc164SampleBufferParameter[{0}]", SizeEmbedded);

            return string.Format("HAdc164SampleBufferParameter[{0}]", SizeRequired);
        }

        /// <summary>
        /// This function must be defined in the parameters derived from this base class.
        /// </summary>
        protected override byte[] ConvertToByteArray(object value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This function must be defined in the parameters derived from this base class.
        /// </summary>
        protected override Array CreateStronglyTypedArray(int count)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This function must be defined in the parameters derived from this base class.
        /// </summary>
        protected override object ConvertToElement(byte[] elementsInBytes)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}

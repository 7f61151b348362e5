/*
 * Typed host-side arrays of raw CR samples, doubles, floats, ints, uints and shorts are mapped
 * onto HBufferParameterBase, which also mirrors an embedded-side parameter (EParameter); single
 * int values and object references are wrapped as parameters too. Each buffer class supplies the
 * pieces the base calls: element size, strongly typed array creation, element and byte conversion,
 * copying received bytes into the host array, and packing host elements into one block written to
 * EParameter at byte offset startIndex times element size. Numeric values cross as bytes in the
 * host's byte order through BitConverter or Buffer.BlockCopy, while CR samples use their own
 * 6-byte images. HLongParameter keeps an int host value that reads and writes through to
 * EParameter when connected with UseEmbeddedValue. HObjectParameter holds an HObjectBase and
 * passes its handle, or 0 for null, to the embedded side, calling CreateOrAddRefEmbObject and
 * ReleaseConnection on the objects as the reference changes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Buffer of raw CR samples, each taking 6 bytes on the embedded side; elements are built with
    /// Adc164RawCrSample's byte constructor and turned back into bytes with its ToByteArray, not
    /// with BitConverter.
    /// </summary>
    [Serializable]
    public class HCrSampleBufferParameter : HBufferParameterBase
    {
        /// <summary>
        /// Starts with zero elements and clears SetRequiredSize; the count constructor does not
        /// touch that flag.
        /// </summary>
        public HCrSampleBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        public HCrSampleBufferParameter(int nrOfSamples, bool isCircular)
            : base(6, nrOfSamples, isCircular)
        {
        }

        /// <summary>
        /// Fills the first SizeHost slots with the given sample, so the count comes from SizeHost
        /// rather than from the array length; the host array must hold at least SizeHost entries.
        /// </summary>
        private void InitializeHostBuffer(Adc164RawCrSample aCrSample)
        {
            int nr = SizeHost;
            Adc164RawCrSample[] hostArray = ValueAsAdc164RawCrSampleArray;
            for (int i = 0; i < nr; i++)
            {
                hostArray[i] = aCrSample;
            }
        }

        public void InitializeHostBuffer()
        {
            // Default fill value: a raw value of 0 with CurrentRange.CR07_1A and ADCGain.Gain_1.
            InitializeHostBuffer(new Adc164RawCrSample(CurrentRange.CR07_1A, ADCGain.Gain_1, (ushort)0));
        }

        /// <summary>
        /// Decodes nrofElements consecutive 6-byte images starting at offset 0 of bytes; element i
        /// starts at byte i * SizeOfElement, so 3 elements need 18 bytes.
        /// </summary>
        private Adc164RawCrSample[] ConvertToArray(byte[] bytes, int nrofElements)
        {
            int nr = nrofElements;
            Adc164RawCrSample[] valueList = new Adc164RawCrSample[nr];
            for (int i = 0; i < nr; i++)
            {
                valueList[i] = new Adc164RawCrSample(bytes, i * SizeOfElement);
            }

            return valueList;
        }

        /// <summary>
        /// The as cast yields null when ValueAsArray holds an array of another type, and the setter
        /// hands any array to the base unchecked.
        /// </summary>
        public Adc164RawCrSample[] ValueAsAdc164RawCrSampleArray
        {
            get { return ValueAsArray as Adc164RawCrSample[]; }
            set { ValueAsArray = value; }
        }

        /// <summary>
        /// The indexer goes through the base's generic Get and Set, while GetHostValue and
        /// SetHostValue below touch only the host array.
        /// </summary>
        public Adc164RawCrSample this[int index]
        {
            get { return Get<Adc164RawCrSample>(index); }
            set { Set(value, index); }
        }

        public Adc164RawCrSample GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<Adc164RawCrSample>(index);
        }

        public void SetEmbeddedValue(int index, Adc164RawCrSample v)
        {
            SetEmbeddedValue(v, index);
        }

        /// <summary>
        /// The caller's index is first mapped by GetIndexToUse; only the host array is read and
        /// EParameter is not accessed.
        /// </summary>
        public virtual Adc164RawCrSample GetHostValue(int index)
        {
            return ValueAsAdc164RawCrSampleArray[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, Adc164RawCrSample crSample)
        {
            ValueAsAdc164RawCrSampleArray[GetIndexToUse(index)] = crSample;
        }

        /// <summary>
        /// Decodes nrofBytes / 6 samples, dropping a trailing partial element (14 bytes give 2
        /// samples), reads them from offset 0 of bytes and stores them from startIndex on. The
        /// count is not limited to the room left, so the host array needs startIndex + nr slots or
        /// the loop throws IndexOutOfRangeException. Returns the number of samples stored.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int startIndex, int nrofBytes, byte[] bytes)
        {
            int nr = nrofBytes / SizeOfElement;
            Adc164RawCrSample[] hostArray = ValueAsAdc164RawCrSampleArray;

            for (int i = 0; i < nr; i++)
            {
                hostArray[startIndex + i] = new Adc164RawCrSample(bytes, i * SizeOfElement);
            }

            return nr;
        }

        /// <summary>
        /// Packs nrofElements host samples from startIndex into one contiguous block and writes it
        /// at byte offset startIndex * 6; for startIndex 4 and 10 samples that is 60 bytes at
        /// offset 24. The result is the byte count Write returns divided by 6, so a shorter write
        /// reports fewer elements than requested.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            VerifyIfConnected("HLinearCrSampleParameter.SyncHostToEmbedded");

            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;
            byte[] performanceIndicatorAsByteArray = new byte[nrOfBytesToSynchronize];
            Adc164RawCrSample[] hostArray = ValueAsAdc164RawCrSampleArray;

            for (int i = 0; i < nrofElements; i++)
            {
                hostArray[startIndex + i].ToByteArray().CopyTo(performanceIndicatorAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, performanceIndicatorAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;

            return nrofElements;
        }

        /// <summary>
        /// Lets base code that builds new storage get an Adc164RawCrSample[] instead of an array of
        /// unknown element type.
        /// </summary>
        override protected Array CreateStronglyTypedArray(int count)
        {
            return new Adc164RawCrSample[count];
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            // Decodes only the first 6 bytes of the given array.
            return new Adc164RawCrSample(elementsInBytes, 0);
        }

        override protected Array ConvertToElements(byte[] elementsInBytes, int nrofElements)
        {
            return Adc164RawCrSample.ConvertToArray(elementsInBytes, nrofElements);
        }

        private byte[] ConvertToByteArray(Adc164RawCrSample element)
        {
            return element.ToByteArray();
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((Adc164RawCrSample)element);
        }

        /// <summary>
        /// Casts to Adc164RawCrSample[], so any other array type throws InvalidCastException.
        /// </summary>
        override protected byte[] ConvertToByteArray(Array elements)
        {
            return ConvertToByteArray((Adc164RawCrSample[])elements);
        }

        /// <summary>
        /// Concatenates the 6-byte images in array order. The result length is
        /// ToByteSize(elements.Length).
        /// </summary>
        private byte[] ConvertToByteArray(Adc164RawCrSample[] elements)
        {
            byte[] bytes = new byte[ToByteSize(elements.Length)];
            int size = SizeOfElement;
            long offset = 0;

            foreach (Adc164RawCrSample element in elements)
            {
                element.ToByteArray().CopyTo(bytes, offset);
                offset += size;
            }

            return bytes;
        }

        /// <summary>
        /// The byte offsets and byte length are turned into element counts by ToElementSize before
        /// copying; with 6-byte elements a source offset of 12 bytes corresponds to skipping 2
        /// samples. The copy runs element by element because Buffer.BlockCopy accepts only arrays
        /// of primitive types.
        /// </summary>
        override protected void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int nrOfBytes)
        {
            int nrOfElementsToSkipSrc = ToElementSize(srcOffset);
            int nrOfElementsToSkipDst = ToElementSize(dstOffset);
            int nrOfElements = ToElementSize(nrOfBytes);

            BlockCopy((Adc164RawCrSample[])src, nrOfElementsToSkipSrc, (Adc164RawCrSample[])dst, nrOfElementsToSkipDst, nrOfElements);
        }

        /// <summary>
        /// Assigns one element at a time, advancing the source and destination indexes together for
        /// count steps.
        /// </summary>
        private void BlockCopy(Adc164RawCrSample[] src, int srcIndex, Adc164RawCrSample[] dst, int dstIndex, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dst[dstIndex++] = src[srcIndex++];
            }
        }
    }

    /// <summary>
    /// Buffer of 8-byte doubles converted with BitConverter in the host's byte order.
    /// </summary>
    [Serializable]
    public class HDoubleBufferParameter : HBufferParameterBase
    {
        public HDoubleBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        /// <summary>
        /// Without an explicit flag the buffer is circular.
        /// </summary>
        public HDoubleBufferParameter(int nrOfDoubles)
            : this(nrOfDoubles, true)
        {
        }

        public HDoubleBufferParameter(int nrOfDoubles, bool isCircular)
            : base(sizeof(double), nrOfDoubles, isCircular)
        {
        }

        /// <summary>
        /// Fills every slot of the current host array, using its Length rather than SizeHost; if
        /// ValueAsArray is not a double[] the null result makes hostArray.Length throw
        /// NullReferenceException.
        /// </summary>
        public void InitializeHostBuffer(double initialValue)
        {
            double[] hostArray = ValueAsDoubleArray;
            int nrOfElements = hostArray.Length;
            for (int i = 0; i < nrOfElements; i++)
            {
                hostArray[i] = initialValue;
            }
        }

        public double[] ValueAsDoubleArray
        {
            get { return ValueAsArray as double[]; }
            set { ValueAsArray = value; }
        }

        public double this[int index]
        {
            get { return Get<double>(index); }
            set { Set<double>(value, index); }
        }

        public double GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<double>(index);
        }

        public void SetEmbeddedValue(int index, double v)
        {
            SetEmbeddedValue<double>(v, index);
        }

        public virtual double GetHostValue(int index)
        {
            return ValueAsDoubleArray[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, double sValue)
        {
            ValueAsDoubleArray[GetIndexToUse(index)] = sValue;
        }

        /// <summary>
        /// Converts nrofBytes / 8 values, then limits them to the room left after startIndex: with
        /// a 100-element array, startIndex 98 and 40 bytes (5 values) only 2 are stored and 2 is
        /// returned. Source bytes are read from offset 0, not from startIndex * 8.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int startIndex, int nrofBytes, byte[] bytes)
        {
            double[] hostArray = ValueAsDoubleArray;
            int nrOfValues = nrofBytes / SizeOfElement;
            nrOfValues = Math.Min(hostArray.Length - startIndex, nrOfValues);

            for (int i = 0; i < nrOfValues; i++)
            {
                hostArray[startIndex + i] = BitConverter.ToDouble(bytes, i * SizeOfElement);
            }

            return nrOfValues;
        }

        /// <summary>
        /// Packs nrofElements doubles from startIndex and writes them at byte offset startIndex *
        /// 8; startIndex 3 and 10 values give 80 bytes at offset 24. Returns bytes written divided
        /// by 8.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            VerifyIfConnected("HDoubleBufferParameter.SyncHostToEmbedded");

            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;
            byte[] performanceIndicatorAsByteArray = new byte[nrOfBytesToSynchronize];
            double[] hostArray = ValueAsDoubleArray;

            for (int i = 0; i < nrofElements; i++)
            {
                BitConverter.GetBytes(hostArray[startIndex + i]).CopyTo(performanceIndicatorAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, performanceIndicatorAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;

            return nrofElements;
        }

        override protected Array CreateStronglyTypedArray(int count)
        {
            return new double[count];
        }

        private byte[] ConvertToByteArray(double element)
        {
            return BitConverter.GetBytes(element);
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((double)element);
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            // Decodes only the first 8 bytes of the given array.
            return BitConverter.ToDouble(elementsInBytes, 0);
        }
    }

    /// <summary>
    /// Buffer of 4-byte floats converted with BitConverter in the host's byte order.
    /// </summary>
    [Serializable]
    public class HFloatBufferParameter : HBufferParameterBase
    {
        public HFloatBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        /// <summary>
        /// Without an explicit flag the buffer is circular.
        /// </summary>
        public HFloatBufferParameter(int nrOfFloats)
            : this(nrOfFloats, true)
        {
        }

        public HFloatBufferParameter(int nrOfFloats, bool isCircular)
            : base(sizeof(float), nrOfFloats, isCircular)
        {
        }

        /// <summary>
        /// Fills every slot of the current host array by its Length; a non-float[] ValueAsArray
        /// gives a null array here.
        /// </summary>
        public void InitializeHostBuffer(float initialValue)
        {
            float[] hostArray = ValueAsFloatArray;
            int nrOfElements = hostArray.Length;
            for (int i = 0; i < nrOfElements; i++)
            {
                hostArray[i] = initialValue;
            }
        }

        public float[] ValueAsFloatArray
        {
            get { return ValueAsArray as float[]; }
            set { ValueAsArray = value; }
        }

        public float this[int index]
        {
            get { return Get<float>(index); }
            set { Set<float>(value, index); }
        }

        public float GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<float>(index);
        }

        public void SetEmbeddedValue(int index, float v)
        {
            SetEmbeddedValue(v, index);
        }

        public virtual float GetHostValue(int index)
        {
            return ValueAsFloatArray[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, float fValue)
        {
            ValueAsFloatArray[GetIndexToUse(index)] = fValue;
        }

        /// <summary>
        /// Converts nrofBytes / 4 values, so 10 bytes give 2 floats and the last 2 bytes are
        /// ignored; the count is then limited to hostArray.Length - destStartIndex. Returns how
        /// many were stored.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
        {
            float[] hostArray = ValueAsFloatArray;
            int nrOfValues = nrofBytes / SizeOfElement;
            nrOfValues = Math.Min(hostArray.Length - destStartIndex, nrOfValues);

            for (int i = 0; i < nrOfValues; i++)
            {
                hostArray[destStartIndex + i] = BitConverter.ToSingle(bytes, i * SizeOfElement);
            }

            return nrOfValues;
        }

        /// <summary>
        /// Packs nrofElements floats from startIndex and writes them at byte offset startIndex * 4;
        /// 5 floats from index 2 are 20 bytes at offset 8. Returns bytes written divided by 4.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            VerifyIfConnected("HFloatBufferParameter.SyncHostToEmbedded");

            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;
            byte[] performanceIndicatorAsByteArray = new byte[nrOfBytesToSynchronize];
            float[] hostArray = ValueAsFloatArray;

            for (int i = 0; i < nrofElements; i++)
            {
                BitConverter.GetBytes(hostArray[startIndex + i]).CopyTo(performanceIndicatorAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, performanceIndicatorAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;

            return nrofElements;
        }

        override protected Array CreateStronglyTypedArray(int count)
        {
            return new float[count];
        }

        private byte[] ConvertToByteArray(float element)
        {
            return BitConverter.GetBytes(element);
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((float)element);
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            return BitConverter.ToSingle(elementsInBytes, 0);
        }
    }

    /// <summary>
    /// Buffer whose elements are 4-byte Int32 values (sizeof(int)), converted with BitConverter in
    /// the host's byte order.
    /// </summary>
    [Serializable]
    public class HLongBufferParameter : HBufferParameterBase
    {
        public HLongBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        /// <summary>
        /// This class has no constructor that defaults the circular flag; callers always pass it.
        /// </summary>
        public HLongBufferParameter(int nrOfLongs, bool isCircular)
            : base(sizeof(int), nrOfLongs, isCircular)
        {
        }

        public void InitializeHostBuffer(int initialValue)
        {
            int[] hostArray = ValueAsIntArray;

            for (int i = 0; i < hostArray.Length; i++)
            {
                hostArray[i] = initialValue;
            }
        }

        public int this[int index]
        {
            get { return Get<int>(index); }
            set { Set<int>(value, index); }
        }

        public int GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<int>(index);
        }

        public void SetEmbeddedValue(int index, int v)
        {
            SetEmbeddedValue<int>(v, index);
        }

        public virtual int GetHostValue(int index)
        {
            return ValueAsIntArray[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, int iValue)
        {
            ValueAsIntArray[GetIndexToUse(index)] = iValue;
        }

        /// <summary>
        /// Converts nrofBytes / 4 ints, limited to the room left after destStartIndex; with 8
        /// slots, destStartIndex 6 and 16 bytes, 2 of 4 values are stored and 2 is returned.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
        {
            int[] hostArray = ValueAsIntArray;
            int nrOfValues = nrofBytes / SizeOfElement;
            nrOfValues = Math.Min(hostArray.Length - destStartIndex, nrOfValues);

            for (int i = 0; i < nrOfValues; i++)
            {
                hostArray[destStartIndex + i] = BitConverter.ToInt32(bytes, i * SizeOfElement);
            }

            return nrOfValues;
        }

        /// <summary>
        /// Packs nrofElements ints from startIndex and writes them at byte offset startIndex * 4;
        /// returns bytes written divided by 4.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;
            byte[] traceConcentrationsAsByteArray = new byte[nrOfBytesToSynchronize];
            int[] hostArray = ValueAsIntArray;

            for (int i = 0; i < nrofElements; i++)
            {
                BitConverter.GetBytes(hostArray[startIndex + i]).CopyTo(traceConcentrationsAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, traceConcentrationsAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;
            return nrofElements;
        }

        /// <summary>
        /// Virtual so a subclass can supply the int[] view differently; the as cast gives null for
        /// other array types.
        /// </summary>
        public virtual int[] ValueAsIntArray
        {
            get { return ValueAsArray as int[]; }
            set { ValueAsArray = value; }
        }

        override protected Array CreateStronglyTypedArray(int count)
        {
            return new int[count];
        }

        private byte[] ConvertToByteArray(int element)
        {
            return BitConverter.GetBytes(element);
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((int)element);
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            return BitConverter.ToInt32(elementsInBytes, 0);
        }
    }

    /// <summary>
    /// Buffer of 4-byte unsigned ints converted with BitConverter in the host's byte order.
    /// </summary>
    [Serializable]
    public class HUInt32BufferParameter : HBufferParameterBase
    {
        public HUInt32BufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        public HUInt32BufferParameter(int nrOfLongs, bool isCircular)
            : base(sizeof(uint), nrOfLongs, isCircular)
        {
        }

        public void InitializeHostBuffer(uint initialValue)
        {
            uint[] hostArray = ValueAsUInt32Array;

            for (int i = 0; i < hostArray.Length; i++)
            {
                hostArray[i] = initialValue;
            }
        }

        public uint this[int index]
        {
            get { return Get<uint>(index); }
            set { Set<uint>(value, index); }
        }

        public uint GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<uint>(index);
        }

        public void SetEmbeddedValue(int index, uint v)
        {
            SetEmbeddedValue(v, index);
        }

        public virtual uint GetHostValue(int index)
        {
            return ValueAsUInt32Array[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, uint iValue)
        {
            ValueAsUInt32Array[GetIndexToUse(index)] = iValue;
        }

        /// <summary>
        /// Converts nrofBytes / 4 values, limited to hostArray.Length - destStartIndex, reading the
        /// bytes from offset 0.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int destStartIndex, int nrofBytes, byte[] bytes)
        {
            uint[] hostArray = ValueAsUInt32Array;
            int nrOfValues = nrofBytes / SizeOfElement;
            nrOfValues = Math.Min(hostArray.Length - destStartIndex, nrOfValues);

            for (int i = 0; i < nrOfValues; i++)
            {
                hostArray[destStartIndex + i] = BitConverter.ToUInt32(bytes, i * SizeOfElement);
            }

            return nrOfValues;
        }

        /// <summary>
        /// Packs nrofElements values from startIndex and writes them at byte offset startIndex * 4;
        /// returns bytes written divided by 4.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;
            byte[] traceConcentrationsAsByteArray = new byte[nrOfBytesToSynchronize];
            uint[] hostArray = ValueAsUInt32Array;

            for (int i = 0; i < nrofElements; i++)
            {
                BitConverter.GetBytes(hostArray[startIndex + i]).CopyTo(traceConcentrationsAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, traceConcentrationsAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;
            return nrofElements;
        }

        public virtual uint[] ValueAsUInt32Array
        {
            get { return ValueAsArray as uint[]; }
            set { ValueAsArray = value; }
        }

        /// <summary>
        /// Copies from the front of the host array, index 0 upward, without GetIndexToUse; the
        /// count is the smaller of ElementsAvailable and the array length, so ElementsAvailable 7
        /// on a 5-element array yields 5 values.
        /// </summary>
        public List<uint> AvailableElements()
        {
            uint[] hostArray = ValueAsUInt32Array;
            int count = Math.Min(ElementsAvailable, hostArray.Length);

            List<uint> elements = new List<uint>(count);

            for (int i = 0; i < count; i++)
            {
                elements.Add(hostArray[i]);
            }

            return elements;
        }

        override protected Array CreateStronglyTypedArray(int count)
        {
            return new uint[count];
        }

        private byte[] ConvertToByteArray(uint element)
        {
            return BitConverter.GetBytes(element);
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((uint)element);
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            return BitConverter.ToUInt32(elementsInBytes, 0);
        }
    }

    /// <summary>
    /// Buffer of 2-byte shorts converted with BitConverter or Buffer.BlockCopy in the host's byte
    /// order.
    /// </summary>
    [Serializable]
    public class HWordBufferParameter : HBufferParameterBase
    {
        public HWordBufferParameter(bool isCircular)
            : this(0, isCircular)
        {
            SetRequiredSize = false;
        }

        public HWordBufferParameter(int nrOfWords, bool isCircular)
            : base(sizeof(short), nrOfWords, isCircular)
        {
        }

        /// <summary>
        /// Fills every slot of the current host array by its Length with initialValue.
        /// </summary>
        public void InitializeHostBuffer(short initialValue)
        {
            short[] hostArray = ValueAsShortArray;
            int nrOfElements = hostArray.Length;

            for (int i = 0; i < nrOfElements; i++)
            {
                hostArray[i] = initialValue;
            }
        }

        public virtual short[] ValueAsShortArray
        {
            get { return ValueAsArray as short[]; }
            set { ValueAsArray = value; }
        }

        public short this[int index]
        {
            get { return Get<short>(index); }
            set { Set<short>(value, index); }
        }

        public short GetEmbeddedValue(int index)
        {
            return GetEmbeddedValue<short>(index);
        }

        public void SetEmbeddedValue(int index, short sValue)
        {
            SetEmbeddedValue(sValue, index);
        }

        /// <summary>
        /// Appends raw 2-byte values obtained through ReadBytes, not from the host array, decoding
        /// them as unsigned, so a stored -1 is added as 65535. Returns the number appended as a
        /// uint.
        /// </summary>
        public uint ReadAndAddValues(ref List<ushort> ushorts, int startIndex, int count)
        {
            // ReadBytes may lower count, for example when fewer elements are available. The loop
            // uses the adjusted value so it never reads past the returned bytes.
            byte[] bytes = ReadBytes(startIndex, ref count);

            for (int i = 0; i < count; i++)
            {
                ushorts.Add(BitConverter.ToUInt16(bytes, i * SizeOfElement));
            }

            return Convert.ToUInt32(count);
        }

        public virtual short GetHostValue(int index)
        {
            return ValueAsShortArray[GetIndexToUse(index)];
        }

        public virtual void SetHostValue(int index, short sValue)
        {
            ValueAsShortArray[GetIndexToUse(index)] = sValue;
        }

        /// <summary>
        /// Copies raw bytes straight into a new short[] with Buffer.BlockCopy, which is valid
        /// because short is primitive; elementsInBytes must hold ToByteSize(nrofElements) bytes.
        /// </summary>
        override protected Array ConvertToElements(byte[] elementsInBytes, int nrofElements)
        {
            short[] hostArray = new short[nrofElements];

            Buffer.BlockCopy(elementsInBytes, 0, hostArray, 0, ToByteSize(nrofElements));

            return hostArray;
        }

        override protected object ConvertToElement(byte[] elementsInBytes)
        {
            // Decodes only the first 2 bytes of the given array.
            return BitConverter.ToInt16(elementsInBytes, 0);
        }

        private byte[] ConvertToByteArray(short element)
        {
            return BitConverter.GetBytes(element);
        }

        override protected byte[] ConvertToByteArray(object element)
        {
            return ConvertToByteArray((short)element);
        }

        override protected Array CreateStronglyTypedArray(int count)
        {
            return new short[count];
        }

        /// <summary>
        /// Converts nrofBytes / 2 values, limited to the room after startIndex: 6 slots, startIndex
        /// 4 and 8 bytes store 2 of 4 values and return 2.
        /// </summary>
        override protected int CopyByteArrayToHostBuffer(int startIndex, int nrofBytes, byte[] bytes)
        {
            short[] hostArray = ValueAsShortArray;

            int nrOfValues = nrofBytes / SizeOfElement;
            nrOfValues = Math.Min(hostArray.Length - startIndex, nrOfValues);

            for (int i = 0; i < nrOfValues; i++)
            {
                hostArray[startIndex + i] = BitConverter.ToInt16(bytes, i * SizeOfElement);
            }

            return nrOfValues;
        }

        /// <summary>
        /// Packs nrofElements shorts from startIndex and writes them at byte offset startIndex * 2;
        /// 10 shorts from index 5 are 20 bytes at offset 10. Returns bytes written divided by 2.
        /// </summary>
        override protected int SyncHostToEmbeddedLinear(int startIndex, int nrofElements)
        {
            int nrOfBytesToSynchronize = nrofElements * SizeOfElement;

            byte[] pointsAsByteArray = new byte[nrOfBytesToSynchronize];

            short[] hostArray = ValueAsShortArray;

            for (int i = 0; i < nrofElements; i++)
            {
                BitConverter.GetBytes(hostArray[startIndex + i]).CopyTo(pointsAsByteArray, i * SizeOfElement);
            }

            nrofElements = EParameter.Write(startIndex * SizeOfElement, pointsAsByteArray, nrOfBytesToSynchronize) / SizeOfElement;

            return nrofElements;
        }

        /// <summary>
        /// Reverse of ConvertToElements: the raw bytes of all elements, 2 per short, in the host's
        /// byte order.
        /// </summary>
        private byte[] ConvertToByteArray(short[] elements)
        {
            int nrOfBytesToSynchronize = ToByteSize(elements.Length);
            byte[] bytes = new byte[nrOfBytesToSynchronize];
            Buffer.BlockCopy(elements, 0, bytes, 0, nrOfBytesToSynchronize);

            return bytes;
        }
    }

    /// <summary>
    /// Int-valued parameter whose host side is HostValue and whose embedded side is
    /// EParameter.AsLong.
    /// </summary>
    [Serializable]
    public class HLongParameter : HParameter
    {
        int _minValue;
        /// <summary>
        /// Chains to this(Value), so the value is assigned before the bounds are stored.
        /// </summary>
        public HLongParameter(int Value, int minValue, int maxValue) : this(Value)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        /// <summary>
        /// Field initializers run before any constructor body, so MaxValue is 1000000 unless the
        /// three-argument constructor replaces it.
        /// </summary>
        int _maxValue = 1000000;
        /// <summary>
        /// Assigns through HParameter's own ValueAsInt setter, not the override below, so the
        /// override's change check and write-through are not run here.
        /// </summary>
        public HLongParameter(int Value)
        {
            base.ValueAsInt = Value;
        }

        public HLongParameter()
            : this(0)
        {
        }

        /// <summary>
        /// _maxValue's initializer also runs on this path before the HParameter constructor is
        /// called.
        /// </summary>
        public HLongParameter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public int MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        /// <summary>
        /// The getter reads EParameter directly with no connection check; only the setter calls
        /// VerifyIfConnected first.
        /// </summary>
        [System.ComponentModel.Category("Value")]
        public int EmbeddedValue
        {
            get
            {
                return EParameter.AsLong;
            }
            set
            {
                VerifyIfConnected("HLongParameter_setEmbeddedValue not connected.");
                EParameter.AsLong = value;
            }
        }

        [System.ComponentModel.Category("Value")]
        public override int ValueAsInt
        {
            // Reading has a side effect: when connected with UseEmbeddedValue, HostValue is first
            // refreshed from the embedded value and then returned.
            get
            {
                if (IsConnected && UseEmbeddedValue)
                {
                    HostValue = EmbeddedValue;
                }
                return GetHostInt32Value();
            }
            // Nothing happens when the value equals the current host value, so neither the
            // embedded side nor the sync flag is touched. Otherwise, with a connection and
            // UseEmbeddedValue it writes through at once; without, it marks the host as not synced
            // so a later host-to-embedded sync sends it. HostValue is updated in both cases.
            set
            {
                if (value != GetHostInt32Value())
                {
                    if (IsConnected && UseEmbeddedValue)
                    {
                        EmbeddedValue = value;
                    }
                    else
                    {
                        IsSyncdHostToEmbedded = false;
                    }
                    HostValue = value;
                }
            }
        }


        /// <summary>
        /// Any conversion failure, such as a non-numeric string or an out-of-range number in
        /// HostValue, is swallowed and reported as 0.
        /// </summary>
        private Int32 GetHostInt32Value()
        {
            int hostValue = 0;
            try
            {
                hostValue = Convert.ToInt32(HostValue);
            }
            catch { }
            return hostValue;
        }

        public override object Value
        {
            get
            {
                return ValueAsInt;
            }
            // Convert.ToInt32 accepts strings and other numbers, so "42" gives 42 and 42.7 rounds
            // to 43 before reaching ValueAsInt.
            set
            {
                ValueAsInt = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Makes a long-type embedded parameter through the factory, connects to it, then releases
        /// the local reference and returns what Release returns.
        /// </summary>
        public override int CreateTheEmbObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            EParameter eParameter = EObjectFactory.CreateEParameter(EParameterType.LongParameter, fcl);

            ConnectWithEmbObject(eParameter);

            return eParameter.Release();
        }

        /// <summary>
        /// Pushes the host value, 0 if it cannot be converted, into the embedded parameter through
        /// the checked EmbeddedValue setter.
        /// </summary>
        protected override void OnSyncHostToEmbedded()
        {
            EmbeddedValue = GetHostInt32Value();
        }

        public override void SyncEmbeddedToHost()
        {
            HostValue = EmbeddedValue;
        }

        public override string ToString()
        {
            return "HLongParameter{=" + HostValue + "}";
        }
    }

    /// <summary>
    /// Same behaviour as HLongParameter; only the ToString text differs.
    /// </summary>
    [Serializable]
    public class HLongPointerParameter : HLongParameter
    {
        public HLongPointerParameter()
            : base(0)
        {
        }

        public HLongPointerParameter(int Value)
            : base(Value)
        {
        }

        public override string ToString()
        {
            return String.Format("HLongPointerParameter({0})", HostValue);
        }
    }


    /// <summary>
    /// Parameter whose embedded value is the handle of the referenced HObjectBase, or 0 when it
    /// refers to nothing; syncing and release are passed on to that object.
    /// </summary>
    [Serializable]
    public class HObjectParameter : HParameter, IPostCreatable
    {
        /// <summary>
        /// Set together with HostValue; SetHObject releases the object held here, while the HObject
        /// setter releases the one read from HostValue.
        /// </summary>
        HObjectBase m_HObject;

        /// <summary>
        /// NonSerialized, so a deserialized instance starts with the guard cleared.
        /// </summary>
        [NonSerialized]
        private bool _postCreating = false;

        /// <summary>
        /// Goes through the Value and HObject setters, so the same connection handling applies to
        /// the initial object.
        /// </summary>
        public HObjectParameter(HObjectBase hObject)
        {
            this.Value = hObject;
        }

        public HObjectParameter()
            : base()
        {
        }

        /// <summary>
        /// The as cast means any value that is not an HObjectBase is stored as null.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override object Value
        {
            get
            {
                return this.ValueAsHObject;
            }
            set
            {
                ValueAsHObject = value as HObjectBase;
            }
        }

        public override HObjectBase ValueAsHObject
        {
            get
            {
                return HObject;
            }
            set
            {
                HObject = value;
            }
        }

        [System.ComponentModel.Category("Value")]
        [System.ComponentModel.Description("The HObject to which this parameter is pointing.")]
        public HObjectBase HObject
        {
            get
            {
                return HostValue as HObjectBase;
            }
            // The new object gets its embedded counterpart and is synced before the old one is
            // released; if the same object is assigned again, the add-ref and the release fall on
            // that one object. Only then is the handle, or 0 for null, written to EParameter. Host
            // fields are updated whether or not connected.
            set
            {
                if (IsConnected)
                {
                    if (value != null)
                    {
                        value.CreateOrAddRefEmbObject(EParameter.FunctionCallLayer);
                        value.SyncHostToEmbedded();
                    }

                    if (HObject != null)
                    {
                        HObject.ReleaseConnection();
                    }

                    EParameter.AsLong = value != null ? value.Handle : 0;
                }
                m_HObject = value;
                HostValue = value;
            }
        }

        /// <summary>
        /// Does nothing when not connected. Otherwise a temporary long parameter carrying the
        /// current handle (0 for null) is handed to efh at index when efh is given, released, and
        /// the same handle is written to this parameter's EParameter.
        /// </summary>
        public void Execute(IGetSetParameter efh, int index)
        {
            if (IsConnected)
            {
                EParameter p = EObjectFactory.CreateEParameter(EParameterType.LongParameter, EParameter.FunctionCallLayer);

                if (HObject != null)
                {
                    p.AsLong = HObject.Handle;
                }
                else
                {
                    p.AsLong = 0;
                }

                if (efh != null)
                {
                    efh.SetParameter(index, p);
                }
                p.Release();

                EParameter.AsLong = HObject != null ? HObject.Handle : 0;
            }
        }

        /// <summary>
        /// Unlike the HObject setter, this also passes the handle to efh at index, and syncs the
        /// new object only after HostValue and m_HObject point to it. Order when connected: add-ref
        /// the new object, release the old one, store, sync, then build a temporary parameter with
        /// the handle.
        /// </summary>
        public void SetHObject(HObjectBase hObject, IGetSetParameter efh, int index)
        {
            if (IsConnected)
            {
                if (hObject != null)
                {
                    hObject.CreateOrAddRefEmbObject(EParameter.FunctionCallLayer);
                }

                if (m_HObject != null)
                {
                    m_HObject.ReleaseConnection();
                }
            }

            HostValue = hObject;
            m_HObject = hObject;

            if (IsConnected)
            {
                if (m_HObject != null)
                {
                    m_HObject.SyncHostToEmbedded();
                }
                EParameter p = EObjectFactory.CreateEParameter(EParameterType.LongParameter, EParameter.FunctionCallLayer);

                if (HObject != null)
                {
                    p.AsLong = HObject.Handle;
                }
                else
                {
                    p.AsLong = 0;
                }

                if (efh != null)
                {
                    efh.SetParameter(index, p);
                }

                // The handle is copied from p before p is released.
                EParameter.AsLong = p.AsLong;
                p.Release();
            }
        }

        /// <summary>
        /// When already connected, only another reference is added and the existing EParameter is
        /// handed to efh; the count from AddRefConnection is returned. Otherwise a new long
        /// parameter is made, the referenced object gets its embedded counterpart and is synced so
        /// its handle is set, and the parameter is handed to efh and connected before the local
        /// reference is released.
        /// </summary>
        public override int CreateOrAddRefEmbObject(IGetSetParameter efh, int index, LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            if (IsConnected)
            {
                int nrOfEmbeddedHandles = AddRefConnection();
                efh.SetParameter(index, EParameter);
                return nrOfEmbeddedHandles;
            }


            EParameter eParameter = EObjectFactory.CreateEParameter(EParameterType.LongParameter, fcl);

            if (HObject != null)
            {
                HObject.CreateOrAddRefEmbObject(fcl);
                HObject.SyncHostToEmbedded();
                eParameter.AsLong = HObject.Handle;
            }
            else
            {
                eParameter.AsLong = 0;
            }

            efh.SetParameter(index, eParameter);

            ConnectWithEmbObject(eParameter);

            return eParameter.Release();
        }

        /// <summary>
        /// Always throws: the embedded counterpart can only be made through
        /// CreateOrAddRefEmbObject, which also needs the efh and index.
        /// </summary>
        public override int CreateTheEmbObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            throw new ApkException(String.Format("Cannot CreateTheEmbObject() in {0}", this));
        }

        /// <summary>
        /// The parameter itself holds only a handle, so syncing means syncing the referenced
        /// object; with no object nothing is sent.
        /// </summary>
        protected override void OnSyncHostToEmbedded()
        {
            if (HObject != null)
            {
                HObject.SyncHostToEmbedded();
            }
        }

        public override void SyncEmbeddedToHost()
        {
            if (HObject != null)
            {
                HObject.SyncEmbeddedToHost();
            }
        }

        public override string ToString()
        {
            if (HObject != null)
            {
                return "HObjParam{->" + HObject + "}";
            }
            else
            {
                return "HObjParam{->null}";
            }
        }

        /// <summary>
        /// Releases the referenced object's connection before the base releases this parameter's
        /// own parts.
        /// </summary>
        override protected void ReleaseSubComponents()
        {
            if (HObject != null)
            {
                HObject.ReleaseConnection();
            }

            base.ReleaseSubComponents();
        }

        /// <summary>
        /// The flag stops re-entry when the referenced object's PostCreation13 leads back to this
        /// parameter, so a cycle of references ends after one pass.
        /// </summary>
        public void PostCreation13()
        {
            if (_postCreating)
                return;

            _postCreating = true;

            IPostCreatable post = HObject as IPostCreatable;
            if (post != null)
            {
                post.PostCreation13();
            }

            _postCreating = false;
        }
    }
}

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// This abstract class defines common behavior for all host buffer parameter classes.
    /// E.g. Host buffers
    /// </summary>
	[Serializable]
    [Editor(typeof(LanvaVan.Renteria.Parameters.BufferCreateEditorHelper),typeof(UITypeEditor))]
    [TypeConverter(typeof(ExpandableNullObjectConverter))]
    public abstract class HBufferParameterBase : HParameter, IBuffer
    {
        #region Own interface
        
        #region Public
        /// <summary>
        /// Index of last entry in host buffer.
        /// </summary>
        protected int _currentLastEntry = -1;

        /// <summary>
        /// Index of first entry in host buffer.
        /// Can be zero
        /// </summary>
        protected int _currentFirstEntry = 0;
        #endregion
        
        #region Private
        /// <summary>
        /// If the setting of buffer should be done by programatically or by host.
        /// </summary>
        private bool m_bRequireSetBufferSize =  false;

        /// <summary>
        /// Required buffer size in bytes.
        /// Is set in constructor
        /// </summary>
        private int _requiredBufferSize = -1;

        /// <summary>
        /// Size of one element.
        /// </summary>
        private int _elementSize = 0;

        /// <summary>
        /// Embedded buffers normally wraps up-on-fill.
        /// </summary>
        private bool _isCircular = true;

        #endregion

        #region Protected

        /// <summary>
        /// Embedded buffers normally wraps up-on-fill.
        /// So set to false if you want to buffers to have limited size which stops after buffer is filled.
        /// </summary>
        public bool IsCircular
        {
            get { return _isCircular; }
            set { _isCircular = value; }
        }

		/// <summary>
        /// If the setting of buffer should be done by programatically or by host.
        /// </summary>
        [Description("Require to set the embedded buffer size.")]
        [Category("HBufferparameter")]
		public bool SetRequiredSize
		{
			get{ return m_bRequireSetBufferSize; }
			set{ m_bRequireSetBufferSize = value; }
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="elementSize"></param>
        /// <param name="nrofElements"></param>
        /// <param name="isCircular"></param>
        protected HBufferParameterBase(int elementSize, int nrofElements, bool isCircular)
        {
            _elementSize = elementSize;
            _isCircular = isCircular;

            // Sets the required size before the flag, so a connected object is never resized here;
            // the embedded size is only applied later, on connect.
            SizeRequired = nrofElements;
            SetRequiredSize = true;
        }

        public override int CreateTheEmbObject(FunctionCallLayer fcl)
        {
            // The circular flag picks the embedded buffer kind once, at creation; changing
            // IsCircular afterwards does not change an existing embedded object.
            EParameter eParam = EObjectFactory.CreateEParameter(_isCircular ? EParameterType.CircularParameter : EParameterType.LinearParameter, fcl);
            ConnectWithEmbObject(eParam);

            // Resizing also reallocates the host array to the new size, keeping as many old values
            // as fit.
            if (m_bRequireSetBufferSize) SizeEmbedded = SizeRequired;

            return eParam.Release();
        }

        public override int CreateOrAddRefEmbObject(IGetSetParameter efh, int index, FunctionCallLayer fcl)
        {
            int fhid = base.CreateOrAddRefEmbObject(efh, index, fcl);

            // Applied on every create or add-ref, so a shared embedded object is resized to this
            // parameter's required size each time it is connected.
            if (m_bRequireSetBufferSize) SizeEmbedded = SizeRequired;

            return fhid;
        }

        /// <summary>
        /// Returns -1 if EObject is NOT connected.
        /// </summary>
        /// <returns></returns>
        public override int ReleaseConnection()
        {
            int releaseCount = base.ReleaseConnection();
            // Read and write positions are reset only when the last reference is released, so a
            // still-shared object keeps its positions.
            if ( releaseCount == 0)
            {
                _currentFirstEntry = 0;
                _currentLastEntry  = -1;
            }
            return releaseCount;
        }

        /// <summary>
        /// If no embedded buffer available, size of host buffer is returned.
        /// </summary>
        public int Size
        {
            get
            {
                return IsConnected ? SizeEmbedded : SizeHost;
            }
        }

        #region Size in [raw] elements
        public int SizeOfElement
        {
            get { return _elementSize; }
            protected set { _elementSize = value; }
        }

        /// <summary>
        /// Required (wanted) size of buffer.
        /// Can be larger than buffer available in host.
        /// </summary>
        public int SizeRequired
        {
            // Stored in bytes and divided back, e.g. 400 bytes with 4-byte elements gives 100
            // elements.
            get { return _requiredBufferSize / _elementSize; }
            set
            {
                int inBytes = ToByteSize(value); 
                // A repeated value returns early, so nothing is resized and the host array is left
                // as it is.
                if (_requiredBufferSize == inBytes) return;

                _requiredBufferSize = inBytes;
                // typically done in constructor, Embedded << Host
                if (IsConnected && SetRequiredSize)
                    SizeEmbedded = value;
            }
        }

        protected void ChangeToSizeRequired(Array newArray)
        {
            ValueAsArray = ChangeToSizeRequired(newArray, ValueAsArray);
        }
        /// <summary>
        /// Keeps the leading values that fit: shrinking from 10 to 6 keeps elements 0 to 5, and
        /// growing from 6 to 10 leaves 6 to 9 at their defaults.
        /// </summary>
        protected Array ChangeToSizeRequired(Array newArray, Array currentArray)
        {
            if (currentArray != null)
            {
                int nrOfValuesToCopy = Math.Min(newArray.Length, currentArray.Length);
                Array.Copy(currentArray, newArray, nrOfValuesToCopy);
            }
            return newArray;
        }

        /// <summary>
        /// Gets the size of the embedded buffer in elements.
        /// </summary>
        public int SizeEmbedded
        {
            set
            {
                // The embedded size is set first; if it is not connected this throws before the
                // host array is replaced.
                SizeEmbeddedInBytes = value * _elementSize;

                ChangeToSizeRequired(CreateStronglyTypedArray(value));
            }
            get
            {
                return SizeEmbeddedInBytes / _elementSize;
            }
        }
        #endregion

        /// <summary>
        /// Number of bytes currently available in embedded buffer.
        /// <seealso cref="ElementsAvailable"/>
        /// </summary>
        /// <remarks>
        /// NOT taking into account if the buffer is circular or not
        /// </remarks>
        private int BytesAvailable
        {
            get { return ElementsAvailable * _elementSize; }
        }

        /// <summary>
        /// Number of elements currently available in embedded buffer.
        /// <seealso cref="BytesAvailable"/>
        /// </summary>
        public int ElementsAvailable
        {
            // Zero when nothing has been read yet, because the last entry starts at -1 and the
            // first entry at 0.
            get { return _currentLastEntry - _currentFirstEntry + 1; }
        }

        /// <summary>
        /// Total size of buffer in bytes.
        /// </summary>
        [Description("Total size of buffer in bytes.")]
        [Category("HBufferparameter")]
        protected int SizeEmbeddedInBytes
        {
            get
            {
                // Throws instead of returning zero, so Size and SizeEmbedded must only be used
                // while connected.
                if (IsConnected) return EParameter.Size;
                else throw new ApplicationException("Cannot get/set size of buffer, EObject not connected.");
            }
            set
            {
                if (IsConnected) EParameter.Size = value;
                else throw new ApplicationException("Cannot get/set size of buffer, EObject not connected.");
            }
        }

        /// <summary>
        /// The actual size of the array or list stored here. Works for different data types.
        /// </summary>
        /// <remarks><see cref="SizeEmbedded"/></remarks>
        public int SizeHost
        {
            get
            {
                if (ValueAsArray != null)
                    return ValueAsArray.Length;

                return 0;
            }
        }

        /// <summary>
        /// Gets the array of values stored in host.
        /// </summary>
        /// <remarks>
        /// All elements can be set/get at the same time.
        /// When the values needs to be written (set) back into the buffer,  use
        /// <see cref = "HBufferParameterBase.SyncHostToEmbedded(int, int)" />.
        /// </remarks>
        public Array ValueAsArray
        {
            get
            {
                if (InnerParameterObject != null)
                    return InnerParameterObject.Value as Array;
                else
                    return null;
            }
            set
            {
              // InnerParameterObject must be non-null here, unlike the getter, which returns null
              // for it.
              InnerParameterObject.Value = value;
            }
        }

        protected T Get<T>(int index)
        {
            return (T)GetValue(index);
        }
        protected void Set<T>(T value, int index)
        {
            SetValue(value, index);
        }

        /// <summary>
        /// Trim buffers to its elements currently available.
        /// </summary>
        /// <param name="elements">No of elements after trim</param>
        public void TrimBuffer(int elements)
        {
            // The required size is set before the host array is rebuilt, so a connected embedded
            // buffer is shrunk first.
            SizeRequired = elements; // if it is connected, will trim also the embedded buffer

            ChangeToSizeRequired(CreateStronglyTypedArray(elements));
        }
        public void TrimBuffer()
        {
            TrimBuffer(ElementsAvailable);
        }

        /// <summary>
        /// Get all values as an IList
        /// </summary>
        /// <returns></returns>
        public virtual System.Collections.IList GetValuesAsSequentialArray()
        {
            int lastValueAsNr = _currentLastEntry + 1;
            int elementsCount = ElementsAvailable;
            Array currentArray = ValueAsArray;

            // A linear buffer, or a ring that has not wrapped, is already in order and is returned
            // as is, not as a copy.
            if (!IsCircular || lastValueAsNr <= elementsCount)
                return currentArray;

            int index = 0; //note: start index is zero, not _currentFirstEntry!
            Array nextArray = (Array)currentArray.Clone();
            // Example: 12 entries written into a ring of 10 gives a last number of 12; offset
            // starts at 2, and indices 2 to 9 then 0 to 1 are copied to positions 0 to 9.
            int offset = lastValueAsNr-elementsCount;
            while (offset < lastValueAsNr)
            {
                nextArray.SetValue(currentArray.GetValue(offset % elementsCount), index);
                ++offset;
                ++index;
            }
            return nextArray;
        }

        /// <summary>
        /// Reads elements from the embedded buffer into the host buffer.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="nrofElements"></param>
        /// <returns></returns>
        public virtual int SyncEmbeddedToHost(int startIndex, int nrofElements)
        {
            if (IsCircular)
                return SyncEmbeddedToHostCircular(startIndex, nrofElements);
            else
            {
                int nrOfReadValues  = SyncEmbeddedToHostLinear(startIndex, nrofElements);
                // In linear mode the fill level is set from this read alone, counted from zero and
                // not from startIndex.
                _currentLastEntry = nrOfReadValues - 1;
                return nrOfReadValues;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="nrofElements"></param>
        /// <returns>Nr of elements actual read from embedded buffer</returns>
        private int SyncEmbeddedToHostLinear(int startIndex, int nrofElements)
        {
            EParameter ep = (EParameter)EObjectBase;

            int bytes = nrofElements * _elementSize;
            byte[] data = new byte[bytes];
            int nrOfBytes = ep.Read(startIndex * _elementSize, ref data, bytes);

            return CopyByteArrayToHostBuffer(startIndex, nrOfBytes, data);
        }

        private int SyncEmbeddedToHostCircular(int startIndex, int nrofElements)
        {
            int sizeHost = SizeHost;
            // Wraps the start into the host array; SizeHost must not be zero or this divides by
            // zero.
            startIndex %= sizeHost;
            int totalNrOfELementsRead = 0;
            if (startIndex + nrofElements > sizeHost)
            {
                totalNrOfELementsRead = SyncEmbeddedToHostLinear(startIndex, sizeHost - startIndex);
                // The second part is only read when the first part returned fewer elements than
                // the host size.
                if (totalNrOfELementsRead < sizeHost)
                {
                    int remainder = nrofElements - (sizeHost - startIndex);
                    totalNrOfELementsRead += SyncEmbeddedToHostLinear(0, remainder);
                }
                else totalNrOfELementsRead = nrofElements;
            }
            else
                totalNrOfELementsRead = SyncEmbeddedToHostLinear(startIndex, nrofElements);

            // The last entry is an absolute count that can pass the host size; the first entry
            // then follows it so that at most SizeHost elements count as available.
            _currentLastEntry = startIndex + totalNrOfELementsRead - 1;
            if (_currentLastEntry < sizeHost) _currentFirstEntry = 0;
            else _currentFirstEntry = _currentLastEntry - sizeHost + 1;

            // Capped at the host size, because a wrapped read can report more elements than the
            // ring holds.
            return Math.Min(totalNrOfELementsRead, sizeHost);
        }

        public override void SyncEmbeddedToHost()
        {
            // Reads the whole embedded buffer, so the object must be connected.
            SyncEmbeddedToHost(0, SizeEmbedded);
        }
        protected void ArrayCopy(Array src, Array dst, int startIndexDestination, int elementsRead, int totalBufferSize)
        {
            //assume HBufferParameterBase is a circular buffer parameter such as can happen
            //with _currentLastEntry <Size or _currentLastEntry >= Size

            //one block
            if ((startIndexDestination + elementsRead) < totalBufferSize)
            {
                src.CopyTo(dst, startIndexDestination);
                return;
            }
            int sourceIndex = 0;
            // The second block starts at the source position where the first block ended and goes
            // to the start of the destination.
            int blockLength = SizeHost - startIndexDestination;
            Array.Copy(src, sourceIndex, dst, startIndexDestination, blockLength);

            sourceIndex = blockLength;
            blockLength = elementsRead - blockLength;
            startIndexDestination = 0;
            Console.WriteLine("SC12\tCopy Src[{0} ({1})] -> Dst[{2} ({3})]", sourceIndex,blockLength, startIndexDestination,blockLength);
            Array.Copy(src, sourceIndex, dst, startIndexDestination, blockLength);
        }

        // use this to control when the host buffer should be written to embedded buffer
        // note that the set value methods does this continually!
        public int SyncHostToEmbedded(int startIndex, int nrofElements)
        {
            if (IsCircular)
                return SyncHostToEmbeddedCircular(startIndex, nrofElements);
            return SyncHostToEmbeddedLinear(startIndex, nrofElements);
        }

        private int SyncHostToEmbeddedCircular(int startIndex, int nrofElements)
        {
            int sizeHost = SizeHost;
            startIndex %= sizeHost;

            // A sync larger than the ring would overwrite its own data in one pass, so it throws
            // instead.
            if (nrofElements > sizeHost)
                throw new ApkException(string.Format("Cannot sync more elements ({0}) than buffer size {1}", nrofElements, sizeHost));

            int nrOfElementsSynckd = 0;

            if (startIndex + nrofElements > sizeHost)
            {
                nrOfElementsSynckd = SyncHostToEmbeddedLinear(startIndex, sizeHost - startIndex);
                // Split at the end of the ring: start 8, 5 elements, size 10 writes 8 to 9, then 0
                // to 2.
                nrOfElementsSynckd += SyncHostToEmbeddedLinear(0, nrofElements - (sizeHost - startIndex));
            }
            else
                nrOfElementsSynckd = SyncHostToEmbeddedLinear(startIndex, nrofElements);

            // Adds to the running position instead of setting it, so repeated syncs move through
            // the ring.
            _currentLastEntry  += nrOfElementsSynckd;

            if (_currentLastEntry < sizeHost)   // not wrapped up yet
                _currentFirstEntry = 0;
            else
                _currentFirstEntry = _currentLastEntry - sizeHost + 1;

            return nrOfElementsSynckd;
        }

        protected override void OnSyncHostToEmbedded()
        {
            int size = SizeHost;
            int nrOfValuesWritten = SyncHostToEmbedded(0, size);

            // A partial write is raised as an error so that a full sync never silently writes only
            // part of the data.
            if (nrOfValuesWritten != size)
                throw new System.OperationCanceledException(
                    string.Format("SynHostToEmbedded couldn't sync all elements ({0} iso {1})", nrOfValuesWritten, size));
        }

        #endregion
        #endregion

        #region HParameter members

        /// <summary>
        /// Returns the host array
        /// </summary>
        [Description("Returns the host array")]
        [Category("HBufferparameter")]
        public override object Value
        {
            get
            {
                return ValueAsArray;
            }

            set
            {
                ValueAsArray = value as Array;
            }
        }
        #endregion

        #region from kernel
        protected byte[] GetEmbeddedValueAsByteArray(int index)
        {
            index = GetIndexToUse(index);

            int nrElements = 1;
            // The element count is passed by reference and becomes the number of elements read.
            return ReadBytes(index, ref nrElements);
        }

        public virtual void SetEmbeddedValueAsByteArray(int index, byte[] srcBuf)
        {
            index = GetIndexToUse(index);

            int elementSize = SizeOfElement;
            WriteParameter(index * elementSize, srcBuf, elementSize);
        }

        /// <remarks>
        /// Byte offset should obviously be synchronzed with the current ELement offset.
        /// </remarks>
        protected void WriteParameter(int offsetInBytes, byte[] srcBuffer, int count)
        {
            this.EParameter.Write(offsetInBytes, srcBuffer, count);
        }

        protected int ToByteSize(int elementSize)
        {
            return elementSize * SizeOfElement;
        }

        protected int ToElementSize(int bytes)
        {
            return bytes / SizeOfElement;
        }

        public object GetValue(int index)
        {
            index = GetIndexToUse(index);

            object value;

            if (IsConnected)
            {
                int nrOfElementsToRead = 1;
                // ReadBytes works with an element offset, so the index is passed without scaling
                // to bytes.
                byte[] elementsInBytes = this.ReadBytes(index, ref nrOfElementsToRead);
                value = this.ConvertToElement(elementsInBytes);
                // The value read from the device is also stored in the host array, which keeps
                // both copies the same.
                ValueAsArray.SetValue(value, index);
            }
            else
            {
                value = this.ValueAsArray.GetValue(index);
            }

            return value;
        }

        protected T GetEmbeddedValue<T>(int index)
        {
            index = GetIndexToUse(index);

            int nrElements = 1;
            byte[] elementsInBytes = this.ReadBytes(index, ref nrElements);
            return (T)this.ConvertToElement(elementsInBytes);
        }

        protected byte[] ReadBytes(int offsetInElements, ref int nrofElements)
        {
            // size to read in bytes:
            int readSizeInBytes = nrofElements * SizeOfElement;

            // offset in bytes
            offsetInElements *= this.SizeOfElement;

            // allocate local buffer
            byte[] dataBlock = new byte[readSizeInBytes];

            nrofElements = this.EParameter.Read(offsetInElements, ref dataBlock, readSizeInBytes);
            // On return the count holds whole elements read, rounded down from the byte count.
            nrofElements = nrofElements / SizeOfElement;

            return dataBlock;
        }



        public System.Collections.IList GetValues(int srcStartIndex, int nrElements)
        {
            return GetValues(srcStartIndex, ref nrElements);
        }


        public System.Collections.IList GetValues(int srcStartIndex, ref int nrElements)
        {
            // set index values and sizes to correct embedded byte indices...
            srcStartIndex = GetIndexToUse(srcStartIndex);

            int index = this.ToByteSize(srcStartIndex);

            int nrOfBytesToRead = this.ToByteSize(nrElements);
            int nrOfBytesRead = 0;

            Array hostArray = this.ValueAsArray;

            int bufferSize = this.ToByteSize(this.SizeHost);

            // cap size to reading to buffer size
            if (nrOfBytesToRead > bufferSize)
            {
                // Reads never exceed one full host array, so a wrapped read cannot overlap itself.
                nrOfBytesToRead = bufferSize;
            }
            Array masterArray = CreateStronglyTypedArray(ToElementSize(nrOfBytesToRead));

            // read blocks of nrOfBytesToRead
            while (nrOfBytesToRead > 0)
            {
                int blockBytes = nrOfBytesToRead;
                // The first block ends at the end of the host array; any remainder is read from
                // index 0 on the next loop.
                int residualBytes = bufferSize - index;

                if ((long)nrOfBytesToRead > residualBytes)
                {
                    blockBytes = residualBytes;
                }

                if (this.IsConnected)
                {
                    // read from embedded object
                    byte[] rawElements = this.ReadValues(index, ref blockBytes);
                    Array arrayElements = this.ConvertToElements(rawElements, ToElementSize(blockBytes));
                    this.BlockCopy(arrayElements, 0, hostArray, index, blockBytes);
                }

                this.BlockCopy(hostArray, index, masterArray, nrOfBytesRead, blockBytes);

                nrOfBytesRead += blockBytes;
                nrOfBytesToRead -= blockBytes;
                // Each block after the first starts at the front of the ring.
                index = 0;

                // the read function (called in Wrapped Parameter's read function) 
                // size input variable is changed to the actual number of bytes read!

                if (blockBytes == 0) break;
            }

            // return nr of elements
            nrElements = this.ToElementSize(nrOfBytesRead);

            return masterArray;
        }

        private byte[] ReadValues(int offsetInBytes, ref int nrOfBytes)
        {
            byte[] bytes = new byte[nrOfBytes];
            nrOfBytes = EParameter.Read(offsetInBytes, ref bytes, nrOfBytes);

            return bytes;
        }

        public virtual void SetValue(object value, int index)
        {
            index = GetIndexToUse(index);
            // The host array is always updated, and the device only while connected.
            this.ValueAsArray.SetValue(value, index);

            if (!IsConnected) return;

            byte[] bytesOfValue = this.ConvertToByteArray(value);
            int offsetInBytes = this.ToByteSize(index);
            this.EParameter.Write(offsetInBytes, bytesOfValue, this.SizeOfElement);
        }

        protected void SetEmbeddedValue<T>(T value, int index)
        {
            index = GetIndexToUse(index);

            byte[] bytesOfValue = this.ConvertToByteArray(value);
            int offsetInBytes = this.ToByteSize(index);
            this.EParameter.Write(offsetInBytes, bytesOfValue, this.SizeOfElement);
        }

        public virtual int SetValues(Array srcArray, int destStartIndex, int nrElements)
        {
            int srcBufferOffset = 0; // SrcOffsetBufferIsAlwaysZero

            destStartIndex = GetIndexToUse(destStartIndex);

            int embeddedBufferOffsetInBytes = this.ToByteSize(destStartIndex);
            int nrOfBytesToWrite = this.ToByteSize(nrElements);

            var bytesToWrite = this.ConvertToByteArray(srcArray);
            int totalBufferSize = this.ToByteSize(this.ValueAsArray.Length);

            while (nrOfBytesToWrite > 0)
            {
                int blockBytes = nrOfBytesToWrite;
                int availableBytes = totalBufferSize -
                                     embeddedBufferOffsetInBytes;

                if (nrOfBytesToWrite > availableBytes)
                    blockBytes = availableBytes;

                if (IsConnected)
                {
                    byte[] srcBlock = new byte[blockBytes];
                    System.Buffer.BlockCopy(bytesToWrite, srcBufferOffset, srcBlock, 0, blockBytes);
                    // The device reports how many bytes it wrote, and only that many are copied to
                    // the host and counted.
                    blockBytes = this.EParameter.Write(embeddedBufferOffsetInBytes, srcBlock, blockBytes);
                }

                BlockCopy(srcArray, srcBufferOffset, this.ValueAsArray, embeddedBufferOffsetInBytes, blockBytes);

                nrOfBytesToWrite -= blockBytes;
                embeddedBufferOffsetInBytes = 0;
                srcBufferOffset += blockBytes;
            }
            // Returns the bytes written in total, not elements.
            return srcBufferOffset;
        }

        /// <summary>
        /// Since there is no nice way to use either System.Buffer.BlockCopy or System.Array.Copy
        /// on strong typed arrays, this is a virtual function
        /// </summary>
        /// <param name="src"></param>
        /// <param name="srcOffset"></param>
        /// <param name="dst"></param>
        /// <param name="dstOffset"></param>
        /// <param name="nrOfBytes"></param>
        protected virtual void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int nrOfBytes)
        {
            System.Buffer.BlockCopy(src, srcOffset, dst, dstOffset, nrOfBytes);
        }

        /// <summary>
        /// This should be used by list buffers (e.g. HAdc164RawSampleBufferParameter) in future,
        /// but that would mean rewriting primitive buffers :O
        /// </summary>
        /// <param name="elementsInBytes"></param>
        /// <param name="nrofElements"></param>
        /// <returns></returns>
        protected virtual Array ConvertToElements(byte[] elementsInBytes, int nrofElements)
        {
            Array elements = CreateStronglyTypedArray(nrofElements);
            System.Buffer.BlockCopy(elementsInBytes, 0, elements, 0, ToByteSize(nrofElements));
            return elements;
        }

        protected virtual byte[] ConvertToByteArray(Array elements)
        {
            int nrOfBytes = ToByteSize(elements.Length);
            byte[] bytes = new byte[nrOfBytes];
            System.Buffer.BlockCopy(elements, 0, bytes, 0, nrOfBytes);
            return bytes;
        }

        #endregion
        #region hardwarehost
        protected int GetIndexToUse(int index)
        {
            if (IsCircular)
                return index % SizeHost;
            else
                return index;
        }


        /// <summary>
        /// Creates a (uninitialized) instance of a strongly typed array of type T.
        /// </summary>
        /// <param name="count">Number of elements of stongly typed array</param>
        /// <returns></returns>
        protected abstract Array CreateStronglyTypedArray(int count);

        /// <summary>
        /// Called from GetValues to read an element from bytes
        /// </summary>
        /// <param name="elementsInBytes"></param>
        /// <returns></returns>
        protected abstract object ConvertToElement(byte[] elementsInBytes);
        
        /// <summary>
        /// Called from SetValues(srcData...) to convert element to bytes
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected abstract byte[] ConvertToByteArray(object element);

        /// <summary>
        /// Copy nrofBytes from bytes into host buffer, ONLY if possible and SAFE!
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="nrofBytes"></param>
        /// <param name="bytes"></param>
        /// <returns>No of elements copied</returns>
        protected abstract int CopyByteArrayToHostBuffer(int startIndex, int nrofBytes, byte[] bytes);
        
        /// <summary>
        /// Called from SyncHostToEmbedded when buffer isn't circular (IsCircular==false)
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="nrofElements"></param>
        /// <returns></returns>
        /// <remarks>
        /// Must be overridden in derived classes
        /// </remarks>
        protected abstract int SyncHostToEmbeddedLinear(int startIndex, int nrofElements);
        #endregion
        #region apk
        public static HBufferParameterBase CreateBufferParameter(HProperty hp, int nrofPoints, bool isCircular)
        {
            if (hp is HRawProperty)
            {
                HCalcProperty calc = (hp as HRawProperty).CalcProperty;
                
                if (calc is HCalcEmbeddedProperty)
                    return CreateCalcBufferParameter(calc, nrofPoints, isCircular);
                
                // A zero point count creates a buffer without a fixed required size, which is
                // sized when it connects.
                if (nrofPoints == 0)  // creates linear parameter onConnect!
                    return CreateRawBufferParameter(hp, isCircular);
                return CreateRawBufferParameter(hp, nrofPoints, isCircular);
            }

            // Any property that is not raw gets a float buffer if it is a calculated property, and
            // null otherwise.
            return CreateCalcBufferParameter(hp, nrofPoints, isCircular);
        }

        private static HBufferParameterBase CreateRawBufferParameter(HProperty hp, int nrofPoints, bool isCircular)
        {
            if (hp is HRawPropertyAdc164GetValue)
                return new HCrSampleBufferParameter(nrofPoints, isCircular);

            if (hp is HRawPropertyAdc164)
                return new HAdc164RawSampleBufferParameter(nrofPoints, isCircular);

            if (hp is HRawPropertyTime)
                return new HInt64BufferParameter(nrofPoints, isCircular);

            if (hp is HRawPropertyDac164)
                return new HWordBufferParameter(nrofPoints, isCircular);

            if (hp is HRawPropertyGetValue)
                return new HLongBufferParameter(nrofPoints, isCircular);

            // Unknown raw property types return null, so callers must check for it.
            return null;
        }

        /// <remarks>Ugly copy of method above</remarks>
        private static HBufferParameterBase CreateRawBufferParameter(HProperty hp, bool isCircular)
        {
            if (hp is HRawPropertyAdc164GetValue)
                return new HCrSampleBufferParameter(isCircular);

            if (hp is HRawPropertyAdc164)
                return new HAdc164RawSampleBufferParameter(isCircular);

            if (hp is HRawPropertyTime)
                return new HInt64BufferParameter(isCircular);

            if (hp is HRawPropertyDac164)
                return new HWordBufferParameter(isCircular);

            if (hp is HRawPropertyGetValue)
                return new HLongBufferParameter(isCircular);

            return null;
        }

        /// <summary>
        /// Creates a float buffer for calculated properties.
        /// </summary>
        /// <param name="hp"></param>
        /// <param name="nrofPoints"></param>
        /// <param name="isCircular"></param>
        /// <returns></returns>
        private static HBufferParameterBase CreateCalcBufferParameter(HProperty hp, int nrofPoints, bool isCircular)
        {
            if(hp is HCalcProperty)
                return new HFloatBufferParameter(nrofPoints, isCircular);

            return null;
        }

        #endregion
    }

    [Serializable]
	public class HDoubleParameter : HParameter
	{
		#region Constructors
		public HDoubleParameter(double Value) : base() 
		{ base.ValueAsDouble = Value; }
		public HDoubleParameter() : this(0.0) {}
		#endregion

		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			EParameter theParam = EObjectFactory.CreateEParameter(EParameterType.DoubleParameter, fcl);
			ConnectWithEmbObject(theParam);
			return theParam.Release();
		}

		#region IParameter Member
		protected override void OnSyncHostToEmbedded()
		{
			EmbeddedValue = GetHostDoubleValue();
		}
		public override void SyncEmbeddedToHost()
		{
			HostValue = EmbeddedValue;
		}
		#endregion

		#region Accessors
		public double EmbeddedValue
		{
			get
			{
				if (IsConnected)
					return EParameter.AsDouble;
				else
					throw new ApplicationException("Cannot retrieve embedded value, EObject not connected.");
			}
			set
			{
				if (IsConnected)
					EParameter.AsDouble = value;
				else
					throw new ApplicationException("Cannot set embedded value, EObject not connected.");
			}
		}
		private double GetHostDoubleValue()
		{
			double val = 0;
			try
			{
				// A value that cannot be converted is read as 0 and raises no error.
				val = Convert.ToDouble(HostValue);
			}
			catch {}
			return val;
		}
		public override double ValueAsDouble
		{
			get
			{
				// Reading while linked to the embedded value first fetches it into HostValue, so
				// every get talks to the device.
				if (IsConnected && UseEmbeddedValue)
				{
					HostValue = EmbeddedValue;
				}
				return GetHostDoubleValue();
			}
			set
			{
                // Only stores a new or first value; if the embedded object cannot take it, the
                // host is marked unsynced for a later sync.
                if (!GetHostDoubleValue().Equals(value) || (HostValue == null))
				{
				    if (IsConnected && UseEmbeddedValue)
					{
						EmbeddedValue = value; 
					}
					else
						IsSyncdHostToEmbedded = false;
                    
                    HostValue = value;
				}
			}
		}
		public override object Value
		{
			get
			{
				return ValueAsDouble;
			}
			set
			{
				ValueAsDouble = Convert.ToDouble(value);
			}
		}
		#endregion

		public override string ToString()
		{
			return string.Format("HDoubleParameter({0})", this.HostValue);
		}
	}

}

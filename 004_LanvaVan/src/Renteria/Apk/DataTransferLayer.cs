using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// This class is a wrapper around the driver interface (IIF) and it is only concerned with data transfer (between PC and AST).
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DataTransferLayer : EObjectBase
    {
        //dll references
        IIF _iif;

        // states
        bool _initialized;

        /// <summary>
        /// This method initializes the DataTransferLayer
        /// </summary>
        /// <param name="iif"></param>
        public void InitializeDataTransferLayer(IIF iif)
        {
            // Checked before anything is stored, so a rejected interface leaves the layer
            // uninitialized and holding no reference.
            if (!iif.IsInitialized)
                throw new ArgumentException("IIF is not initialized.");

            _iif = iif;
            // This reference is given back by the Release call in OnFinalRelease. Each successful
            // initialization takes one reference.
            _iif.AddRef();

            // This flag is set only after _iif is assigned and referenced. The guarded members can
            // then rely on _iif being non-null.
            _initialized = true;
        }

        /// <summary>
        /// Initialized property
        /// </summary>
        public bool IsInitialized
        {
            get { return _initialized; }
        }
        /// <summary>
        /// OnFinalRelease method. Release the COM wrapper
        /// </summary>
        /// <param name="disposing">dispose true or false</param>
        protected override void OnFinalRelease(bool disposing)
        {
            // Makes a second dispose a no-op, so the interface reference is released at most once.
            if (!m_Disposed)
            {
                // The interface is released only on an explicit dispose. When disposing is false,
                // _iif is left alone and only the disposed flag is set.
                if (disposing)
                {
                    if (_iif != null)
                        _iif.Release();

                    // Cleared even when it was already null, so a later access cannot reach a
                    // released interface.
                    _iif = null;
                }

                m_Disposed = true;
            }
        }

        #region properties

        /// <summary>
        /// Read-only property: Get the entry address of application. The entry address is used for starting the embedded application.<br/>
        /// The value is read out from the APPLICATION_BUFFER_ENTRY field of the last downloaded ast file (APK file).<br/>
        /// This property is valid after the InitializeDataTransferLayer method is called successfully.
        /// </summary>
        [Category("Behavior")]
        public int ASTEntryAddress
        {
            get
            {
                // Without this guard, _iif may still be null here.
                if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
                return _iif.EntryAddress;
            }
        }

        /// <summary>
        /// Read-only property: Get the constant from LanvaVan.Renteria.Apk.AST_STATUS_CONST.<br/>
        /// This property returns the function status which is either IDLE_UNINIT_AST or IDLE_INIT_AST.<br/>
        /// <b>You can only send or get data from memory, when the value of AstStatus is IDLE_INIT_AST.</b>
        /// </summary>
        [Category("Behavior")]
        public int AstStatus
        {
            get
            {
                if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
                return _iif.AstStatus;
            }
        }

        /// <summary>
        /// Gets or sets AST memory access time out value.<br/>
        /// <b>Warning:</b> There is no restriction by setting the value. So the user has to ensure that the time out value is safe.
        /// The value should not be too small.
        /// </summary>
        /// <value>The time out value is in millisecond.</value>
        [Category("Behavior")]
        public int MemoryAccessTimeOut
        {
            // This accessor has no initialization guard and reads _iif directly, in both get and
            // set.
            get { return _iif.MemoryAccessTimeOut; }
            set { _iif.MemoryAccessTimeOut = value; }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Sends the data block.
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="block">The block.</param>
        public void SendDataBlock(int startAddress, byte[] block)
        {
            if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
            _iif.PlWriteBytes(startAddress, block);
        }

        /// <summary>
        /// Retrieves the data block.
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="nrOfBytes">The nr of bytes.</param>
        /// <returns>data buffer</returns>
        public byte[] RetrieveDataBlock(int startAddress, int nrOfBytes)
        {
            if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
            return _iif.PlReadBytes(startAddress, nrOfBytes);
        }

        /// <summary>
        /// Gets the finish flag which is the value of finish event counter.<br/>
        /// The finish event is similar to a counter: each time the embedded application finishes a function call, this counter would be
        /// incremented by one. Until it reaches the maximal number of 0xff, it will be reset to 0.
        /// </summary>
        /// <returns>finish flag</returns>
        public byte GetFinishFlag()
        {
            if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
            // Convert.ToByte throws OverflowException if the event value is outside 0 to 255. The
            // counter's range of 0 to 0xff keeps within it.
            return Convert.ToByte(_iif.PlGetEventValue(plEvents.FinishEvent));
        }

        /// <summary>
        /// Waits the on finish flag.
        /// </summary>
        /// <param name="oldFlag">The old flag.</param>
        public void WaitOnFinishFlag(byte oldFlag)
        {
            if (!_initialized) throw new AccessViolationException("DataTransferLayer isn't initialized.");
            // The second argument is true only when oldFlag is 0. For example, oldFlag 0 passes
            // true, and oldFlag 5 passes false.
            _iif.PlWaitForEvent(plEvents.FinishEvent, !Convert.ToBoolean(oldFlag));
        }

        #endregion methods
    }
}

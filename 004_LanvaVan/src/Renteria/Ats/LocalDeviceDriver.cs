/*
 * Generic host-side driver for a device reached through an ATS accessor. Open connects the
 * embedded ELocalDeviceDriver, builds the accessor from an AtsSelectionData and hands its handle
 * to the embedded driver; Close drops the accessor and the connection. While the embedded object
 * is created, the optional read and write callbacks from ReadF and WriteF are connected and their
 * handles installed. Those callbacks and the accessor are released together with the
 * sub-components. Only one accessor may be open at a time.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
    public abstract class LocalDeviceDriver<T> : HObjectBase
    {

        #region Construction

        public LocalDeviceDriver(FunctionCallLayer fcl)
        {
            _fcl = fcl;
        }
        #endregion


        #region Usage

        /// <summary>
        /// Null by default, so no read callback is installed; a subclass returns a functor to
        /// supply one.
        /// </summary>
        protected virtual GetSetValueInt32 ReadF
        {
            get
            {
                return null;
            }
        }

        protected virtual GetSetValueInt32 WriteF
        {
            get
            {
                return null;
            }
        }

        public IRWAts IRWAts
        {
            get { return _irwats; }
            // Setting null releases the current accessor. Setting a new one while one is held
            // throws, so Close must come before a second Open.
            protected set
            {
                // is there a current connection ?
                if (null != _irwats)
                {
                    // a new one ?
                    if (null != value)
                    {
                        throw new ApkException("Opening new device while not closed previous opened one");
                    }

                    // release current one
                    _irwats.Release();
                }

                // set new
                _irwats = value;
            }
        }

        public virtual void Close()
        {
            IRWAts = null;

            ReleaseConnection();
        }

        public virtual void Open(AtsSelectionData path)
        {
            // This must run first: it brings up the embedded object that the ELocalDeviceDriver
            // property casts, and it takes the connection reference that Close gives back.
            CreateOrAddRefEmbObject(_fcl);

            IRWAts = path.CreateAts();

            ELocalDeviceDriver.Ats = IRWAts.Handle;
        }

        /// <summary>
        /// A module index outside 0 to 15 throws from AtsSelectionData before anything is opened.
        /// </summary>
        public virtual void Open(ATSModuleType module, int index, ATSLocalDeviceSelect localDevice)
        {
            Open(new AtsSelectionData(module, index, localDevice, _fcl));
        }

        public virtual void Open(ATSModuleType module, ATSLocalDeviceSelect localDevice)
        {
            Open(module, 0, localDevice);
        }

        public ELocalDeviceDriver ELocalDeviceDriver
        {
            get
            {
                // Null when the embedded object is not an ELocalDeviceDriver or has not been
                // created yet.
                return EObjectBase as ELocalDeviceDriver;
            }
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new ELocalDeviceDriver(fcl);
        }

        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // create functors for reading and writing
            if (null != WriteF)
            {
                // Each functor's handle is installed on the embedded driver right after the
                // functor is connected.
                WriteF.CreateOrAddRefEmbObject(true, fcl);
                ELocalDeviceDriver.WriteHandle = WriteF.Handle;
            }

            if (null != ReadF)
            {
                ReadF.CreateOrAddRefEmbObject(true, fcl);
                ELocalDeviceDriver.ReadHandle = ReadF.Handle;
            }

            base.CreateSubComponents(fcl);
        }

        protected override void ReleaseSubComponents()
        {
            if (null != IRWAts)
            {
                IRWAts.Release();
            }

            if (null != WriteF)
            {
                WriteF.ReleaseConnection();
            }

            if (null != ReadF)
            {
                ReadF.ReleaseConnection();
            }

            base.ReleaseSubComponents();
        }

        #endregion


        #region Implementation

        public abstract int Read(out T data, int length, int offset = 0);

        public abstract int Write(T data, int length, int offset = 0);

        #endregion

        #region Fields

        readonly FunctionCallLayer _fcl;

        IRWAts _irwats = null;

        #endregion

    }
}

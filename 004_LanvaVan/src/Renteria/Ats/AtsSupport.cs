/*
 * Describes one instrument module by its type, index and local device selection values, and hands
 * those to AtsSelectionData, which creates the IRWAts handles used for hardware access. EEProm
 * contents are read through a fresh selection on each ReadEEProm call, and the EEProm property
 * caches the first result. Release and Reset clear that cache, so the next access reads the
 * hardware again. Dispose calls Release when it is called explicitly, but not from the finalizer.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.Ats
{
    public class AtsSupport : IDisposable
    {
        public enum LocalDeviceSelect
        {
            EEProm = 0,     // Trimdac selection to get EEProm access in old modules !=132
            Trimdac = 1,    // Trimdac selection to get the Trimdac access based 
            DigiPot1 = 2,   // Gain and offset of the Autolab ReferenceElectrod !=133
            DigiPot2 = 3,   // Autolab RR and datatransform !=133
        }

        protected Apk.FunctionCallLayer _fcl;

        /// <summary>
        /// Only the EEProm key is registered here; any other LocalDeviceSelect value must be added
        /// to LocalDeviceSelections before it is looked up, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public AtsSupport(int moduleType, int moduleIndex, int localEEPromSelect, Apk.FunctionCallLayer fcl)
        {
            _fcl = fcl;

            ModuleType = moduleType;
            ModuleIndex = moduleIndex;
            LocalDeviceSelections = new Dictionary<LocalDeviceSelect, int>();
            LocalDeviceSelections.Add(LocalDeviceSelect.EEProm, localEEPromSelect);
        }

        private int _moduleType;
        public int ModuleType
        {
            get { return _moduleType; }
            private set { _moduleType = value; }
        }

        private int _moduleIndex;
        public int ModuleIndex
        {
            get { return _moduleIndex; }
            private set { _moduleIndex = value; }
        }

        public Dictionary<LocalDeviceSelect, int> LocalDeviceSelections { get; private set; }        
        
        /// <summary>
        /// Reads the hardware on every call and does not touch the cache behind the EEProm
        /// property; throwChecksumException is passed straight to ReadFromEEProm.
        /// </summary>
        public EEProm ReadEEProm(bool throwChecksumException = true)
        {
            EEProm result = new EEProm(CreateAtsSelectionData(LocalDeviceSelections[LocalDeviceSelect.EEProm]));
            result.ReadFromEEProm(throwChecksumException);
            return result;
        }

        private EEProm _eeProm;
        public EEProm EEProm
        {
            get 
            {
                // The first access reads with checksum exceptions enabled, so a checksum failure
                // throws here and nothing is cached.
                if (_eeProm == null)
                    EEProm = ReadEEProm();
                return _eeProm; }
            private set 
            { 
                _eeProm = value; 
            }
        }

		public AtsSelectionData CreateAtsSelectionData(int localDeviceSelect)
		{
            return new AtsSelectionData(ModuleType, ModuleIndex, localDeviceSelect, _fcl);
		}

        /// <summary>
        /// Checks the availability of the device
		/// </summary>
        public bool IsAvailable()
        {
            IRWAts ats = null;
            bool isAvailable = false;
            try
            {
                // The handle is only needed for this probe; the finally block releases it even
                // when IsAvailable throws.
                ats = CreateAtsSelectionData(LocalDeviceSelections[LocalDeviceSelect.EEProm]).CreateAts();
                isAvailable = ats.IsAvailable;
            }
            finally
            {
                if (ats != null)
                    ats.Release();
            }
            return isAvailable;
        }

        public virtual void Initialize()
        {
        }

        public void Reset()
        {
            Release();
        }

        /// <summary>
        /// Overrides should call this base method so the cached EEProm is dropped and re-read on
        /// next use.
        /// </summary>
        public virtual void Release()
        {
            _eeProm = null;
        }

        #region IDisposable Members
        private bool _disposed = false;
        ~AtsSupport()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path only marks the object disposed, because Release may touch other
        /// managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    Release();
                }

                _disposed = true;
            }
        }
        #endregion
    }
}

using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// This class represents the Ekspert BaseStat module, encapsulating the embedded code.
    /// How it is represented on the PC.
    /// </summary>
    public class BaseStat : BasePgstatBase, IBasePgstat
    {
        private readonly RenteriaModule _baseStatModule;

        /// <summary>
        /// New always creates the embedded object as PGSTAT10, then the real module type is
        /// written. New must run first because TypeBaseStat writes through _handle.
        /// </summary>
        public BaseStat(RenteriaModule baseStatModule, FunctionCallLayer fcl)
            : base(fcl)
        {
            _baseStatModule = baseStatModule;
            New(RenteriaModuleConvert.RENTERIA_MODULE.PGSTAT10);
            TypeBaseStat = baseStatModule;
        }

        protected override void ReleaseEmbeddedObjects()
        {
            // A handle of 0 means there is no embedded object, or it was already deleted.
            if (_handle != 0) Delete();
        }

        #region IBasePgstat-members

        public void Initialize()
        {
            SignalModuleProperties p = RenteriaFactory.FindRenteriaModuleProperties(TypeBaseStat, 0) as SignalModuleProperties;
            Initialize(p);
        }

        /// <summary>
        /// Initialize the embedded pgstat from the flash-memory on the pgstat board
        /// </summary>
        /// <param name="p">The hardware pgstat properties to be initialized</param>
        public void Initialize(SignalModuleProperties p)
        {
            // Defaults: potentiostatic, high stability, CR10_1mA, cell off.
            Initialize(p, Mode.Potentiostatic, Bandwidth.High_Stability, Utils.CurrentRange.CR10_1mA, OnOff.Off);
        }

        /// <summary>
        /// Initialize the embedded pgstat from the flash-memory on the pgstat board
        /// </summary>
        /// <param name="p">The hardware pgstat properties to be initialized</param>
        /// <param name="mode">The mode to be initialized with (not stored in the flash)</param>
        /// <param name="bandwidth">The bandwidth to be initialized with (not stored in the flash)</param>
        /// <param name="currentRange">The currentRange to be initialized with (not stored in the flash)</param>
        /// <param name="onoff">The cell state to be initialized with</param>
        public void Initialize(SignalModuleProperties p, Mode mode, Bandwidth bandwidth, Utils.CurrentRange currentRange, OnOff onoff)
        {
            InitializeHardwareDataSettings(p); //we rely on it, before initializing, on the module
            Initialize(mode, BandwidthConvert.ToAdk(bandwidth), currentRange, OnOffConvert.ToADKOnOff(onoff));
            // Trim DACs are written after the embedded initialization, and only for the modules
            // checked in InitializeTrimDacs.
            InitializeTrimDacs(_baseStatModule);
        }

        /// <summary>
        /// Writes the trim DAC values stored in the EEPROM of the main instrument
        /// </summary>
        /// <param name="baseStatModule"></param>
        public void InitializeTrimDacs(RenteriaModule baseStatModule)
        {
            // Only these two modules load trim values from the main instrument EEPROM; for the
            // others this does nothing.
            if (baseStatModule == RenteriaModule.PGSTAT797 || baseStatModule == RenteriaModule.µRenteria_III)
            {
                ATSModuleType findType = ATSModuleType.MainInstrument; 
                EEProm eep = new EEProm(findType, 0, _fcl);
                eep.ReadFromEEProm(true);

                var trimDac = new TrimDacAD8842();
                trimDac.AtsSelectionData = eep.AtsSelectionData.CreateAtsSelectionData(32);
                trimDac.WriteValues(eep.SpecificDataArray, 2, 16);
                // The DAC object is released right after writing and not kept.
                trimDac.Release();
            }
        }

        protected override OnOff CurrentOverloadProperty
        {
            get
            {
                object[] param = { _handle, 0, 0 };
                // Function 25 returns the overload flag in param[1] and the error code in
                // param[2].
                _fcl.CallEmbeddedFunction(GroupId, FGH.BaseStat.FunctionId.BaseStat_ReadCurrentOverload, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting current overload of embedded BaseStat object.", retVal);

                OnOffConvert.ON_OFF i = (OnOffConvert.ON_OFF)Convert.ToInt32(param[1]);
                return OnOffConvert.ToOnOff(i);
            }
        }

        [Description("Retrieve the type basestat")]
        [Category("XExpert")]
        public static bool IsBaseStat(RenteriaModule module)
        {
            switch (module)
            {
                case RenteriaModule.PGSTAT10:
                case RenteriaModule.PSTAT10:
                    return true;
                case RenteriaModule.PGSTAT797:
                    return true;
                default: break;
            }
            return false;
        }
        #endregion

        #region PrivateMethods
        private void New(RenteriaModuleConvert.RENTERIA_MODULE module)
        {
            // param[0] goes in as 0 and receives the new handle, which is kept only on eNoError.
            object[] param = { 0, (int)module, 0 };
            _fcl.CallEmbeddedFunction(GroupId, FGH.BaseStat.FunctionId.BaseStat_New, ref param);

            EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
            if (retVal == EmbRetVal.S_OK)
                _handle = Convert.ToInt32(param[0]);
            else
                throw new ApkException("Error creating embedded BaseStat object.", retVal);
        }
        #endregion
    }
}

using System;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// The DAC of an ECI10M module: a DAC164 whose channels are trimmed from the calibration in the
    /// module's own EEPROM (module type ECI10M_I) when it is initialized.
    /// </summary>
    [Serializable]
    public class HDacECI10M : HDac164, IAtsSupport
    {
        #region constructors

        public HDacECI10M(int index) : base(index) { }
        public HDacECI10M() : this(0) { }

        #endregion

        /// <summary>
        /// Loads the DAC calibration of the ECI10M module before the base initialization runs.
        /// </summary>
        protected override void OnInitialize()
        {
            var atsSupport = ((IAtsSupport)this).GetAtsSupport();
            atsSupport.Initialize();
            atsSupport.Release();
            base.OnInitialize();
        }

        /// <summary>
        /// Skips the DAC calibration and runs only the base initialization.
        /// </summary>
        internal override void InitializeMinimal()
        {
            base.OnInitialize();
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.DacECI10M; }
        }

        #region IAtsSupport Members

        public Ats.AtsSupport GetAtsSupport()
        {
            if (!IsConnected) throw new ApkExceptionNotConnected();

            return new AtsSupportDacECI10M((int)ATSModuleType.ECI10M_I, 0, 0x2, Dac164.FunctionCallLayer);
        }

        #endregion
    }
}

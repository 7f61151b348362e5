namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Specific EEProm data of a µRenteria III (also with FRA, and the CT797 built on it). Its
    /// main module is always the µRenteria III; the EEProm lists the non-ATS modules (e.g. the
    /// FRA2).
    /// </summary>
    public class EEPromuRenteriaIII : EEPromInstrument
    {
        /// <summary>
        /// The non-ATS device bytes follow the instrument byte (0) and the layout version (1).
        /// </summary>
        private const int _offset_NonAtsDevices = 2;

        public EEPromuRenteriaIII(byte[] bytesSpecificdata)
            : base(bytesSpecificdata)
        {
        }

        public override bool IsLayoutValid
        {
            get { return Version != LayoutVersion.Version_Error; }
        }

        public override bool HasNonAtsDeviceSupport
        {
            get { return true; }
        }

        protected override int Offset_NonAtsDevices
        {
            get { return _offset_NonAtsDevices; }
        }

        public override RenteriaModule GetMainModule()
        {
            return RenteriaModule.µRenteria_III;
        }
    }
}

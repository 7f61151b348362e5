namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Specific EEProm data of an update box (the USB interface that brings an older instrument
    /// to this software). It lists the non-ATS modules of that instrument; its main module is not
    /// stored, so the hardware setup is not configured automatically from it.
    /// </summary>
    public class EEPromUpdateBox : EEPromInstrument
    {
        /// <summary>
        /// The non-ATS device bytes follow the instrument byte (0) and the layout version (1).
        /// </summary>
        private const int _offset_NonAtsDevices = 2;

        public EEPromUpdateBox(byte[] bytesSpecificdata)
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
    }
}

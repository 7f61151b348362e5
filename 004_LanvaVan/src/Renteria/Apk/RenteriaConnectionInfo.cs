using System;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// Describes one instrument reachable over USB: how to reach it (driver, address, device id)
    /// and what was read from it (processor, instrument id, EEPROM contents).
    /// </summary>
    public class RenteriaConnectionInfo
    {
        public RenteriaConnectionInfo()
        {
            Address = -1;
            Processor = ProcessorType.Unknown;
            Instrument = Ats.Instrument.Error;
        }

        /// <summary>
        /// Plug and play id of the USB device.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// The USB driver the instrument is reached through.
        /// </summary>
        public UsbDriverType Driver { get; set; }

        /// <summary>
        /// Address of the instrument on its driver; -1 while none is assigned.
        /// </summary>
        public short Address { get; set; }

        /// <summary>
        /// The processor (interface board) of the instrument.
        /// </summary>
        public ProcessorType Processor { get; set; }

        /// <summary>
        /// True when the interface answers without an instrument behind it.
        /// </summary>
        public bool DummyInstrument { get; set; }

        /// <summary>
        /// Identification (serial number) read from the instrument's EEPROM; null until read.
        /// </summary>
        public InstrumentId InstrumentId { get; set; }

        /// <summary>
        /// Type of the instrument, as read from its EEPROM.
        /// </summary>
        public Ats.Instrument Instrument { get; set; }

        /// <summary>
        /// Header of the instrument EEPROM; null until read.
        /// </summary>
        public Ats.EEPromHeader EEPromHeader { get; set; }

        /// <summary>
        /// Instrument specific part of the instrument EEPROM; null until read.
        /// </summary>
        public Ats.EEPromInstrument EEPromInstrument { get; set; }

        /// <summary>
        /// Name of the application running on the embedded processor; null until read.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Version of the application running on the embedded processor; null until read.
        /// </summary>
        public Version ApplicationVersion { get; set; }

        public override string ToString()
        {
            if (InstrumentId != null)
            {
                return InstrumentId.ToString();
            }
            return string.Format("{0} ({1} {2})", Processor, Driver, Address);
        }
    }
}

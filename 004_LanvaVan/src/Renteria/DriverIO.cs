/*
 * Abstract USB driver base: subclasses supply raw package write and read plus setup and teardown,
 * and a factory picks the implementation from UsbDriverType. On top of those primitives the base
 * reads single target bytes with a request/response exchange. GetProcessorType uses that exchange
 * to identify the interface board, and GetDummyInstrument uses it to test byte 3.
 */
using System.Linq;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public abstract class DriverIO : EObjectBase
    {
        /// <summary>
        /// Set by subclasses; IsInitialized only reports it.
        /// </summary>
        protected bool _initialized;

        /// <summary>
        /// Keeps each request and its reply together when several threads use the same driver.
        /// </summary>
        private readonly object _atomicity = new object();

        protected DriverIO()
        {
        }

        public abstract void Initialize(short baseAddress);

        public abstract void WritePackageToDevice(byte[] package);

        public abstract byte[] ReadMemoryPackageFromDevice(int length);

        public abstract void DeInitialize();

        public static DriverIO CreateDriver(UsbDriverType usbDriverType)
        {
            switch (usbDriverType)
            {
                case UsbDriverType.ECOUSB:
                    return new EzUsb();
                case UsbDriverType.WINUSB:
                    return new Winusb();
                default:
                    throw new ApkException("Unknown UsbDriverType");
            }
        }

        public bool IsInitialized
        {
            get { return this._initialized; }
        }

        public virtual string Firmware
        {
            get { return null; }
        }

        /// <summary>
        /// Builds a 16-bit id from byte 7 (high) and byte 6 (low): bytes 0x17 and 0x84 give 0x1784
        /// = 6020, which maps to ISA_IF020. Bytes 0 to 5 are then read and their values dropped. An
        /// unmatched id is traced as a warning and yields Unknown.
        /// </summary>
        public virtual ProcessorType GetProcessorType()
        {
            byte high = this.ReadTargetByte(7);
            byte low = this.ReadTargetByte(6);
            for (int address = 0; address < 6; address++)
            {
                this.ReadTargetByte(address);
            }
            switch ((high << 8) + low)
            {
                case 6020:
                    return ProcessorType.ISA_IF020;
                case 6030:
                    return ProcessorType.USB_IF030;
                case 6040:
                    return ProcessorType.USB_IF040;
                case 6050:
                    return ProcessorType.USB_IF050;
                case 6041:
                    return ProcessorType.USB_IF041;
                default:
                    EcoTrace.TraceWarning(string.Format("Invalid processor type readed: {0:x} {1:x}", high, low), null, "GetProcessorType");
                    return ProcessorType.Unknown;
            }
        }

        /// <summary>
        /// Sends code 12 with the low byte of the address and expects three bytes back: the echoed
        /// code, the data byte and a status. Status 0 is success and 1 a timeout, reported as a 2-1
        /// error state when a two-byte reply begins with 2; any other status, or a wrong echoed
        /// code, throws ApkException.
        /// </summary>
        private byte ReadTargetByte(int address)
        {
            byte[] request = new byte[] { 12, (byte)(address & 0xFF) };
            byte[] response;
            lock (this._atomicity)
            {
                this.WritePackageToDevice(request);
                response = this.ReadMemoryPackageFromDevice(3);
            }
            if (response.Last() != 0)
            {
                if (response.Last() == 1)
                {
                    if (response[0] == 2 && response.Length == 2)
                    {
                        throw new USBTimeoutException("Device is in 2-1 errorstate");
                    }
                    throw new USBTimeoutException("Timeout retrieving data from device.");
                }
                throw new ApkException("Unknown error code in RetrieveData: " + response.Last());
            }
            if (response[0] != 12)
            {
                throw new ApkException("Wrong message read from device.");
            }
            return response[1];
        }

        /// <summary>
        /// True when target byte 3 reads zero.
        /// </summary>
        internal bool GetDummyInstrument()
        {
            return this.ReadTargetByte(3) == 0;
        }
    }
}

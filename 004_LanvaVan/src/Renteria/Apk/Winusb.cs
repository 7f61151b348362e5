using System;
using System.Collections.Generic;
using System.Linq;
using MadWizard.WinUSBNet;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// USB transport over the WinUSB driver: packages are sent and read as vendor control
    /// transfers of the instrument's USB interface. The address is the position of the instrument
    /// among the attached WinUSB instruments.
    /// </summary>
    public class Winusb : DriverIO
    {
        /// <summary>
        /// Device interface class the instrument's WinUSB driver registers its devices under.
        /// </summary>
        public static readonly Guid DeviceGuid = new Guid("6E8D4B5A-2F1C-4C37-9A7E-0B5D3C21F48E");

        /// <summary>
        /// Setup class of WinUSB devices (the "USBDevice" class).
        /// </summary>
        public static readonly Guid ClassGuid = new Guid("88BAE032-5A81-49F0-BC3D-A4FF138216D6");

        /// <summary>
        /// PID of an instrument whose USB interface has no firmware yet (handled by EcoLoad).
        /// </summary>
        private const int UninitializedPid = 0x0030;

        private const byte RequestTypeOut = 0x40;
        private const byte RequestTypeIn = 0xC0;
        private const byte RequestWritePackage = 0xB0;
        private const byte RequestReadPackage = 0xB1;

        private static readonly List<string> _knownDeviceIds = new List<string>();

        /// <summary>
        /// The open device, or null while not initialized.
        /// </summary>
        public USBDevice Device { get; private set; }

        public Winusb()
        {
        }

        /// <summary>
        /// The address of a WinUSB instrument: each device id keeps the address it got first, and
        /// a new device id gets the next one.
        /// </summary>
        public static short GetAddress(string deviceId)
        {
            lock (_knownDeviceIds)
            {
                int index = _knownDeviceIds.IndexOf(deviceId);
                if (index < 0)
                {
                    _knownDeviceIds.Add(deviceId);
                    index = _knownDeviceIds.Count - 1;
                }
                return (short)index;
            }
        }

        public override void Initialize(short baseAddress)
        {
            if (_initialized)
            {
                return;
            }
            USBDeviceInfo[] devices = USBDevice.GetDevices(DeviceGuid).Where(info => info.PID != UninitializedPid).ToArray();
            if (baseAddress < 0 || baseAddress >= devices.Length)
            {
                throw new ApkExceptionNotConnected(string.Format("No WinUSB instrument found at address {0}.", baseAddress));
            }
            Device = new USBDevice(devices[baseAddress]);
            _initialized = true;
        }

        public override void WritePackageToDevice(byte[] package)
        {
            if (Device == null)
            {
                throw new ApkExceptionNotConnected("Winusb");
            }
            Device.ControlOut(RequestTypeOut, RequestWritePackage, 0, 0, package, package.Length);
        }

        public override byte[] ReadMemoryPackageFromDevice(int length)
        {
            if (Device == null)
            {
                throw new ApkExceptionNotConnected("Winusb");
            }
            byte[] buffer = new byte[length];
            Device.ControlIn(RequestTypeIn, RequestReadPackage, 0, 0, buffer, length);
            return buffer;
        }

        public override void DeInitialize()
        {
            if (Device != null)
            {
                Device.Dispose();
            }
            Device = null;
            _initialized = false;
        }

        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
            {
                m_Disposed = true;
                DeInitialize();
            }
        }
    }
}

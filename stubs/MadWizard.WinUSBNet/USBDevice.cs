// Stand-in for the WinUSBNet USB device library (MadWizard.WinUSBNet). No USB device can be had
// here: the device list holds only the stand-in instruments (stubs/RenteriaStandIn) the setting
// RENTERIA_STANDIN asks for, and their control transfers go to them; without the setting the list
// is empty and opening a device fails, as on a machine with no instrument attached. Only the
// members the program calls.
using System;
using System.IO;
using System.Linq;
using RenteriaStandIn;

namespace MadWizard.WinUSBNet
{
    /// <summary>Identifies an attached WinUSB device, as the device list gives it.</summary>
    public class USBDeviceInfo
    {
        /// <summary>USB product id.</summary>
        public int PID { get; internal set; }

        /// <summary>Position of the stand-in instrument among the attached ones.</summary>
        internal int Position { get; set; }
    }

    /// <summary>The device descriptor of an open device.</summary>
    public class USBDeviceDescriptor
    {
        /// <summary>USB product id.</summary>
        public int PID { get; internal set; }
    }

    /// <summary>An open WinUSB device, used for control transfers.</summary>
    public class USBDevice : IDisposable
    {
        private UsbInterface _device;

        /// <summary>Opens the device; only a listed stand-in instrument can be opened.</summary>
        public USBDevice(USBDeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
                throw new ArgumentNullException(nameof(deviceInfo));
            if (deviceInfo.Position >= StandInInstruments.Count)
                throw new IOException("USB device (PID 0x" + deviceInfo.PID.ToString("X4") + ") cannot be opened: no USB device is attached.");
            _device = StandInInstruments.Get(deviceInfo.Position);
            Descriptor = new USBDeviceDescriptor { PID = deviceInfo.PID };
        }

        /// <summary>The WinUSB devices of the interface class: the stand-in instruments asked for.</summary>
        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            if (guid != StandInInstruments.DeviceGuid)
                return new USBDeviceInfo[0];
            return Enumerable.Range(0, StandInInstruments.Count)
                .Select(i => new USBDeviceInfo { PID = StandInInstruments.Pid, Position = i }).ToArray();
        }

        public USBDeviceDescriptor Descriptor { get; private set; }

        /// <summary>Timeout of control transfers in milliseconds.</summary>
        public int ControlPipeTimeout { get; set; }

        /// <summary>Sends a control transfer to the device.</summary>
        public void ControlOut(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            Device(requestType, request, 0x40, 0xB0).Write(buffer, length);
        }

        /// <summary>Reads a control transfer from the device into the buffer.</summary>
        public void ControlIn(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            Device(requestType, request, 0xC0, 0xB1).Read(buffer, length);
        }

        /// <summary>The open instrument, for the one vendor request it takes in each direction.</summary>
        private UsbInterface Device(byte requestType, byte request, byte expectedType, byte expectedRequest)
        {
            if (_device == null)
                throw new IOException("No USB device is attached.");
            if (requestType != expectedType || request != expectedRequest)
                throw new IOException(string.Format("Control request 0x{0:X2}/0x{1:X2} is not supported by the device.", requestType, request));
            return _device;
        }

        public void Dispose()
        {
            _device = null;
        }
    }
}

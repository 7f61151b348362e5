// Stand-in for the WinUSBNet USB device library (MadWizard.WinUSBNet). No USB device can be had
// here: the device list is always empty and opening a device fails, so the program's own code
// above it runs as on a machine with no instrument attached. Only the members the program calls.
using System;
using System.IO;

namespace MadWizard.WinUSBNet
{
    /// <summary>Identifies an attached WinUSB device, as the device list gives it.</summary>
    public class USBDeviceInfo
    {
        /// <summary>USB product id.</summary>
        public int PID { get; internal set; }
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
        /// <summary>Opens the device; fails here, as no USB device is attached.</summary>
        public USBDevice(USBDeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
                throw new ArgumentNullException(nameof(deviceInfo));
            throw new IOException("USB device (PID 0x" + deviceInfo.PID.ToString("X4") + ") cannot be opened: no USB device is attached.");
        }

        /// <summary>The WinUSB devices of the interface class; none are attached here.</summary>
        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            return new USBDeviceInfo[0];
        }

        public USBDeviceDescriptor Descriptor { get; private set; }

        /// <summary>Timeout of control transfers in milliseconds.</summary>
        public int ControlPipeTimeout { get; set; }

        /// <summary>Sends a control transfer to the device.</summary>
        public void ControlOut(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            throw new IOException("No USB device is attached.");
        }

        /// <summary>Reads a control transfer from the device into the buffer.</summary>
        public void ControlIn(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            throw new IOException("No USB device is attached.");
        }

        public void Dispose()
        {
        }
    }
}

// Stand-in for UsbNotification, the registration of a window for the operating system's USB device
// notifications (plug/unplug arrive there as WM_DEVICECHANGE). No such notifications exist here:
// the stand-in only keeps the registered window handle. The attached spectrometers are fixed by
// the AVS5216 stand-in, so no device arrives or leaves while the program runs.
namespace RalraLio.Welderen
{
    using System;

    public static class UsbNotification
    {
        private static IntPtr _notificationWindow = IntPtr.Zero;

        /// <summary>
        /// Registers the window that receives USB device arrival and removal messages.
        /// </summary>
        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            _notificationWindow = windowHandle;
        }

        /// <summary>
        /// Ends the registration made by <see cref="RegisterUsbDeviceNotification"/>.
        /// </summary>
        public static void UnregisterUsbDeviceNotification()
        {
            _notificationWindow = IntPtr.Zero;
        }
    }
}

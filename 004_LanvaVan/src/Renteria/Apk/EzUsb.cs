/*
 * Opens the kernel driver's device file for one instrument address and moves raw packages over it.
 * Initialize turns the address into a device path, opens it with CreateFile and wraps the handle
 * in a FileStream. WritePackageToDevice sends a whole package in one write, and
 * ReadMemoryPackageFromDevice does a single read of up to the requested length. Both throw
 * ApkExceptionNotConnected until Initialize has succeeded. DeInitialize closes the stream and
 * clears the flag so the address can be opened again, and OnFinalRelease runs it once on release.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// USB transport over the EcoUSB kernel driver: the instrument at address N is the device
    /// file \\.\Ecousb-N; a package is one write to it, a reply one read from it.
    /// </summary>
    public class EzUsb : DriverIO
    {
        /// <summary>
        /// These are the Win32 access and disposition flags passed to CreateFile. OPEN_EXISTING
        /// makes the call fail, rather than create anything, when no device file exists at that
        /// path.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;

        /// <summary>
        /// SetLastError keeps the Win32 error for Marshal.GetLastWin32Error, and CharSet.Unicode
        /// binds the wide-character CreateFileW.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
            IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// This is null until Initialize succeeds and again after DeInitialize; the two transfer
        /// methods use it as their connected test.
        /// </summary>
        private FileStream _device;

        public override void Initialize(short baseAddress)
        {
            // A second call while the device is open returns at once and keeps the existing
            // handle, even if a different address is passed.
            if (_initialized)
            {
                return;
            }
            // For example, address 2 gives the path \\.\Ecousb-2.
            string deviceName = string.Format(@"\\.\Ecousb-{0}", baseAddress);
            SafeFileHandle handle;
            try
            {
                // Share mode 0 asks Windows for exclusive access, so any other open of the same
                // device fails while this handle is held.
                handle = CreateFile(deviceName, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                // No kernel32 (not on Windows): there is no EcoUSB driver either.
                throw new ApkExceptionNotConnected(string.Format("EcoUSB driver not available ({0}).", ex.Message));
            }
            // A missing device shows up as an invalid handle, not as an exception.
            if (handle.IsInvalid)
            {
                throw new ApkExceptionNotConnected(string.Format("No EcoUSB instrument found at address {0}.", baseAddress));
            }
            // The stream takes over the handle, so disposing the stream closes the device.
            _device = new FileStream(handle, FileAccess.ReadWrite);
            _initialized = true;
        }

        public override void WritePackageToDevice(byte[] package)
        {
            if (_device == null)
            {
                throw new ApkExceptionNotConnected("EzUsb");
            }
            _device.Write(package, 0, package.Length);
        }

        public override byte[] ReadMemoryPackageFromDevice(int length)
        {
            if (_device == null)
            {
                throw new ApkExceptionNotConnected("EzUsb");
            }
            byte[] buffer = new byte[length];
            // This is one Read call with no loop, so fewer bytes than asked can come back. For
            // example, 64 requested and 10 delivered returns a 10-byte array; 0 delivered returns
            // an empty array.
            int read = _device.Read(buffer, 0, length);
            if (read != length)
            {
                Array.Resize(ref buffer, read);
            }
            return buffer;
        }

        public override void DeInitialize()
        {
            // This also runs when nothing is open; clearing _initialized afterwards is what lets
            // Initialize open the device again.
            if (_device != null)
            {
                _device.Dispose();
            }
            _device = null;
            _initialized = false;
        }

        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
            {
                // The flag is set before DeInitialize so the release runs only once per object.
                m_Disposed = true;
                DeInitialize();
            }
        }
    }
}

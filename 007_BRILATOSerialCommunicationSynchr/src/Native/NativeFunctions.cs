/*
 * Declares kernel32 entry points to find, open, configure, read, write and reset a serial device.
 * A SafeFileHandle from CreateFileA is the first argument of every later call except
 * QueryDosDevice, and GetCommState fills a DCB that is changed and handed back to SetCommState.
 * Failures come back as return values, not exceptions.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// The Windows API calls (kernel32) the serial port is built on. Every call records its error
    /// code, read with Marshal.GetLastWin32Error.
    /// </summary>
    internal static class NativeFunctions
    {
        private const string Kernel32 = "kernel32.dll";

        /// <summary>
        /// The path buffer receives zero-terminated strings; a buffer that is too small fails with
        /// ERROR_INSUFFICIENT_BUFFER.
        /// </summary>
        [DllImport(Kernel32, EntryPoint = "QueryDosDeviceA", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint QueryDosDevice(string lpDeviceName, byte[] lpTargetPath, uint ucchMax);

        /// <summary>
        /// The .NET enums go over as their raw 32-bit values.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern SafeFileHandle CreateFileA(string lpFileName,
            [MarshalAs(UnmanagedType.U4)] FileAccess dwDesiredAccess,
            [MarshalAs(UnmanagedType.U4)] FileShare dwShareMode,
            IntPtr lpSecurityAttributes,
            [MarshalAs(UnmanagedType.U4)] FileMode dwCreationDisposition,
            [MarshalAs(UnmanagedType.U4)] FileAttributes dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool GetCommState(SafeFileHandle hFile, ref DCB lpDCB);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool SetCommState(SafeFileHandle hFile, ref DCB lpDCB);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool SetCommTimeouts(SafeFileHandle hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool ClearCommBreak(SafeFileHandle hFile);

        /// <summary>
        /// With a zero lpOverlapped the read is synchronous and ends when the COMMTIMEOUTS run out,
        /// so fewer bytes than asked may be read.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool ReadFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool WriteFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

        /// <summary>
        /// Resets the port's error state; cbInQue and cbOutQue give the queued byte counts.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool ClearCommError(SafeFileHandle hFile, out uint lpErrors, out COMSTAT lpStat);

        /// <summary>
        /// Flags combine bitwise; for example, PURGE_RXCLEAR | PURGE_TXCLEAR is 0x000C.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool PurgeComm(SafeFileHandle hFile, NativePurgeCommFlags dwFlags);
    }
}

using System.Runtime.InteropServices;

namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// The Windows serial read and write timeouts, all in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct COMMTIMEOUTS
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }
}

using System;

namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// The PurgeComm flags of the Windows API.
    /// </summary>
    [Flags]
    internal enum NativePurgeCommFlags : uint
    {
        PURGE_TXABORT = 0x0001,
        PURGE_RXABORT = 0x0002,
        PURGE_TXCLEAR = 0x0004,
        PURGE_RXCLEAR = 0x0008,
    }
}

using System.Runtime.InteropServices;

namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// The Windows serial status: the hold bit fields and the queued byte counts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct COMSTAT
    {
        public uint Flags;
        public uint cbInQue;
        public uint cbOutQue;
    }
}

using System.Runtime.InteropServices;

namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// The Windows device control block: the settings of a serial port.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DCB
    {
        private const int DtrControlShift = 4;
        private const int RtsControlShift = 12;

        public uint DCBlength;
        public uint BaudRate;
        /// <summary>
        /// The bit fields fBinary (bit 0) to fAbortOnError (bit 14); fDtrControl takes bits 4-5
        /// and fRtsControl bits 12-13.
        /// </summary>
        public uint Flags;
        public ushort wReserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public NativeParity Parity;
        public NativeStopBits StopBits;
        public byte XonChar;
        public byte XoffChar;
        public byte ErrorChar;
        public byte EofChar;
        public byte EvtChar;
        public ushort wReserved1;

        public DtrControl DtrControl
        {
            get { return (DtrControl)((this.Flags >> DtrControlShift) & 0x3); }
            set { this.Flags = (this.Flags & ~(0x3u << DtrControlShift)) | (((uint)value & 0x3) << DtrControlShift); }
        }

        public RtsControl RtsControl
        {
            get { return (RtsControl)((this.Flags >> RtsControlShift) & 0x3); }
            set { this.Flags = (this.Flags & ~(0x3u << RtsControlShift)) | (((uint)value & 0x3) << RtsControlShift); }
        }
    }
}

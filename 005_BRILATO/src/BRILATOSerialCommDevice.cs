/*
 * Adapts the synchronous serial port to ICommDevice through explicit interface members, and each
 * write first calls ClearBuffers(true, false) before sending the bytes.
 */
using BRILATO.MicrocellHC;
using BRILATO.SerialCommunication.Synchronous;

namespace BRILATO
{
    internal class BRILATOSerialCommDevice : SerialPort, ICommDevice
    {
        void ICommDevice.Write(byte[] buffer, int offset, int length)
        {
            ClearBuffers(true, false);
            Write(buffer, offset, length);
        }

        int ICommDevice.Read(byte[] buffer, int offset, int count)
        {
            return Read(buffer, offset, count);
        }

        bool ICommDevice.IsConnected()
        {
            return IsConnected();
        }
    }
}

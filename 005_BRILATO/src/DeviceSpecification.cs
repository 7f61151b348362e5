/*
 * Describes one detected device: identity plus the serial parameters it was found with.
 */
using BRILATO.SerialCommunication;

namespace BRILATO
{
    /// <summary>
    /// Being a mutable struct with public fields, each assignment or argument copies it, so
    /// changing a copy leaves the original as it was.
    /// </summary>
    public struct DeviceSpecification
    {
        public string Name;
        public string SerialNumber;
        public string Port;
        public int Baudrate;
        public Parity Parity;
        public byte SID;

        public DeviceSpecification(string name, string serial, string port, int baudrate, Parity parity, byte sid)
        {
            this.SerialNumber = serial;
            this.Name = name;
            this.Port = port;
            this.Baudrate = baudrate;
            this.Parity = parity;
            this.SID = sid;
        }
    }
}

/*
 * Drives an external device over a serial port by exchanging text lines ended by a terminator. The
 * constructor puts the port parameters into Settings. Initialize builds a fresh SerialPort from
 * those parameters and opens it. After that, Send and Receive each move one line, and Close
 * releases the port.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalRS232 : ExternalDeviceBase
    {
        [NonSerialized]
        private SerialPort _serialport = new SerialPort();

        public ExternalRS232()
        {
            Settings["PortName"] = Settings.GetValue("PortName", "COMx");
            Settings["BaudRate"] = Settings.GetValue("BaudRate", 9600);
            Settings["DataBits"] = Settings.GetValue("DataBits", 8);
            Settings["Parity"] = Settings.GetValue("Parity", Parity.None);
            Settings["StopBits"] = Settings.GetValue("StopBits", StopBits.One);
            Settings["Handshake"] = Settings.GetValue("Handshake", Handshake.None);
            // The terminator is stored as escaped text, a backslash followed by a letter, and is
            // only turned into a real control character in Initialize.
            Settings["NewLine"] = Settings.GetValue("NewLine", "\\n");
        }

        SerialPort SerialPort
        {
            get { return _serialport; }
            set { _serialport = value; }
        }

        public override bool IsInitialized
        {
            get { return SerialPort.IsOpen; }
        }

        public override void Initialize()
        {
            // A new port is created on every call, so Initialize can run again after Close has
            // disposed the previous port.
            SerialPort = new SerialPort();
            SerialPort.PortName = (String)Settings.GetValue("PortName", "COM1");
            SerialPort.BaudRate = (int)Settings.GetValue("BaudRate", 9600);
            SerialPort.DataBits = (int)Settings.GetValue("DataBits", 8);
            SerialPort.Parity = (Parity)Settings.GetValue("Parity", Parity.None);
            SerialPort.StopBits = (StopBits)Settings.GetValue("StopBits", StopBits.One);
            SerialPort.Handshake = (Handshake)Settings.GetValue("Handshake", Handshake.None);
            SerialPort.NewLine = (String)Settings.GetValue("NewLine", "\\n");
            // For example, the stored text \r\n becomes carriage return plus line feed, which
            // WriteLine appends and ReadLine waits for.
            SerialPort.NewLine = SerialPort.NewLine.Replace("\\n", "\n");
            SerialPort.NewLine = SerialPort.NewLine.Replace("\\r", "\r");
            try
            {
                SerialPort.Open();
            }
            catch (Exception exc)
            {
                // A failure to open is only shown to the user and is not rethrown, so
                // IsInitialized stays false.
                MessageBox.Show(exc.ToString());
            }
        }

        public override void Close()
        {
            SerialPort.Close();
            SerialPort.Dispose();
        }

        public override int Send(string command)
        {
            SerialPort.WriteLine(command);
            // The count covers only the command's characters, not the terminator that WriteLine
            // appends.
            return command.Length;
        }

        public override string Receive()
        {
            // Waits until a line ending in NewLine arrives, within the port's read timeout.
            return SerialPort.ReadLine();
        }
    }
}

/*
 * Runs a loopback self-test on an already open serial port. It writes a fixed alphabet string and
 * waits for the same text to come back, then toggles DTR and RTS and checks that DSR and CTS
 * follow. The DataReceived handler appends each received chunk to _rxstring and signals
 * _manualEvent once the accumulated text equals the test string, and TestReadWrite blocks on that
 * event. Each failed check throws, so DoTest returns normally only when every check passes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.IO;


namespace LanvaVan.Communication.Serial
{
    public class TestRs232
    {
        readonly bool _isopen;
        readonly ManualResetEvent _manualEvent;
        const string TESTSTRING = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private string _rxstring = "";

        public TestRs232 (SerialPort rs232)
        {
            SerialPort = rs232;
            _manualEvent = new ManualResetEvent (false);
        }

        public TestRs232 ()
        {
            _manualEvent = new ManualResetEvent (false);
        }


        /// <summary>
        /// The preconditions are checked before Test attaches its handler, so a null or closed port
        /// fails at once with an exception.
        /// </summary>
        public void DoTest ()
        {
            if (SerialPort == null)
            {
                throw new NullReferenceException ("SerialPort not set");
            }
            if (!SerialPort.IsOpen)
            {
                throw new IOException ("Port not open!");
            }
            Test ();
        }

        public SerialPort SerialPort { get; set; }

        public bool IsOpen
        {
            get { return _isopen; }
        }


        private void Test ()
        {
            SerialPort.DataReceived += Rs232EventHandler;
            SerialPort.ReadTimeout = 100;
            // A threshold of 1 raises DataReceived as soon as any byte arrives, so a short echo is
            // never left waiting in the buffer.
            SerialPort.ReceivedBytesThreshold = 1;
            SerialPort.DtrEnable = true;
            SerialPort.RtsEnable = true;
            // Flushing old bytes keeps earlier traffic from counting toward the expected string.
            SerialPort.DiscardInBuffer (); // Flush

            TestReadWrite ();

            // The handshake checks run only after the echo succeeded, because TestReadWrite throws
            // on timeout.
            TestHandShake ();

            SerialPort.DataReceived -= Rs232EventHandler;
        }

        private void TestHandShake ()
        {
            TestDTR_DSR (true);
            TestDTR_DSR (false);
            TestRTS_CTS (true);
            TestRTS_CTS (false);
        }

        private void TestDTR_DSR (bool linestate)
        {
            SerialPort.DtrEnable = linestate;
            if (SerialPort.DsrHolding != linestate)
            {
                throw new Exception (
                    "TestHandShake DTR/DSR Failed: DTR=" +
                    linestate);
            }
        }

        private void TestRTS_CTS (bool linestate)
        {
            SerialPort.RtsEnable = linestate;
            if (SerialPort.CtsHolding != linestate)
            {
                throw new Exception (
                    "TestHandShake RTS/CTS Failed: RTS=" +
                    linestate);
            }
        }

        private void TestReadWrite ()
        {
            Console.WriteLine ("{0} -[{1:x}]TestReadWrite", DateTime.Now.TimeOfDay, Thread.CurrentThread.ManagedThreadId);
            _rxstring = "";
            // The buffer is cleared and the event reset before writing, so a signal from an
            // earlier run cannot satisfy this wait.
            _manualEvent.Reset ();
            Console.WriteLine ();
            SerialPort.Write (TESTSTRING);
            // Waits up to 3000 ms for the handler to see the whole string.
            if (!_manualEvent.WaitOne (3000, false))
            {
                throw new Exception ("TestReadWrite Failed:Timeout");
            }
        }

        private void Rs232EventHandler (object sender, SerialDataReceivedEventArgs e)
        {
            string indata = "";
            int bytes = SerialPort.BytesToRead;
            char[] buffer = new char[128];
            int size = SerialPort.Read (buffer, 0, bytes);
            StringBuilder sb = new StringBuilder ();
            sb.Append (buffer);
            // Append copies all 128 slots of the buffer, so the length is cut back to the
            // characters that were actually read.
            sb.Length = size;
            indata = sb.ToString ();
            Console.WriteLine ("{0} -[{1:x}]Data received: {2}", DateTime.Now.TimeOfDay, Thread.CurrentThread.ManagedThreadId, indata);
            _rxstring += indata;
            // Equality must be exact, so a wrong or extra character such as "ABCX..." never
            // matches, and the wait then times out.
            if (_rxstring.Equals (TESTSTRING))
            {
                _manualEvent.Set ();
            }
        }
    }
}

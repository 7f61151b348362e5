using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using LanvaVan.Utils;

namespace LanvaVan.Scpi
{
    /// <summary>
    /// ScpiRs232Communication opens a rs232 (serial) communication port to a device
    /// is uses for communication with a device
    /// </summary>
    public class ScpiRs232Communication : IScpiCommunication, IDisposable
    {

        string _strSCPIPartial;
        string _strSCPIResponse;
        ManualResetEvent _manualEvent;
        SerialPort _serialport;

        /// <summary>
        /// A reply counts as complete only once this character has arrived.
        /// </summary>
        readonly string _scpiTerminator = "\n";
        /// <summary>
        /// how long should it wait for a response (milliseconds
        /// </summary>
        public int ScpiResponseTimeout { get; set; } = 5000;
        bool _disposed;

        bool _isInitialized;


        /// <summary>
        /// creates a new Scpi Rs232 communication object
        /// </summary>
        public ScpiRs232Communication()
        {

            _manualEvent = new ManualResetEvent(false);
        }

        #region IDisposable Members

        /// <summary>
        /// implementation of IDisposable;
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dipsose pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                DeInitialize();

                if (_manualEvent != null)
                    _manualEvent.Close();
                _manualEvent = null;





                _disposed = true;
                // The port object is disposed only on an explicit Dispose, not from the finalizer.
                if (disposing)
                    _serialport?.Dispose();
            }
        }
        /// <summary>
        /// the desctructor
        /// </summary>
        ~ScpiRs232Communication()
        {
            Dispose(false);
        }

        #endregion
        /// <summary>
        /// initializes Scpi Rs232 communication with the standard parameters (COM1, 9600) ... if a serial port exists!
        /// </summary>
        public void Initialize()
        {
            Initialize(1);

        }

        /// <summary>
        /// initialized Scpi Rs232 communication with standard parameters (9600) ... if a serial port exists!
        /// </summary>
        /// <param name="Comport">The comport number</param>
        public void Initialize(int Comport)
        {

            Initialize(Comport, 9600);

        }
        /// <summary>
        /// Initialized Scpi Rs232 communication with user defined parameters
        /// </summary>
        /// <param name="Comport">The Com-port number</param>
        /// <param name="Baud">Baudrate</param>
        public void Initialize(int Comport, int Baud)
        {

            // A second call throws, so DeInitialize must be called before initializing again.
            if (_isInitialized)
                throw new Exception("ScpiRs232Communication already initialized.");

            if (_serialport == null)
            {
                _serialport = new SerialPort();
            }
            try
            {
                // If any step here throws, the error goes to the console and the method returns
                // with IsInitialized still false, so callers must check IsInitialized rather than
                // expect an exception.
                _serialport.DataReceived += Rs232EventHandler;
                // For example, Comport 3 gives "COM3".
                _serialport.PortName = "COM" + Comport;
                _serialport.BaudRate = Baud;
                _serialport.Open();
            }
            catch (Exception e)
            {
                Console.WriteLine($"ScpiRs232Communication exception:{e}");
                return;
            }
            CommonInit();
        }


        /// <summary>
        /// do the initialization
        /// </summary>
        private void CommonInit()
        {
            // Mono's SerialPort has neither DataReceived nor its threshold (the setter throws);
            // there a reader thread started below hands what arrives to the same handler.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // DataReceived is raised as soon as a single byte is waiting, so replies may arrive
            // over several events.
            if (!mono)
                _serialport.ReceivedBytesThreshold = 1;
            _serialport.RtsEnable = true;
            _serialport.DtrEnable = true;
            // Set only after Open succeeded.
            _isInitialized = true;
            if (mono)
            {
                var port = _serialport;
                new Thread(() =>
                {
                    try
                    {
                        while (_isInitialized)
                        {
                            if (port.BytesToRead > 0) Rs232EventHandler(port, null);
                            else Thread.Sleep(10);
                        }
                    }
                    catch (Exception) { } // the port was closed under it
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// handles the serial port event (just reads anything there and evaluates it to be a scpi response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rs232EventHandler(object sender, SerialDataReceivedEventArgs e)
        {
            var iByteCount = _serialport.BytesToRead;
            // The buffer holds at least 128 chars, but only the bytes reported as waiting are
            // read.
            var cBuffer = new char[Math.Max(iByteCount, 128)];
            var iCount = _serialport.Read(cBuffer, 0, iByteCount);
            var chunk = new StringBuilder();

            chunk.Append(cBuffer);
            // Append copies the whole buffer, so the length is cut back to the chars actually
            // read. With 5 bytes waiting, 128 chars are appended and then cut to 5.
            chunk.Length = iCount;
            // Partial chunks build up across events until a terminator is seen.
            _strSCPIPartial += chunk.ToString(); ;
            EcoTrace.TraceInfo("Data received:" + _strSCPIPartial);


            // A newline at position 0 is not accepted; at least one character must come before it.
            // The whole collected text, including the terminator and anything after it, becomes
            // the response.
            if (_strSCPIPartial.IndexOf(_scpiTerminator, 0, _strSCPIPartial.Length) > 0)
            {

                _strSCPIResponse = _strSCPIPartial;
                _strSCPIPartial = "";
                EcoTrace.TraceInfo(_strSCPIResponse);
                // Releases the wait in WriteStringResponse. This handler runs on the serial port's
                // event thread, not on the caller's.
                _manualEvent.Set();

            }


        }

        #region IScpiCommunication Members
        /// <summary>
        /// Initialize if Scpi Rs232 communication is intiialized
        /// </summary>
        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// free Scpic communication
        /// </summary>
        /// 
        public void DeInitialize()
        {

            if (!_isInitialized)
                return;
            // The flag is cleared first, so a repeated call returns at once.
            _isInitialized = false;
            _serialport.Close();
            _serialport.Dispose();

        }
        /// <summary>
        /// write a scpi string via Scpi Rs232 communication
        /// </summary>
        /// <param name="writeString"></param>
        public void WriteString(string writeString)
        {


            // No terminator is added; the caller must include any line end the device expects.
            _serialport.Write(writeString);
        }
        /// <summary>
        /// Write a scpi string via Scpi Rs232 communication and wait for an answer
        /// </summary>
        /// <param name="writeString">the scpi string to be transmitted</param>
        /// <returns>the answer of the device</returns>
        public string WriteStringResponse(string writeString)
        {
            // Clearing the response and resetting the event before writing keeps an earlier reply
            // from ending this wait.
            _strSCPIResponse = "";
            _manualEvent.Reset();


            _serialport.Write(writeString);
            // Waits up to ScpiResponseTimeout milliseconds, 5000 by default. On timeout no
            // exception is thrown; the text "Time out" is returned instead.
            if (!_manualEvent.WaitOne(ScpiResponseTimeout, false))
            {
                Console.WriteLine("Response timeout");
                _strSCPIResponse = "Time out";
            }

            return _strSCPIResponse;
        }

        /// <summary>
        /// not supported, just checks if we are connected
        /// </summary>
        public void Connect()
        {
            if (!IsInitialized)
                throw new ApplicationException("Unable to connect SCPI, Scpi Communication  is not initialzed");

            if (!ScpiEngine.IsConnected(this))
                throw new ApplicationException("Unable to connect SCPI,ScpiEngine is not connected");
        }

        /// <summary>
        /// not supported, if already connected, returns this
        /// </summary>
        /// <param name="phy"></param>
        /// <returns></returns>
        public IScpiCommunication Connect(IScpiCommunication phy)
        {
            // Returns null instead of throwing when either check fails.
            return IsInitialized && ScpiEngine.IsConnected(phy) == true ? this : null;
        }
        #endregion
    }
}

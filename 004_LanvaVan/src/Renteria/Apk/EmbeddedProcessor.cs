using System;
using System.Diagnostics;
using System.Threading;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// The processor of the USB interface of one connection: its type, whether an instrument is
    /// behind it, and whether its embedded application is running.
    /// </summary>
    public class EmbeddedProcessor
    {
        private readonly RenteriaConnection _connection;

        internal EmbeddedProcessor(RenteriaConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Processor type as read by <see cref="RenteriaConnection.CheckConnection"/>.
        /// </summary>
        public ProcessorType ProcessorType
        {
            get { return _connection.RenteriaConnectionInfo.Processor; }
        }

        public bool DummyInstrument
        {
            get { return _connection.RenteriaConnectionInfo.DummyInstrument; }
        }

        /// <summary>
        /// Polls the AST status until it is OK or msTimeOut has passed and returns the last status
        /// read. USB timeouts count as Error, because the processor may not answer while it starts.
        /// </summary>
        public ASTStatus WaitOnAlive(long msTimeOut, int msCheckTime, Action<ASTStatus, long> callback)
        {
            if (_connection.RenteriaConnectionInfo.Processor == ProcessorType.Unknown)
            {
                _connection.CheckConnection();
            }
            DriverIO driver = DriverIO.CreateDriver(_connection.RenteriaConnectionInfo.Driver);
            IIF iif = IFxxx.CreateProtocol(_connection.RenteriaConnectionInfo.Processor, driver);
            ASTStatus status = ASTStatus.Error;
            try
            {
                iif.Initialize(_connection.RenteriaConnectionInfo.Address);
                Stopwatch stopwatch = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        status = iif.ReadAstStatus();
                    }
                    catch (USBTimeoutException)
                    {
                        status = ASTStatus.Error;
                    }
                    if (status == ASTStatus.OK || stopwatch.ElapsedMilliseconds >= msTimeOut)
                    {
                        return status;
                    }
                    if (callback != null)
                    {
                        callback(status, stopwatch.ElapsedMilliseconds);
                    }
                    Thread.Sleep(msCheckTime);
                }
            }
            finally
            {
                if (iif.IsInitialized)
                {
                    iif.DeInitialize();
                }
                driver.Release();
            }
        }
    }
}

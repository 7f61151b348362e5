using System;
using System.Linq;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.RenteriaConnectionService;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps the connection with one instrument. Made without a connection, it finds the
    /// instrument when ConnectRenteria is called; until then RenteriaConnection_sdk is null.
    /// </summary>
    [ComDefaultInterface(typeof(IRenteriaConnection))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RenteriaConnection : IRenteriaConnection
    {
        public RenteriaConnection()
        {
        }

        public RenteriaConnection(Apk.RenteriaConnection renteriaConnection_sdk)
        {
            this.RenteriaConnection_sdk = renteriaConnection_sdk;
        }

        internal Apk.RenteriaConnection RenteriaConnection_sdk { get; private set; }

        private string _embeddedExeFileToStart;
        /// <summary>
        /// When set, ConnectRenteria uploads this file to the instrument found; when empty, the
        /// application already on the instrument is used.
        /// </summary>
        public string EmbeddedExeFileToStart
        {
            get { return _embeddedExeFileToStart; }
            set { _embeddedExeFileToStart = value; }
        }

        public bool IsConnected
        {
            get { return RenteriaConnection_sdk != null && RenteriaConnection_sdk.IsConnected; }
        }

        /// <summary>
        /// Connects to the instrument with this serial number; an empty serial takes the first
        /// instrument found. An instrument found earlier is kept and only connected again.
        /// </summary>
        public void ConnectRenteria(string serial)
        {
            if (RenteriaConnection_sdk == null)
                RenteriaConnection_sdk = FindConnection(serial);
            RenteriaConnection_sdk.Connect();
            // A connection given to the constructor has not read its EEPROM yet; registration
            // needs the serial number from it.
            RenteriaConnection_sdk.ReadAndCacheEEProm();
        }

        private Apk.RenteriaConnection FindConnection(string serial)
        {
            var upLoadSettings = FirmwareUploadSettings.CreateFirmwareUploadSettings(false, false);
            bool upload = !string.IsNullOrEmpty(EmbeddedExeFileToStart);
            if (upload)
            {
                foreach (ProcessorType processorType in Enum.GetValues(typeof(ProcessorType)))
                    upLoadSettings.EmbeddedExefiles[processorType] = EmbeddedExeFileToStart;
            }

            var connections = FirmwareUploadManager.CreateFirmwareUploadManager(upLoadSettings, upload)
                .DetectRenteriaConnections(true).ToList();

            // The EEPROM holds the serial number, which registration needs as well.
            foreach (var connection in connections)
            {
                connection.ReadAndCacheEEProm();
                if (string.IsNullOrEmpty(serial)
                    || serial.Equals(connection.RenteriaConnectionInfo.InstrumentId.SerialUsedInUI))
                    return connection;
            }

            if (string.IsNullOrEmpty(serial))
                throw new ApplicationException("No instrument found");
            throw new ApplicationException(string.Format("Instrument {0} not found", serial));
        }

        /// <summary>
        /// Number of objects the embedded application holds; compared before and after a session
        /// it shows objects that were not released.
        /// </summary>
        public int EmbeddedObjectCount
        {
            get { return RenteriaConnection_sdk.Ast.GetObjectCounter(); }
        }

        public void Disconnect()
        {
            if (RenteriaConnection_sdk != null)
                RenteriaConnection_sdk.Disconnect();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanvaVan.Renteria.Sdk.MultiRenteria
{
    /// <summary>
    /// Static extension class which adds several methods to work with multiple renterias.
    /// </summary>
    public static class RenteriaConnectionExtensions
    {
        #region Private methods and classes

        /// <summary>
        /// Uploads are always synchronous, so detection returns only after any upload has finished.
        /// </summary>
        private static RenteriaConnectionService.FirmwareUploadManager CreateFirmwareUploadManager(
            RenteriaConnectionService.FirmwareUploadSettings upLoadSettings,
            bool automaticUpload = false)
        {
            return new RenteriaConnectionService.FirmwareUploadManager
            {
                AutomaticUpload = automaticUpload,
                AsyncUpload = false,
                FirmwareUploadSettings = upLoadSettings
            };
        }
        #endregion

        /// <summary>
        /// Detects the Renteria instruments
        /// </summary>
        /// <param name="instrumentDummy"></param>
        /// <param name="app">Software</param>
        /// <param name="embFolder">The folder of the embedded files</param>
        /// <param name="readSerialNr">True if the serial number should be read</param>
        /// <returns>A list of the Renteria instruments</returns>
        public static List<IInstrument> DetectInstruments(this IInstrument instrumentDummy, string app, string embFolder, bool readSerialNr = false)
        {
            // Firmware settings are built from the app name, with one executable path per
            // processor type taken from the embedded folder.
            var upLoadSettings = RenteriaConnectionService.FirmwareUploadSettings.CreateFirmwareUploadSettings(
                                                                false,
                                                                app,
                                                                LanvaVan.Renteria.Apk.EmbeddedApplication.GetMinRequiredAdkVersion,
                                                                false);

            upLoadSettings.EmbeddedExefiles[Renteria.ProcessorType.USB_IF030] = System.IO.Path.Combine(embFolder, Renteria.Apk.RenteriaConnection.DetermineExeFilename(app, Renteria.ProcessorType.USB_IF030));
            upLoadSettings.EmbeddedExefiles[Renteria.ProcessorType.USB_IF040] = System.IO.Path.Combine(embFolder, Renteria.Apk.RenteriaConnection.DetermineExeFilename(app, Renteria.ProcessorType.USB_IF040));
            upLoadSettings.EmbeddedExefiles[Renteria.ProcessorType.USB_IF050] = System.IO.Path.Combine(embFolder, Renteria.Apk.RenteriaConnection.DetermineExeFilename(app, Renteria.ProcessorType.USB_IF050));
            upLoadSettings.EmbeddedExefiles[Renteria.ProcessorType.USB_IF041] = System.IO.Path.Combine(embFolder, Renteria.Apk.RenteriaConnection.DetermineExeFilename(app, Renteria.ProcessorType.USB_IF041));
            upLoadSettings.RequiredAppName = Renteria.Apk.RenteriaConnection.DetermineAppName(app);


            // Detection is a blocking call. Automatic upload follows readSerialNr, so asking for
            // serial numbers also allows firmware uploads.
            var renteriaProcessors = CreateFirmwareUploadManager(upLoadSettings, readSerialNr).DetectRenteriaConnections(true).ToList();

            // The EEPROMs are read in parallel and the method waits for all of them; serial
            // numbers are unavailable before this finishes.
            if (readSerialNr) Task.WaitAll(renteriaProcessors.Select(c => Task.Run(() => c.ReadAndCacheEEProm())).ToArray());

            var result = new List<IInstrument>();

            foreach (var con in renteriaProcessors)
            {
                result.Add(new Instrument(new Renteria.Sdk.RenteriaConnection(con)));
            }

            return result;
        }

        /// <summary>
        /// Retrieves the serialnumber of an Renteria connection
        /// </summary>
        /// <param name="connection">The Renteria connection</param>
        /// <returns>The serialnumber of the Renteria instrument</returns>
        public static string GetSerialNumber(this RenteriaConnection connection)
        {
            // Returns "-" when any link of the chain is missing; callers treat "-" as "no serial".
            return (connection.RenteriaConnection_sdk?.RenteriaConnectionInfo?.InstrumentId?.SerialUsedInUI ?? "-");
        }

        /// <summary>
        /// Retrieves the serialnumber of an Renteria instrument
        /// </summary>
        /// <param name="instrument">The instrument</param>
        /// <returns>The serialnumber of the Renteria instrument</returns>
        public static string GetSerialNumber(this IInstrument instrument)
        {
            // Also returns "-" when the instrument has no connection.
            return instrument.RenteriaConnection?.GetSerialNumber() ?? "-";
        }

        /// <summary>
        /// Retrieves the embedded application information
        /// </summary>
        /// <param name="connection">The Renteria connection</param>
        /// <returns>The embedded appliation information of the Renteria instrument: e.g. NOVA-1.10.0.RC1</returns>
        public static string GetEmbeddedAppInfo(this RenteriaConnection connection)
        {
            // Throws if the connection or its info is missing. Example result: "NOVA-1.10.0.RC1".
            var info = connection.RenteriaConnection_sdk.RenteriaConnectionInfo;
            return string.Format("{0}-{1}", info.ApplicationName, info.ApplicationVersion);
        }

        /// <summary>
        /// Load a procedure on the Renteria instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="procedureFileName">The procedure file.</param>
        /// <returns>The procedure object</returns>
        /// <exception cref="System.InvalidOperationException">Cannot clone procedure on instrument with no serialnumber attached. </exception>
        public static IProcedure PrepareProcedure(this IInstrument instrument,  string procedureFileName)
        {
            var serial = instrument.GetSerialNumber();

            // A serial number is needed to pick the per-instrument default instance used while
            // loading.
            if (serial.Equals("-"))
                throw new InvalidOperationException("Cannot clone procedure on instrument with no serialnumber attached.");

            // DefaultInstance is process-wide, so the swap, the load and the restore are
            // serialized to keep parallel preparations from loading against the wrong instrument.
            lock (_lockObject)
            {
                var currentDefInstance = TheRenteria.DefaultInstance;
            
                TheRenteria.DefaultInstance = TheRenteria.GetInstance(serial);            
                // The previous default instance is restored even if the load throws.
                IProcedure procedure;
                try
                {
                    procedure = instrument.LoadProcedure(procedureFileName);
                }
                finally
                {
                    TheRenteria.DefaultInstance = currentDefInstance;
                }

                return procedure;
            }
        }

        private static object _lockObject = new object();

        /// <summary>
        /// Synchronous execution of a procedure on an instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="procedureFileName">The procedure file name.</param>
        /// <exception cref="System.ApplicationException">Cannot start procedure multiple times</exception>
        /// <exception cref="AggregateException">From Measurement Engine.</exception>
        public static IProcedure Measure(this IInstrument instrument, string procedureFileName)
        {          
            var procedure = instrument.PrepareProcedure(procedureFileName);
            instrument.Measure(procedure);
            return procedure;
        }

        /// <summary>
        /// Asynchronous execution of a procedure on an instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="procedureFileName">The procedure file name.</param>
        /// <exception cref="System.ApplicationException">Cannot start procedure multiple times</exception>
        /// <exception cref="AggregateException">From Measurement Engine.</exception>
        public static async Task<IProcedure> MeasureAsync(this IInstrument instrument, string procedureFileName)
        {
            var procedure = instrument.PrepareProcedure(procedureFileName);
            return await instrument.MeasureAsync(procedure);
        }

      

        /// <summary>
        /// Synchronous execution of a procedure on an instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="procedure">The procedure.</param>
        public static IProcedure Measure(this IInstrument instrument, IProcedure procedure)
        {
            // Blocks the calling thread, polling every second until the engine leaves Start and
            // Run; engine exceptions are thrown by Measure.
            procedure.Measure();

            while (procedure.IsMeasuring)
            {
                System.Threading.Thread.Sleep(1000);
            }

            return procedure;
        }

        /// <summary>
        /// Asynchronous execution of a procedure on an instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="procedure">The procedure.</param>
        public async static Task<IProcedure> MeasureAsync(this IInstrument instrument, IProcedure procedure)
        {
            // Works only with the concrete Procedure type; any other IProcedure implementation
            // throws InvalidCastException.
            await ((Procedure)procedure).MeasureAsync();
            return procedure;
        }
    }
}

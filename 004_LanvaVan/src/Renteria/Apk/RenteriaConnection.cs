using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaConnectionService;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// Communication stack of a connected instrument: the USB driver, the interface protocol (IIF),
    /// the data transfer layer and the function call layer built on it.
    /// </summary>
    public class AstCommunication
    {
        internal AstCommunication(IIF iif, DataTransferLayer dataTransferLayer, FunctionCallLayer functionCallLayer)
        {
            IIF = iif;
            DataTransferLayer = dataTransferLayer;
            FunctionCallLayer = functionCallLayer;
        }

        public IIF IIF { get; private set; }

        public DataTransferLayer DataTransferLayer { get; private set; }

        public FunctionCallLayer FunctionCallLayer { get; private set; }
    }

    /// <summary>
    /// The embedded application (AST) of a connected instrument. Its values are read and written
    /// in the AST group (get 15, set 16).
    /// </summary>
    public class AST : EmbObjectBase
    {
        internal AST(AstCommunication communication, ProcessorType processorType)
            : base(communication.FunctionCallLayer)
        {
            InitializeIndices(FGH.AST.GroupId, (short)FGH.AST.FunctionId.Ast_SetValue, (short)FGH.AST.FunctionId.Ast_GetValue);
            Communication = communication;
            ProcessorType = processorType;
        }

        /// <summary>
        /// The embedded application is not created by the host, so nothing is released.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
        }

        public AstCommunication Communication { get; private set; }

        public ProcessorType ProcessorType { get; private set; }

        /// <summary>
        /// Sets the time between polls for a function result, until <see cref="PopPollTime"/>.
        /// </summary>
        public void PushPollTime(short msec)
        {
            Communication.FunctionCallLayer.PushPollTime(msec);
        }

        public short PopPollTime()
        {
            return Communication.FunctionCallLayer.PopPollTime();
        }

        /// <summary>
        /// Number of embedded objects alive in the embedded application.
        /// </summary>
        public int GetObjectCounter()
        {
            object[] parameters = { 0 };
            Communication.FunctionCallLayer.CallEmbeddedFunction(FGH.AST.GroupId, (short)FGH.AST.FunctionId.Ast_GetObjectCounter, ref parameters);
            return Convert.ToInt32(parameters[0]);
        }

        /// <summary>
        /// Bytes of memory still free in the embedded application (AST value 9).
        /// </summary>
        public uint GetFreeMemory()
        {
            return GetValue(ValueIdFreeMemory).uint32;
        }

        /// <summary>
        /// Size in bytes of the largest block the embedded application can still allocate at once
        /// (AST value 10).
        /// </summary>
        public uint GetMaxAllocatable()
        {
            return GetValue(ValueIdMaxAllocatable).uint32;
        }

        // AST value ids 2 to 8 are taken by the TimeStamper.
        private const int ValueIdFreeMemory = 9;
        private const int ValueIdMaxAllocatable = 10;

        /// <summary>
        /// The time stamper (elapsed time, timers) of the embedded application.
        /// </summary>
        public TimeStamper GetTimeStamper()
        {
            return new TimeStamper(this);
        }
    }

    /// <summary>
    /// The connection to one instrument over USB. <see cref="Connect"/> opens the driver and builds
    /// the communication stack; <see cref="Disconnect"/> takes it down again.
    /// </summary>
    public class RenteriaConnection : IDisposable
    {
        private DriverIO _driver;
        private IIF _iif;
        private DataTransferLayer _dataTransferLayer;
        private FunctionCallLayer _functionCallLayer;

        public RenteriaConnection(RenteriaConnectionInfo renteriaConnectionInfo)
        {
            if (renteriaConnectionInfo == null)
            {
                throw new ArgumentNullException("renteriaConnectionInfo");
            }
            RenteriaConnectionInfo = renteriaConnectionInfo;
        }

        public RenteriaConnectionInfo RenteriaConnectionInfo { get; private set; }

        /// <summary>
        /// The embedded application; null while not connected.
        /// </summary>
        public AST Ast { get; private set; }

        public bool IsConnected
        {
            get { return _functionCallLayer != null && _functionCallLayer.IsInitialized; }
        }

        /// <summary>
        /// Opens the driver and reads which processor the instrument has and whether an instrument
        /// is behind the interface; the driver is closed again afterwards.
        /// </summary>
        public void CheckConnection()
        {
            DriverIO driver = DriverIO.CreateDriver(RenteriaConnectionInfo.Driver);
            try
            {
                driver.Initialize(RenteriaConnectionInfo.Address);
                RenteriaConnectionInfo.Processor = driver.GetProcessorType();
                RenteriaConnectionInfo.DummyInstrument = driver.GetDummyInstrument();
            }
            finally
            {
                driver.DeInitialize();
                driver.Release();
            }
        }

        /// <summary>
        /// Builds the communication stack to the embedded application. Without an instrument the
        /// driver cannot be opened and this throws; nothing stays open then.
        /// </summary>
        public void Connect()
        {
            if (IsConnected)
            {
                return;
            }
            if (RenteriaConnectionInfo.Processor == ProcessorType.Unknown)
            {
                CheckConnection();
            }
            try
            {
                _driver = DriverIO.CreateDriver(RenteriaConnectionInfo.Driver);
                _iif = IFxxx.CreateProtocol(RenteriaConnectionInfo.Processor, _driver);
                _iif.Initialize(RenteriaConnectionInfo.Address);

                _dataTransferLayer = new DataTransferLayer();
                _dataTransferLayer.InitializeDataTransferLayer(_iif);

                _functionCallLayer = new FunctionCallLayer();
                _functionCallLayer.InitializeFunctionCallLayer(_dataTransferLayer);

                Ast = new AST(new AstCommunication(_iif, _dataTransferLayer, _functionCallLayer), RenteriaConnectionInfo.Processor);
            }
            catch
            {
                Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Takes the communication stack down, top layer first.
        /// </summary>
        public void Disconnect()
        {
            if (Ast != null)
            {
                Ast.Release();
                Ast = null;
            }
            if (_functionCallLayer != null)
            {
                try
                {
                    _functionCallLayer.DeInitializeFunctionCallLayer();
                }
                catch (Exception ex)
                {
                    EcoTrace.TraceError("RenteriaConnection.Disconnect exception : {0}", ex.Message);
                }
                _functionCallLayer.Release();
                _functionCallLayer = null;
            }
            if (_dataTransferLayer != null)
            {
                _dataTransferLayer.Release();
                _dataTransferLayer = null;
            }
            if (_iif != null)
            {
                if (_iif.IsInitialized)
                {
                    _iif.DeInitialize();
                }
                _iif = null;
            }
            if (_driver != null)
            {
                _driver.Release();
                _driver = null;
            }
        }

        /// <summary>
        /// Bytes per write while uploading an embedded application.
        /// </summary>
        private const int UploadBlockSize = 1024;

        /// <summary>
        /// Time in ms the processor gets to start an uploaded application.
        /// </summary>
        private const long StartApplicationTimeout = 20000;

        private EmbeddedProcessor _embeddedProcessor;

        /// <summary>
        /// The processor of the USB interface; usable before <see cref="Connect"/>.
        /// </summary>
        public EmbeddedProcessor EmbeddedProcessor
        {
            get
            {
                if (_embeddedProcessor == null)
                {
                    _embeddedProcessor = new EmbeddedProcessor(this);
                }
                return _embeddedProcessor;
            }
        }

        /// <summary>
        /// Raised while uploading; the value is the number of bytes sent so far.
        /// </summary>
        public event ValueEventHandler<long> UploadEmbeddedApplicationProgress;

        /// <summary>
        /// Raised when the embedded processor is reset.
        /// </summary>
        public event EventHandler ResetProgress;

        /// <summary>
        /// Size in bytes of the application being uploaded; 0 while none is.
        /// </summary>
        public long BytesToUpload { get; private set; }

        /// <summary>
        /// Connects and makes sure the required application runs: the processor is reset first
        /// when asked (and always on a retry), and the executable is uploaded and started when
        /// another application or an older version runs. The executable comes from
        /// resourceAssembly when one is given, else from the file exeFile.
        /// </summary>
        public void TotalConnect(string requiredAppName, Version requiredVersion, bool resetAtStartup, string exeFile, Assembly resourceAssembly, bool retry)
        {
            if (resetAtStartup || retry)
            {
                Disconnect();
                ResetEmbeddedProcessor();
            }
            Connect();
            ReadEmbeddedApplication();
            if (IsRequiredApplication(requiredAppName, requiredVersion))
            {
                return;
            }
            UploadEmbeddedApplication(ReadExecutable(exeFile, resourceAssembly), ExecutableName(exeFile));
            Disconnect();
            if (EmbeddedProcessor.WaitOnAlive(StartApplicationTimeout, 100, null) != ASTStatus.OK)
            {
                throw new ApkExceptionNotConnected();
            }
            Connect();
            ReadEmbeddedApplication();
            if (!IsRequiredApplication(requiredAppName, requiredVersion))
            {
                throw new AppLoaderVersionException(string.Format("{0} {1} runs after uploading {2}; required is {3} {4}.",
                    RenteriaConnectionInfo.ApplicationName, RenteriaConnectionInfo.ApplicationVersion, exeFile, requiredAppName, requiredVersion));
            }
        }

        private bool IsRequiredApplication(string requiredAppName, Version requiredVersion)
        {
            if (!string.IsNullOrEmpty(requiredAppName) &&
                !string.Equals(requiredAppName, RenteriaConnectionInfo.ApplicationName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return requiredVersion == null ||
                   (RenteriaConnectionInfo.ApplicationVersion != null && RenteriaConnectionInfo.ApplicationVersion >= requiredVersion);
        }

        /// <summary>
        /// Hard-resets the embedded processor and waits until its AST runs again.
        /// </summary>
        private void ResetEmbeddedProcessor()
        {
            if (RenteriaConnectionInfo.Processor == ProcessorType.Unknown)
            {
                CheckConnection();
            }
            if (ResetProgress != null)
            {
                ResetProgress(this, EventArgs.Empty);
            }
            DriverIO driver = DriverIO.CreateDriver(RenteriaConnectionInfo.Driver);
            IIF iif = IFxxx.CreateProtocol(RenteriaConnectionInfo.Processor, driver);
            try
            {
                iif.Initialize(RenteriaConnectionInfo.Address);
                iif.PlReset();
                iif.WaitOnReset();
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

        private static byte[] ReadExecutable(string exeFile, Assembly resourceAssembly)
        {
            if (resourceAssembly == null)
            {
                return File.ReadAllBytes(exeFile);
            }
            string name = ExecutableName(exeFile);
            string resourceName = resourceAssembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                throw new FileNotFoundException(string.Format("Embedded resource {0} not found in {1}", name, resourceAssembly.GetName().Name), name);
            }
            using (Stream stream = resourceAssembly.GetManifestResourceStream(resourceName))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// File name part of a path written with either separator (the names in
        /// <see cref="TheRenteria.GetEmbeddedFileName"/> use backslashes).
        /// </summary>
        private static string ExecutableName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// Writes the executable to the file system of the embedded processor and starts it.
        /// </summary>
        private void UploadEmbeddedApplication(byte[] executable, string fileName)
        {
            FunctionCallLayer fcl = Ast.Communication.FunctionCallLayer;
            BytesToUpload = executable.Length;
            try
            {
                object[] parameters = { fileName, (int)(EmbFileOpen.Create | EmbFileOpen.WriteOnly), 0 };
                fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.OpenFile, ref parameters);
                int handle = Convert.ToInt32(parameters[2]);
                if (handle == 0)
                {
                    throw new ApkException("Cannot open embedded file " + fileName);
                }
                try
                {
                    long sent = 0;
                    while (sent < executable.Length)
                    {
                        byte[] block = executable.Skip((int)sent).Take(UploadBlockSize).ToArray();
                        parameters = new object[] { handle, block, 0 };
                        fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.WriteFile, ref parameters);
                        if (Convert.ToInt32(parameters[2]) != block.Length)
                        {
                            throw new ApkException("Cannot write embedded file " + fileName);
                        }
                        sent += block.Length;
                        if (UploadEmbeddedApplicationProgress != null)
                        {
                            UploadEmbeddedApplicationProgress(this, new ValueEventArgs<long>(sent));
                        }
                    }
                }
                finally
                {
                    parameters = new object[] { handle };
                    fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.CloseFile, ref parameters);
                }
                parameters = new object[] { fileName, 0 };
                fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.ExecuteFile, ref parameters);
                if (Convert.ToInt32(parameters[1]) != 0)
                {
                    throw new ApkException(string.Format("Cannot start embedded file {0}: {1}", fileName, parameters[1]));
                }
            }
            finally
            {
                BytesToUpload = 0;
            }
        }

        /// <summary>
        /// Reads name and version of the running application into the connection info.
        /// </summary>
        public void ReadEmbeddedApplication()
        {
            RenteriaConnectionInfo.ApplicationName = ReadAstString(FGH.AST.FunctionId.Ast_GetAppName);
            Version version;
            RenteriaConnectionInfo.ApplicationVersion =
                Version.TryParse(ReadAstString(FGH.AST.FunctionId.Ast_GetAppVersion), out version) ? version : null;
        }

        private string ReadAstString(int functionId)
        {
            if (!IsConnected)
            {
                throw new ApkExceptionNotConnected();
            }
            object[] parameters = { new string('-', 100) };
            Ast.Communication.FunctionCallLayer.CallEmbeddedFunction(FGH.AST.GroupId, (short)functionId, ref parameters);
            return Convert.ToString(parameters[0]);
        }

        /// <summary>
        /// Reads the instrument EEPROM into the connection info. A checksum stored with its two
        /// bytes exchanged is written back corrected when fixChecksumSwapError is set; any other
        /// checksum error throws when throwOnChecksumError is set.
        /// </summary>
        public void ReadEEProm(bool throwOnChecksumError, bool fixChecksumSwapError)
        {
            if (!IsConnected)
            {
                throw new ApkExceptionNotConnected();
            }
            EEProm eeprom = new EEProm(new AtsSelectionData(ATSModuleType.MainInstrument, 0,
                ATSLocalDeviceSelect.EEProm_InstrumentAdc750r5, Ast.Communication.FunctionCallLayer));
            eeprom.ReadFromEEProm(false);
            if (!eeprom.IsChecksumOk())
            {
                if (fixChecksumSwapError && eeprom.IsChecksumSwapped())
                {
                    eeprom.SwapChecksum();
                    eeprom.WriteToEEProm(false);
                }
                else if (throwOnChecksumError)
                {
                    throw new InvalidCheckSumException(FirmwareUploadManager.ChecksumErrorString, true);
                }
            }
            EEPromInstrument eepromInstrument = EEPromInstrument.CreateEEPromInstrument(eeprom);
            RenteriaConnectionInfo.EEPromHeader = eeprom.InformationHeader;
            RenteriaConnectionInfo.EEPromInstrument = eepromInstrument;
            RenteriaConnectionInfo.Instrument = eepromInstrument.Instrument;
            RenteriaConnectionInfo.InstrumentId = eepromInstrument.CreateInstrumentId(eeprom.InformationHeader.SerialNumber);
        }

        /// <summary>
        /// Reads the instrument EEPROM once; connects for it when not connected.
        /// </summary>
        public void ReadAndCacheEEProm()
        {
            if (RenteriaConnectionInfo.InstrumentId == null)
            {
                WhileConnected(() => ReadEEProm(true, true));
            }
        }

        /// <summary>
        /// Reads name and version of the running application once; connects for it when not
        /// connected.
        /// </summary>
        public void ReadAndCacheEmbeddedApplicationInfo()
        {
            if (RenteriaConnectionInfo.ApplicationName == null)
            {
                WhileConnected(ReadEmbeddedApplication);
            }
        }

        private void WhileConnected(Action action)
        {
            bool wasConnected = IsConnected;
            if (!wasConnected)
            {
                Connect();
            }
            try
            {
                action();
            }
            finally
            {
                if (!wasConnected)
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// False when the firmware of the USB interface, as its NOVA driver reports it, is older
        /// than the minimum required; true when it is new enough or not reported.
        /// </summary>
        public bool CheckUsbFirmware()
        {
            if (RenteriaConnectionInfo.Driver != UsbDriverType.WINUSB && RenteriaConnectionInfo.Driver != UsbDriverType.CYUSB)
            {
                return true;
            }
            Version firmware;
            if (_iif == null || !Version.TryParse(_iif.Firmware ?? string.Empty, out firmware))
            {
                return true;
            }
            return firmware >= EmbeddedApplication.GetMinRequiredFirmwareVersion;
        }

        /// <summary>
        /// True when the CPLD of the instrument works with the inserted interface. Only the IF030
        /// is known to work with every CPLD; the CPLD revision itself cannot be read here.
        /// </summary>
        public bool CheckCPLDVersion()
        {
            if (RenteriaConnectionInfo.Processor == ProcessorType.USB_IF030)
            {
                return true;
            }
            throw new NotSupportedException("The CPLD version of the instrument cannot be read.");
        }

        /// <summary>
        /// File name of the executable of an application (ADK, ADV, AST) for a processor type.
        /// </summary>
        public static string DetermineExeFilename(string app, ProcessorType processorType)
        {
            return ExecutableName(TheRenteria.GetEmbeddedFileName(processorType, app));
        }

        /// <summary>
        /// Application name as the embedded processor reports it.
        /// </summary>
        public static string DetermineAppName(string app)
        {
            return app.ToUpper();
        }

        public void Dispose()
        {
            Disconnect();
        }

        public override string ToString()
        {
            return RenteriaConnectionInfo.ToString();
        }
    }
}

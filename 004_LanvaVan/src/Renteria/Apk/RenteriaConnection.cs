using System;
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

/*
 * Finds USB-attached instruments, probes each one, keeps a list of those that answer, and can
 * upload and verify their embedded application, reporting every step through events. A
 * UsbConnectionDetector raises plug and unplug notifications per driver type, which the handlers
 * route into PnPDeviceConnected and PnPDeviceDisconnected. Connecting checks for conflicting
 * processes, probes the device in InitializeConnection, records it in ConnectedDevices and, if
 * AutomaticUpload is set, starts UploadFirmware. ConnectedDevices is shared by detector callbacks,
 * parallel scans and upload threads, and writes to it are guarded by _devicesLock, while _lock
 * serializes DetectDevices, Start and Stop. Failures while probing or uploading are passed to
 * DeviceException rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Diagnostics;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Properties;
using LanvaVan.Renteria.AutolabConnectionService;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
  public class FirmwareUploadManager : IDisposable
  {
    public static readonly String ChecksumErrorString = Resource.ChecksumError;
    /// <summary>
    /// ECOUSB devices get the lowest free address from 0 to 7; a ninth ECOUSB device finds none and
    /// is rejected in InitializeConnection.
    /// </summary>
    private const short _maxAddress = 8;

    private const long _usbEnumerationTimeout_ms = 20000; //timeout for IF030 USB handshake in ms
    /// <summary>
    /// Wait limit handed to WaitOnAlive in UploadFirmware; if the processor is not alive within it,
    /// the device is reported as not connected and no upload is tried.
    /// </summary>
    private const long _if030ConnectionTimeout_ms = 20000; //timeout in ms

    /// <summary>
    /// Held by DetectDevices, Start and Stop; Start calls DetectDevices while holding it, which
    /// works because a C# lock is re-entrant on the same thread.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Guards changes to ConnectedDevices, which are made from detector callbacks, Parallel.ForEach
    /// workers and tasks.
    /// </summary>
    private readonly object _devicesLock = new object();

    /// <summary>
    /// Process names or main window titles that block connecting a device; callers fill it through
    /// ConflictingProcesses.
    /// </summary>
    private readonly List<string> _conflictingProcesses = new List<string>();

    public event ValueEventHandler<RenteriaConnectionException> DeviceException;
    /// <summary>
    /// Raised from whatever thread hit the failure, so handlers may run on upload threads, tasks or
    /// detector callbacks.
    /// </summary>
    protected void OnDeviceException(RenteriaConnectionException ex)
    {
      if (DeviceException != null)
        DeviceException(this, new ValueEventArgs<RenteriaConnectionException>(ex));
    }

    public event ValueEventHandler<RenteriaConnectionInfo> DeviceInitializing;
    protected void OnDeviceInitializing(RenteriaConnectionInfo info)
    {
      if (DeviceInitializing != null)
        DeviceInitializing(this, new ValueEventArgs<RenteriaConnectionInfo>(info));
    }

    public event ValueEventHandler<RenteriaConnectionInfo> DeviceConnected;
    protected void OnDeviceConnected(RenteriaConnectionInfo info)
    {
      if (DeviceConnected != null)
        DeviceConnected(this, new ValueEventArgs<RenteriaConnectionInfo>(info));
    }

    public event ValueEventHandler<RenteriaConnectionInfo> DeviceDisconnected;
    protected void OnDeviceDisconnected(RenteriaConnectionInfo info)
    {
      if (DeviceDisconnected != null)
        DeviceDisconnected(this, new ValueEventArgs<RenteriaConnectionInfo>(info));
    }

    public event ValueEventHandler<RenteriaConnectionInfo> DeviceResetProgress;
    protected void OnDeviceResetProgress(RenteriaConnectionInfo info)
    {
      if (DeviceResetProgress != null)
        DeviceResetProgress(this, new ValueEventArgs<RenteriaConnectionInfo>(info));
    }

    public event ValueEventHandler<RenteriaConnectionUploadProgress> DeviceUploadProgress;
    protected void OnDeviceUploadProgress(RenteriaConnectionUploadProgress progress)
    {
      if (DeviceUploadProgress != null)
        DeviceUploadProgress(this, new ValueEventArgs<RenteriaConnectionUploadProgress>(progress));
    }
    public event ValueEventHandler<RenteriaConnectionInfo> DeviceUploaded;
    protected void OnDeviceUploaded(RenteriaConnectionInfo info)
    {
      if (DeviceUploaded != null)
        DeviceUploaded(this, new ValueEventArgs<RenteriaConnectionInfo>(info));
    }
    public event System.ComponentModel.CancelEventHandler RenteriaConflictingProcesses;

    /// <summary>
    /// With no subscriber Cancel stays false, so CheckForConflictingProcesses returns true and
    /// connecting goes on; a handler that sets Cancel stops the device from being connected.
    /// </summary>
    private bool OnRenteriaConflictingProcesses(string message)
    {
      var args = new CancelEventArgs<string>(message);
      if (RenteriaConflictingProcesses != null)
      {
        RenteriaConflictingProcesses(this, args);
      }
      return args.Cancel;
    }

    public event EventHandler OutdatedDriverDetected;
    protected void OnOutdatedDriverDetected()
    {
      if (OutdatedDriverDetected != null)
        OutdatedDriverDetected(this, EventArgs.Empty);
    }

    /// <summary>
    /// Defaults here are automatic, threaded uploads with sequential detection;
    /// CreateFirmwareUploadManager overrides them to synchronous uploads and no automatic upload
    /// unless asked.
    /// </summary>
    public FirmwareUploadManager()
    {
      AutomaticUpload = true;
      AsyncUpload = true;
      AsyncProcess = false;
      ConnectedDevices = new List<RenteriaConnectionInfo>();
      UsbConnectionDetector = new UsbConnectionDetector();
      UsbConnectionDetector.EcoLoadDeviceConnected += _usbConnectionDetector_EcoLoadDeviceConnected;
      UsbConnectionDetector.EcoUsbDeviceConnected += _usbConnectionDetector_EcoUsbDeviceConnected;
      UsbConnectionDetector.EcoUsbDeviceDisconnected += _usbConnectionDetector_EcoUsbDeviceDisconnected;
      UsbConnectionDetector.CypressUsbDeviceConnected += _usbConnectionDetector_CypressUsbDeviceConnected;
      UsbConnectionDetector.WinusbDeviceConnected += _usbConnectionDetector_WinusbDeviceConnected;
      UsbConnectionDetector.WinusbDeviceDisconnected += _usbConnectionDetector_WinusbDeviceDisconnected;
    }

    /// <summary>
    /// Initial scan of devices already present. It throws if any device is already recorded, so it
    /// can only run again while ConnectedDevices is empty. ECOUSB devices are always handled one
    /// after another; WINUSB devices run in parallel only when AsyncProcess is set. Any Cypress
    /// connection raises OutdatedDriverDetected once per scan, not once per device.
    /// </summary>
    public void DetectDevices()
    {
      lock (_lock)
      {
        if (ConnectedDevices.Count > 0)
          throw new ApplicationException("Not allowed to start FirmwareUploadManager multiple times");
        UsbConnectionDetector.AutoDetectAndInitialize();
        foreach (string deviceId in UsbConnectionDetector.EcoUsbConnections)
        {
          PnPDeviceConnected(deviceId, UsbDriverType.ECOUSB);
        }

        if (AsyncProcess)
        {
          Parallel.ForEach(UsbConnectionDetector.WinusbConnections,
                           (deviceId) => PnPDeviceConnected(deviceId, UsbDriverType.WINUSB));
        }
        else
        {
          foreach (string deviceId in UsbConnectionDetector.WinusbConnections)
          {
            PnPDeviceConnected(deviceId, UsbDriverType.WINUSB);
          }
        }
        if (UsbConnectionDetector.CypressUsbConnections.Any())
          OnOutdatedDriverDetected();
      }
    }

    /// <summary>
    /// Scans first, then starts live detection. Stop does not clear ConnectedDevices, so Start
    /// after Stop throws from DetectDevices if any device is still recorded.
    /// </summary>
    public void Start()
    {
      lock (_lock)
      {
        DetectDevices();
        UsbConnectionDetector.Start();
      }
    }

    public void Stop()
    {
      lock (_lock)
      {
        UsbConnectionDetector.Stop();
      }
    }
    /// <summary>
    /// An ECOLOAD device is only announced: it is not probed, not added to ConnectedDevices and
    /// gets no upload.
    /// </summary>
    private void _usbConnectionDetector_EcoLoadDeviceConnected(object sender, ValueEventArgs<string> e)
    {
      OnDeviceConnected(
        new RenteriaConnectionInfo {Driver = UsbDriverType.ECOLOAD, Processor = ProcessorType.USB_IF030});
    }

    private void _usbConnectionDetector_EcoUsbDeviceConnected(object sender, ValueEventArgs<string> e)
    {
      PnPDeviceConnected(e.Value, UsbDriverType.ECOUSB);
    }

    private void _usbConnectionDetector_EcoUsbDeviceDisconnected(object sender, ValueEventArgs<string> e)
    {
      PnPDeviceDisconnected(e.Value, UsbDriverType.ECOUSB);
    }

    private void _usbConnectionDetector_CypressUsbDeviceConnected(object sender, ValueEventArgs<string> e)
    {
      OnOutdatedDriverDetected();
    }

    /// <summary>
    /// With AsyncProcess the slow probe and optional upload run on a task so the detector callback
    /// returns at once; otherwise they run on the callback's thread.
    /// </summary>
    private void _usbConnectionDetector_WinusbDeviceConnected(object sender, ValueEventArgs<string> e)
    {
      if (AsyncProcess)
      {
        Task.Factory.StartNew(() => PnPDeviceConnected(e.Value, UsbDriverType.WINUSB));
      }
      else
      {
        PnPDeviceConnected(e.Value, UsbDriverType.WINUSB);
      }
    }

    private void _usbConnectionDetector_WinusbDeviceDisconnected(object sender, ValueEventArgs<string> e)
    {
      PnPDeviceDisconnected(e.Value, UsbDriverType.WINUSB);
    }

    /// <summary>
    /// With AsyncUpload each call starts its own thread and returns at once, so the outcome arrives
    /// only through DeviceUploaded or DeviceException.
    /// </summary>
    public void UploadFirmware(RenteriaConnectionInfo connectionInfo)
    {
      if (AsyncUpload)
        new Thread(UploadFirmware).Start(connectionInfo);
      else
        UploadFirmware((object)connectionInfo);
    }

    /// <summary>
    /// Worker for one upload. When the application comes from disk, the file must be mapped for the
    /// processor type and must exist; otherwise the failure is reported before any upload attempt.
    /// </summary>
    private void UploadFirmware(object o)
    {
      RenteriaConnectionInfo connectionInfo = o as RenteriaConnectionInfo;
      bool uploadSucceeded = false;
      OnDeviceInitializing(connectionInfo);
      using (RenteriaConnection connection = new RenteriaConnection(connectionInfo))
      {
        if (FirmwareUploadSettings.GetFileFromEmbeddedResource == false)
        {
          if (!FirmwareUploadSettings.EmbeddedExefiles.ContainsKey(connection.RenteriaConnectionInfo.Processor))
          {
            connection.Disconnect();
            var missingException = new ArgumentException(string.Format("No executable for {0} specified", connection.RenteriaConnectionInfo.Processor));
            OnDeviceException(new RenteriaConnectionException(connection.RenteriaConnectionInfo, missingException));
            return;
          }
          if (!System.IO.File.Exists(FirmwareUploadSettings.EmbeddedExefiles[connection.RenteriaConnectionInfo.Processor]))
          {
            connection.Disconnect();
            var missingException = new System.IO.FileNotFoundException(string.Format("File not found {0}", FirmwareUploadSettings.EmbeddedExefiles[connection.RenteriaConnectionInfo.Processor]), FirmwareUploadSettings.EmbeddedExefiles[connection.RenteriaConnectionInfo.Processor]); 
            OnDeviceException(new RenteriaConnectionException(connection.RenteriaConnectionInfo, missingException));
            return;
          }
        }
        // The second argument is passed as 100 and the third as null.
        var alive = connection.EmbeddedProcessor.WaitOnAlive(_if030ConnectionTimeout_ms, 100, null);
        if (alive != ASTStatus.OK)
        {
          OnDeviceException(new RenteriaConnectionException(connectionInfo, new ApkExceptionNotConnected()));
          return;
        }

        bool retryUpload = false;
        bool lastRetryFailed = false;
        // At most two attempts. Attempt one runs with retryUpload false; if it throws anything but
        // AppLoaderVersionException, the failure is silent and retryUpload becomes true. On
        // attempt two the next line sets lastRetryFailed, so a second failure is reported and ends
        // the loop.
        while (!lastRetryFailed && !uploadSucceeded)
        {
          lastRetryFailed |= retryUpload;
          // Attached per attempt and detached in finally, so the retry never subscribes the
          // handlers twice.
          connection.UploadEmbeddedApplicationProgress += connection_UploadEmbeddedApplicationProgress;
          connection.ResetProgress += connection_ResetProgress;
          try
          {
            connection.TotalConnect(FirmwareUploadSettings.RequiredAppName,
                                    FirmwareUploadSettings.RequiredVersion,
                                    FirmwareUploadSettings.ResetAtStartup,
                                    FirmwareUploadSettings.EmbeddedExefiles[connection.RenteriaConnectionInfo.Processor],
                                    FirmwareUploadSettings.GetFileFromEmbeddedResource
                                      ? FirmwareUploadSettings.EmbeddedResourceAssembly
                                      : null, retryUpload);
            // After connecting, the embedded application and EEPROM are read; ThrowOnChecksumError
            // only chooses the first argument passed to ReadEEProm.
            connection.ReadEmbeddedApplication();
            if (FirmwareUploadSettings.ThrowOnChecksumError)
            {
              connection.ReadEEProm(true, FirmwareUploadSettings.FixChecksumSwapError);
            }
            else
            {
              connection.ReadEEProm(false, FirmwareUploadSettings.FixChecksumSwapError);
            }
            // A failed USB firmware or CPLD check clears InstrumentId and returns without
            // retrying; finally still disconnects, and DeviceUploaded is not raised.
            if (FirmwareUploadSettings.CheckUsbFirmware && !connection.CheckUsbFirmware())
            {
              connection.RenteriaConnectionInfo.InstrumentId = null;
              OnDeviceException(new RenteriaConnectionException(connectionInfo, new ApkException("Outdated firmware detected on USB interface in combination with NOVA only drivers. Please close the software and run the Diagnostics application to update the firmware (recommended) or switch to GPES compatible drivers using the Driver Manager (refer to the Getting Started for more information).")));
              return;
            }
            if (FirmwareUploadSettings.CheckCPLDVersion && !connection.CheckCPLDVersion())
            {
              connection.RenteriaConnectionInfo.InstrumentId = null;
              OnDeviceException(new RenteriaConnectionException(connectionInfo, new ApkException("This instrument will not work properly with an IF040, IF041 or IF050 inserted. This will show up as extra noise in your measurements. Either exchange the IF040, IF041 or IF050 with an IF030 or send the instrument back to Velvivel Renteria for an upgrade.")));
              return;
            }
            uploadSucceeded = true;
          }
          catch (AppLoaderVersionException ex)
          {
            OnDeviceException(new RenteriaConnectionException(connectionInfo, ex));
            return; //Stop connecting the instrument wrong file version uploaded
          }
          catch (Exception ex)
          {
            if (lastRetryFailed)
              OnDeviceException(new RenteriaConnectionException(connection.RenteriaConnectionInfo, ex));
            retryUpload = true;
          }
          finally
          {
            // Runs on success, on failure and on the early returns in the try block, so the
            // connection is always disconnected before the next attempt or exit.
            connection.UploadEmbeddedApplicationProgress -= connection_UploadEmbeddedApplicationProgress;
            connection.ResetProgress -= connection_ResetProgress;
            connection.Disconnect();
          }
        }
        // Raised only after an attempt passed every check.
        if (uploadSucceeded)
          OnDeviceUploaded(connectionInfo);
      }
    }

    private void connection_ResetProgress(object sender, EventArgs e)
    {
      OnDeviceResetProgress((sender as RenteriaConnection).RenteriaConnectionInfo);
    }

    /// <summary>
    /// Turns the uploaded byte count into a percentage, for example 512 of 2048 bytes gives (512 *
    /// 100) / 2048 = 25. If BytesToUpload is zero or reading it throws, progress is still raised
    /// with percentage 0.
    /// </summary>
    private void connection_UploadEmbeddedApplicationProgress(object sender, ValueEventArgs<long> e)
    {
      long bytesToUpload = 0;
      long percentage = 0;
      try
      {
        bytesToUpload = (sender as RenteriaConnection).BytesToUpload;
        if (bytesToUpload > 0)
        {
          percentage = (e.Value * 100) / bytesToUpload;
        }
      }
      catch
      {
      }
      OnDeviceUploadProgress(new RenteriaConnectionUploadProgress((sender as RenteriaConnection).RenteriaConnectionInfo, e.Value, percentage));
    }

    /// <summary>
    /// Upload starts before DeviceConnected fires; with AsyncUpload false the whole upload,
    /// including DeviceUploaded, finishes before DeviceConnected is raised. A null result from
    /// InitializeConnection has already been reported.
    /// </summary>
    private void PnPDeviceConnected(String deviceId, UsbDriverType driverType)
    {
      if (CheckForConflictingProcesses() == false)
        return;

      RenteriaConnectionInfo connectionInfo = InitializeConnection(deviceId, driverType);
      if (connectionInfo != null)
      {
        if (AutomaticUpload)
          this.UploadFirmware(connectionInfo);
        OnDeviceConnected(connectionInfo);
      }
    }

    /// <summary>
    /// The ECOUSB notification does not say which device left, so deviceId is not used there. Each
    /// recorded ECOUSB device is probed, and only the first one whose probe throws is removed.
    /// WINUSB and CYUSB devices are matched by DeviceId.
    /// </summary>
    private void PnPDeviceDisconnected(String deviceId, UsbDriverType driverType)
    {
      if (driverType == UsbDriverType.ECOUSB)
      {
        List<RenteriaConnectionInfo> ecoUsbDevices;
        lock (_devicesLock)
          ecoUsbDevices = ConnectedDevices.Where(info => info.Driver == driverType).ToList();
        foreach (RenteriaConnectionInfo info in ecoUsbDevices)// search for  connected/opened EcoUsbs and close them because device was forcibly unloaded
        { //instruments are very often powered off while connected and those operations can take a while and during this time windows informs RenteriaConnectionInfo about this
          using (RenteriaConnection connection = new RenteriaConnection(info))
          {
            try
            {
              connection.CheckConnection();
            }
            catch
            {
              lock (_devicesLock)
                ConnectedDevices.Remove(info);
              OnDeviceDisconnected(info);
              return; //remove not more then one
            } //else because device is still connected just we comming from another request
          }
        }
      }
      else if (driverType == UsbDriverType.CYUSB ||
               driverType == UsbDriverType.WINUSB)
      {
        // Removal and DeviceDisconnected run while _devicesLock is held, so a handler that waits
        // on another thread touching the device list would stall.
        lock (_devicesLock)
        {
          ConnectedDevices.Where(info => info.DeviceId.Equals(deviceId))
                   .ToList()
                   .ForEach(info =>
                              {
                                ConnectedDevices.Remove(info);
                                OnDeviceDisconnected(info);
                              });
        }
      }
    }

    /// <summary>
    /// Builds the info for a new device and probes it; the device is added to ConnectedDevices only
    /// if the probe succeeds, else the failure is reported and null returned. Drivers other than
    /// ECOUSB and WINUSB keep address -1 without being rejected.
    /// </summary>
    private RenteriaConnectionInfo InitializeConnection(String deviceId, UsbDriverType driver)
    {
      RenteriaConnectionInfo connectionInfo = new RenteriaConnectionInfo
                                               {
                                                 DeviceId = deviceId,
                                                 Processor = ProcessorType.Unknown,
                                                 Driver = driver,
                                                 Address = -1
                                               };


      //EcoUSB only if not already in the list calculate address to UploadFirmware()
      if (driver == UsbDriverType.ECOUSB)
      {
        lock (_devicesLock)
        {
          // Picks the lowest address not used by a recorded ECOUSB device, for example with 0, 1
          // and 3 in use it picks 2.
          for (short address = 0; address < _maxAddress; address++)
          {
            if (ConnectedDevices.Where(info => info.Driver == driver).Select(info => info.Address).Contains(address) ==
                false)
            {
              connectionInfo.Address = address;
              break;
            }
          }
        }

        // Still -1 only when all eight addresses 0 to 7 are taken.
        if (connectionInfo.Address == -1)
        {
          OnDeviceException(
            new RenteriaConnectionException(connectionInfo,
                                           new ApplicationException(
                                             "All USB addresses are in use. Try using the latest driver.")));
          return null;
        }
      }
      else if (driver == UsbDriverType.WINUSB)
        connectionInfo.Address = Winusb.GetAddress(deviceId);
      try
      {
        using (RenteriaConnection connection = new RenteriaConnection(connectionInfo))
        {
          // Processor type and the dummy flag are known only after this probe; before it Processor
          // is Unknown.
          connection.CheckConnection();
          connectionInfo.Processor = connection.EmbeddedProcessor.ProcessorType;
          connectionInfo.DummyInstrument = connection.EmbeddedProcessor.DummyInstrument;
          lock (_devicesLock)
            ConnectedDevices.Add(connectionInfo);
          return connectionInfo;
        }
      }
      catch (Exception ex)
      {
        OnDeviceException(new RenteriaConnectionException(connectionInfo, ex));
      }
      return null;
    }

    private UsbConnectionDetector UsbConnectionDetector { get; }

    /// <summary>
    /// Live shared list; writes inside this class take _devicesLock, but a caller reading it gets
    /// no such lock.
    /// </summary>
    public List<RenteriaConnectionInfo> ConnectedDevices { get; }

    /// <summary>
    /// When true, PnPDeviceConnected uploads firmware to every device that passes the probe.
    /// </summary>
    public bool AutomaticUpload { get; set; }

    public bool AsyncUpload { get; set; }

    /// <summary>
    /// Chooses parallel or task-based handling of WINUSB devices; ECOUSB is unaffected.
    /// </summary>
    public bool AsyncProcess { get; set; }

    private FirmwareUploadSettings _firmwareUploadSettings;
    /// <summary>
    /// Created with defaults on first read if none was assigned.
    /// </summary>
    public FirmwareUploadSettings FirmwareUploadSettings
    {
      get
      {
        if (_firmwareUploadSettings == null)
        {
          _firmwareUploadSettings = new FirmwareUploadSettings();
        }
        return _firmwareUploadSettings;
      }
      set { _firmwareUploadSettings = value; }
    }

    public List<string> ConflictingProcesses
    {
      get { return _conflictingProcesses; }
    }

    /// <summary>
    /// Returns true when connecting may go on. Each running process is checked by name first, then
    /// by main window title; the first match raises RenteriaConflictingProcesses once and decides
    /// the result. With an empty list every process is still read, and the result is true.
    /// </summary>
    private bool CheckForConflictingProcesses()
    {
      var processes = new List<Process>(Process.GetProcesses());
      for (int i = 0; i < processes.Count; i++)
      {
        string procName;
        string winName;
        try
        {
          procName = processes[i].ProcessName;
          winName = processes[i].MainWindowTitle;
        }
        catch (InvalidOperationException)
        {
          // The process ended after the listing: it conflicts with nothing.
          continue;
        }
        bool takeProcName;
        if (!ConflictingProcesses.Contains(procName))
        {
          takeProcName = false;
        }
        else
        {
          takeProcName = true;
        }
        
        if (takeProcName || ConflictingProcesses.Contains(winName))
        {
          return !OnRenteriaConflictingProcesses(takeProcName ? procName : winName);
        }
      }
      return true;
    }

    #region IDisposable Members

    bool _disposed;
    /// <summary>
    /// Handlers are removed before the detector is disposed, so no later detector callback reaches
    /// this instance. The finalizer path only sets the flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          if (UsbConnectionDetector != null)
          {
            UsbConnectionDetector.EcoLoadDeviceConnected -= _usbConnectionDetector_EcoLoadDeviceConnected;
            UsbConnectionDetector.EcoUsbDeviceConnected -= _usbConnectionDetector_EcoUsbDeviceConnected;
            UsbConnectionDetector.EcoUsbDeviceDisconnected -= _usbConnectionDetector_EcoUsbDeviceDisconnected;
            UsbConnectionDetector.CypressUsbDeviceConnected -= _usbConnectionDetector_CypressUsbDeviceConnected;
            UsbConnectionDetector.WinusbDeviceConnected -= _usbConnectionDetector_WinusbDeviceConnected;
            UsbConnectionDetector.WinusbDeviceDisconnected -= _usbConnectionDetector_WinusbDeviceDisconnected;
            UsbConnectionDetector.Dispose();
          }
        }
        _disposed = true;
      }
    }

    ~FirmwareUploadManager()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Static methods

    /// <summary>
    /// Creates a <see cref="FirmwareUploadManager"/> with a <see cref="FirmwareUploadSettings"/>
    /// </summary>
    /// <param name="upLoadSettings"><see cref="FirmwareUploadSettings"/> to check the connection and upload new firmware if neccessary</param>
    public static FirmwareUploadManager CreateFirmwareUploadManager(FirmwareUploadSettings upLoadSettings,
                                                                    bool automaticUpload = false)
    {
      // Uploads here run on the caller's thread because AsyncUpload is false.
      return new FirmwareUploadManager
               {AutomaticUpload = automaticUpload, AsyncUpload = false, FirmwareUploadSettings = upLoadSettings};
    }

    /// <summary>
    /// Runs a single scan without starting live detection, so it throws like DetectDevices if
    /// devices are already recorded. Any exception reported during the scan aborts the call with an
    /// AggregateException, even if other devices connected.
    /// </summary>
    public IEnumerable<RenteriaConnection> DetectRenteriaConnections(bool readEmbeddedApplicationInfo = false)
    {
      List<Exception> exceptions = new List<Exception>();
      this.DeviceException += (s, e) =>
      {
        Console.WriteLine("Exception occured: " + e.Value.Exception.ToString());
        exceptions.Add(e.Value);
      };

      DetectDevices();

      if (exceptions.Any())
      {
        AggregateException ae = new AggregateException(exceptions);
        Console.WriteLine(ae.ToString());
        throw ae;
      }

      // Without readEmbeddedApplicationInfo the query is deferred: each enumeration of the result
      // builds new RenteriaConnection objects.
      var ret = ConnectedDevices.Select(c => new RenteriaConnection(c));
      // Materializes the connections once so each reads and caches its application info a single
      // time.
      if (readEmbeddedApplicationInfo)
      {
        var connections = ret.ToList();
        connections.ForEach(conn => conn.ReadAndCacheEmbeddedApplicationInfo());
        return connections;
      }
      return ret;
    }
    #endregion
  }
}

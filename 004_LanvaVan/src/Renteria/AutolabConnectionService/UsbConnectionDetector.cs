/*
 * Tracks USB devices on Windows by the WMI system driver (service) they are bound to, keeping a
 * separate device-ID list for each of four driver types. AutoDetectAndInitialize first uploads
 * firmware to WinUSB devices whose IDs contain PID_0030, then rebuilds every list by looking up
 * each Win32_SystemDriver and its related Win32_PnPEntity objects. After Start, two WMI watchers
 * poll every five seconds for driver-to-device associations being created and for PnP entities
 * being deleted. Their handlers add or remove IDs from the lists under lock(this) and raise a
 * matching connected or disconnected event. Dispose unsubscribes the handlers, stops the watchers
 * and disposes them.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using MadWizard.WinUSBNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using LanvaVan.Renteria.RenteriaConnectionService;

namespace LanvaVan.Renteria.AutolabConnectionService
{
    public class UsbConnectionDetector : IDisposable
    {
        /// <summary>
        /// One list per driver type, holding PnP DeviceID strings; both the WMI event threads and
        /// AutoDetectAndInitialize change these lists.
        /// </summary>
        private readonly List<string> _ecoUsbConnections = new List<string>();
        private readonly List<string> _ecoLoadConnections = new List<string>();
        private readonly List<string> _cyUsbConnections = new List<string>();
        private readonly List<string> _winusbConnections = new List<string>();

        private readonly ManagementEventWatcher _managementUsbCreateEventWatcher;
        private readonly ManagementEventWatcher _managementUsbDeleteEventWatcher;

        /// <summary>
        /// Both watchers poll with a five-second WITHIN interval; neither delivers events until
        /// Start is called.
        /// </summary>
        public UsbConnectionDetector()
        {
            var createEventQuery = CreateNewUsbCreateEventQuery(5);
            _managementUsbCreateEventWatcher = new ManagementEventWatcher(createEventQuery);
            _managementUsbCreateEventWatcher.EventArrived += UsbCreateEventArrived;

            var deleteEventQuery = CreateNewWqlEventQuery("__InstanceDeletionEvent", "Win32_PnPEntity", 5);
            _managementUsbDeleteEventWatcher = new ManagementEventWatcher(deleteEventQuery);
            _managementUsbDeleteEventWatcher.EventArrived += UsbDeleteEventArrived;
        }

        public event ValueEventHandler<string> EcoLoadDeviceConnected;
        protected void OnEcoLoadDeviceConnected(string deviceId)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException; the other
            // raisers below follow the same pattern.
            var eh = EcoLoadDeviceConnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> EcoLoadDeviceDisconnected;
        protected void OnEcoLoadDeviceDisconnected(string deviceId)
        {
            var eh = EcoLoadDeviceDisconnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> EcoUsbDeviceConnected;
        protected void OnEcoUsbDeviceConnected(string deviceId)
        {
            var eh = EcoUsbDeviceConnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> EcoUsbDeviceDisconnected;
        protected void OnEcoUsbDeviceDisconnected(string deviceId)
        {
            var eh = EcoUsbDeviceDisconnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> CypressUsbDeviceConnected;
        protected void OnCypressUsbDeviceConnected(string deviceId)
        {
            var eh = CypressUsbDeviceConnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> CypressUsbDeviceDisconnected;
        protected void OnCypressUsbDeviceDisconnected(string deviceId)
        {
            var eh = CypressUsbDeviceDisconnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }

        public event ValueEventHandler<string> WinusbDeviceConnected;
        protected void OnWinusbDeviceConnected(string deviceId)
        {
            var eh = WinusbDeviceConnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }
        public event ValueEventHandler<string> WinusbDeviceDisconnected;
        protected void OnWinusbDeviceDisconnected(string deviceId)
        {
            var eh = WinusbDeviceDisconnected;
            if (eh != null)
            {
                eh(this, new ValueEventArgs<string>(deviceId));
            }
        }

        public ICollection<string> EcoUsbConnections
        {
            get { return _ecoUsbConnections; }
        }

        public ICollection<string> EcoLoadConnections
        {
            get { return _ecoLoadConnections; }
        }

        public ICollection<string> CypressUsbConnections
        {
            get { return _cyUsbConnections; }
        }

        public ICollection<string> WinusbConnections
        {
            get { return _winusbConnections; }
        }

        /// <summary>
        /// Adds up the EcoUsb, Cypress and WinUSB lists; EcoLoad connections are not part of this
        /// count.
        /// </summary>
        public int TotalConnectedDevices
        {
            get { return _ecoUsbConnections.Count + _cyUsbConnections.Count + _winusbConnections.Count; }
        }

        public void AutoDetectAndInitialize()
        {
            // Firmware upload comes first, so the WinUSB scan below sees devices after they have
            // been initialized and come back with other IDs.
            var winsubDevice = EcoLoad.GetAllWinSubDevicesWithPid0X0030();
            // Found and initialize unitialized WINUSBs using CY driver via manual uploading of EzUsb firmware.
            UploadUsbFirmware(winsubDevice);
            
            // Each list is cleared before its driver is queried, so a driver that is not installed
            // leaves its list empty.
            _ecoUsbConnections.Clear();
            var managementObject = FindManagementObject(UsbDriverType.ECOUSB);
            if (managementObject != null)
            {
                foreach (var usbPnP in managementObject.GetRelated("Win32_PnPEntity"))
                {
                    var newPnP = (ManagementObject)usbPnP;
                    var deviceId = (string)newPnP["DeviceID"];

                    _ecoUsbConnections.Add(deviceId);
                }

                managementObject.Dispose();
            }

            _ecoLoadConnections.Clear();
            var managementObjekt = FindManagementObject(UsbDriverType.ECOLOAD);
            if (managementObjekt != null)
            {
                foreach (var usbPnP in managementObjekt.GetRelated("Win32_PnPEntity"))
                {
                    var newPnP = (ManagementObject)usbPnP;
                    var deviceId = (string)newPnP["DeviceID"];

                    _ecoLoadConnections.Add(deviceId);
                }

                managementObjekt.Dispose();
            }

            _cyUsbConnections.Clear();
            var managementObjekt1 = FindManagementObject(UsbDriverType.CYUSB);
            if (managementObjekt1 != null)
            {
                foreach (var usbPnP in managementObjekt1.GetRelated("Win32_PnPEntity"))
                {
                    var newPnP = (ManagementObject)usbPnP;
                    var deviceId = (string)newPnP["DeviceID"];

                    _cyUsbConnections.Add(deviceId);
                }

                managementObjekt1.Dispose();
            }

            _winusbConnections.Clear();
            var managementObjekt2 = FindManagementObject(UsbDriverType.WINUSB);
            if (managementObjekt2 != null)
            {
                // OfType skips related objects that are not ManagementObject instances; ClassGuid
                // must parse, because a null or malformed value makes Guid.Parse throw and ends
                // the scan.
                foreach (var usbPnP in managementObjekt2.GetRelated("Win32_PnPEntity").OfType<ManagementObject>())
                {
                    if (Guid.Parse((string)usbPnP["ClassGuid"]) != Winusb.ClassGuid)
                    {
                        continue;
                    }

                    var deviceId = (string)usbPnP["DeviceID"];
                    // Devices still carrying PID_0030 have no firmware yet and are left out of the
                    // connected list.
                    if (deviceId.Contains("PID_0030"))
                    {
                        continue;
                    }

                    _winusbConnections.Add(deviceId);
                }

                managementObjekt2.Dispose();
            }
        }

        /// <summary>
        /// For each device, uploads firmware and then waits up to five seconds for a WinUSB-class
        /// device without PID_0030 to be created; a device that never appears only costs the
        /// timeout, and the loop moves on.
        /// </summary>
        private void UploadUsbFirmware(USBDeviceInfo[] allDevices)
        {
            if (!allDevices.Any())
            {
                return;
            }

            var winusbConnectedAutoResetEvent = new AutoResetEvent(false);
            // Runs on the WMI event thread and takes the same lock as the permanent handlers, so
            // it applies the same driver, class GUID and PID filters without racing them.
            EventArrivedEventHandler usbCreateEventArrived = (sender, e) =>
            {
                lock (this)
                {
                    using (var pnpObject = GetPnpEntity(e.NewEvent))
                    {
                        if (pnpObject == null)
                        {
                            return;
                        }

                        var driver = pnpObject["Service"] as string;
                        var deviceId = pnpObject["DeviceID"] as string;

                        if (String.IsNullOrEmpty(driver) || String.IsNullOrEmpty(deviceId))
                        {
                            return;
                        }

                        if (!driver.Equals(EcoConvert.ConvertToString(UsbDriverType.WINUSB)))
                        {
                            return;
                        }

                        if (Guid.Parse((string)pnpObject["ClassGuid"]) != Winusb.ClassGuid)
                        {
                            return;
                        }

                        if (!deviceId.Contains("PID_0030"))
                        {
                            winusbConnectedAutoResetEvent.Set();
                        }
                    }
                }
            };

            // A separate watcher with the default one-second interval, so re-enumeration is
            // noticed sooner than by the five-second watchers.
            var uploadingFirmwareManagementEventWatcher = new ManagementEventWatcher(CreateNewUsbCreateEventQuery());
            uploadingFirmwareManagementEventWatcher.EventArrived += usbCreateEventArrived;
            uploadingFirmwareManagementEventWatcher.Start();

            foreach (var wData in allDevices)
            {
                // Resetting before each upload keeps a signal left over from the previous device
                // from ending this wait early.
                winusbConnectedAutoResetEvent.Reset();
                EcoLoad.UploadDevice(wData);

                winusbConnectedAutoResetEvent.WaitOne(5000);
            }

            // Unsubscribing before Stop and Dispose keeps late events from signalling an event
            // object that is no longer waited on.
            uploadingFirmwareManagementEventWatcher.EventArrived -= usbCreateEventArrived;
            uploadingFirmwareManagementEventWatcher.Stop();
            uploadingFirmwareManagementEventWatcher.Dispose();
        }

        private static WqlEventQuery CreateNewUsbCreateEventQuery(int intervalSeconds = 1)
        {
            // The creation event is watched on the driver-to-device association rather than on the
            // device, so the bound driver name is available through GetPnpEntity.
            return CreateNewWqlEventQuery("__InstanceCreationEvent", "Win32_SystemDriverPNPEntity", intervalSeconds);
        }

        public void Start()
        {
            _managementUsbCreateEventWatcher.Start();
            _managementUsbDeleteEventWatcher.Start();
        }

        public void Stop()
        {
            _managementUsbCreateEventWatcher.Stop();
            _managementUsbDeleteEventWatcher.Stop();
        }

        /// <summary>
        /// Example: for "__InstanceDeletionEvent", "Win32_PnPEntity" and 5, the query polls within
        /// 0:00:05 with the condition TargetInstance ISA 'Win32_PnPEntity'.
        /// </summary>
        private static WqlEventQuery CreateNewWqlEventQuery(string eventDescription, string wmiClass, int intervalSeconds = 1)
        {
            return new WqlEventQuery
            {
                EventClassName = eventDescription,
                WithinInterval = new TimeSpan(0, 0, intervalSeconds),
                Condition = String.Format("TargetInstance ISA '{0}'", wmiClass)
            };
        }

        private void UsbCreateEventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (this)
            {
                EcoTrace.TraceVerbose("UsbCreateEventArrived", null, "UsbCreateEventArrived");

                // GetPnpEntity returns a new object bound to the device, and using disposes it
                // when the handler exits by any path.
                using (var pnpObject = GetPnpEntity(e.NewEvent))
                {
                    if (pnpObject == null)
                    {
                        return;
                    }

                    var driver = pnpObject["Service"] as string;
                    var deviceId = pnpObject["DeviceID"] as string;

                    if (String.IsNullOrEmpty(driver) || String.IsNullOrEmpty(deviceId))
                    {
                        return;
                    }
                    // Dispatches on the Service name; a device ID that is already listed is added
                    // again, because List.Add does not check for duplicates.
                    if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.ECOLOAD)))
                    {
                        _ecoLoadConnections.Add(deviceId);
                        OnEcoLoadDeviceConnected(deviceId);
                    }
                    else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.ECOUSB)))
                    {
                        _ecoUsbConnections.Add(deviceId);
                        OnEcoUsbDeviceConnected(deviceId);
                    }
                    else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.CYUSB)))
                    {
                        // Uninitialized devices are not listed; firmware upload runs inside the
                        // lock, so other create and delete events wait until it finishes.
                        if (deviceId.Contains("PID_0030")) // If any 0x0030 devices plugged in we need to refresh all uninitialized 
                        {
                            EcoLoad.UploadDevices(EcoLoad.GetAllWinSubDevicesWithPid0X0030());
                        }
                        else
                        {
                            _cyUsbConnections.Add(deviceId);
                            OnCypressUsbDeviceConnected(deviceId);
                        }
                    }
                    else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.WINUSB)))
                    {
                        // WinUSB devices of another device class are ignored; a ClassGuid that
                        // does not parse throws out of the handler.
                        if (Guid.Parse((string)pnpObject["ClassGuid"]) != Winusb.ClassGuid)
                        {
                            return;
                        }

                        if (deviceId.Contains("PID_0030"))
                        {
                            EcoLoad.UploadDevices(EcoLoad.GetAllWinSubDevicesWithPid0X0030());
                        }
                        else
                        {
                            _winusbConnections.Add(deviceId);
                            OnWinusbDeviceConnected(deviceId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TargetInstance here is a Win32_SystemDriverPNPEntity association whose Antecedent holds
        /// the path of the PnP device; returns null when the event has no target.
        /// </summary>
        private static ManagementObject GetPnpEntity(ManagementBaseObject newEvent)
        {
            var target = newEvent["TargetInstance"] as ManagementBaseObject;
            if (target == null)
            {
                return null;
            }

            return new ManagementObject(target["Antecedent"] as string);
        }

        private void UsbDeleteEventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (this)
            {
                EcoTrace.TraceVerbose("UsbDeleteEventArrived", null, "UsbDeleteEventArrived");

                // Deletion targets are Win32_PnPEntity objects themselves, so Service and DeviceID
                // are read directly without any path lookup.
                var target = e.NewEvent["TargetInstance"] as ManagementBaseObject;
                if (target == null)
                {
                    return;
                }

                var driver = target["Service"] as string;
                var deviceId = target["DeviceID"] as string;

                if (String.IsNullOrEmpty(driver) || String.IsNullOrEmpty(deviceId))
                {
                    return;
                }

                if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.ECOLOAD)))
                {
                    // List.Remove ignores IDs that are not present, so this event and the EcoUsb
                    // and Cypress ones below are raised even for devices that were never listed.
                    _ecoLoadConnections.Remove(deviceId);
                    OnEcoLoadDeviceDisconnected(deviceId);
                }
                else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.ECOUSB)))
                {
                    _ecoUsbConnections.Remove(deviceId);
                    OnEcoUsbDeviceDisconnected(deviceId);
                }
                else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.CYUSB)))
                {
                    _cyUsbConnections.Remove(deviceId);
                    OnCypressUsbDeviceDisconnected(deviceId);
                }
                else if (driver.Equals(EcoConvert.ConvertToString(UsbDriverType.WINUSB)) && _winusbConnections.Contains(deviceId))
                {
                    // Unlike the other branches, WinUSB disconnects are reported only for listed
                    // devices, which skips devices with PID_0030 and other device classes.
                    _winusbConnections.Remove(deviceId);
                    OnWinusbDeviceDisconnected(deviceId);
                }
            }
        }

        #region IDisposable Support
        private bool _disposed;

        ~UsbConnectionDetector()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Handlers are detached before Stop, so no event is handled while the watchers
                    // shut down.
                    _managementUsbCreateEventWatcher.EventArrived -= UsbCreateEventArrived;
                    _managementUsbDeleteEventWatcher.EventArrived -= UsbDeleteEventArrived;

                    Stop();
                    _managementUsbCreateEventWatcher.Dispose();
                    _managementUsbDeleteEventWatcher.Dispose();
                }

                _disposed = true;
            }
        }
        #endregion

        private static ManagementObject FindManagementObject(UsbDriverType driver)
        {
            return FindManagementObject(EcoConvert.ConvertToString(driver));
        }

        private static ManagementObject FindManagementObject(string name)
        {
            // Backslashes are doubled and single quotes escaped for the WQL string literal, and
            // null becomes an empty name; for example, O'x becomes O\'x.
            var escapedName = (name ?? String.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            using (var managementObjectSearcher = new ManagementObjectSearcher(String.Format("SELECT * FROM Win32_SystemDriver where name='{0}'", escapedName)))
            {
                // Returns the first matching driver or null; the searcher is disposed, but the
                // returned object is left open for the caller to dispose.
                return managementObjectSearcher.Get().OfType<ManagementObject>().FirstOrDefault();
            }
        }
    }
}

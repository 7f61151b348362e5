/*
 * Keeps one process-wide registry of connected devices keyed by serial number. A search clears the
 * registry, reloads the global settings, then probes every serial port in turn with the configured
 * Modbus parameters. Each port that answers becomes a thermo controller, gets its saved hardware
 * setup applied if a file exists, and is added with a DeviceConnected event. Thermo controllers
 * remove themselves when they report a disconnect, which disposes them and raises
 * DeviceDisconnected. Additions and removals take syncLock.
 */
using BRILATO.MicrocellHC;
using BRILATO.SerialCommunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace BRILATO
{
    public class BrilatoDeviceManager
    {
        public const string CompanyFolder = "Velvivel Renteria";
        private const string HardwareSetupFolder = "13.0";
        private readonly object syncLock = new object();
        /// <summary>
        /// Created in the static constructor, so Instance is the only object of this class.
        /// </summary>
        private static readonly BrilatoDeviceManager ClassInstance;

        static BrilatoDeviceManager()
        {
            ClassInstance = new BrilatoDeviceManager();
        }

        private BrilatoDeviceManager()
        {
            this.Devices = new Dictionary<string, BrilatoDevice>();
        }

        public event EventHandler<BrilatoDeviceEventArgs> DeviceConnected;
        public event EventHandler<BrilatoDeviceEventArgs> DeviceDisconnected;

        public static BrilatoDeviceManager Instance
        {
            get { return ClassInstance; }
        }

        public Dictionary<string, BrilatoDevice> Devices { get; }

        public static BrilatoDevice GetDeviceFromSerial(string serial)
        {
            return Instance.GetDeviceFromSerialImpl(serial);
        }

        public static BrilatoDevice GetDeviceFromName(string name)
        {
            return  Instance.GetDeviceFromNameImpl(name);
        }

        /// <summary>
        /// Returns null both when no device has that name and when the device found is not a
        /// BrilatoThermoController.
        /// </summary>
        public static BrilatoThermoController GetThermoControllerFromDeviceName(string name)
        {
            return  Instance.GetDeviceFromNameImpl(name) as BrilatoThermoController;
        }

        public static BrilatoThermoController GetThermoControllerFromSerial(string serial)
        {
            return Instance.GetDeviceFromSerialImpl(serial) as BrilatoThermoController;
        }

        public static string GetAllUsersApplicationDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyFolder);
        }

        public static string GetAllUsersApplicationDataHardwareSetupFolder()
        {
            return Path.Combine(GetAllUsersApplicationDataFolder(), HardwareSetupFolder);
        }

        /// <summary>
        /// Starts a search without returning a task, so callers cannot await it or observe its
        /// exceptions; FindDevices or Refresh can be awaited instead.
        /// </summary>
        public async void Initialize()
        {
            await FindDevices();
        }

        public async Task FindDevices()
        {
            GlobalLog.Write("Device search was started.");
            ClearDeviceList();
            BRILATOGlobalSettings.LoadSettings();
            // Applied after LoadSettings so the Microcell trace level reflects the freshly read
            // registry value.
            MicrocellHCController.SetTraceOutputLevel(BRILATOGlobalSettings.EnableMicrocellLogging ? TraceLogLevel.Debug : TraceLogLevel.Off);

            string[] ports;

            try
            {
                ports = SerialPort.GetPortNames();
            }
            catch (Win32Exception ex)
            {
                GlobalLog.Write("Failed to enumerate serial port names", ex);
                return;
            }

            foreach (var port in ports)
            {
                // Each probe runs on the thread pool but is awaited before the next starts, so
                // ports are checked one at a time.
                await Task.Run(() => CheckPort(port));
            }  
        }

        public void Close()
        {
            GlobalLog.Write("Clearing device list on Close.");
            ClearDeviceList();
        }

        public void AddDevice(BrilatoDevice device)
        {
            GlobalLog.Write("Add device " + device.Name);

            lock (syncLock)
            {
                // A device whose serial number is already registered is ignored: it is not added
                // and no event is raised.
                if (!this.Devices.ContainsKey(device.SerialNumber))
                {
                    // Exact type test, so subclasses of BrilatoThermoController are not
                    // subscribed.
                    if(device.GetType() == typeof(BrilatoThermoController))
                    {
                        var controller = (BrilatoThermoController)device;
                        controller.DeviceDisconnected += Controller_DeviceDisconnected;
                    }

                    this.Devices.Add(device.SerialNumber, device);
                    // Raised while syncLock is held, so handlers run inside the lock.
                    OnDeviceConnected(device);
                }
            }
        }

        public void RemoveDevice(BrilatoDevice device)
        {
            GlobalLog.Write("Remove device " + device.Name);

            lock (syncLock)
            {
                string serial = device.SerialNumber;

                if(this.Devices.ContainsKey(serial))
                {
                    if (device.GetType() == typeof(BrilatoThermoController))
                    {
                        var controller = (BrilatoThermoController)device;
                        controller.DeviceDisconnected -= Controller_DeviceDisconnected;
                        // The controller is disposed once removed, so a removed controller object
                        // should not be reused.
                        controller.Dispose();
                    }

                    this.Devices.Remove(device.SerialNumber);
                    OnDeviceDisconnected(device);
                }
            }    
        }

        public Task Refresh()
        {
            return FindDevices();
        }

        public BrilatoDevice GetDeviceFromSerialImpl(string serial)
        {
            // Unknown serial numbers give null rather than an exception.
            if (!this.Devices.ContainsKey(serial)) { return null; }
            return this.Devices[serial];
        }

        public BrilatoDevice GetDeviceFromNameImpl(string name)
        {
            // Returns null when no name matches and throws InvalidOperationException if two
            // devices share the name.
            return this.Devices.Values.SingleOrDefault(d => d.Name == name);
        }

        private static BrilatoThermoController CreateThermoController(DeviceSpecification device)
        {
            var controller = new BrilatoThermoController(device);
            // Setup file is looked up as "BRILATO.<serial>.xml" in the all-users hardware setup
            // folder.
            string filePath = Path.Combine(GetAllUsersApplicationDataHardwareSetupFolder(), $"BRILATO.{controller.SerialNumber}.xml");

            if (File.Exists(filePath))
            {
                Task<BrilatoThermoControllerHardwareSetup> task = BrilatoThermoControllerHardwareSetup.Load(filePath);
                try
                {
                    // Blocks the probing thread until the setup file is loaded; a faulted load
                    // throws AggregateException here.
                    task.Wait();
                }
                catch (AggregateException)
                {
                    // The task status is checked below and a failure is logged there.
                }

                if (task.Status == TaskStatus.RanToCompletion)
                {
                    controller.ApplyHardwareSetup(task.Result);
                }
                else
                {
                    // A failed setup load is only logged: the controller is still returned and
                    // registered without it.
                    GlobalLog.Write("Failed to load hardware setup of BRILATO-" + controller.SerialNumber, task.Exception);                  
                }
            }

            return controller;
        }

        private void ClearDeviceList()
        {
            lock (syncLock)
            {
                // Keys are copied first because RemoveDevice changes the dictionary; the nested
                // lock in RemoveDevice is re-entered on the same thread.
                foreach (var serial in this.Devices.Keys.ToArray())
                {
                    RemoveDevice(this.Devices[serial]);
                }
            }
        }

        private void CheckPort(string port)
        {
            var baudrate = BRILATOGlobalSettings.ModbusBaudrate;
            var sid = BRILATOGlobalSettings.ModbusSID;
            var parity = BRILATOGlobalSettings.ModbusParity;
            // No value means nothing usable answered on this port with these settings.
            DeviceSpecification? device = BrilatoThermoController.GetPortSpecifications(port, baudrate, parity, sid);

            if (!device.HasValue) { return; }

            try
            {
                this.AddDevice(CreateThermoController(device.Value));
            }
            catch (MicrocellHCException ex)
            {
                GlobalLog.Write("Failed to finalize connection to controller", ex);
            }
        }

        private void Controller_DeviceDisconnected(object sender, EventArgs e)
        {
            // The sender is the controller that raised DeviceDisconnected, as subscribed in
            // AddDevice.
            RemoveDevice((BrilatoDevice)sender);
        }

        private void OnDeviceConnected(BrilatoDevice device)
        {
            this.DeviceConnected?.Invoke(this, new BrilatoDeviceEventArgs{ Device = device });
        }

        private void OnDeviceDisconnected(BrilatoDevice device)
        {
            this.DeviceDisconnected?.Invoke(this, new BrilatoDeviceEventArgs { Device = device });
        }
    }
}

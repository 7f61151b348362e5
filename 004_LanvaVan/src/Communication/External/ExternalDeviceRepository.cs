using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvaVan.Utils.Datastore;
using System.Runtime.Serialization;
using System.IO;
using LanvaVan.Utils;

namespace LanvaVan.Communication.External
{
    /// <summary> Repository Class for external <see cref="IExternalDevice"/>. </summary>
    public static class ExternalDeviceRepository
    {
        /// <summary> Event Argument class for <see cref="DeviceEventHandler"/> </summary>
        public class DeviceEventArgs : EventArgs
        {
            /// <summary> New device </summary>
            public IExternalDevice Device
            { get; internal set; }
        }

        /// <summary> Event handler for repository events </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e"><see cref="DeviceEventArgs"/></param>
        public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

        /// <summary> Possible predefined device Types </summary>
        public enum DeviceType
        {
            /// <summary> RS232 device. </summary>
            RS232,
            /// <summary> Velvivel Dosino. </summary>
            VelvivelDosino,
            /// <summary> Velvivel Stirrer. </summary>
            VelvivelStirrer,
            /// <summary> Velvivel Digital IO. </summary>
            VelvivelDigitalIO,
            /// <summary> Velvivel Sample Processor. </summary>
            VelvivelSampleProcessor,
            /// <summary> Velvivel Sample Processor 858. </summary>
            VelvivelSampleProcessor858,
            /// <summary> Velvivel Serial Bus. </summary>
            VelvivelSerialBus,
            /// <summary> 
            /// Unknown device.
            /// Argument is used to return Name only of device.
            /// </summary>
            Unknown
        }

        /// <summary> <see cref="Dictionary{TKey,TValue}"/> to store predefined device <see cref="Type"/> </summary>
        private static readonly Dictionary<DeviceType, Type> DevicesTypes = new Dictionary<DeviceType, Type>();

        /// <summary> Repository of initialized devices </summary>
        private static readonly Dictionary<string, IExternalDevice> _devices = new Dictionary<string, IExternalDevice>();
        /// <summary> Gets the repository of initialized Devices </summary>
        /// <value>The Devices.</value>
        public static Dictionary<string, IExternalDevice> Devices
        {
            // Callers get the live dictionary, so changes they make bypass the arrived and removed
            // events.
            get { return _devices; }
        }

        /// <summary> Initializes static members of the <see cref="ExternalDeviceRepository"/> class.</summary>
        static ExternalDeviceRepository()
        {
            DevicesTypes.Add(DeviceType.RS232, typeof(ExternalRS232));
            DevicesTypes.Add(DeviceType.VelvivelDosino, typeof(ExternalVelvivelDosino));
            DevicesTypes.Add(DeviceType.VelvivelStirrer, typeof(ExternalVelvivelStirrer));
            DevicesTypes.Add(DeviceType.VelvivelDigitalIO, typeof(ExternalVelvivelDigitalIO));
            DevicesTypes.Add(DeviceType.VelvivelSampleProcessor, typeof(ExternalVelvivelSampleProcessor));
            DevicesTypes.Add(DeviceType.VelvivelSampleProcessor858, typeof(ExternalVelvivelSampleProcessor858));
            // Serves as a lookup table only; Create below uses its own switch, so a new type must
            // be added there too.
            DevicesTypes.Add(DeviceType.VelvivelSerialBus, typeof(ExternalVelvivelSerialBus));
        }

        /// <summary>
        /// Initialize Devices
        /// - first the repository is released and OnDeviceRemoved is fired
        /// - then initialize devices connected to param. COM port, fire devicearrived event
        /// </summary>
        public static void Initialize()
        {
            // Removed events fire for every old device, but the dictionary is not cleared here, so
            // a serial number already present makes Add below throw.
            foreach (IExternalDevice d in Devices.Values)
            {
                OnDeviceRemoved(d);
            }
            
            // The OEM interface is shut down before it is initialized again, so it never stays
            // open twice.
            ExternalVelvivelOEM.Shutdown();

            if (ExternalVelvivelOEM.InitVelvivelOEMInterface())
            {
                Int32 numberOfDevices = ExternalVelvivelOEM.GetNumberOfDevices();
                for (Int32 i = 0; i < numberOfDevices; i++)
                {
                    // 1024 characters of buffer are passed as the capacity; longer text from the
                    // interface is cut to that length.
                    StringBuilder serial = new StringBuilder(1024);
                    ExternalVelvivelOEM.GetDeviceSerialNumber(i, serial, serial.Capacity);
                    StringBuilder type = new StringBuilder(1024);
                    ExternalVelvivelOEM.GetDeviceType(i, type, type.Capacity);

                    // Type strings the switch doesn't know give Unknown, Create returns null, and
                    // that index is skipped.
                    ExternalVelvivelOEM device = Create(GetDeviceType(type.ToString())) as ExternalVelvivelOEM;

                    if (device != null)
                    {
                        // For OEM devices the serial number is used as name, repository key and
                        // settings file name.
                        device.Name = serial.ToString();
                        device.Serial = serial.ToString();
                        device.Type = type.ToString();
                        device.Device = i;
                        // Settings saved under the serial number override the defaults; with no
                        // file the defaults stay.
                        device.Settings = ReadConfigFile(device.Serial, device.Settings);
                        device.Initialize();
                        // Added and announced only after Initialize, so listeners get a ready
                        // device.
                        Devices.Add(serial.ToString(), device);
                        OnDeviceArrived(device);
                    }
                }
            }
        }

        /// <summary> Release devices </summary>
        public static void Release()
        {
            // Removed events fire before Close and Dispose, so listeners can still use the device
            // while handling them.
            foreach (IExternalDevice d in Devices.Values)
            {
                OnDeviceRemoved(d);
                d.Close();
                if (d is IDisposable)
                {
                    (d as IDisposable).Dispose();
                }
            }
            // Cleared after the loop, since removing entries during enumeration would throw.
            Devices.Clear();

            ExternalVelvivelOEM.Shutdown();
        }

        /// <summary> Event fired if a <see cref="IExternalDevice"/> was created. </summary>
        public static event DeviceEventHandler DeviceArrived;
        /// <summary> Event fired if a <see cref="IExternalDevice"/> was removed. </summary>
        public static event DeviceEventHandler DeviceRemoved;

        /// <summary> Fires the <see cref="DeviceArrived"/> event. </summary>
        /// <param name="device">The new device.</param>
        private static void OnDeviceArrived(IExternalDevice device)
        {
            // Events are fired with a null sender because the class is static.
            if (ExternalDeviceRepository.DeviceArrived != null)
            {
                ExternalDeviceRepository.DeviceArrived(null, new DeviceEventArgs { Device = device });
            }
        }

        /// <summary> Fires the <see cref="DeviceRemoved"/> event. </summary>
        /// <param name="device">The removed device.</param>
        private static void OnDeviceRemoved(IExternalDevice device)
        {
            if (ExternalDeviceRepository.DeviceRemoved != null)
            {
                ExternalDeviceRepository.DeviceRemoved(null, new DeviceEventArgs { Device = device });
            }
        }

        /// <summary> Returns a predefined <see cref="DeviceType"/> as an enumeration </summary>
        /// <param name="deviceType"></param>
        /// <returns><see cref="DeviceType"/></returns>
        private static DeviceType GetDeviceType(string deviceType)
        {
            switch (deviceType)
            {
                case "814":
                case "815": return DeviceType.VelvivelSampleProcessor;
                case "858": return DeviceType.VelvivelSampleProcessor858;
                case "800": return DeviceType.VelvivelDosino;
                case "801":
                // "802/804" is matched as one literal string, separate from "804".
                case "802/804":
                case "803":
                case "804": return DeviceType.VelvivelStirrer;
                case "770": return DeviceType.VelvivelDigitalIO;
                default: return DeviceType.Unknown;
            }
        }

        /// <summary> Returns the default <see cref="SettingsTable"/> for specified <see cref="DeviceType"/> </summary>
        /// <param name="type">Type of device, default method is based on</param>
        /// <returns>Default <see cref="SettingsTable"/> for device</returns>
        public static SettingsTable DefaultSettings(DeviceType type)
        {
            // A throwaway instance is built only to read its defaults; Unknown gives null from
            // Create and makes this throw.
            return Create(type).Settings;
        }

        /// <summary> Returns the default specials for specified <see cref="DeviceType"/> Type </summary>
        /// <param name="type">Type of device, default method is based on</param>
        /// <returns></returns>
        public static List<string> DefaultSpecials(DeviceType type)
        {
            return Create(type).Specials;
        }

        /// <summary>
        /// Creates a predefined device based on <see cref="DeviceType"/> 
        /// </summary>
        /// <param name="type">Type of device, default method is based on</param>
        /// <param name="name">Name of the new device</param>
        /// <param name="settings">initial <see cref="SettingsTable"/> for device</param>
        /// <returns>New device</returns>
        public static IExternalDevice CreateDevice(DeviceType type, string name, SettingsTable settings)
        {
            // Unknown has no class, so Create returns null and this throws.
            var device = Create(type) as ExternalDeviceBase;
            if (device == null)
            {
                throw new Exception(string.Format("Unable to create device {0} ({1})", name, type));
            }
            
            device.Settings = settings;
            device.Name = name;
            var currentId = 0;
            // Keys look like "Type:n", for example "RS232:1" and "RS232:3" give the new key
            // "RS232:4"; OEM serial keys have no colon and are skipped. A colon key with a
            // non-numeric suffix makes ToInt32 throw.
            foreach (var key in ExternalDeviceRepository.Devices.Keys)
            {
                var keyParts = key.Split(':');
                // Split never returns null, so only the length and prefix tests matter.
                if (keyParts != null && keyParts.Length == 2 && keyParts[0].Equals(type.ToString()))
                {
                    currentId = Math.Max(currentId, Convert.ToInt32(keyParts[1]));
                }
            }
            
            // The id is one above the highest in use, so gaps left by removals are not reused.
            ExternalDeviceRepository.Devices.Add(string.Format("{0}:{1}", type, currentId + 1), device);
            OnDeviceArrived(device);
            return device;
        }

        /// <summary> Removes the device </summary>
        /// <param name="device">The device to be removed</param>
        public static void RemoveDevice(IExternalDevice device)
        {
            OnDeviceRemoved(device);
            device.Close();
            if (device is IDisposable)
            {
                (device as IDisposable).Dispose();
            }
            string key = string.Empty;
            foreach (var item in ExternalDeviceRepository.Devices)
            {
                // The last matching key wins; with no match the key stays empty and Remove does
                // nothing.
                if (item.Value.Equals(device))
                {
                    key = item.Key;
                }
            }
            ExternalDeviceRepository.Devices.Remove(key);
        }

        /// <summary> Internal method to create a new device based on a predefined <see cref="DeviceType"/> </summary>
        /// <param name="type">Type of device, default method is based on</param>
        /// <returns>New Device</returns>
        private static IExternalDevice Create(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.RS232: return new ExternalRS232();
                case DeviceType.VelvivelDosino: return new ExternalVelvivelDosino();
                case DeviceType.VelvivelStirrer: return new ExternalVelvivelStirrer();
                case DeviceType.VelvivelDigitalIO: return new ExternalVelvivelDigitalIO();
                case DeviceType.VelvivelSampleProcessor: return new ExternalVelvivelSampleProcessor();
                case DeviceType.VelvivelSampleProcessor858: return new ExternalVelvivelSampleProcessor858();
                case DeviceType.VelvivelSerialBus: return new ExternalVelvivelSerialBus();
                default: return null;
            }
        }

        /// <summary> Returns the found device with specified name or null </summary>
        /// <param name="name">Name of requested device</param>
        /// <returns>Requested device or null</returns>
        public static IExternalDevice Find(string name)
        {
            IExternalDevice result = null;
            foreach (var device in Devices.Values)
            {
                // The first device with the name wins; names are not required to be unique, unlike
                // keys.
                if (device.Name.Equals(name))
                {
                    return device;
                }
            }
            return result;
        }

        /// <summary> Returns the settings from an serialized settings xml file (if available) </summary>
        /// <param name="serial">Serial Number of device</param>
        /// <param name="settings">Default <see cref="SettingsTable" /> used before <see cref="Deserialize"/></param>
        /// <returns>Settings from file (if available) or the param. settings itself</returns>
        public static SettingsTable ReadConfigFile(string serial, SettingsTable settings)
        {
            // The file is named after the serial number in the shared hardware setup folder.
            var configFile = Path.Combine(EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), string.Format("{0}.xml", serial));
            if (File.Exists(configFile)) 
            {
                // The file contents replace the passed settings completely; they are not merged
                // with the defaults.
                settings = SerializeHelper.Deserialize<SettingsTable>(configFile);
            }
            return settings;
        }

        /// <summary> Stores the settings in a serialized xml file  </summary>
        /// <param name="serial">Serial number of device</param>
        /// <param name="settings"><see cref="SettingsTable"/> to serialize</param>
        /// <exception cref="SerializationException">Unable to write to file</exception>
        public static void WriteConfigFile(string serial, SettingsTable settings)
        {
            var configFile = Path.Combine(EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), string.Format("{0}.xml", serial));
            SerializeHelper.Serialize<SettingsTable>(configFile, settings);
        }
    }
}

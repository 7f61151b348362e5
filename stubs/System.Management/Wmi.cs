// Stand-in for WMI, the Windows management service behind System.Management (Mono's throws
// NotImplementedException on every call). It holds the classes the instrument detection reads:
// Win32_SystemDriver (the WinUSB driver), Win32_PnPEntity (the devices bound to it: the stand-in
// instruments the WinUSB stand-in lists) and their association Win32_SystemDriverPNPEntity. Every
// answer is computed from the device list at the time of the call.
using System;
using System.Collections.Generic;
using System.Linq;
using MadWizard.WinUSBNet;
using RenteriaStandIn;

namespace System.Management
{
    /// <summary>The instances of the WMI classes stood in, read from the attached devices.</summary>
    internal static class Wmi
    {
        private const string Namespace = @"\\.\root\cimv2:";

        /// <summary>Service (driver) name the instruments' USB interfaces are bound to.</summary>
        private const string WinusbService = "WINUSB";

        /// <summary>Setup class of WinUSB devices ("USBDevice").</summary>
        private const string UsbDeviceClassGuid = "{88BAE032-5A81-49F0-BC3D-A4FF138216D6}";

        /// <summary>USB vendor id the stand-in instruments' interfaces report.</summary>
        private const int Vid = 0xFFFF;

        /// <summary>The instances of a class, keyed by their object path.</summary>
        public static Dictionary<string, ManagementBaseObject> Instances(string className)
        {
            var devices = USBDevice.GetDevices(StandInInstruments.DeviceGuid);
            var entities = devices.Select((device, i) => Instance("Win32_PnPEntity", "DeviceID",
                string.Format(@"USB\VID_{0:X4}&PID_{1:X4}\STANDIN{2}", Vid, device.PID, i),
                "Service", WinusbService, "ClassGuid", UsbDeviceClassGuid, "Name", "WinUSB instrument"));
            var drivers = new[] { Instance("Win32_SystemDriver", "Name", WinusbService, "State", "Running") };
            IEnumerable<ManagementBaseObject> instances;
            switch (className)
            {
                case "Win32_PnPEntity":
                    instances = entities;
                    break;
                case "Win32_SystemDriver":
                    instances = drivers;
                    break;
                case "Win32_SystemDriverPNPEntity":
                    // One association a device, from the device (Antecedent) to its driver (Dependent).
                    instances = entities.Select(e => Association(e, drivers.Single(d => (string)d["Name"] == (string)e["Service"])));
                    break;
                default:
                    throw new ManagementException("Invalid class " + className);
            }
            return instances.ToDictionary(o => o.Path, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The instance at an object path, or null when there is none.</summary>
        public static ManagementBaseObject Find(string path)
        {
            int colon = path.IndexOf(':');
            int dot = path.IndexOf('.', colon + 1);
            if (colon < 0 || dot < 0)
                return null;
            ManagementBaseObject instance;
            Instances(path.Substring(colon + 1, dot - colon - 1)).TryGetValue(path, out instance);
            return instance;
        }

        /// <summary>The instances associated with the one at a path, of the related class.</summary>
        public static IEnumerable<ManagementBaseObject> Related(string path, string relatedClass)
        {
            foreach (var association in Instances("Win32_SystemDriverPNPEntity").Values)
            {
                string other = string.Equals((string)association["Dependent"], path, StringComparison.OrdinalIgnoreCase) ? (string)association["Antecedent"]
                    : string.Equals((string)association["Antecedent"], path, StringComparison.OrdinalIgnoreCase) ? (string)association["Dependent"] : null;
                var instance = other == null ? null : Find(other);
                if (instance != null && instance.ClassName == relatedClass)
                    yield return instance;
            }
        }

        private static ManagementBaseObject Instance(string className, string key, string keyValue, params string[] properties)
        {
            var instance = new ManagementBaseObject(className,
                string.Format("{0}{1}.{2}=\"{3}\"", Namespace, className, key, keyValue.Replace(@"\", @"\\").Replace("\"", "\\\"")));
            instance.Properties.Set(key, keyValue);
            for (int i = 0; i < properties.Length; i += 2)
                instance.Properties.Set(properties[i], properties[i + 1]);
            return instance;
        }

        private static ManagementBaseObject Association(ManagementBaseObject device, ManagementBaseObject driver)
        {
            var instance = new ManagementBaseObject("Win32_SystemDriverPNPEntity",
                string.Format("{0}Win32_SystemDriverPNPEntity.Antecedent=\"{1}\",Dependent=\"{2}\"", Namespace,
                    device.Path.Replace(@"\", @"\\").Replace("\"", "\\\""), driver.Path.Replace(@"\", @"\\").Replace("\"", "\\\"")));
            instance.Properties.Set("Antecedent", device.Path);
            instance.Properties.Set("Dependent", driver.Path);
            return instance;
        }
    }
}

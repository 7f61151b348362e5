/*
 * Holds the Modbus serial settings and the logging switches as static properties, and fills them
 * from a registry key under the current user. Defaults are set once by the static constructor and
 * again at the start of every LoadSettings call, so a missing key or value falls back to them.
 * Each registry value is read through TryLoadField, which only accepts a value of the expected
 * registry kind, and typed wrappers then range-check it before the property setter lambda is
 * called. A failure while reading is logged and does not propagate, and values assigned before the
 * failure are kept.
 */
using Microsoft.Win32;
using BRILATO.SerialCommunication;
using System;

namespace BRILATO
{
    internal static class BRILATOGlobalSettings
    {
        /// <summary>
        /// Opened relative to HKEY_CURRENT_USER, so each Windows user has separate settings.
        /// </summary>
        private const string BaseRegistryKey = @"SOFTWARE\brilato instruments\Velvivel-AL-Nova";

        static BRILATOGlobalSettings()
        {
            SetDefaults();
        }

        public static int ModbusBaudrate { get; private set; }
        public static byte ModbusSID { get; private set; }
        public static Parity ModbusParity { get; private set; }

        public static bool EnableFileLogging { get; private set; }
        public static string LogfilePath { get; private set; }
        public static bool EnableTraceLogging { get; private set; }

        public static bool EnableMicrocellLogging { get; private set; }

        public static void LoadSettings()
        {
            // Resetting first means a value deleted from the registry since the last load goes
            // back to its default instead of keeping the old one.
            SetDefaults();

            try
            {
                using (var baseKey = Registry.CurrentUser.OpenSubKey(BaseRegistryKey))
                {
                    // A missing key is not an error: all properties keep the defaults just set.
                    if (baseKey == null) { return; }

                    TryLoadIntField(baseKey, "ModbusBaudrate", v => { ModbusBaudrate = v; });
                    TryLoadByteField(baseKey, "ModbusSID", v => { ModbusSID = v; });
                    TryLoadParityField(baseKey, "ModbusParity", v => { ModbusParity = v; });

                    TryLoadBoolField(baseKey, "EnableFileLogging", v => { EnableFileLogging = v; });
                    TryLoadStringField(baseKey, "LogfilePath", v => { LogfilePath = v; });
                    TryLoadBoolField(baseKey, "EnableTraceLogging", v => { EnableTraceLogging = v; });
                    TryLoadBoolField(baseKey, "EnableMicrocellLogging", v => { EnableMicrocellLogging = v; });
                }
            }
            catch (Exception ex)
            {
                //Log using default values for logging.
                bool savedTraceLogging = BRILATOGlobalSettings.EnableTraceLogging;
                // Trace logging is forced on for this one message so the failure reaches Trace
                // output even if the registry had turned it off, and the loaded value is restored
                // afterwards.
                BRILATOGlobalSettings.EnableTraceLogging = true;
                GlobalLog.Write("Failed to load global settings", ex);
                BRILATOGlobalSettings.EnableTraceLogging = savedTraceLogging;
            }
        }

        private static void SetDefaults()
        {
            ModbusBaudrate = 9600;
            ModbusSID = 1;
            ModbusParity = Parity.None;

            EnableFileLogging = false;
            LogfilePath = string.Empty;
            EnableTraceLogging = true;

            EnableMicrocellLogging = false;
        }

        /// <summary>
        /// Returns false when the value is absent or stored with a different kind, for example a
        /// REG_SZ "9600" for ModbusBaudrate, leaving the caller's property unchanged.
        /// </summary>
        private static bool TryLoadField(RegistryKey source, string name, RegistryValueKind kind, out object value)
        {
            value = null;
            object regvalue = source.GetValue(name);

            if(regvalue == null) { return false; }
            if(source.GetValueKind(name) != kind) { return false; }

            value = regvalue;
            return true;
        }

        private static bool TryLoadStringField(RegistryKey source, string name, Action<string> setFunction)
        {
            object value;

            if (TryLoadField(source, name, RegistryValueKind.String, out value))
            {
                setFunction((string)value);
                return true;
            }

            return false;
        }

        private static bool TryLoadIntField(RegistryKey source, string name, Action<int> setFunction)
        {
            object value;

            if (TryLoadField(source, name, RegistryValueKind.DWord, out value))
            {
                setFunction((int)value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Booleans are stored as DWORDs: 0 gives false and any other value, such as 1 or 2, gives
        /// true.
        /// </summary>
        private static bool TryLoadBoolField(RegistryKey source, string name, Action<bool> setFunction)
        {
            int value = 0;

            if(TryLoadIntField(source, name, x => { value = x; }))
            {                
                setFunction(value != 0);
                return true;
            }

            return false;
        }

        private static bool TryLoadByteField(RegistryKey source, string name, Action<byte> setFunction)
        {
            int value = 0;            

            if(TryLoadIntField(source, name, x => { value = x; }))
            {
                // A DWORD outside 0..255 is rejected, so 300 for ModbusSID leaves the default 1 in
                // place.
                if(value >= byte.MinValue && value <= byte.MaxValue)
                {
                    setFunction((byte)value);
                    return true;
                }
            }

            return false;
        }

        private static bool TryLoadParityField(RegistryKey source, string name, Action<Parity> setFunction)
        {
            int value = 0;

            if(TryLoadIntField(source, name, x => { value = x; }))
            {
                // Only integers matching a defined Parity member are accepted; any other number
                // keeps the default Parity.None.
                if(Enum.IsDefined(typeof(System.IO.Ports.Parity), value))
                {
                    setFunction((Parity)value);
                    return true;
                }
            }

            return false;
        }
    }    
}

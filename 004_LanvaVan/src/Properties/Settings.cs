using System.Configuration;

namespace LanvaVan.Properties
{
    /// <summary>
    /// The application settings of the part: the least versions of the instrument's embedded
    /// software (development kit, library, firmware, app loader per interface board, FRA firmware)
    /// this program works with. Each can be set in the application's configuration file; the
    /// defaults stand where no value is configured.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAdkVersion
        {
            get { return (string)this["MinRequiredAdkVersion"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAdvVersion
        {
            get { return (string)this["MinRequiredAdvVersion"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredFirmwareVersion
        {
            get { return (string)this["MinRequiredFirmwareVersion"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAppLoaderVersionIF030
        {
            get { return (string)this["MinRequiredAppLoaderVersionIF030"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAppLoaderVersionIF040
        {
            get { return (string)this["MinRequiredAppLoaderVersionIF040"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAppLoaderVersionIF041
        {
            get { return (string)this["MinRequiredAppLoaderVersionIF041"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredAppLoaderVersionIF050
        {
            get { return (string)this["MinRequiredAppLoaderVersionIF050"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string MinRequiredFraFirmwareVersion
        {
            get { return (string)this["MinRequiredFraFirmwareVersion"]; }
        }
    }
}

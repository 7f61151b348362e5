using System;
using LanvaVan.Renteria.Apk;
using System.Xml.Serialization;
using System.Management;
using LanvaVan.Properties;

namespace LanvaVan.Renteria.Apk
{
	/// <summary>
	/// EmbeddedApplication
	/// </summary>
	public class EmbeddedApplication
	{
        /// <summary>
        /// Gets the min required Application Development Kit version.
        /// </summary>
        /// <value>The min required Application Development Kit version.</value>
        public static Version GetMinRequiredAdkVersion
        {
            get
            {
                // The setting must parse as a Version string such as "2.1.0". An empty or
                // malformed value makes this constructor throw on every read.
                return new System.Version(Settings.Default.MinRequiredAdkVersion);
            }
        }

        /// <summary>
        /// Gets the min required Application Development Library version.
        /// </summary>
        /// <value>The min required Application Development Library version.</value>
        public static Version GetMinRequiredAdvVersion
        {
            get
            {
                return new System.Version(Settings.Default.MinRequiredAdvVersion);
            }
        }

        /// <summary>
        /// Gets the min required firmware version.
        /// </summary>
        /// <value>The min required firmware version.</value>
        public static Version GetMinRequiredFirmwareVersion
        {
            get
            {
                return new System.Version(Settings.Default.MinRequiredFirmwareVersion);
            }
        }

        /// <summary>
        /// These AppLoader minimums, one per interface board, are private. Callers reach them
        /// through GetMinRequiredAppLoader.
        /// </summary>
        private static Version GetMinRequiredAppLoaderIf030
        {
            get
            {
                // Each read parses the setting again. A malformed setting surfaces only when that
                // board type is queried.
                return new Version(Settings.Default.MinRequiredAppLoaderVersionIF030);
            }
        }

        private static Version GetMinRequiredAppLoaderIf040
        {
            get
            {
                return new Version(Settings.Default.MinRequiredAppLoaderVersionIF040);
            }
        }

        private static Version GetMinRequiredAppLoaderIf050
        {
            get
            {
                return new Version(Settings.Default.MinRequiredAppLoaderVersionIF050);
            }
        }
        /// <summary>
        /// Gets the Min Required AppLoader version for the IF04 with a processor other than a ML674Q.
        /// </summary>
        /// <value>The Min Required AppLoader version.</value>
        private static Version GetMinRequiredAppLoaderIf041
        {
            get
            {
                return new Version(Settings.Default.MinRequiredAppLoaderVersionIF041);
            }
        }


        /// <summary>
        /// Gets the minimum required version of the app loader to support the firmware version.
        /// </summary>
        /// <param name="processorType">Type the of processor.</param>
        /// <returns></returns>
        public static Version GetMinRequiredAppLoader(ProcessorType processorType)
        {
            // Every branch of the switch below assigns result, so this starting value is never
            // returned.
            Version result = new Version();
            // Each interface board has its own minimum AppLoader version, read from settings.
            switch (processorType)
            {
                case ProcessorType.USB_IF030:
                    result = GetMinRequiredAppLoaderIf030;
                    break;
                case ProcessorType.USB_IF040:
                    result = GetMinRequiredAppLoaderIf040;
                    break;
                case ProcessorType.USB_IF050:
                    result = GetMinRequiredAppLoaderIf050;
                    break;
                case ProcessorType.USB_IF041:
                    result = GetMinRequiredAppLoaderIf041;
                    break;
                // For any other processor type the result is version 0.0. Every AppLoader version
                // compares as meeting that minimum.
                default:
                    result = new Version();
                    break;
            }
            return result;
        }

	}
}

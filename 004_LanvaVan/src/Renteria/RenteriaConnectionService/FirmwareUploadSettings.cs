/*
 * Holds the settings for a firmware upload. These are the embedded file name per processor type,
 * the required application name and version, and flags for resetting and checksum handling. The
 * required version reaches XML only through a string twin property. The file dictionary and the
 * code-only flags are marked to be skipped by XmlSerializer. The four-argument factory builds on
 * the two-argument one, then fills in the file names and the required application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Xml.Serialization;
using ProcessorType = LanvaVan.Renteria.ProcessorType;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
    /// <summary>
    /// Lets a property grid show these settings as an expandable node.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FirmwareUploadSettings : XmlSettingsBase
    {
        /// <summary>
        /// Starts empty but not null; the public setter can still replace it with null.
        /// </summary>
        private Dictionary<ProcessorType, string> _embeddedExefiles = new Dictionary<ProcessorType, string>();
        private string _requiredAppName = "";
        private Version _requiredVersion;
        /// <summary>
        /// Reset and both checksum options default to true; only the embedded-resource option
        /// defaults to false.
        /// </summary>
        private bool _resetAtStartup = true;
        private bool _getFileFromEmbeddedResource;
        private bool _fixChecksumSwapError = true;
        private bool _throwOnChecksumError = true;

        [DisplayName("Embedded.x file (executable) to upload")]
        [Editor(typeof(FileSelectionEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public Dictionary<ProcessorType, string> EmbeddedExefiles
            {
                get { return _embeddedExefiles; }
                set { _embeddedExefiles = value; }
            }

        [DisplayName("Required application name to run")]
        public string RequiredAppName
        {
            get { return _requiredAppName; }
            set { _requiredAppName = value; }
        }

        [DisplayName("Required version of the application")]
        [XmlIgnore]
        public Version RequiredVersion
            {
                get { return _requiredVersion; }
                set { _requiredVersion = value; }
            }

        /// <summary>
        /// Text form of the required version, written to XML under the same element name.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlElement("RequiredVersion")]
        public string RequiredVersionText
        {
            // Round-trips through text, so 2.5 is written as "2.5" and read back as an equal
            // Version.
            get { return _requiredVersion == null ? null : _requiredVersion.ToString(); }
            // Null or empty text clears the version; text that Version cannot parse, such as "1"
            // or "1.x", throws here while the XML is being read.
            set { _requiredVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
        }

        [DisplayName("Reset the interface before uploading firmware")]
        public bool ResetAtStartup
        {
            get { return _resetAtStartup; }
            set { _resetAtStartup = value; }
        }

        /// <summary>
        /// Hidden from the grid and skipped by XmlSerializer, so only code sets this and the two
        /// checksum flags below.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool GetFileFromEmbeddedResource
        {
            get { return _getFileFromEmbeddedResource; }
            set { _getFileFromEmbeddedResource = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public bool FixChecksumSwapError
        {
            get { return _fixChecksumSwapError; }
            set { _fixChecksumSwapError = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public bool ThrowOnChecksumError
        {
            get { return _throwOnChecksumError; }
            set { _throwOnChecksumError = value; }
        }


        [Browsable(false)]
        [XmlIgnore]
        public Assembly EmbeddedResourceAssembly { get; set; }

        /// <summary>
        /// Unlike the flags above, these two carry no hiding or ignore attributes, so they are both
        /// shown and serialized.
        /// </summary>
        public bool CheckUsbFirmware { get; set; }
        public bool CheckCPLDVersion { get; set; }

        public static FirmwareUploadSettings CreateFirmwareUploadSettings(bool resetAtStartUp, string app, Version reqdVersion,bool throwOnChecksumError)
        {
            // Resetting and checksum behaviour come from the shared factory; everything else
            // starts at the field defaults.
            var result = CreateFirmwareUploadSettings(resetAtStartUp, throwOnChecksumError);
            // The indexer assigns the entry, so a key that is already present is overwritten
            // instead of throwing.
            result.EmbeddedExefiles[ProcessorType.USB_IF030] = TheRenteria.GetEmbeddedFileName(ProcessorType.USB_IF030, app);
            result.EmbeddedExefiles[ProcessorType.USB_IF040] = TheRenteria.GetEmbeddedFileName(ProcessorType.USB_IF040, app);
            result.EmbeddedExefiles[ProcessorType.USB_IF050] = TheRenteria.GetEmbeddedFileName(ProcessorType.USB_IF050, app);
            result.EmbeddedExefiles[ProcessorType.USB_IF041] = TheRenteria.GetEmbeddedFileName(ProcessorType.USB_IF041, app);
            // Upper-cased with the current culture; a null app throws here.
            result.RequiredAppName = app.ToUpper();
            result.RequiredVersion = reqdVersion;
            return result;
        }

        public static FirmwareUploadSettings CreateFirmwareUploadSettings(bool resetAtStartUp, bool throwOnChecksumError)
        {
            // Leaves the file map empty and the required version null.
            return new FirmwareUploadSettings
                       {
                           ResetAtStartup = resetAtStartUp,
                           ThrowOnChecksumError = throwOnChecksumError,
                       };
        }
    }
}

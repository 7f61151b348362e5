/*
 * Error-level result entry whose message is the ExternalDeviceNotClosed resource text formatted
 * with the device name; it also keeps the device's name and type so they can be read back from the
 * entry.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Properties;

namespace LanvaVan.Communication.External
{
    /// <summary>
    /// ResultInfoDevice class
    /// </summary>
    internal class ResultInfoDevice : ResultInfo
    {
        /// <summary>
        /// Both values are set only here, since the setters are private.
        /// </summary>
        public ResultInfoDevice(string devicename, ExternalDeviceRepository.DeviceType devicetype, object source)
            : base(ResultLevel.Error, string.Format(Resource.ExternalDeviceNotClosed, devicename), source)
        {
            DeviceName = devicename;
            DeviceType = devicetype;
        }

        private string _devicename = string.Empty;
        public string DeviceName
        {
            get { return _devicename; }
            private set { _devicename = value; }
        }

        private ExternalDeviceRepository.DeviceType _devicetype;
        public ExternalDeviceRepository.DeviceType DeviceType
        {
            get { return _devicetype; }
            private set { _devicetype = value; }
        }
    }
}

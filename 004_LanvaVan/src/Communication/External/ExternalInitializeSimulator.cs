using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Communication.External
{
    /// <summary> Simulator for the <see cref="ExternalDeviceCommandInitialize"/> </summary>
    internal class ExternalInitializeSimulator : ExternalSimulator
    {
        /// <summary> Creates a new simulator for an <see cref="ExternalDeviceCommandInitialize"/>. </summary>
        /// <param name="ec"></param>
        public ExternalInitializeSimulator(IExecCommand ec) : base(ec) { }

        /// <summary> Get the <see cref="IExecCommand"/> as internal <see cref="ExternalDeviceCommandInitialize"/> </summary>
        private ExternalDeviceCommandInitialize ExternalDeviceCommandInitialize
        {
            // Null when the simulator was built for another command type; OnSimulate then throws
            // on the first member access.
            get { return ExecCommand as ExternalDeviceCommandInitialize; }
        }

        /// <summary> Overridden simulation method for the <see cref="ExternalDeviceCommandInitialize"/> </summary>
        /// <param name="simulatorData"></param>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // Velvivel doesn't need initialization
            var device = ExternalDeviceRepository.Find(ExternalDeviceCommandInitialize.DeviceName);
            // The condition groups as (device found and is an OEM device) or (type is not RS232),
            // so any non-RS232 type gets only a warning even when no device with that name exists
            // yet.
            if (device != null && device is ExternalVelvivelOEM ||
                ExternalDeviceCommandInitialize.DeviceType != ExternalDeviceRepository.DeviceType.RS232)
            {
                // add; if device by initialize, is not necessary
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format("Initialize not needed for {0}", ExternalDeviceCommandInitialize.DeviceName), ExternalDeviceCommandInitialize));
            }
            // Initialize already done
            else if (FindDevice(ExternalDeviceCommandInitialize.DeviceName, simulatorData) != null)
            {
                // A second Initialize for the same name is an error because a ResultInfoDevice
                // marker for it is still in the result list from an earlier step.
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ExternalDeviceAlreadyInitialized, ExternalDeviceCommandInitialize.DeviceName), ExternalDeviceCommandInitialize));
            }
            else
            {
                // The ResultInfoDevice entry is the marker later Close, Special and command
                // simulations search for; it stays until a matching Close removes it.
                simulatorData.ResultInfoList.Add(new ResultInfoDevice(ExternalDeviceCommandInitialize.DeviceName, ExternalDeviceCommandInitialize.DeviceType, ExternalDeviceCommandInitialize));
            }
            // Runs after the result list is updated, so the base simulation sees this step's
            // result.
            base.OnSimulate(simulatorData);
        }
    }
}

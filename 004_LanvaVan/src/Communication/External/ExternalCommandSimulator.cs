using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Communication.External
{
    /// <summary> Simulator for the <see cref="ExternalDeviceCommand"/> </summary>
    internal class ExternalCommandSimulator : ExternalSimulator
    {
        /// <summary> Creates a new simulator for an <see cref="ExternalDeviceCommand"/>. </summary>
        /// <param name="ec"></param>
        public ExternalCommandSimulator(IExecCommand ec) : base(ec) { }

        /// <summary> Get the <see cref="IExecCommand"/> as internal <see cref="ExternalDeviceCommand"/> </summary>
        private ExternalDeviceCommand ExternalDeviceCommand
        {
            get { return ExecCommand as ExternalDeviceCommand; }
        }

        /// <summary> Overridden simulation method for the <see cref="ExternalDeviceCommand"/> </summary>
        /// <param name="simulatorData"></param>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // check, if device is initialized
            if (ExternalDeviceRepository.Find(ExternalDeviceCommand.DeviceName) == null &&
                FindDevice(ExternalDeviceCommand.DeviceName, simulatorData) == null)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ExternalDeviceNotInitialized, ExternalDeviceCommand.DeviceName), ExternalDeviceCommand));
            }
            base.OnSimulate(simulatorData);
        }
    }
}

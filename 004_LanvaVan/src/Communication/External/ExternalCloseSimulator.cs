using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Communication.External
{
    /// <summary> Simulator for the <see cref="ExternalDeviceCommandClose"/> </summary>
    internal class ExternalCloseSimulator : ExternalSimulator
    {
        /// <summary> Creates a new simulator for a <see cref="ExternalDeviceCommandClose"/>. </summary>
        /// <param name="ec"></param>
        public ExternalCloseSimulator(IExecCommand ec) : base(ec) {  }

        /// <summary> Get the <see cref="IExecCommand"/> as internal <see cref="ExternalDeviceCommandClose"/> </summary>
        private ExternalDeviceCommandClose ExternalDeviceCommandClose
        {
            get { return ExecCommand as ExternalDeviceCommandClose; }
        }

        /// <summary> Overridden simulation method for the <see cref="ExternalDeviceCommandClose"/> </summary>
        /// <param name="simulatorData"></param>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // Velvivel doesn't need it
            var device = ExternalDeviceRepository.Find(ExternalDeviceCommandClose.DeviceName);
            // OEM devices come from the repository, not from an Initialize step, so a Close on
            // them only warns and leaves the result list alone.
            if (device != null && device is ExternalVelvivelOEM)
            {
                // is not necessary
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format("Close not needed for {0}", ExternalDeviceCommandClose.DeviceName), ExternalDeviceCommandClose));
            }
            else
            {
                // Close but not Initialize
                var foundCommand = FindDevice(ExternalDeviceCommandClose.DeviceName, simulatorData);
                // No marker means no earlier Initialize in this sequence, or one already closed.
                if (foundCommand == null)
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ExternalDeviceNotInitialized, ExternalDeviceCommandClose.DeviceName), ExternalDeviceCommandClose));
                }
                else
                {
                    // Removing the marker makes the device unavailable to later steps and allows a
                    // fresh Initialize after it.
                    simulatorData.ResultInfoList.Remove(foundCommand);
                }
            }

            base.OnSimulate(simulatorData);
        }
    }
}

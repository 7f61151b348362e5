using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Communication.External
{
    /// <summary> Simulator for <see cref="ExternalDeviceCommandBase"/></summary>
    internal class ExternalSimulator : SimulatorBase
    {
        /// <summary> Creates a new external simulator. </summary>
        /// <param name="ec"></param>
        public ExternalSimulator(IExecCommand ec) : base(ec) { }

        /// <summary> Internal method to look for a device </summary>
        /// <param name="deviceName">Name of device</param>
        /// <param name="simulatorData">The simulation context.</param>
        /// <returns>Found device or null</returns>
        protected ResultInfoDevice FindDevice(string deviceName, SimulatedData simulatorData)
        {
            foreach (var resultInfo in simulatorData.ResultInfoList)
            {
                var dev = resultInfo as ResultInfoDevice;
                // Names compare ordinally and case-sensitively; the first matching marker is
                // returned, so duplicates beyond it are never seen.
                if (dev != null && dev.DeviceName.Equals(deviceName))
                {
                    return dev;
                }
            }
            return null;
        }
    }
}

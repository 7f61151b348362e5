/*
 * Sequencer step that ends the use of a named external device, either by closing it or by dropping
 * it from ExternalDeviceRepository, and then completes.
 */
using System;

using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalDeviceCommandClose : FHHold, ISimulatable
    {
        #region Constructor

        public ExternalDeviceCommandClose()
            : base()
        {
            Name = "ExternalDeviceCommandClose";
            LocalizedText = "ExternalDeviceCommandClose";

            // Only a device name is needed; unlike the send and receive commands there is no
            // Command template.
            CommandParameters13.Add(new CommandParameter(
                ParameterNames.DeviceName, 
                ParameterNames.DeviceName, 
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));
            CommandParameters13.SetParent(this);
        }

        #endregion
        #region ParameterNames
        public class ParameterNames
        {
            public const string DeviceName = "DeviceName";
        }
        #endregion

        /// <summary>
        /// Read from the parameter collection on each access, so it reflects edits made to the
        /// parameter.
        /// </summary>
        public string DeviceName
        {
            get { return (string)CommandParameters13[ParameterNames.DeviceName].Value; }
        }

        /// <summary>
        /// Velvivel devices are only closed and stay registered so they can be initialized again;
        /// other devices are removed from the repository without a Close here.
        /// </summary>
        public override void ActOnCommandInHold2()
        {
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            // An unknown name falls through both branches and the step still completes.
            if (dev != null && dev is ExternalVelvivelOEM)
            {
                dev.Close();
            }
            else if (dev != null)
            {
                ExternalDeviceRepository.RemoveDevice(dev);
            }
            Done();
        }

        /// <summary>
        /// On abort the device found by name gets its own Abort before the base step abort runs.
        /// </summary>
        public override void OnAbort()
        {
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            if (dev != null)
            {
                dev.Abort();
            }
            base.OnAbort();
        }

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return false; }
        }


        /// <summary>
        /// Supplies the simulator used when this step is simulated.
        /// </summary>
        public SimulatorBase GetSimulator()
        {
            return new ExternalCloseSimulator(this); ;
        }
    }
}

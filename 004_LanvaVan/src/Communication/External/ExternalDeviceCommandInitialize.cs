/*
 * Sequencer step that brings a named external device into service. It reuses a device already
 * registered under that name or asks ExternalDeviceRepository to create one from the chosen type
 * and settings, and then calls Initialize on it. The settings parameter is tied to the type
 * parameter, so picking another type replaces the settings with that type's defaults. This link is
 * a ValueChanged handler that is attached again after deserialization.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Datastore;
using System.Runtime.Serialization;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalDeviceCommandInitialize : FHHold, ISimulatable, IDeserializationCallback
    {
        #region Constructor

        public ExternalDeviceCommandInitialize()
        {
            Name = "ExternalDeviceCommandInitialize";
            LocalizedText = "ExternalDeviceCommandInitialize";

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.DeviceName,
                ParameterNames.DeviceName,
                new ParameterObject<string>(string.Empty), 
                IParameterDirection.In));
   
            CommandParameters13.Add(new CommandParameter(
                ParameterNames.DeviceType,
                ParameterNames.DeviceType,
                new ParameterObject<ExternalDeviceRepository.DeviceType>(ExternalDeviceRepository.DeviceType.RS232), 
                IParameterDirection.In));
            
            // The default settings come from a new ExternalRS232, so they match the RS232 default
            // of the DeviceType parameter.
            CommandParameters13.Add(new CommandParameter(
                                        ParameterNames.Settings,
                                        string.Empty,
                                        new ParameterObject<SettingsTable>(
                                            new ExternalRS232().Settings),
                                        IParameterDirection.In));

            // Only a DeviceType change resets Settings; editing the settings themselves triggers
            // nothing.
            CommandParameters13[ParameterNames.DeviceType].ValueChanged += ExternalDeviceCommandInitialize_ValueChanged;

            CommandParameters13.SetParent(this);
        }

        #endregion
        #region ParameterNames
        public class ParameterNames
        {
            public const string DeviceName = "DeviceName";
            public const string DeviceType = "DeviceType";
            public const string Settings = "Settings";
        }
        #endregion

        public string DeviceName
        {
            get { return (string)CommandParameters13[ParameterNames.DeviceName].Value; }
        }

        public ExternalDeviceRepository.DeviceType DeviceType
        {
            get { return (ExternalDeviceRepository.DeviceType)CommandParameters13[ParameterNames.DeviceType].Value; }
        }

        /// <summary>
        /// The property grid edits this table with SettingsControlEditor.
        /// </summary>
        [Editor(typeof(SettingsControlEditor), typeof(UITypeEditor))]
        public SettingsTable Settings
        {
            get
            {
                return CommandParameters13[ParameterNames.Settings].Value as SettingsTable;
            }
        }

        /// <summary>
        /// Any user changes to the settings are overwritten with the repository defaults for the
        /// new type, so switching away from RS232 discards a configured table.
        /// </summary>
        private void ExternalDeviceCommandInitialize_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            CommandParameters13[ParameterNames.Settings].Value = ExternalDeviceRepository.DefaultSettings(DeviceType);
        }

        public override void ActOnCommandInHold2()
        {
            // When a device with this name already exists, its type and settings stay as they are:
            // the DeviceType and Settings parameters are ignored and the device is only
            // initialized again.
            IExternalDevice dev = ExternalDeviceRepository.Find(DeviceName);
            if (dev == null)
            {
                dev = ExternalDeviceRepository.CreateDevice(DeviceType, DeviceName, Settings);
            }

            dev.Initialize();
            Done();
        }

        /// <summary>
        /// Abort reaches the device only if the name is registered; otherwise only the base abort
        /// runs.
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
        /// Constructors do not run on deserialization, so the link from DeviceType to Settings is
        /// restored here.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            CommandParameters13[ParameterNames.DeviceType].ValueChanged += ExternalDeviceCommandInitialize_ValueChanged;
        }

        public SimulatorBase GetSimulator()
        {
            return new ExternalInitializeSimulator(this);
        }
    }
}

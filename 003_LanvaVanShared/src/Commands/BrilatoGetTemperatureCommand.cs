/*
 * Reads the current temperature from a Brilato thermo controller when the sequence starts this
 * command, and stores it in an output parameter. At start time the DeviceName input selects the
 * controller through BrilatoDeviceManager. GetSimulator returns a simulator that checks beforehand
 * that the name resolves to a controller.
 */
using System;

using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

using BRILATO;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Command for getting the temperature
    /// </summary>
    [Serializable]
    public class BrilatoGetTemperatureCommand : ExecCommandBase, ISimulatable
    {
        #region Constructor

        /// <summary>
        /// Command for getting the temperature
        /// </summary>
        public BrilatoGetTemperatureCommand()
        {
            // The device name is an input that starts empty. It is resolved to a controller only
            // in OnStart, so any text is accepted here.
            CommandParameters13.Add(
                new CommandParameter(ParameterNames.DeviceName, ParameterNames.DeviceName,
                new ParameterObject(string.Empty), IParameterDirection.In));

            // The temperature is an output in degrees Celsius. 25.0 is only its starting value and
            // stays until a controller is found and read.
            CommandParameters13.Add(
                new CommandParameter(ParameterNames.Temperature, ParameterNames.Temperature,
                new ParameterObject(25.0), IParameterDirection.Out, Symbols.DegreesCelcius, ParameterType.Temperature));

            CommandParameters13.SetParent(this);
        }

        #endregion Constructor

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Output; }
        }

        #region Properties

        public class ParameterNames
        {
            public const string DeviceName = "DeviceName";

            public const string Temperature = "Temperature";
        }

        public string DeviceName
        {
            get { return this.CommandParameters13[ParameterNames.DeviceName].ValueAsString; }
            set { this.CommandParameters13[ParameterNames.DeviceName].Value = value; }
        }

        public double Temperature
        {
            get { return this.CommandParameters13[ParameterNames.Temperature].ValueAsDouble; }
            // Only OnStart writes the reading back into the output parameter.
            private set { this.CommandParameters13[ParameterNames.Temperature].Value = value; }
        }

        #endregion Properties

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            // If no controller matches the name, nothing is read and no error is raised here.
            // Temperature keeps its previous value, and the missing device is reported only by the
            // simulator's validation.
            BrilatoThermoController thermoController = BrilatoDeviceManager.GetThermoControllerFromDeviceName(this.DeviceName);
            if (thermoController != null)
            {
                Temperature = thermoController.GetTemperature();
            }
        }

        #region Implementation of ISimulateable

        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimBrilatoGetTemperatureCommand(this);
        }

        #endregion Implementation of ISimulateable
    }
}

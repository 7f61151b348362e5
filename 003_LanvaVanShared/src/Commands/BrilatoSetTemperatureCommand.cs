/*
 * Sends a temperature setpoint to a Brilato thermo controller when the command starts, and cancels
 * it when the command is stopped or aborted. OnStart, OnStop and OnAbortTotal each look up the
 * controller again from DeviceName through BrilatoDeviceManager, and each does nothing when no
 * controller matches. No range check happens at run time. SimBrilatoSetTemperatureCommand,
 * returned by GetSimulator, checks the setpoint against the controller's limits beforehand.
 */
using System;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;

using BRILATO;

namespace LanvaVan.Shared.Commands
{
    [Serializable]
    public class BrilatoSetTemperatureCommand : ExecCommandBase, ISimulatable
    {
        public BrilatoSetTemperatureCommand()
        {
            CommandParameters13.Add(new CommandParameter(ParameterNames.DeviceName, ParameterNames.DeviceName,
                    new ParameterObject(string.Empty), IParameterDirection.In));

            // Unlike in the reading command, Temperature here is an input, with 25.0 °C as its
            // default setpoint.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Temperature, ParameterNames.Temperature,
                    new ParameterObject(25.0), IParameterDirection.In, Symbols.DegreesCelcius));

            CommandParameters13.SetParent(this);
        }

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
            set { this.CommandParameters13[ParameterNames.Temperature].Value = value; }
        }

        #endregion Properties

        #region Implementation of ExecCommandBase

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            BrilatoThermoController thermoController = BrilatoDeviceManager.GetThermoControllerFromDeviceName(this.DeviceName);
            if (thermoController != null)
            {
                // The value is passed as it is. A setpoint outside the controller's minimum and
                // maximum is caught only during validation.
                thermoController.SetTemperature(this.Temperature);
            }
        }

        protected override void OnStop()
        {
            BrilatoThermoController thermoController = BrilatoDeviceManager.GetThermoControllerFromDeviceName(this.DeviceName);
            if (thermoController != null)
            {
                // Cancels the pending setpoint on the controller first, then lets the base class
                // complete the stop.
                thermoController.CancelSetTemperature();
            }

            base.OnStop();
        }

        protected override void OnAbortTotal()
        {
            BrilatoThermoController thermoController = BrilatoDeviceManager.GetThermoControllerFromDeviceName(this.DeviceName);
            if (thermoController != null)
            {
                // Performs the same cancel as OnStop, so a total abort also asks the controller to
                // drop the setpoint.
                thermoController.CancelSetTemperature();
            }

            base.OnAbortTotal();
        }
        #endregion Implementation of ExecCommandBase

        #region Implementation of ISimulateable

        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimBrilatoSetTemperatureCommand(this);
        }

        #endregion Implementation of ISimulateable
    }
}

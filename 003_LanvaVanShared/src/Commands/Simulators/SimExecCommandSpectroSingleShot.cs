using System;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.Commands.Simulators
{
	/// <summary>
	/// Simulator for spectro single shot command.
	/// Validates precondition, breakpoint, timeout, device availability, SN, start/stop correlation
	/// and physical limitations for this measurement.
	/// </summary>
	public class SimExecCommandSpectroSingleShot : SimExecCommandSpectroStartBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SimExecCommandSpectroSingleShot"/> class.
		/// </summary>
		/// <param name="command">The command.</param>
		public SimExecCommandSpectroSingleShot(ExecCommandSpectroSingleShot command)
            : base(command)
		{
		}

		/// <summary>
		/// Inherited classes may provide their own implementation. Base implementation validates general settings (precondition , breakpoints and timeout).
		/// </summary>
        /// <param name="simulatorData">Object to use to share data between simulators.</param>
        /// <param name="fix">if set to <c>true</c> the simulator is allowed to try fix the broken parts in the execCommand.</param>
		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			base.Validate(simulatorData, fix);
			ExecCommandSpectroSingleShot command = (ExecCommandSpectroSingleShot)ExecCommand;

			// Shutter control needs a connected instrument; without an "Instrument" simulator
			// entry this check is skipped.
			if (command.EnableShutterControl)
			{
				InstrumentSimulator simulator = simulatorData["Instrument"] as InstrumentSimulator;
				if (simulator != null && simulator.Instrument.ElectrochemicalInterface.IsConnected == false)
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ResourceText.GetValidationStringGeneral_NoRenteriaConnection(), ExecCommand));
				}
			}

            WelderenDevice device = WelderenDevices.Instance.GetWelderenDeviceFromName(command.SerialNumber);
            // An unknown device was already reported by the base validation, so device limits are
            // only checked for a known device.
            if (device == null)
            {
                return;
            }
            SimExecCommandSpectroStartBase.ValidateDevice(simulatorData, device, command);
		}
	}
}

using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;

namespace LanvaVan.Shared.Commands.Simulators
{
	/// <summary>
	/// Simulator that validates that the start command was called before calling
	/// the stop command, whether the device is still busy, etc.
	/// </summary>
	public class SimExecCommandWelderenStop : SimExecCommandSpectroBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SimExecCommandWelderenStop"/> class.
		/// </summary>
		/// <param name="command">The command.</param>
		public SimExecCommandWelderenStop(ExecCommandWelderenStop command)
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
			// Unlike the start check, this creates the "Welderen" entry when it is missing, so a
			// stop with no preceding start is reported rather than crashing.
			ExecCommandWelderenStop command = (ExecCommandWelderenStop)ExecCommand;

			// initialize welderen device tracking
			if (!simulatorData.ContainsKey("Welderen"))
			{
				simulatorData.Add("Welderen", new WelderenDevicesSimulator());
			}
			WelderenDevicesSimulator welderenDevices = (WelderenDevicesSimulator)simulatorData["Welderen"];

			// see if device exists
			var device = WelderenDevices.Instance.GetWelderenDeviceFromName(command.SerialNumber);
			// Reports an unknown or empty serial number but does not return, so the "not started"
			// check below can also add an error.
			ValidateSerialNumber(device, simulatorData);

			// Now conclude errors
			if (device != null && device.IsIdle == false)
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_DeviceNotIdle, command.SerialNumber), command));
			}

			// still, avastart needs to be called first to start the device
			if (!welderenDevices.ContainsKey(command.SerialNumber) || welderenDevices[command.SerialNumber] == false)
			{
				// Requires a matching start earlier in the sequence for the same serial number.
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_DeviceNotStarted, command.SerialNumber), command));
			}

			// Cleared even after errors so a later start on this device is not flagged as already
			// started.
			welderenDevices[command.SerialNumber] = false; // its not started anymore

			// Base validation runs last here, the opposite of the start simulators.
			base.Validate(simulatorData, fix);
		}
	}
}

using LanvaVan.Renteria;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;

namespace LanvaVan.Shared.Commands.Simulators
{
	/// <summary>
	/// Base class for spectro simulator commands
	/// </summary>
	public class SimExecCommandSpectroBase : SimulatorBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SimExecCommandSpectroBase"/> class.
		/// </summary>
		/// <param name="command">The command.</param>
		public SimExecCommandSpectroBase(ExecCommandSpectroBase command)
            : base(command)
		{
		}

		/// <summary>
		/// Validates the spectro device serial number
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="simulatorData">object to add resultinfo to</param>
		protected void ValidateSerialNumber(IWelderenDevice device, SimulatedData simulatorData)
		{
			// Shared by the start, stop and single-shot checks; it only adds a result and never
			// throws or returns early.
			ExecCommandSpectroBase command = (ExecCommandSpectroBase)ExecCommand;
			if (device == null)
			{
				// An empty serial number means no device was chosen, which gets a different
				// message from one that is not connected.
				simulatorData.ResultInfoList.Add(string.IsNullOrEmpty(command.SerialNumber) ?
					new ResultInfo(ResultInfo.ResultLevel.Error, Resources.SpectroError_DeviceNotSpecified, command)
					: new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_DeviceNotConnected, command.SerialNumber), command));
			}
		}
	}
}

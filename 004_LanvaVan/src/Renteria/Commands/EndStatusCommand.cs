using System;

using LanvaVan.Renteria.Levels;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Simulation;

namespace LanvaVan.Renteria.Commands
{
	/// <summary>
	/// Sets the Renteria status at the end of a measurement.
	/// </summary>
	[Serializable]
	public class EndStatusCommand : ExecCommandBase, ISimulatable
	{
		/// <summary>
		/// Create an instance of the status command.
		/// </summary>
		public EndStatusCommand()
		{
			// Name is the internal identifier; LocalizedText is the text shown to the user.
			Name = "EndStatusCommand";
			LocalizedText = "End status Renteria";
		}

		/// <summary>
		/// Returns the "Other" type.
		/// </summary>
		public override EnumCommandType Type
		{
			get 
			{
				return EnumCommandType.Other;
			}
		}

		#region ISimulatable Members

		/// <summary>
		/// Explicit implementation: the simulator is reachable only through an ISimulatable
		/// reference.
		/// </summary>
		SimulatorBase ISimulatable.GetSimulator()
		{
			return new SimEndStatusCommand(this);
		}

		#endregion
	}
}

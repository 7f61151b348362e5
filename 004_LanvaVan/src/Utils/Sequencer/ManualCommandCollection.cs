using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// The commands a user starts by hand on a command (reserved, see IExecCommand.ManualCommands;
	/// no command creates one).
	/// </summary>
	[Serializable]
	public class ManualCommandCollection : CommandCollection
	{
	}
}

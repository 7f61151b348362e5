namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Marks a command that works on the data of other commands (analysis, signal builders,
	/// indexers) and can therefore run again on its own, after a measurement or when a command it
	/// reads from has run again (see CommandModel.ReRun).
	/// </summary>
	public interface IRerunableExecCommand : IExecCommand
	{
	}
}

namespace LanvaVan.Utils.Sequencer
{
	///<summary>
	/// EventHandler for ComamndStateChanged events
	/// </summary>
	///<param name="sender">The object causing the event.</param>
	///<param name="e">The argument of the event.</param>
	public delegate void CommandStateChangeEventHandler(object sender, CommandStateEventArgs e);
}

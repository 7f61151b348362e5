namespace LanvaVan.Utils.Sequencer
{
	///<summary>Supports setting up and shutting down.</summary>
	public interface ISetupShutdown
	{
		///<summary>Sets up.</summary>
		void Setup();
		///<summary>Shuts down.</summary>
		void Shutdown();
	}
}

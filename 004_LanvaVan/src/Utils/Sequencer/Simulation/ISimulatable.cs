namespace LanvaVan.Utils.Sequencer.Simulation
{
	/// <summary>
	/// Descibes requirements for a simulator object capeable of simulating a object. 
	/// </summary>
	public interface ISimulatable
	{
		///<summary>
		/// Returns the simulator object processing this object.
		///</summary>
		SimulatorBase GetSimulator();
	}
}

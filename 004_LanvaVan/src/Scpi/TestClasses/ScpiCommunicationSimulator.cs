/*
 * An IScpiCommunication with no device: writes are discarded, every query answers "1.11", and
 * Connect returns itself.
 */
namespace LanvaVan.Scpi.TestClasses
{
	public class ScpiCommunicationSimulator : IScpiCommunication
	{
		public void WriteString(string writeString)
		{
			
		}

		public string WriteStringResponse(string writeString)
		{		
			return "1.11";
		}

		public IScpiCommunication Connect(IScpiCommunication comm)
		{			
			return this;
		}
	}
}

/*
 * An IScpiCommunication that discards writes and answers each query after 100 ms by echoing the
 * sent text, terminator included; Connect returns null.
 */
namespace LanvaVan.Scpi.TestClasses
{
	public class ScpiTestCommunication : IScpiCommunication
	{
		public void WriteString(string writeString)
		{
			
		}

		public string WriteStringResponse(string writeString)
		{
			System.Threading.Thread.Sleep(100);
			return writeString;
		}

		public void DeInitialize()
		{
		}

		public IScpiCommunication Connect(IScpiCommunication Phy)
		{
			return null;
		}
	}
}

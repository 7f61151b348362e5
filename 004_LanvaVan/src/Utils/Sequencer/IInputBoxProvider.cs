using System;
using System.Threading.Tasks;

namespace LanvaVan.Utils.Sequencer
{
	///<summary>Provides inputbox services</summary>
	public interface IInputBoxProvider
	{
		///<summary>Shows the inputbox</summary>
		Task<string> Show(Object id, string title, string message, string value, bool useTimeLimit, int timeLimit);

		///<summary>Closes the inputbox. If not opened, does nothing.</summary>
		void Close(Object id);
	}
}

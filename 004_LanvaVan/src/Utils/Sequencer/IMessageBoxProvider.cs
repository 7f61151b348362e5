using System;
using System.Threading.Tasks;

namespace LanvaVan.Utils.Sequencer
{
	///<summary>Provides messagebox services</summary>
	public interface IMessageBoxProvider
	{
		///<summary>Shows the messagebox</summary>
		Task<bool> Show(Object id, string title, string message, bool useTimeLimit, int timeLimit);

		///<summary>Closes the messagebox.</summary>
		void Close(Object id);
	}
}

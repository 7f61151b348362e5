/*
 * A script step that pauses the calling thread for the number of milliseconds in its single
 * parameter, 1 by default, without using the communication link.
 */
using System;

namespace LanvaVan.Scpi
{
	[Serializable]	
	public class WaitCommand:ScpiCommand
	{
		public WaitCommand()
		{
			ScpiParameter scpiParameter = new ScpiParameter();
			scpiParameter.Value = "1";
			scpiParameter.Name = "Wait time (mS)";
			ScpiCommands = new ScpiScriptCommandCollection(this);
			Parameters = new ScpiParameterCollection() ;
			Parameters.Add(scpiParameter);
			Mnemonic = "Wait";			
		}
		public override String Execute(IScpiCommunication scpiCommunication)
		{
			int waitTime;
			// int.Parse throws on a non-integer value such as "1.5".
			waitTime = int.Parse(Parameters[0].Value) ;
			LanvaVan.Utils.EcoTrace.TraceInfo("Waiting for " + waitTime + " mS");
			System.Threading.Thread.Sleep(waitTime);
			LanvaVan.Utils.EcoTrace.TraceInfo("Waiting Done");
			return "";
		}	
		public override ScpiCommand Clone()
		{
			// The new WaitCommand already has its own empty subcommand collection from the
			// constructor; only the mnemonic and parameters are copied over.
			WaitCommand scpiCommand = new WaitCommand();
			scpiCommand.Mnemonic = this.Mnemonic;
			scpiCommand.Parameters = this.Parameters.Clone();
			return scpiCommand;
		}
	}
}

/*
 * Runs its child commands in order on one link. Abort clears a running flag that is checked before
 * each command, so the command in progress finishes and no later one starts.
 */
using System;
using System.Xml.Serialization;


namespace LanvaVan.Scpi
{
	[Serializable()]
	public class ScpiScriptCommand : ScpiCommand
	{	
		[NonSerialized]
		private bool _isRunning;
		public ScpiScriptCommand()
		{
			ScpiCommands = new ScpiScriptCommandCollection(this);
			ResponseParameters = new ScpiParameterCollection() ;   
			Mnemonic = "Script";
		}
		public void Abort()
		{
			_isRunning = false;
		}
		public override String Execute(IScpiCommunication scpiCommunication)
		{
			// Execute resets the flag, so an Abort made before a run has no effect on it.
			_isRunning = true;
			foreach(ScpiCommand scpiCommand in ScpiCommands)
			{
				if(!_isRunning)break;
				
				LanvaVan.Utils.EcoTrace.TraceInfo("Executing command:" + scpiCommand.Mnemonic);
                
				scpiCommand.Execute(scpiCommunication);
			}
			return "";
		}
		
		public String Execute(IScpiCommunication scpiCommunication, CallBack callback)
		{
			_isRunning = true;
			foreach(ScpiCommand scpiCommand in ScpiCommands)
			{
                // The callback runs before the check, so it can call Abort to stop the script
                // before this command.
                callback.Invoke();
				if(!_isRunning)break;				
                scpiCommand.Execute(scpiCommunication);
			}
			return "";
		}

	}
}

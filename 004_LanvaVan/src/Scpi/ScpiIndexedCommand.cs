/*
 * A command whose index number is appended directly to its mnemonic, with parameters after a
 * space; its Clone copies the index along with the rest.
 */
using System;


namespace LanvaVan.Scpi
{
	/// <summary>
	/// ScpiIndexedCommand is used in case of multi-channel instruments.
	/// </summary>
	
	[Serializable]
	public class ScpiIndexedCommand:ScpiCommand
	{
		
		int _index = 1;
		
		public ScpiIndexedCommand()
		{
			Mnemonic = "Indexed Command";
		}
		public int Index
		{
			get{ return _index;}
			set{ _index = value;}
		}
		public override String GetScpiString()
		{			
			String indexedMnemonic;
			// No separator is inserted: Mnemonic "MEAS" with Index 2 and parameters 5,7 gives
			// "MEAS2 5,7".
			indexedMnemonic = Mnemonic + Index.ToString().TrimEnd();
			
			if(ScpiParameterCollectionTypeConverter.ConvertFrom(Parameters).Equals(""))
			{
				return indexedMnemonic;
			}
			else
			{
				return indexedMnemonic + " " + ScpiParameterCollectionTypeConverter.ConvertFrom(Parameters);
			}
			
		}
		public override ScpiCommand Clone()
		{
			ScpiIndexedCommand scpiCommand = new ScpiIndexedCommand();
			scpiCommand.Mnemonic = this.Mnemonic;
			scpiCommand.Index = this.Index;
			scpiCommand.Parameters = this.Parameters.Clone();
			scpiCommand.ResponseParameters = this.ResponseParameters.Clone();
			// Parent is cloned only when set; a null Parent stays null.
			if(Parent != null)
			{
				scpiCommand.Parent = Parent.Clone();
			}
			return scpiCommand;
		}
	}
}

/*
 * Sends SCPI commands over an IScpiCommunication link and fills in query replies. ProcessCommand
 * builds the command text and appends a newline terminator. It either just writes it, or, for
 * queries, sends it, waits for the reply and copies the reply's comma-separated values into the
 * command's ResponseParameters. IsConnected probes the link with an identification query, and
 * StringIsDouble is a parse test that decides whether a value is numeric.
 */
using System;

namespace LanvaVan.Scpi
{
	public class ScpiEngine
	{
		public const string CommandSeperator = ":";
		public const string CommandParameterSeperator = " ";
		public const string ParameterSeperator = ",";
        /// <summary>
        /// Appended to every string ProcessCommand sends.
        /// </summary>
        const string ScpiTerminator = "\n";

		public static String ProcessCommand(ScpiCommand scpiCommand,IScpiCommunication scpiCommunication)
		{
						
			string s = scpiCommand.BuildScpiString();			

			if(scpiCommand.IsQuery)
			{				
                // Trailing whitespace, including the reply's own line ending, is trimmed before
                // parsing, so a reply ending in a newline is split without it.
                return StaticParseResponseParameters(scpiCommand, scpiCommunication.WriteStringResponse(s + ScpiEngine.ScpiTerminator).TrimEnd());
			}
			else
			{
				scpiCommunication.WriteString(s + ScpiEngine.ScpiTerminator);
                return "";
			}	
		}
        private static String StaticParseResponseParameters(ScpiCommand scpicommand, String responseString)
        {
            // An empty reply leaves ResponseParameters unchanged and yields an empty string.
            if (responseString == "")
            {
                return "";
            }           
            
            ScpiParameterCollectionTypeConverter lStringToParameterConverter = new ScpiParameterCollectionTypeConverter();
            lStringToParameterConverter.ConvertTo(responseString, scpicommand.ResponseParameters);
            return responseString;
        }
        /// <summary>
        /// Check communication by asking the instrument to identify.
        /// </summary>
        /// <param name="scpiCommunication"></param>
        /// <returns></returns>
        public static Boolean IsConnected(IScpiCommunication scpiCommunication)
        {
            ScpiCommand scpiCommand = new ScpiCommand();
            scpiCommand.Mnemonic = "*IDN?";
            scpiCommand.Execute(scpiCommunication);
            // An empty reply or one containing "Time out" counts as not connected; any other
            // reply counts as connected.
            if(scpiCommand.ResponseParameters.Count == 0 || scpiCommand.ResponseParameters[0].Value.IndexOf("Time out")>-1)
            {
            	return false;
            }
            else
            {
            	return true;
            }
        }
        public static Boolean StringIsDouble(string str)
        {
            try
            {
                // Parses with the current culture, so which decimal separator is accepted depends
                // on the machine's settings.
                double.Parse(str);
                return true;
            }
            catch
            {
                return false;
            }
        }
	}
}

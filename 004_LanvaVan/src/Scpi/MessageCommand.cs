/*
 * A SCPI command with one Message parameter. When executed it prints the message to the console
 * and shows it in a top-most message box, rather than passing the command to the engine as the
 * base class does, and it returns an empty string.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Scpi {
    [Serializable]
    public class MessageCommand : ScpiCommand {
        public MessageCommand() {
            ScpiParameter param = new ScpiParameter("Message", "Message");
            ScpiCommands = new ScpiScriptCommandCollection(this);
            Parameters = new ScpiParameterCollection();
            Parameters.Add(param);
            Mnemonic = "Message";
        }

        public override string Execute(IScpiCommunication scpiCommunication) {
            string message = Parameters[0].Value;
            Console.WriteLine("Message=" + message);
            LanvaVan.Utils.TopMostMessageBox.Show(message, (LanvaVan.Utils.TopMostMessageBox.ExecuteIt)null);
            return "";
        }

        public override ScpiCommand Clone() {
            MessageCommand mc = new MessageCommand();
            mc.Mnemonic = Mnemonic;
            // Only the mnemonic and parameters are copied; response parameters and parent keep the
            // values the constructor gives them.
            mc.Parameters = Parameters.Clone();
            return mc;
        }
    }
}

/*
 * Event arguments that report a command's outcome. Result is OK when the parameterless constructor
 * is used. Message is set only by the two-argument constructor and stays null otherwise.
 */
using System;


namespace LanvaVan.Utils.Sequencer
{
    public class CommandEventArgs : EventArgs
    {
        public enum CommandResult
        {
            RESULT_OK,
            RESULT_FAILED,
            RESULT_TIMEOUT
        }

        private readonly CommandResult _result;
        private readonly string _msg;


        public CommandEventArgs()
        {
            _result = CommandResult.RESULT_OK;
        }

        public CommandEventArgs(CommandResult result)
        {
            _result = result;
        }

        public CommandEventArgs(CommandResult result, string msg)
            : this(result)
        {
            _msg = msg;
        }

        public CommandResult Result
        {
            get { return _result; }
        }

        public string Message
        {
            get { return _msg; }
        }
    }
}

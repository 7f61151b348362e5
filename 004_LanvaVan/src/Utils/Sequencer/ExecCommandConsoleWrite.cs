/*
 * Sequencer command that, when started, writes its stored Message parameter to the console through
 * FormatString, then runs the base start logic.
 */
using System;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    public class ExecCommandConsoleWrite : ExecCommandBase
    {
        public enum Indices
        { Message = 0 };

        public class ParameterNames
        {
            public const string param_Message = "Message";
        };

        /// <summary>
        /// Defaults to {0}, so Message is written unchanged with no newline; a format that names an
        /// index above zero throws.
        /// </summary>
        private string _format = "{0}";
        public ExecCommandConsoleWrite()
        {
            LocalizedText = Name = "ExecCommandConsoleWrite";
            // The Message property reads and writes this parameter by the "Message" key.
            CommandParameters13.Add(new CommandParameter("Message", "Message", new ParameterObject("")));
            CommandParameters13.SetParent(this);
        }

        public ExecCommandConsoleWrite(string message)
            : this()
        {
            Message = message;
        }

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Other; }
        }

        protected override void OnStart(object[] args)
        {
            // Writing happens before base.OnStart, so the text appears before the base start step
            // runs.
            Console.Write(_format, Message);
            base.OnStart(args);
        }

        public string Message
        {
            get { return CommandParameters13["Message"].ValueAsString; }
            set { CommandParameters13["Message"].Value = value; }
        }

        public string FormatString
        {
            get { return _format; }
            set { _format = value; }
        }
    }
}

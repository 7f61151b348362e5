/*
 * A hold step that, when the hold is acted on, shows a modal message box with configurable text
 * and then runs the base hold handling and calls Done. The text lives in a Message command
 * parameter, and the default text is replaced when a message is passed to the constructor.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    [Serializable]
    public class HoldWithMessageBox : FHHold
    {
        public HoldWithMessageBox()
        {
            this.CommandParameters13.Add(new CommandParameter(ParameterNames.Message, ParameterNames.Message, new ParameterObject("")));

            this.CommandParameters13.SetParent(this);
            Message = "Press OK to continue";
        }

        public HoldWithMessageBox(string message)
            : this()
        {
            Message = message;
        }

        public string Message
        {
            get { return CommandParameters13[ParameterNames.Message].ValueAsString; }
            set { CommandParameters13[ParameterNames.Message].Value = value; }
        }

        public override void ActOnCommandInHold2()
        {
            // MessageBox.Show blocks until the user closes the box, so the base handling and Done
            // run only after that.
            MessageBox.Show(Message);

            base.ActOnCommandInHold2();

            Done();
        }

        /// <summary>
        /// Returns false, so this hold does not require an embedded object.
        /// </summary>
        public override bool AlwaysNeedsEmbeddedObject
        {
            get
            {
                return false;
            }
        }

        public class ParameterNames
        {
            public const string Message = "Message";
        }
    }
}

/*
 * Receiving form of the device command: it reads a reply and fills the output placeholders of the
 * Command template.
 */
using System;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalDeviceCommandReceive : ExternalDeviceCommand
    {
        #region Constructor

        public ExternalDeviceCommandReceive()
            : base()
        {
            Name = "ExternalDeviceCommandReceive";
            LocalizedText = "ExternalDeviceCommandReceive";
        }

        #endregion

        /// <summary>
        /// Out makes every placeholder parameter an output that Action writes.
        /// </summary>
        protected override IParameterDirection Direction
        {
            get { return IParameterDirection.Out; }
        }

        /// <summary>
        /// Scanf uses Command as the pattern for the reply, and the n-th scanned value goes to the
        /// n-th placeholder name, so only as many parameters are written as values were found.
        /// </summary>
        protected override void Action(IExternalDevice device)
        {           
            var reply = device.Receive();
            var placeholders = StringParser.Formatters(Command);
            var values = StringParser.Scanf(reply, Command);
            for (int n = 0; n < values.Count; n++)
            {
                CommandParameters13[placeholders[n]].Value = values[n];
            }
        }
    }
}

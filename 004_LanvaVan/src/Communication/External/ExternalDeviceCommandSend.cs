/*
 * Sending form of the device command: it fills the Command template from its input placeholders
 * and sends the resulting text.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalDeviceCommandSend : ExternalDeviceCommand
    {
        #region Constructor

        public ExternalDeviceCommandSend()
            : base()
        {
            Name = "ExternalDeviceCommandSend";
            LocalizedText = "ExternalDeviceCommandSend";            
        }

        #endregion

        protected override IParameterDirection Direction
        {
            get { return IParameterDirection.In; }
        }

        /// <summary>
        /// Values are gathered in the order Formatters returns the placeholder names, and
        /// string.Format places them by index, e.g. template "SET {0} {1}" with values 5 and 2
        /// sends "SET 5 2".
        /// </summary>
        protected override void Action(IExternalDevice device)
        {
            List<object> values = new List<object>();
            foreach (string parameterName in StringParser.Formatters(Command))
            {
                values.Add(CommandParameters13[parameterName].Value);
            }

            device.Send(string.Format(Command, values.ToArray()));
        }
    }
}

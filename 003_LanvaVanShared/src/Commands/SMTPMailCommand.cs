/*
 * Sends one plain mail through an SMTP host when the sequence starts this command. Host, sender,
 * recipient, subject and body are string input parameters. OnStart checks both addresses with
 * ValidateAddress, and only if both pass does it build an SmtpClient for Host and send the
 * message. SMTPMailCommandSimulator uses the same ValidateAddress to report empty or blocked
 * addresses, and also an unreachable host, before a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands
{
    [Serializable] 
    public class SMTPMailCommand : ExecCommandBase
    {
        #region ParameterNames

        public class ParameterNames
        {
            public const string Host = "Host"; 
            public const string From = "From";
            public const string To = "To"; 
            public const string Subject = "Subject";
            public const string Body = "Body";
        }

        #endregion

        #region Overrides of CommandBase

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Output; }
        }

        #endregion

        #region Properties

        public string Host
        {
            get { return CommandParameters13["Host"].ValueAsString; ;}
            set { CommandParameters13["Host"].Value = value; }
        }
        public string From
        {
            get { return CommandParameters13["From"].ValueAsString; }
            set { CommandParameters13["From"].Value = value; }
        }
        public string To
        {
            get { return CommandParameters13["To"].ValueAsString; }
            set { CommandParameters13["To"].Value = value; }
        }

        public string Subject
        {
            get { return CommandParameters13["Subject"].ValueAsString; ;}
            set { CommandParameters13["Subject"].Value = value; }
        }        
        public string Body
        {
            get { return CommandParameters13["Body"].ValueAsString; }
            set { CommandParameters13["Body"].Value = value; }
        }
        #endregion

        #region Constructors

        public SMTPMailCommand()
        {
            LocalizedText = Name = ViewDataID = "SMTPMailCommand";
            CommandParameters13.Add(new CommandParameter(ParameterNames.Host, ParameterNames.Host, new ParameterObject(string.Empty), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.From, ParameterNames.From, new ParameterObject(string.Empty), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.To, ParameterNames.To, new ParameterObject(string.Empty), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.Subject, ParameterNames.Subject, new ParameterObject(string.Empty), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.Body, ParameterNames.Body, new ParameterObject(string.Empty), IParameterDirection.In));
            CommandParameters13.SetParent(this);
        }
        #endregion

        /// <summary>
        /// The list is rebuilt on each access. Each entry includes the leading '@', and
        /// ValidateAddress matches it anywhere in the address as a substring.
        /// </summary>
        private List<String> BlockedDomains
        {
            get
            {
                return new List<String>()
                {
                    "@vendor-one.example" 
                    , "@vendor-two.example" 
                    , "@vendor-three.example"
                };
            }
        }

        public bool ValidateAddress(string address, out string blocked)
        {
            blocked = string.Empty;
            if (string.IsNullOrEmpty(address))
                return false;
            foreach (var s in BlockedDomains)
            {
                if (address.ToUpperInvariant().Contains(s.ToUpperInvariant()))
                {
                    blocked = s;
                    return false;
                }
            }
            return true;
        }

        #region Execution override

        protected override void OnStart(object[] args)
        {
            string blockedDomain = string.Empty;
            // Because of &&, To is not checked when From fails. Either failure means no mail is
            // sent and no error is raised here, while base.OnStart still runs. The out value is
            // not used on this path.
            if (ValidateAddress(From, out blockedDomain) && ValidateAddress(To, out blockedDomain))
            {
                var sc = new SmtpClient(Host);
                // From and To are each taken as a single address. An exception from the client
                // leaves OnStart before base.OnStart is reached.
                sc.Send(new MailMessage(From, To, Subject, Body));
            }
            base.OnStart(args);
        }

        #endregion

        #region Implementation of ISimulateable

        public override SimulatorBase GetSimulator()
        {
            return new SMTPMailCommandSimulator(this);
        }

        #endregion Implementation of ISimulateable
    }
}

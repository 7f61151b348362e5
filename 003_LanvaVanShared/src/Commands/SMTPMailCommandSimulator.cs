/*
 * Checks an SMTPMailCommand during simulation without sending mail. It tries a TCP connection to
 * Host on port 25, then validates From and To with the command's own ValidateAddress. Each problem
 * adds one error to ResultInfoList before the base simulation runs.
 */
using System.Net.Sockets;
using LanvaVan.Shared.Commands;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using SR = LanvaVan.Shared.Properties.Resources;

namespace LanvaVan.Shared.Commands
{
    internal class SMTPMailCommandSimulator : SimulatorBase
    {
        private SMTPMailCommand SMTPMailCommand
        {
            get { return ExecCommand as SMTPMailCommand; }
        }
        public SMTPMailCommandSimulator(IExecCommand ec)
            : base(ec)
        {

        }
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            string domain = string.Empty;
            try
            {
                // The connection is opened only to show that the host accepts connections on port
                // 25, the standard SMTP port. It is disposed at once and nothing is sent.
                using (TcpClient tcpc = new TcpClient(SMTPMailCommand.Host, 25))
                {
                }
            }
            catch 
            {
                // The catch takes every exception, so an unknown host or a refused connection both
                // produce this same error.
                simulatorData.ResultInfoList.Add(
                new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(SR.SMTPMailCommand_InvalidServer, SMTPMailCommand.Host),
                SMTPMailCommand));
            }

            if (!SMTPMailCommand.ValidateAddress(SMTPMailCommand.From, out domain))
            {
                // An empty domain means the address itself was null or empty rather than blocked,
                // so the plain invalid-address message is used. Otherwise the message names the
                // blocked entry that matched.
                if (string.IsNullOrEmpty(domain))
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(SR.SMTPMailCommand_InvalidAddress, SMTPMailCommand.From),
                        SMTPMailCommand));
                }
                else
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(SR.SMTPMailCommand_InvalidAddressDomain, SMTPMailCommand.From, domain),
                        SMTPMailCommand));
                }
            }

            // To is checked independently of From, so both can produce errors in one pass.
            if (!SMTPMailCommand.ValidateAddress(SMTPMailCommand.To, out domain))
            {
                if (string.IsNullOrEmpty(domain))
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(SR.SMTPMailCommand_InvalidAddress, SMTPMailCommand.To),
                        SMTPMailCommand));
                }
                else
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(SR.SMTPMailCommand_InvalidAddressDomain, SMTPMailCommand.To, domain),
                        SMTPMailCommand));
                }
            }
            base.OnSimulate(simulatorData);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.Validation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Stubs;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The mail command in a procedure, sending through the SMTP stand-in on 127.0.0.1 at SMTP's
    /// port, which the command's SmtpClient uses when no configuration sets another.
    /// </summary>
    public class MailCommandTests : IDisposable
    {
        private readonly SmtpStandIn _server = new SmtpStandIn(IPAddress.Loopback);

        public void Dispose()
        {
            _server.Dispose();
        }

        private static SMTPMailCommand Mail(string host, string to)
        {
            var mail = Catalogue.Create<SMTPMailCommand>("SMTPMailCommand");
            mail.Host = host;
            mail.From = "cell@lab.example";
            mail.To = to;
            mail.Subject = "Run finished";
            mail.Body = "The procedure has ended.\r\nResults are saved.";
            return mail;
        }

        private static Exception Run(ExecCommandSequence sequence)
        {
            Exception error = null;
            // Each report replaces the one before, so the last exception is returned, or null when
            // none was raised.
            sequence.ExceptionOccured += (s, e) => error = e.Exception;
            sequence.Start();
            return error;
        }

        /// <summary>The procedure holding the command and what its check before the run reports.</summary>
        private static ExecCommandSequence Procedure(IExecCommand command, out List<ResultInfo> check)
        {
            var sequence = new ExecCommandSequence("procedure");
            sequence.Commands.Add(command);
            var data = new SimulatedData();
            new ProcedureSimulator(sequence).ValidateAndSimulate(data, false);
            check = data.ResultInfoList;
            return sequence;
        }

        [Fact]
        public void TheMailCommandDeliversItsMessageToTheServer()
        {
            var procedure = Procedure(Mail("127.0.0.1", "operator@lab.example"), out var check);

            Assert.DoesNotContain(check, r => r.Level == ResultInfo.ResultLevel.Error);
            Assert.Null(Run(procedure));

            // Exactly one message must arrive, with the sender, recipient, subject and body set in
            // Mail, line breaks included.
            var message = Assert.Single(_server.Messages);
            Assert.Equal("cell@lab.example", message.From);
            Assert.Equal(new[] { "operator@lab.example" }, message.To);
            Assert.Equal("Run finished", message.Subject);
            Assert.Equal("The procedure has ended.\r\nResults are saved.", message.Body);
        }

        [Fact]
        public void AnAddressOfABlockedDomainIsNotSent()
        {
            var procedure = Procedure(Mail("127.0.0.1", "someone@Vendor-Two.example"), out var check);

            // The check must name both the address as written, with capitals, and its domain in
            // lower case, so the domain is matched without regard to case.
            Assert.Contains(check, r => r.Level == ResultInfo.ResultLevel.Error
                && r.Message.Contains("someone@Vendor-Two.example") && r.Message.Contains("@vendor-two.example"));
            // The run raises no exception, yet nothing reaches the server: the blocked address is
            // left out rather than failing the procedure.
            Assert.Null(Run(procedure));
            Assert.Empty(_server.Messages);
        }

        [Fact]
        public void AMailToAServerThatDoesNotAnswerIsReportedAsAnError()
        {
            // Nothing listens on 127.0.0.2: the connection is refused.
            var procedure = Procedure(Mail("127.0.0.2", "operator@lab.example"), out var check);

            // The check before the run already reports the unreachable host by its address.
            Assert.Contains(check, r => r.Level == ResultInfo.ResultLevel.Error && r.Message.Contains("127.0.0.2"));
            // At run time the failed connection comes back as an SmtpException through
            // ExceptionOccured.
            Assert.IsType<SmtpException>(Run(procedure));
            Assert.Empty(_server.Messages);
        }
    }
}

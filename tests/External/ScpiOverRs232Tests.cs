/*
 * Sends a SCPI set command and a query through ScpiRs232Communication over a serial line reached
 * through a symbolic link named COM57 in the working folder. The link is created with libc's
 * symlink and deleted afterwards, and the communication object is initialised, connected and
 * disposed around the two calls.
 */
using System.IO;
using System.Runtime.InteropServices;
using LanvaVan.Scpi;
using Stubs;
using Xunit;

namespace Tests.External
{
    /// <summary>SCPI commands over ScpiRs232Communication to the line stand-in.</summary>
    public class ScpiOverRs232Tests
    {
        [Fact]
        public void ASourceLevelSetOverScpiIsReadBackByAQuery()
        {
            // ScpiRs232Communication opens "COM<n>", which Mono opens as a path: here a link in the
            // working folder to the stand-in's terminal.
            const int comport = 57;
            // ScpiRs232Communication builds its port name as "COM" plus the number, so this link
            // must be named for the same number that Initialize gets.
            string link = Path.Combine(Directory.GetCurrentDirectory(), "COM" + comport);
            using (var standIn = new LineDeviceStandIn())
            {
                // Removes a link left behind by an earlier run, since symlink fails when linkPath
                // already exists.
                File.Delete(link);
                // symlink returns 0 on success and -1 on failure, so a failed link stops the test
                // here.
                Assert.Equal(0, symlink(standIn.PortPath, link));
                try
                {
                    using (var communication = new ScpiRs232Communication())
                    {
                        communication.Initialize(comport);
                        communication.Connect();
                        var level = new ScpiCommand { Mnemonic = "VOLT" };
                        // VOLT becomes a subcommand of SOUR; the parent is not kept, and only the
                        // child is passed to ProcessCommand.
                        new ScpiCommand { Mnemonic = "SOUR" }.ScpiCommands.Add(level);
                        level.Parameters.Add(new ScpiParameter("3.3"));
                        var query = new ScpiCommand { Mnemonic = "VOLT?" };
                        new ScpiCommand { Mnemonic = "MEAS" }.ScpiCommands.Add(query);

                        // A set command receives no answer, so ProcessCommand returns the empty
                        // string.
                        Assert.Equal("", ScpiEngine.ProcessCommand(level, communication));
                        Assert.Equal("3.3", ScpiEngine.ProcessCommand(query, communication));
                        // The reply is also parsed into the query's first response parameter.
                        Assert.Equal("3.3", query.ResponseParameters[0].Value);
                    }
                }
                finally { File.Delete(link); }
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);
    }
}

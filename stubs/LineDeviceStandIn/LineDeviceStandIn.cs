// Stand-in for an external device on an RS-232 line that is driven by text lines (what 004's
// ExternalRS232 and ScpiRs232Communication talk to): a plain line device on the master side of a
// pseudo-terminal, speaking the SCPI way. A line "PATH VALUE[,VALUE]" sets PATH (kept, no reply);
// a query line "PATH?" is answered with a line computed from it: "*IDN?" with the device's
// identity, "MEAS:X?" with what the source "SOUR:X" is set to (the source is wired to the meter),
// any other "PATH?" with what PATH was set to ("0" if never); "*RST" clears what was set. The port
// opens the terminal's other end (PortPath).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Stubs
{
    public sealed class LineDeviceStandIn : IDisposable
    {
        public const string Identity = "StandIn,LineDevice,0,1.0";

        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private readonly Thread thread;
        private volatile bool stopping;
        private int master;

        /// <summary>
        /// Opens a pseudo-terminal in raw mode and starts answering on it.
        /// </summary>
        public LineDeviceStandIn()
        {
            // No echo and no line editing, so replies are not read back as commands.
            this.master = PseudoTerminal.Open(true, out string path);
            this.PortPath = path;

            this.thread = new Thread(Run) { IsBackground = true, Name = "LineDeviceStandIn" };
            this.thread.Start();
        }

        /// <summary>
        /// Gets the path of the terminal end the serial port opens.
        /// </summary>
        public string PortPath { get; }

        public void Dispose()
        {
            this.stopping = true;
            this.thread.Join();
            if (this.master >= 0) { PseudoTerminal.close(this.master); this.master = -1; }
        }

        /// <summary>
        /// Runs the stand-in until Enter is pressed; prints the terminal the port should open.
        /// </summary>
        public static void Main()
        {
            using (var standIn = new LineDeviceStandIn())
            {
                Console.WriteLine(standIn.PortPath);
                Console.ReadLine();
            }
        }

        /// <summary>
        /// The reply to one line, or null for a line that sets something.
        /// </summary>
        private string Answer(string line)
        {
            line = line.Trim();
            if (line.Length == 0) { return null; }
            int space = line.IndexOf(' ');
            string path = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();

            if (path == "*RST") { this.settings.Clear(); return null; }
            if (path == "*IDN?") { return Identity; }
            if (!path.EndsWith("?", StringComparison.Ordinal))
            {
                this.settings[path] = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                return null;
            }

            path = path.TrimEnd('?');
            if (path.StartsWith("MEAS:", StringComparison.Ordinal)) { path = "SOUR:" + path.Substring(5); }
            string value;
            return this.settings.TryGetValue(path, out value) ? value : "0";
        }

        private void Run()
        {
            var line = new StringBuilder();
            var buffer = new byte[512];

            while (!this.stopping)
            {
                long n = PseudoTerminal.Read(this.master, buffer, 20, out bool ready);
                if (n <= 0)
                {
                    // Hang-up (no one has the other end open) or a failed read: nothing to read.
                    if (ready) { Thread.Sleep(20); }
                    continue;
                }

                foreach (char c in Encoding.ASCII.GetString(buffer, 0, (int)n))
                {
                    if (c == '\r') { continue; }
                    if (c != '\n') { line.Append(c); continue; }
                    string reply = Answer(line.ToString());
                    line.Clear();
                    if (reply != null)
                    {
                        PseudoTerminal.Write(this.master, Encoding.ASCII.GetBytes(reply + "\n"));
                    }
                }
            }
        }
    }
}

// Stand-in for an SMTP mail server: a small server on a loopback address that accepts the SMTP
// dialogue (HELO/EHLO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT) and keeps each message it
// receives (sender, recipients, subject, body) in Messages. Quoted-printable and base64 bodies and
// encoded-word subjects are decoded; nothing is relayed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public sealed class SmtpMessage
    {
        public string From { get; set; }
        public List<string> To { get; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public sealed class SmtpStandIn : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<SmtpMessage> _messages = new List<SmtpMessage>();
        private readonly Thread _thread;

        public SmtpStandIn(IPAddress address, int port = 25)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            _thread = new Thread(Accept) { IsBackground = true, Name = "SMTP stand-in" };
            _thread.Start();
        }

        /// <summary>The messages received so far, oldest first.</summary>
        public List<SmtpMessage> Messages
        {
            get { lock (_messages) return _messages.ToList(); }
        }

        public event Action<SmtpMessage> Received;

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 localhost SMTP stand-in ready");
                SmtpMessage message = null;
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        switch (verb)
                        {
                            case "HELO":
                                writer.WriteLine("250 localhost");
                                break;
                            case "EHLO":
                                writer.WriteLine("250-localhost");
                                writer.WriteLine("250 8BITMIME");
                                break;
                            case "MAIL":
                                // MAIL is accepted without a prior HELO or EHLO and silently
                                // discards any transaction already in progress, where RFC 5321
                                // answers a MAIL inside an open transaction with 503.
                                message = new SmtpMessage { From = Address(line) };
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                if (message == null) { writer.WriteLine("503 MAIL first"); break; }
                                // Every recipient address is accepted without any check, and the
                                // message is later only stored here and raised through Received,
                                // never delivered or relayed as a real server would.
                                message.To.Add(Address(line));
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                if (message == null || message.To.Count == 0) { writer.WriteLine("503 RCPT first"); break; }
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                ReadData(reader, message);
                                // Received messages live only in this in-memory list for the life
                                // of the process, so nothing survives a restart, unlike a real
                                // server's mail queue.
                                lock (_messages) _messages.Add(message);
                                Received?.Invoke(message);
                                message = null;
                                writer.WriteLine("250 OK queued");
                                break;
                            case "RSET":
                                message = null;
                                writer.WriteLine("250 OK");
                                break;
                            case "NOOP":
                                writer.WriteLine("250 OK");
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                return;
                            default:
                                writer.WriteLine("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static string Address(string line)
        {
            int colon = line.IndexOf(':');
            string address = line.Substring(colon + 1).Trim();
            int space = address.IndexOf(' ');
            if (space > 0) address = address.Substring(0, space);
            return address.Trim('<', '>');
        }

        /// <summary>Reads the message up to the lone dot, splits headers and body and decodes both.</summary>
        private static void ReadData(TextReader reader, SmtpMessage message)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var body = new List<string>();
            bool inHeaders = true;
            string last = null;
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
            {
                if (line.StartsWith(".")) line = line.Substring(1);
                if (inHeaders)
                {
                    if (line.Length == 0) { inHeaders = false; continue; }
                    if ((line[0] == ' ' || line[0] == '\t') && last != null) { headers[last] += " " + line.Trim(); continue; }
                    int colon = line.IndexOf(':');
                    if (colon <= 0) continue;
                    last = line.Substring(0, colon).Trim();
                    headers[last] = line.Substring(colon + 1).Trim();
                }
                else
                {
                    body.Add(line);
                }
            }
            string subject;
            message.Subject = headers.TryGetValue("Subject", out subject) ? DecodeWords(subject) : string.Empty;
            string encoding;
            headers.TryGetValue("Content-Transfer-Encoding", out encoding);
            message.Body = DecodeBody(body, (encoding ?? string.Empty).Trim().ToLowerInvariant(), Charset(headers));
        }

        private static Encoding Charset(Dictionary<string, string> headers)
        {
            string type;
            if (headers.TryGetValue("Content-Type", out type))
            {
                var match = Regex.Match(type, "charset=\"?([^\";]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    try { return Encoding.GetEncoding(match.Groups[1].Value); }
                    catch (ArgumentException) { }
                }
            }
            return Encoding.ASCII;
        }

        private static string DecodeBody(List<string> lines, string transferEncoding, Encoding charset)
        {
            if (transferEncoding == "base64")
                return charset.GetString(Convert.FromBase64String(string.Concat(lines)));
            if (transferEncoding == "quoted-printable")
            {
                var text = new StringBuilder();
                foreach (var l in lines)
                {
                    if (l.EndsWith("=")) text.Append(l, 0, l.Length - 1);
                    else text.Append(l).Append("\r\n");
                }
                return charset.GetString(QuotedPrintable(text.ToString().TrimEnd('\r', '\n'), false));
            }
            return string.Join("\r\n", lines);
        }

        private static byte[] QuotedPrintable(string text, bool underscoreIsSpace)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else if (underscoreIsSpace && text[i] == '_')
                    bytes.Add((byte)' ');
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(text[i].ToString()));
            }
            return bytes.ToArray();
        }

        /// <summary>Decodes RFC 2047 encoded words such as =?utf-8?B?...?= in a header.</summary>
        private static string DecodeWords(string header)
        {
            string joined = Regex.Replace(header, @"\?=\s+=\?", "?==?");
            return Regex.Replace(joined, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
            {
                Encoding charset;
                try { charset = Encoding.GetEncoding(m.Groups[1].Value); }
                catch (ArgumentException) { return m.Value; }
                string data = m.Groups[3].Value;
                return m.Groups[2].Value.ToUpperInvariant() == "B"
                    ? charset.GetString(Convert.FromBase64String(data))
                    : charset.GetString(QuotedPrintable(data, true));
            });
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 25;
            using (var server = new SmtpStandIn(IPAddress.Loopback, port))
            {
                server.Received += m => Console.WriteLine("From: {0}\nTo: {1}\nSubject: {2}\n\n{3}\n", m.From, string.Join(", ", m.To), m.Subject, m.Body);
                Console.WriteLine("SMTP stand-in on 127.0.0.1:{0}; Enter ends it.", port);
                Console.ReadLine();
            }
        }
    }
}

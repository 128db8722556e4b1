// Stand-in for the feedback mail server (host H9) that FeedbackHelper's MailCarrier sends to.
// A minimal SMTP server on 127.0.0.1 with an ephemeral port, started in-process by a test. It speaks
// the plain SMTP dialogue (EHLO/HELO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT) and keeps every
// message it receives. No relaying, no authentication, no TLS. Own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpReceiver
{
    /// <summary>A mail the server took in.</summary>
    public class ReceivedMail
    {
        public ReceivedMail(string from, List<string> recipients, string data)
        {
            From = from;
            Recipients = recipients;
            Data = data;
        }

        /// <summary>Reverse path of MAIL FROM, without the angle brackets.</summary>
        public string From { get; private set; }

        /// <summary>Forward paths of RCPT TO, without the angle brackets.</summary>
        public List<string> Recipients { get; private set; }

        /// <summary>The message as sent after DATA (headers and body), dot-stuffing removed.</summary>
        public string Data { get; private set; }

        /// <summary>The Subject header, with MIME encoded words decoded.</summary>
        public string Subject
        {
            get { return DecodeWords(Header("Subject")); }
        }

        /// <summary>The body, decoded by its Content-Transfer-Encoding and charset.</summary>
        public string Body
        {
            get
            {
                int split = Data.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                string body = split < 0 ? string.Empty : Data.Substring(split + 4);
                Encoding charset = Charset(Header("Content-Type"));
                string transfer = (Header("Content-Transfer-Encoding") ?? string.Empty).Trim().ToLowerInvariant();
                if (transfer == "base64")
                {
                    return charset.GetString(Convert.FromBase64String(body.Replace("\r\n", string.Empty)));
                }
                if (transfer == "quoted-printable")
                {
                    return charset.GetString(QuotedPrintable(body.Replace("=\r\n", string.Empty), false));
                }
                return body;
            }
        }

        /// <summary>The value of a header (folded lines joined), or null.</summary>
        public string Header(string name)
        {
            int split = Data.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string headers = (split < 0 ? Data : Data.Substring(0, split)).Replace("\r\n ", " ").Replace("\r\n\t", " ");
            foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && string.Equals(line.Substring(0, colon), name, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(colon + 1).Trim();
                }
            }
            return null;
        }

        private static Encoding Charset(string contentType)
        {
            const string key = "charset=";
            int at = contentType == null ? -1 : contentType.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return Encoding.UTF8;
            }
            string name = contentType.Substring(at + key.Length).Split(';')[0].Trim().Trim('"');
            return Encoding.GetEncoding(name);
        }

        /// <summary>Decodes =?charset?B?...?= and =?charset?Q?...?= words; other text stays.</summary>
        private static string DecodeWords(string value)
        {
            if (value == null)
            {
                return null;
            }
            var result = new StringBuilder();
            int index = 0;
            bool lastWasWord = false;
            while (index < value.Length)
            {
                int start = value.IndexOf("=?", index, StringComparison.Ordinal);
                int charsetEnd = start < 0 ? -1 : value.IndexOf('?', start + 2);
                int end = charsetEnd < 0 || charsetEnd + 3 > value.Length ? -1 : value.IndexOf("?=", charsetEnd + 3, StringComparison.Ordinal);
                if (end < 0)
                {
                    result.Append(value.Substring(index));
                    break;
                }
                string between = value.Substring(index, start - index);
                // White space between two encoded words is not part of the text.
                if (!(lastWasWord && between.Trim().Length == 0))
                {
                    result.Append(between);
                }
                Encoding charset = Encoding.GetEncoding(value.Substring(start + 2, charsetEnd - start - 2));
                char kind = char.ToUpperInvariant(value[charsetEnd + 1]);
                string text = value.Substring(charsetEnd + 3, end - charsetEnd - 3);
                result.Append(kind == 'B' ? charset.GetString(Convert.FromBase64String(text)) : charset.GetString(QuotedPrintable(text, true)));
                index = end + 2;
                lastWasWord = true;
            }
            return result.ToString();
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
                {
                    bytes.Add((byte)' ');
                }
                else
                {
                    bytes.Add((byte)text[i]);
                }
            }
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Minimal SMTP receiver. Start it, point the client at <see cref="Port" />, read <see cref="Messages" />.
    /// </summary>
    public class SmtpReceiverServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<ReceivedMail> _messages = new List<ReceivedMail>();
        private readonly Thread _acceptThread;
        private volatile bool _stopped;

        public SmtpReceiverServer()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SmtpReceiver" };
            _acceptThread.Start();
        }

        public string Host
        {
            get { return "127.0.0.1"; }
        }

        public int Port { get; private set; }

        /// <summary>A copy of the messages received so far.</summary>
        public List<ReceivedMail> Messages
        {
            get
            {
                lock (_messages)
                {
                    return new List<ReceivedMail>(_messages);
                }
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                var session = new Thread(() => Serve(client)) { IsBackground = true };
                session.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, new UTF8Encoding(false), false);
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                string from = null;
                var recipients = new List<string>();
                bool greeted = false;

                try
                {
                    writer.WriteLine("220 localhost SMTP stand-in ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Commands are matched on their first four characters only. So any line
                        // that starts with MAIL or RCPT is accepted without checking for the FROM:
                        // or TO: keyword, and text after the angle brackets is ignored. A standard
                        // SMTP server answers a malformed command with a syntax-error reply
                        // instead.
                        string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        switch (verb)
                        {
                            case "EHLO":
                                greeted = true;
                                writer.WriteLine("250-localhost");
                                writer.WriteLine("250-8BITMIME");
                                writer.WriteLine("250 OK");
                                break;
                            case "HELO":
                                greeted = true;
                                writer.WriteLine("250 localhost");
                                break;
                            case "MAIL":
                                if (!greeted)
                                {
                                    writer.WriteLine("503 Send EHLO or HELO first");
                                    break;
                                }
                                from = Path(line);
                                recipients.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                if (from == null)
                                {
                                    writer.WriteLine("503 Need MAIL before RCPT");
                                    break;
                                }
                                recipients.Add(Path(line));
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                if (recipients.Count == 0)
                                {
                                    writer.WriteLine("503 Need RCPT before DATA");
                                    break;
                                }
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                // If the connection closes before the lone dot, ReadData still
                                // returns what it read so far. That partial text is then stored
                                // here as a received message. A standard SMTP server drops a
                                // message whose data is cut off like this.
                                string data = ReadData(reader);
                                lock (_messages)
                                {
                                    _messages.Add(new ReceivedMail(from, new List<string>(recipients), data));
                                }
                                from = null;
                                recipients.Clear();
                                writer.WriteLine("250 OK queued");
                                break;
                            case "RSET":
                                from = null;
                                recipients.Clear();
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

        /// <summary>Reads the message lines up to the lone dot and undoes dot-stuffing.</summary>
        private static string ReadData(StreamReader reader)
        {
            var builder = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
            {
                if (line.StartsWith("..", StringComparison.Ordinal))
                {
                    line = line.Substring(1);
                }
                builder.Append(line).Append("\r\n");
            }

            return builder.ToString();
        }

        /// <summary>The address between the angle brackets of MAIL FROM:&lt;x&gt; or RCPT TO:&lt;x&gt;.</summary>
        private static string Path(string line)
        {
            // The search for '>' starts after '<', so a '>' that comes before the '<' is never
            // taken as the end of the path. Without brackets, everything after the first colon is
            // the path, for example "RCPT TO: a@b" gives "a@b".
            int open = line.IndexOf('<');
            int close = line.IndexOf('>', open + 1);
            if (open >= 0 && close > open)
            {
                return line.Substring(open + 1, close - open - 1);
            }

            int colon = line.IndexOf(':');
            return colon >= 0 ? line.Substring(colon + 1).Trim() : string.Empty;
        }
    }
}

// Stand-in for the mail server (SMTP) that the Agent's send-mail task (011 Sendmail, through
// MailKit) delivers to: SMTP on 127.0.0.1 without TLS, accepting AUTH PLAIN/LOGIN with any
// credentials, storing each mail it receives as <dir>/<yyyyMMdd-HHmmss-fff>-<n>.eml, the message as
// received preceded by the envelope (X-Envelope-From, X-Envelope-To, X-Auth-User).
//
//   mono SmtpServer.exe [--port 2525] [--dir mails]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServerStandIn
{
    public static class Program
    {
        private static int counter;

        public static int Main(string[] args)
        {
            int port = 2525;
            string dir = "mails";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--dir" && i + 1 < args.Length) dir = args[++i];
                else { Console.Error.WriteLine("usage: mono SmtpServer.exe [--port 2525] [--dir mails]"); return 2; }
            }
            Directory.CreateDirectory(dir);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SMTP stand-in on 127.0.0.1:{0}, mails to {1}", ((IPEndPoint)listener.LocalEndpoint).Port, Path.GetFullPath(dir));
            Console.Out.Flush();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; listener.Stop(); };
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { break; }
                catch (ObjectDisposedException) { break; }
                new Thread(() => Serve(client, dir)) { IsBackground = true }.Start();
            }
            return 0;
        }

        private static void Serve(TcpClient client, string dir)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, new UTF8Encoding(false), false, 8192);
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                string from = null, user = null;
                var to = new List<string>();
                try
                {
                    writer.WriteLine("220 localhost SMTP stand-in ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        switch (verb)
                        {
                            // Unlike RFC 5321, where EHLO resets a transaction under way as RSET
                            // does, this reply leaves from and to as they were.
                            case "EHLO":
                                writer.WriteLine("250-localhost");
                                writer.WriteLine("250-AUTH PLAIN LOGIN");
                                writer.WriteLine("250-8BITMIME");
                                // SIZE is only advertised: ReadData takes a message of any length,
                                // whereas a real server that announces SIZE refuses a larger one.
                                writer.WriteLine("250 SIZE 52428800");
                                break;
                            case "HELO":
                                writer.WriteLine("250 localhost");
                                break;
                            case "AUTH":
                                user = Authenticate(line, reader, writer);
                                break;
                            case "MAIL":
                                from = Address(line);
                                to.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                if (from == null) { writer.WriteLine("503 MAIL first"); break; }
                                to.Add(Address(line));
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                if (to.Count == 0) { writer.WriteLine("503 RCPT first"); break; }
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                string file = Store(dir, from, to, user, ReadData(reader));
                                writer.WriteLine("250 OK queued as " + Path.GetFileNameWithoutExtension(file));
                                Console.WriteLine("mail from {0} to {1}: {2}", from, string.Join(", ", to), file);
                                Console.Out.Flush();
                                from = null;
                                to.Clear();
                                break;
                            case "RSET":
                                from = null;
                                to.Clear();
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
                catch (IOException) { }
            }
        }

        /// <summary>AUTH PLAIN [initial] or AUTH LOGIN; any credentials are taken. Returns the user.</summary>
        private static string Authenticate(string line, StreamReader reader, StreamWriter writer)
        {
            string[] parts = line.Split(' ');
            string mechanism = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
            string user = null;
            if (mechanism == "PLAIN")
            {
                string data = parts.Length > 2 ? parts[2] : null;
                if (data == null) { writer.WriteLine("334 "); data = reader.ReadLine(); }
                string[] fields = Decode(data).Split('\0');
                user = fields.Length > 1 ? fields[1] : fields[0];
            }
            else if (mechanism == "LOGIN")
            {
                if (parts.Length > 2) user = Decode(parts[2]);
                else { writer.WriteLine("334 VXNlcm5hbWU6"); user = Decode(reader.ReadLine()); }
                writer.WriteLine("334 UGFzc3dvcmQ6");
                reader.ReadLine();
            }
            else
            {
                writer.WriteLine("504 Unrecognized authentication type");
                return null;
            }
            writer.WriteLine("235 Authentication successful");
            return user;
        }

        private static string Decode(string base64)
        {
            // Base64 that does not decode gives an empty string here, and AUTH still ends with
            // 235, where a real server answers 501.
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")); }
            catch (FormatException) { return ""; }
        }

        /// <summary>The address in "MAIL FROM:&lt;a@b&gt; ..." or "RCPT TO:&lt;a@b&gt;".</summary>
        private static string Address(string line)
        {
            int start = line.IndexOf('<'), end = line.IndexOf('>');
            if (start >= 0 && end > start)
                return line.Substring(start + 1, end - start - 1);
            int colon = line.IndexOf(':');
            return colon < 0 ? "" : line.Substring(colon + 1).Trim().Split(' ')[0];
        }

        /// <summary>The message up to the line ".", with leading dots unstuffed.</summary>
        private static string ReadData(StreamReader reader)
        {
            var message = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
                message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            return message.ToString();
        }

        private static string Store(string dir, string from, List<string> to, string user, string message)
        {
            string name = string.Format("{0:yyyyMMdd-HHmmss-fff}-{1}.eml", DateTime.Now, Interlocked.Increment(ref counter));
            string path = Path.Combine(dir, name);
            var envelope = new StringBuilder();
            envelope.Append("X-Envelope-From: ").Append(from).Append("\r\n");
            foreach (string recipient in to)
                envelope.Append("X-Envelope-To: ").Append(recipient).Append("\r\n");
            if (user != null)
                envelope.Append("X-Auth-User: ").Append(user).Append("\r\n");
            File.WriteAllText(path + ".tmp", envelope + message, new UTF8Encoding(false));
            File.Move(path + ".tmp", path);
            return path;
        }
    }
}

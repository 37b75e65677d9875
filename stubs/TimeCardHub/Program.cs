// Stand-in for the web terminal's SignalR 2 hub "TimeCardHub", to which the Agent's change
// notifications go (ContextTIMECARD.NotifyClients: HubConnection("https://localhost:<port>"),
// hub proxy "TimeCardHub", Invoke("Send", "belsatixservice", json)). It speaks the SignalR 2 HTTP
// protocol over HTTPS on 127.0.0.1 with its own certificate, as the web terminal's IIS site does:
//   /signalr/negotiate, /signalr/connect and /reconnect (serverSentEvents or longPolling; no web
//   sockets), /signalr/start, /signalr/send, /signalr/poll, /signalr/ping, /signalr/abort.
// Each hub call that a client sends is taken (answered as done) and printed as
// "invoke <hub>.<method> <arguments as JSON>", and appended to the log file when one is given.
// The client trusts the certificate by its hash in the WebTerminal site's https binding (IIS
// configuration, stubs/Microsoft.Web.Administration): --save-cert writes the certificate (PKCS#12)
// and the hash is printed at start.
//
//   mono TimeCardHub.exe [--port 8443] [--log file] [--cert file.p12 --cert-password pw] [--save-cert file.p12]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using StandIns.Https;

namespace TimeCardHubStandIn
{
    public sealed class Hub
    {
        private const double KeepAliveSeconds = 20;
        private readonly object sync = new object();
        private int messageId;

        public string LogFile;
        public Action<string> Print = line => { Console.WriteLine(line); Console.Out.Flush(); };
        public volatile bool Stopped;

        public HttpsResponse Handle(HttpsRequest request)
        {
            string path = request.Path.TrimEnd('/');
            int i = path.LastIndexOf('/');
            string action = path.Substring(i + 1);
            if (!path.StartsWith("/signalr", StringComparison.OrdinalIgnoreCase))
                return HttpsResponse.Text(404, "");

            switch (action.ToLowerInvariant())
            {
                case "negotiate": return Negotiate(request);
                case "connect":
                case "reconnect": return Connect(request);
                case "start": return HttpsResponse.Text(200, "{\"Response\":\"started\"}");
                case "ping": return HttpsResponse.Text(200, "{\"Response\":\"pong\"}");
                case "send": return Send(request);
                case "poll": return Poll();
                case "abort": return HttpsResponse.Text(200, "");
                default: return HttpsResponse.Text(404, "");
            }
        }

        private HttpsResponse Negotiate(HttpsRequest request)
        {
            string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            var answer = new JObject
            {
                ["Url"] = "/signalr",
                ["ConnectionToken"] = token,
                ["ConnectionId"] = Guid.NewGuid().ToString(),
                ["KeepAliveTimeout"] = KeepAliveSeconds,
                ["DisconnectTimeout"] = 30.0,
                ["ConnectionTimeout"] = 110.0,
                ["TryWebSockets"] = false,
                ["ProtocolVersion"] = request.Arg("clientProtocol") ?? "1.5",
                ["TransportConnectTimeout"] = 5.0,
                ["LongPollDelay"] = 0.0,
            };
            return HttpsResponse.Text(200, answer.ToString(Newtonsoft.Json.Formatting.None));
        }

        private HttpsResponse Connect(HttpsRequest request)
        {
            string transport = request.Arg("transport");
            if (transport == "longPolling")
                return HttpsResponse.Text(200, "{\"C\":\"" + NextId() + "\",\"S\":1,\"M\":[]}");
            if (transport != "serverSentEvents")
                return HttpsResponse.Text(400, "Transport " + transport + " is not supported", "text/plain");

            var response = new HttpsResponse { ContentType = "text/event-stream" };
            // A write that fails ends the connection in HttpsServer.Serve.
            response.Stream = stream =>
            {
                Write(stream, "data: initialized\n\n");
                while (!Stopped)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(KeepAliveSeconds / 3));
                    Write(stream, "data: {}\n\n");
                }
            };
            return response;
        }

        private HttpsResponse Send(HttpsRequest request)
        {
            string data = HttpsServer.ParseForm(Encoding.UTF8.GetString(request.Body))
                .Where(p => p.Key == "data").Select(p => p.Value).FirstOrDefault();
            if (data == null)
                return HttpsResponse.Text(400, "{\"E\":\"no data\"}");
            JObject call = JObject.Parse(data);
            string line = string.Format("invoke {0}.{1} {2}", (string)call["H"], (string)call["M"], call["A"]?.ToString(Newtonsoft.Json.Formatting.None) ?? "[]");
            Print(line);
            if (LogFile != null)
                lock (sync)
                    File.AppendAllText(LogFile, line + Environment.NewLine);
            return HttpsResponse.Text(200, "{\"I\":" + HttpsServer.Quote((string)call["I"] ?? "0") + "}");
        }

        private HttpsResponse Poll()
        {
            // Nothing is pushed to the clients: a poll waits a while and comes back empty.
            for (int i = 0; i < 50 && !Stopped; i++)
                Thread.Sleep(100);
            return HttpsResponse.Text(200, "{\"C\":\"" + NextId() + "\",\"M\":[]}");
        }

        private string NextId()
        {
            return "d-" + Interlocked.Increment(ref messageId);
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            var hub = new Hub();
            int port = 8443;
            string cert = null, certPassword = null, saveCert = null;
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i]);
                switch (args[i])
                {
                    case "--port": port = int.Parse(Next()); break;
                    case "--log": hub.LogFile = Next(); break;
                    case "--cert": cert = Next(); break;
                    case "--cert-password": certPassword = Next(); break;
                    case "--save-cert": saveCert = Next(); break;
                    default:
                        Console.Error.WriteLine("usage: mono TimeCardHub.exe [--port 8443] [--log file] [--cert file.p12 --cert-password pw] [--save-cert file.p12]");
                        return 2;
                }
            }
            var certificate = HttpsServer.LoadOrCreateCertificate(cert, certPassword, saveCert);
            using (var server = new HttpsServer(port, certificate, hub.Handle))
            {
                server.Start();
                hub.Print(string.Format("TimeCardHub stand-in on https://localhost:{0}/signalr, certificate hash {1}", server.Port, certificate.GetCertHashString()));
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
                hub.Stopped = true;
            }
            return 0;
        }
    }
}

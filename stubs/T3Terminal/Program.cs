// Stand-in for a Terminal 3 (Windows IoT time terminal) as the Agent's T3 update
// (DeviceUpdateTask through stubs/WindowsDevicePortal) reaches it: the Device Portal's REST calls
// over HTTPS on 127.0.0.1 with a self-signed certificate, basic authentication as Administrator,
// and the CSRF-Token cookie that the portal sets and wants back as X-CSRF-Token on each POST:
//   GET  /api/os/machinename                        -> {"ComputerName": name}
//   POST /api/app/packagemanager/package?package=F  multipart: stores each part in <dir>, starts
//                                                   installing F (--install-ms long)
//   GET  /api/app/packagemanager/state              -> 204 while installing, then 200 with
//                                                   {"Code","CodeText","Reason","Success"}; 404 before
//   POST /api/iot/appx/default?appid=BASE64(app)    the app started with the device
//   POST /api/control/restart                       restarts (prints it)
//
//   mono T3Terminal.exe [--port 8443] [--password admin] [--name T3-STANDIN] [--dir t3-received]
//                       [--install-ms 1000] [--fail] [--cert file.p12 --cert-password pw]
// Each event is printed on a line of its own ("auth-failed", "uploaded <file> <bytes>",
// "installing <package>", "installed <package>" or "install-failed <package>", "startup-app <id>",
// "restart").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using StandIns.Https;

namespace T3TerminalStandIn
{
    public sealed class Terminal
    {
        private readonly object sync = new object();
        private readonly string csrfToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
        private string installing;
        private DateTime installDone;
        private bool? lastSuccess;
        private string lastPackage;

        public string Password = "admin";
        public string Name = "T3-STANDIN";
        public string Directory = "t3-received";
        public int InstallMs = 1000;
        public bool Fail;
        public string StartupApp { get; private set; }
        public Action<string> Print = line => { Console.WriteLine(line); Console.Out.Flush(); };

        public HttpsResponse Handle(HttpsRequest request)
        {
            if (!Authorized(request.Header("Authorization")))
            {
                Print("auth-failed");
                var denied = HttpsResponse.Text(401, "{\"Reason\":\"Unauthorized\"}");
                denied.Headers["WWW-Authenticate"] = "Basic realm=\"Windows Device Portal\"";
                return denied;
            }
            if (request.Method != "GET" && request.Header("X-CSRF-Token") != csrfToken)
                return HttpsResponse.Text(403, "{\"Reason\":\"CSRF token missing or wrong\"}");

            HttpsResponse response = Route(request);
            response.Headers["Set-Cookie"] = "CSRF-Token=" + csrfToken + "; path=/";
            return response;
        }

        private HttpsResponse Route(HttpsRequest request)
        {
            switch (request.Method + " " + request.Path)
            {
                case "GET /api/os/machinename":
                    return HttpsResponse.Text(200, "{\"ComputerName\":" + HttpsServer.Quote(Name) + "}");
                case "POST /api/app/packagemanager/package":
                    return Upload(request);
                case "GET /api/app/packagemanager/state":
                    return State();
                case "POST /api/iot/appx/default":
                    // Unlike a real device, the app id is only kept in StartupApp and printed;
                    // nothing is set to start with the device.
                    StartupApp = Encoding.UTF8.GetString(Convert.FromBase64String(request.Arg("appid") ?? ""));
                    Print("startup-app " + StartupApp);
                    return HttpsResponse.Text(200, "");
                case "POST /api/control/restart":
                    // Unlike a real device, nothing restarts: only the line is printed, and the
                    // received files and install state stay as they were.
                    Print("restart");
                    return HttpsResponse.Text(200, "");
                default:
                    return HttpsResponse.Text(404, "{\"Reason\":\"Not found\"}");
            }
        }

        private HttpsResponse Upload(HttpsRequest request)
        {
            string package = request.Arg("package");
            if (string.IsNullOrEmpty(package))
                return HttpsResponse.Text(400, "{\"Reason\":\"package missing\"}");
            string contentType = request.Header("Content-Type") ?? "";
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
                return HttpsResponse.Text(400, "{\"Reason\":\"multipart expected\"}");
            string boundary = contentType.Substring(b + 9).Trim().Trim('"');

            System.IO.Directory.CreateDirectory(Directory);
            foreach (var part in Multipart(request.Body, boundary))
            {
                File.WriteAllBytes(Path.Combine(Directory, Path.GetFileName(part.Key)), part.Value);
                Print("uploaded " + part.Key + " " + part.Value.Length);
            }
            lock (sync)
            {
                installing = package;
                // Unlike a real device, nothing received is installed; the install is only a
                // timer. The first state request after InstallMs ends it, reporting success, or
                // failure when Fail is set.
                installDone = DateTime.UtcNow.AddMilliseconds(InstallMs);
                lastSuccess = null;
            }
            Print("installing " + package);
            return HttpsResponse.Text(200, "");
        }

        private HttpsResponse State()
        {
            lock (sync)
            {
                if (installing != null)
                {
                    if (DateTime.UtcNow < installDone)
                        return HttpsResponse.Text(204, "");
                    lastPackage = installing;
                    lastSuccess = !Fail;
                    installing = null;
                    Print((Fail ? "install-failed " : "installed ") + lastPackage);
                }
                if (lastSuccess == null)
                    return HttpsResponse.Text(404, "{\"Reason\":\"No installation\"}");
                return lastSuccess.Value
                    ? HttpsResponse.Text(200, "{\"Code\":0,\"CodeText\":\"Success\",\"Reason\":\"\",\"Success\":true}")
                    : HttpsResponse.Text(200, "{\"Code\":-2147009287,\"CodeText\":\"Failed\",\"Reason\":\"Deployment failed\",\"Success\":false}");
            }
        }

        private bool Authorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            return pair == "Administrator:" + Password;
        }

        /// <summary>The parts of a multipart/form-data body: file name (or part name) and content.</summary>
        private static IEnumerable<KeyValuePair<string, byte[]>> Multipart(byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int headStart = pos + delimiter.Length;
                if (headStart + 2 <= body.Length && body[headStart] == '-' && body[headStart + 1] == '-')
                    yield break;
                headStart += 2; // CRLF
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headStart);
                if (headEnd < 0) yield break;
                string head = Encoding.UTF8.GetString(body, headStart, headEnd - headStart);
                int next = IndexOf(body, delimiter, headEnd + 4);
                if (next < 0) yield break;
                int contentEnd = next - 2; // CRLF before the delimiter
                var content = new byte[Math.Max(0, contentEnd - (headEnd + 4))];
                Array.Copy(body, headEnd + 4, content, 0, content.Length);
                yield return new KeyValuePair<string, byte[]>(FileName(head), content);
                pos = next;
            }
        }

        private static string FileName(string head)
        {
            foreach (string key in new[] { "filename=", "name=" })
            {
                int i = head.IndexOf(key, StringComparison.OrdinalIgnoreCase);
                if (i < 0) continue;
                string rest = head.Substring(i + key.Length).TrimStart();
                return rest.StartsWith("\"") ? rest.Substring(1, rest.IndexOf('"', 1) - 1) : rest.Split(';', '\r', '\n')[0].Trim();
            }
            return "part";
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            var terminal = new Terminal();
            int port = 8443;
            string cert = null, certPassword = null;
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i]);
                switch (args[i])
                {
                    case "--port": port = int.Parse(Next()); break;
                    case "--password": terminal.Password = Next(); break;
                    case "--name": terminal.Name = Next(); break;
                    case "--dir": terminal.Directory = Next(); break;
                    case "--install-ms": terminal.InstallMs = int.Parse(Next()); break;
                    case "--fail": terminal.Fail = true; break;
                    case "--cert": cert = Next(); break;
                    case "--cert-password": certPassword = Next(); break;
                    default:
                        Console.Error.WriteLine("usage: mono T3Terminal.exe [--port 8443] [--password admin] [--name T3-STANDIN] [--dir t3-received] [--install-ms 1000] [--fail] [--cert file.p12 --cert-password pw]");
                        return 2;
                }
            }
            using (var server = new HttpsServer(port, HttpsServer.LoadOrCreateCertificate(cert, certPassword), terminal.Handle))
            {
                server.Start();
                terminal.Print(string.Format("T3 stand-in {0} on https://127.0.0.1:{1}/", terminal.Name, server.Port));
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}

// Stand-in for the licence server that LicenceHttpClient (011) calls (activation, test licence,
// token renewal, registration data): plain HTTP on 127.0.0.1, which refuses every request the way
// the client knows a refusal, with 409 Conflict (LicenceHttpClient throws Http409ConfictException).
// It grants nothing, issues no token and checks no key: the licence checks stay in force.
//
//   mono LicenceServer.exe [--port 8095] [--log file]
//
// The settings key LicenceServerUrl (http://127.0.0.1:8095/) points the product at it. Each request
// is printed (and appended to the log file) as "METHOD /path user=<basic auth user> bytes=<n>".
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenceServerStandIn
{
    public static class Program
    {
        public const string Refusal = "{\"Code\":409,\"Message\":\"Die Anfrage wird vom Lizenzserver abgelehnt.\"}";

        public static int Main(string[] args)
        {
            int port = 8095;
            string logFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--log" && i + 1 < args.Length) logFile = args[++i];
                else { Console.Error.WriteLine("usage: mono LicenceServer.exe [--port 8095] [--log file]"); return 2; }
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:{0}/ refusing every request", port);
            Console.Out.Flush();

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); listener.Stop(); };
            while (!stop.WaitOne(0))
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { break; }
                catch (ObjectDisposedException) { break; }
                ThreadPool.QueueUserWorkItem(_ => Refuse(context, logFile));
            }
            return 0;
        }

        private static void Refuse(HttpListenerContext context, string logFile)
        {
            try
            {
                long length;
                using (var body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    length = body.Length;
                }
                string line = string.Format("{0} {1} user={2} bytes={3}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, BasicUser(context.Request.Headers["Authorization"]), length);
                Console.WriteLine(line);
                Console.Out.Flush();
                if (logFile != null)
                    lock (typeof(Program))
                        File.AppendAllText(logFile, line + Environment.NewLine);

                byte[] answer = Encoding.UTF8.GetBytes(Refusal);
                context.Response.StatusCode = (int)HttpStatusCode.Conflict;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
            finally
            {
                try { context.Response.Close(); } catch { }
            }
        }

        private static string BasicUser(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return "-";
            try
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                int colon = pair.IndexOf(':');
                return colon < 0 ? pair : pair.Substring(0, colon);
            }
            catch (FormatException)
            {
                return "?";
            }
        }
    }
}

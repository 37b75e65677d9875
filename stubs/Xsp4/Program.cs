// Stand-in for xsp4 (Mono's ASP.NET web server): Debian's mono-xsp4 4.2 does not start under Mono 6.8,
// because its server classes name TLS types that Mono.Security no longer has. This one serves an ASP.NET
// site folder (Global.asax, Web.config, bin/) over plain HTTP/1.1 on one address and port, with xsp4's
// options:
//
//   mono Xsp4.exe --root DIR [--port 8080] [--address 127.0.0.1] [--nonstop]
//
// The site runs in its own application domain made by System.Web (ApplicationHost); each request is read
// here, handed to that domain, and answered with the response it gives back (one request per connection).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Hosting;

namespace Xsp4StandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string root = ".";
            int port = 8080;
            IPAddress address = IPAddress.Loopback;
            bool nonstop = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
                    switch (args[i])
                    {
                        case "--root": root = Next(); break;
                        case "--port": port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--address": address = IPAddress.Parse(Next()); break;
                        case "--nonstop": nonstop = true; break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Xsp4.exe --root DIR [--port 8080] [--address 127.0.0.1] [--nonstop]");
                return 2;
            }

            root = Path.GetFullPath(root);
            var site = new Site(root);
            var listener = new TcpListener(address, port);
            listener.Start();
            Console.WriteLine("Listening on address: {0}", address);
            Console.WriteLine("Root directory: {0}", root);
            Console.WriteLine("Listening on port: {0}", port);

            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(site, client));
                }
            }) { IsBackground = true }.Start();

            if (nonstop)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            else
            {
                Console.WriteLine("Hit Return to stop the server.");
                Console.ReadLine();
            }
            listener.Stop();
            return 0;
        }

        /// <summary>Reads one request from the connection, has the site answer it, writes the answer, closes.</summary>
        static void Serve(Site site, TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    RequestData request = HttpReader.Read(stream);
                    if (request == null)
                        return;
                    var local = (IPEndPoint)client.Client.LocalEndPoint;
                    var remote = (IPEndPoint)client.Client.RemoteEndPoint;
                    request.LocalAddress = local.Address.ToString();
                    request.LocalPort = local.Port;
                    request.RemoteAddress = remote.Address.ToString();
                    request.RemotePort = remote.Port;

                    ResponseData response;
                    try
                    {
                        response = Hidden(request.RawPath) ? NotFound() : site.Process(request);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        response = new ResponseData { Status = 500, StatusDescription = "Internal Server Error", Body = Encoding.UTF8.GetBytes(e.ToString()) };
                        response.Headers.Add(new[] { "Content-Type", "text/plain; charset=utf-8" });
                    }
                    Write(stream, request, response);
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>The site's own folders, which a web server never serves (bin/ holds the site's assemblies).</summary>
        static readonly string[] HiddenFolders = { "bin", "app_code", "app_data", "app_browsers", "app_globalresources", "app_localresources", "app_webreferences" };

        static bool Hidden(string path)
        {
            string first = Uri.UnescapeDataString(path).TrimStart('/').Split('/')[0].ToLowerInvariant();
            return Array.IndexOf(HiddenFolders, first) >= 0;
        }

        static ResponseData NotFound()
        {
            var response = new ResponseData { Status = 404, StatusDescription = "Not Found", Body = Encoding.UTF8.GetBytes("404 Not Found") };
            response.Headers.Add(new[] { "Content-Type", "text/plain; charset=utf-8" });
            return response;
        }

        static void Write(Stream stream, RequestData request, ResponseData response)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(response.StatusDescription ?? "").Append("\r\n");
            foreach (string[] header in response.Headers)
            {
                string name = header[0];
                if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("Connection", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                    continue;
                head.Append(name).Append(": ").Append(header[1]).Append("\r\n");
            }
            byte[] body = request.Verb == "HEAD" ? new byte[0] : response.Body;
            head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            head.Append("Connection: close\r\n\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }

    /// <summary>The site's application domain, made by System.Web, and the host object living in it.</summary>
    class Site
    {
        private readonly string root;
        private SiteHost host;

        public Site(string root)
        {
            this.root = root;
        }

        public ResponseData Process(RequestData request)
        {
            try
            {
                return Host().Process(request);
            }
            catch (AppDomainUnloadedException)
            {
                // System.Web unloads the domain when the site's files change: the next one is made.
                lock (this)
                    host = null;
                return Host().Process(request);
            }
        }

        private SiteHost Host()
        {
            lock (this)
            {
                if (host == null)
                    host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", root);
                return host;
            }
        }
    }
}

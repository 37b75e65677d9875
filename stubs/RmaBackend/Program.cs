// A stand-in for the remote management backend that the Remote Management Agent reports to; not the
// real backend. It listens on 127.0.0.1 and keeps what it receives in a folder (see RmaBackendServer).
using System;
using System.Collections.Generic;
using System.Threading;

namespace RmaBackend
{
    public static class Program
    {
        /// <summary>
        /// RmaBackend.exe [--port 8089] [--data &lt;folder&gt;] --user &lt;name&gt;:&lt;password&gt; [--user ...] [--api-key &lt;key&gt;]
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8089;
            string data = "rma-backend-data";
            string apiKey = null;
            var users = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        if (!int.TryParse(value, out port) || port < 0 || port > 65535)
                            return Usage("invalid port: " + value);
                        i++;
                        break;
                    case "--data":
                        if (string.IsNullOrEmpty(value))
                            return Usage("missing folder");
                        data = value;
                        i++;
                        break;
                    case "--api-key":
                        if (string.IsNullOrEmpty(value))
                            return Usage("missing api key");
                        apiKey = value;
                        i++;
                        break;
                    case "--user":
                        int colon = value == null ? -1 : value.IndexOf(':');
                        if (colon <= 0)
                            return Usage("--user needs <name>:<password>");
                        users[value.Substring(0, colon)] = value.Substring(colon + 1);
                        i++;
                        break;
                    default:
                        return Usage("unknown argument: " + args[i]);
                }
            }
            if (users.Count == 0)
                return Usage("at least one --user is needed");

            using (var server = new RmaBackendServer(port, data, users, apiKey))
            {
                server.Start();
                Console.WriteLine("RMA backend stand-in on {0}, storing into {1}. Press enter to stop.", server.BaseUrl, server.DataDir);
                // Without a console (started in the background) it runs until it is killed.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        private static int Usage(string error)
        {
            Console.Error.WriteLine(error);
            Console.Error.WriteLine("usage: RmaBackend.exe [--port 8089] [--data <folder>] --user <name>:<password> [--user ...] [--api-key <key>]");
            return 2;
        }
    }
}

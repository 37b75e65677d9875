// Stand-in for SQL Server (stubs/SqlServer): accepts the client connections, one thread each.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SqlServerStandIn.Tds;

namespace SqlServerStandIn
{
    sealed class TdsServer
    {
        readonly ServerOptions _options;
        TcpListener _listener;
        // process-wide, so that the spids of two servers of one process (tests) never meet in PostgreSQL's sessions
        static int _nextSpid = 51;

        public TdsServer(ServerOptions options)
        {
            _options = options;
        }

        /// <summary>The port listened on (the one chosen when the options ask for port 0).</summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Parse(_options.Listen), _options.Port);
            _listener.Start();
            _options.ErrorLog.Add("Server", Engine.Session.VersionString);
            _options.ErrorLog.Add("Server", $"Server is listening on [ '{_options.Listen}' <ipv4> {Port}].");
            new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        public void Stop()
        {
            try { _listener.Stop(); } catch (SocketException) { }
        }

        void AcceptLoop()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                int spid = Interlocked.Increment(ref _nextSpid);
                var session = new TdsSession(new TdsConnection(socket), _options, spid);
                new Thread(session.Run) { IsBackground = true, Name = "tds-" + spid }.Start();
            }
        }
    }
}

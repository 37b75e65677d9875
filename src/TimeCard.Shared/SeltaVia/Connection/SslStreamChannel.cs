/*
 * Server-side TLS channel to one device: it listens on a local address and port, accepts a client,
 * authenticates as server under TLS 1.2 with a certificate loaded from a file and password, then
 * passes raw telegrams over the SslStream. Calls must run in order: Connect starts the listener,
 * WaitOfDevice blocks until a client arrives and completes the handshake, and only then can Read,
 * ReadByte and Write use the stream. Disconnect closes stream, client and listener together.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace SeltaVia.Connection
{
    public sealed class SslStreamChannel : DeviceChannel
    {
        #region Ctor/Dtor

        public SslStreamChannel(int port, string cert, string password, string loggername)
            : this(IPAddress.Any, port, cert, password, loggername)
        {
        }

        public SslStreamChannel(IPAddress ip, int port, string cert, string password, string loggername)
            : base(loggername)
        {
            Port = port;
            Ip = ip;
            // X509Certificate2 reads the file here, so a missing file or wrong password throws
            // before any listener exists.
            serverCertificate = new X509Certificate2(cert, password);

            Log.Info("TCP Listener wird initialisiert...");
            // The listener is only created here; Connect starts it.
            Listener = new TcpListener(Ip, Port);
            Log.Debug(ToString());
        }

        private void LogSecurityLevel(SslStream stream)
        {
            Log.Debug("Cipher: {0} strength {1}", stream.CipherAlgorithm, stream.CipherStrength);
            Log.Debug("Hash: {0} strength {1}", stream.HashAlgorithm, stream.HashAlgorithm == HashAlgorithmType.None ? 0 : stream.HashStrength); // Mono throws for an AEAD cipher's HashStrength
            Log.Debug("Key exchange: {0} strength {1}", stream.KeyExchangeAlgorithm, stream.KeyExchangeStrength);
            Log.Debug("Protocol: {0}", stream.SslProtocol);
        }

        private void LogSecurityServices(SslStream stream)
        {
            Log.Debug("Is authenticated: {0} as server? {1}", stream.IsAuthenticated, stream.IsServer);
            Log.Debug("Is signed: {0}", stream.IsSigned);
            Log.Debug("Is encrypted: {0}", stream.IsEncrypted);
        }

        /// <summary>
        /// Polls Pending every 500 ms instead of blocking in AcceptTcpClient, so an interrupt
        /// during the sleep returns without a client. A pending client is accepted, wrapped and
        /// authenticated as in WaitOfDevice, but every exception is logged and swallowed, so Stream
        /// may be left unset or unauthenticated.
        /// </summary>
        private void WaitOfAccept()
        {
            Log.Info("Warte auf Clientverbindung...");
            try
            {
                do
                {
                    try
                    {
                        Thread.Sleep(500);
                    }
                    catch (ThreadInterruptedException)
                    {
                        return;
                    }
                } while (!Listener.Pending());

                Log.Info("Clientanmeldung.");
                Client = Listener.AcceptTcpClient();
                // Passing false disposes the network stream along with the SslStream.
                Stream = new SslStream(Client.GetStream(), false);

                Log.Info("Verbindung wird geprüft...");
                // No client certificate is requested, only TLS 1.2 is allowed, and no revocation
                // check is made.
                Stream.AuthenticateAsServer(serverCertificate, false, SslProtocols.Tls12, false);
                LogSecurityLevel(Stream);
                LogSecurityServices(Stream);
                Log.Info("Kommunikation beginnt...");
            }
            catch (Exception e)
            {
                // Thread interrupts and an inner SocketException with error code 10004 only add an
                // 'Interrupt' line; every exception is then logged alike.
                if (e is ThreadInterruptedException ||
                    e.InnerException != null && e.InnerException is SocketException &&
                    ((SocketException) e.InnerException).ErrorCode == 10004)
                {
                    Log.Debug("Interrupt");
                }

                Log.Debug(e, "Fehler bei der Kommunikation aufgetreten.");
            }
        }

        #endregion

        private TcpListener Listener;
        private SslStream Stream;
        private TcpClient Client;
        private readonly X509Certificate2 serverCertificate;

        public override string ToString()
        {
            return $"SSL Listening: {(Ip.Equals(IPAddress.Any) ? "Any" : Ip.ToString())}:{Port}";
        }

        #region override

        /// <summary>
        /// Reads Connected of the listener's own socket, not of the accepted client.
        /// </summary>
        public override bool Connected => Listener.Server.Connected;

        public override void Connect()
        {
            if (Connected)
                return;

            Listener.Start();
        }

        /// <summary>
        /// Blocks in AcceptTcpClient until a device connects, which needs a started listener, then
        /// replaces Client and Stream; handshake errors reach the caller, unlike in WaitOfAccept.
        /// </summary>
        public override void WaitOfDevice()
        {
            Log.Debug("Warte auf Gerät...");
            Client = Listener.AcceptTcpClient();
            Stream = new SslStream(Client.GetStream(), false);

            Log.Debug("Zertifikat wird geprüft...");
            Stream.AuthenticateAsServer(serverCertificate, false, SslProtocols.Tls12, false);
            LogSecurityLevel(Stream);
            LogSecurityServices(Stream);
            Log.Debug("Kommunikation beginnt...");
        }

        /// <summary>
        /// Closes stream, then client, then stops the listener, nulling both references, so Connect
        /// and WaitOfDevice must run again before the next Read or Write; errors are only logged.
        /// </summary>
        public override void Disconnect()
        {
            Log.Debug("SslStream disconnect. Connected =  " + Connected);
            try
            {
                Log.Debug("Server Socket wird geschlossen...");
                if (Stream != null)
                {
                    Stream.Close();
                    Stream.Dispose();
                }

                Stream = null;

                if (Client != null)
                {
                    Client.Close();
                    Client.Dispose();
                }

                Client = null;
                Listener.Stop();
                Log.Debug("SslStream erfolgreich geschlossen.");
            }
            catch (Exception e)
            {
                Log.Debug(e, "Fehler beim Schliessen SslStream.");
            }
        }

        /// <summary>
        /// Makes a single Stream.Read into a buffer of size bytes, or BufferSize when size is 0 or
        /// less, and returns a copy cut to the bytes received; e.g. size 20 may yield only 12
        /// bytes, and a read of 0 yields an empty array.
        /// </summary>
        public override byte[] Read(int size = 0, int timeout = -1)
        {
            var dataIn = new byte[0];

            byte[] buffer;
            if (size > 0)
                buffer = new byte[size];
            else
                buffer = new byte[BufferSize];

            // A non-negative timeout stays set on the stream; a later call without one restores
            // ReadTimeoutInMs.
            if (timeout >= 0)
            {
                Stream.ReadTimeout = timeout;
                Log.Info("Neuer Receive-Timeout {0} übernommen.", timeout);
            }
            else if (Stream.ReadTimeout != ReadTimeoutInMs)
            {
                Stream.ReadTimeout = ReadTimeoutInMs;
                Log.Info("Neuer Read-Timeout {0} übernommen.", ReadTimeoutInMs);
            }

            var rx = Stream.Read(buffer, 0, buffer.Length);

            if (rx > 0)
            {
                dataIn = new byte[rx];
                Array.Copy(buffer, 0, dataIn, 0, dataIn.Length);
            }

            LogTelegram(dataIn, size > 0 ? "Empfangen (max size)" : "Empfangen");
            return dataIn;
        }

        /// <summary>
        /// Uses ReadTimeoutInMs; a result of -1, end of stream, throws instead of returning.
        /// </summary>
        public override byte ReadByte()
        {
            if (Stream.ReadTimeout != ReadTimeoutInMs)
            {
                //Empfangstimeout ändern
                Stream.ReadTimeout = ReadTimeoutInMs;
                Log.Info("Neuer Read-Timeout {0} übernommen.", ReadTimeoutInMs);
            }

            int rb = Stream.ReadByte();
            if (rb < 0)
                throw new InvalidOperationException("Daten konnten nicht gelesen werden.");
            Log.Debug("Empfangen: {0}", rb.ToString("X"));
            return (byte) rb;
        }

        /// <summary>
        /// Logs before sending, so a failed write is still traced; without a timeout argument the
        /// write timeout is set to ReadTimeoutInMs.
        /// </summary>
        public override void Write(byte[] telegram, int timeout = -1)
        {
            LogTelegram(telegram, "Gesendet");

            if (timeout >= 0)
            {
                Stream.WriteTimeout = timeout;
                Log.Info("Neuer Send-Timeout {0} übernommen.", timeout);
            }
            else if (Stream.WriteTimeout != ReadTimeoutInMs)
            {
                Stream.WriteTimeout = ReadTimeoutInMs;
                Log.Info("Neuer Write-Timeout {0} übernommen.", ReadTimeoutInMs);
            }

            //Datenpaket versenden
            Stream.Write(telegram);
        }

        #endregion
    }
}

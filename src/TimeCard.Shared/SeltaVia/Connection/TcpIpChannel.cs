/*
 * Client TCP channel to a device at a given address and port. Connect creates and connects a
 * socket, applying the constructor's timeout in seconds as read and write timeouts in
 * milliseconds; Read collects what the socket has ready, and Write sends a whole telegram or
 * raises an AcknowledgeException. Disconnect shuts the socket down and drops it, so a later
 * Connect builds a new one.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SeltaVia.Connection
{
    public class TcpIpChannel : DeviceChannel
    {
        /// <summary>
        /// Timeout in seconds; the constructor overwrites the default 10 and Connect converts it,
        /// e.g. 5 to 5000 ms.
        /// </summary>
        private int timeoutinsec = 10;

        #region Ctor/Dtor

        /// <summary>
        /// IPAddress.Parse throws FormatException for a string that is not an address, before the
        /// base constructor runs.
        /// </summary>
        public TcpIpChannel(string ip, int port, int timeout, string loggername)
            : this(IPAddress.Parse(ip), port, timeout, loggername)
        {
        }

        public TcpIpChannel(IPAddress ip, int port, int timeout, string loggername)
            : base(loggername)
        {
            timeoutinsec = timeout;
            Port = port;
            Ip = ip;
            Log.Debug(ToString());
        }

        #endregion

        public Socket Socket { get; private set; }

        public override string ToString()
        {
            return $"TcpIp Verbindung: {Ip}:{Port}";
        }

        #region override

        /// <summary>
        /// Socket is null before Connect and after Disconnect, hence the null check first.
        /// </summary>
        public override bool Connected => Socket != null && Socket.Connected;

        public override void Connect()
        {
            if (Connected)
            {
                Log.Debug("Socket bereits connected ...");
                return;
            }

            Log.Debug("Socket wird initialisiert...");
            try
            {
                var endpoint = new IPEndPoint(Ip, Port);
                Socket = new Socket(Ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                ReadTimeoutInMs = timeoutinsec * 1000;
                WriteTimeoutInMs = timeoutinsec * 1000;
                Socket.Connect(endpoint);
                Log.Debug("Socket erfolgreich initialisiert.");
            }
            catch (Exception e)
            {
                // Failures are logged and passed on to the caller; Socket keeps the unconnected
                // instance.
                Log.Debug(e, "Fehler bei Socket Connect.");
                throw e;
            }
        }

        public override void Disconnect()
        {
            Log.Debug("TcpIpChannel disconnect. Connected =  " + Connected);
            if (!Connected)
                return;
            try
            {
                Log.Debug("Socket wird geschlossen...");
                Socket.Shutdown(SocketShutdown.Both);
                Socket.Close();
                Socket.Dispose();
                Socket = null;
                Log.Debug("TcpIpChannel erfolgreich geschlossen.");
            }
            catch (Exception e)
            {
                Log.Debug(e, "Fehler beim Schliessen TcpIpChannel");
            }
        }

        /// <summary>
        /// Receives into a BufferSize buffer and appends each chunk. With size 0 it keeps receiving
        /// while Available reports pending bytes, so it returns what has arrived so far, not
        /// necessarily a complete telegram; with size above 0 it makes one Receive of at most size
        /// bytes, which must not exceed BufferSize.
        /// </summary>
        public override byte[] Read(int size = 0, int timeout = -1)
        {
            var data = new byte[0];
            var tbuffer = new byte[BufferSize];

            if (timeout >= 0)
            {
                Socket.ReceiveTimeout = timeout;
                Log.Info("Neuer Receive-Timeout {0} übernommen.", timeout);
            }
            else if (Socket.ReceiveTimeout != ReadTimeoutInMs)
            {
                //Empfangstimeout ändern
                Socket.ReceiveTimeout = ReadTimeoutInMs;
                Log.Info("Neuer Receive-Timeout {0} übernommen.", ReadTimeoutInMs);
            }

            do
            {
                var rx = 0;
                if (size > 0)
                {
                    Log.Trace("Empfang auf {0} Byte(s) begrenzt", size);
                    rx = Socket.Receive(tbuffer, size, SocketFlags.None);
                }
                else
                {
                    rx = Socket.Receive(tbuffer);
                }

                if (rx > 0)
                {
                    // Grows data by copying, e.g. 1024 bytes and then 300 give a 1324-byte array.
                    var temp = data;
                    data = new byte[temp.Length + rx];
                    Array.Copy(temp, data, temp.Length);
                    Array.Copy(tbuffer, 0, data, temp.Length, rx);
                }
            } while (Socket.Available > 0 && size == 0);

            LogTelegram(data, "Receive");
            return data;
        }

        /// <summary>
        /// Applies timeouts like Read, but with ReadTimeoutInMs as the default send timeout; a Send
        /// reporting fewer bytes than the telegram raises LEN_ERROR.
        /// </summary>
        public override void Write(byte[] telegram, int timeout = -1)
        {
            LogTelegram(telegram, "Send");

            if (timeout >= 0)
            {
                Socket.SendTimeout = timeout;
                Log.Info("Neuer Send-Timeout {0} übernommen.", timeout);
            }
            else if (Socket.SendTimeout != ReadTimeoutInMs)
            {
                //Sendetimeout ändern
                Socket.SendTimeout = ReadTimeoutInMs;
                Log.Info("Neuer Send-Timeout {0} übernommen.", ReadTimeoutInMs);
            }

            //Datenpaket versenden
            var datawrite = Socket.Send(telegram);
            if (datawrite != telegram.Length)
                throw new AcknowledgeException(Ack.LEN_ERROR,
                    $"{datawrite} von {telegram.Length} Bytes konnten gesendet werden.");
        }

        #endregion
    }
}

// Stand-in for SQL Server (stubs/SqlServer): TDS packets on one client socket ([MS-TDS] 2.2.3).
using System;
using System.IO;
using System.Net.Sockets;

namespace SqlServerStandIn.Tds
{
    static class PacketType
    {
        public const byte SqlBatch = 1;
        public const byte Rpc = 3;
        public const byte TabularResult = 4;
        public const byte Attention = 6;
        public const byte BulkLoad = 7;
        public const byte TransactionManager = 14;
        public const byte Login7 = 16;
        public const byte Sspi = 17;
        public const byte PreLogin = 18;
    }

    sealed class TdsMessage
    {
        public byte Type;
        /// <summary>Status of the first packet (0x08: reset connection, 0x10: reset keeping the transaction).</summary>
        public byte Status;
        public byte[] Payload;
    }

    sealed class TdsConnection
    {
        readonly Stream _stream;
        readonly object _sendLock = new object();
        byte _packetId;

        public int PacketSize = 4096;
        public ushort Spid;

        public TdsConnection(Socket socket)
        {
            socket.NoDelay = true;
            _stream = new NetworkStream(socket, true);
        }

        /// <summary>Reads one message (its packets up to end-of-message); null when the client has gone.</summary>
        public TdsMessage ReadMessage()
        {
            var header = new byte[8];
            var payload = new MemoryStream();
            TdsMessage msg = null;
            while (true)
            {
                if (!ReadExactly(header, 8)) return null;
                int len = (header[2] << 8) | header[3];
                if (len < 8) throw new TdsProtocolException("bad packet length");
                var body = new byte[len - 8];
                if (!ReadExactly(body, body.Length)) return null;
                if (msg == null) msg = new TdsMessage { Type = header[0], Status = header[1] };
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            msg.Payload = payload.ToArray();
            return msg;
        }

        bool ReadExactly(byte[] buf, int count)
        {
            int off = 0;
            while (off < count)
            {
                int n;
                try { n = _stream.Read(buf, off, count - off); }
                catch (IOException) { return false; }
                catch (ObjectDisposedException) { return false; }
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        /// <summary>Sends bytes as packets of the negotiated size; the last one carries end-of-message when <paramref name="endOfMessage"/>.</summary>
        public void Send(byte type, byte[] data, int count, bool endOfMessage)
        {
            lock (_sendLock)
            {
                int max = PacketSize - 8;
                int off = 0;
                do
                {
                    int n = Math.Min(max, count - off);
                    bool last = off + n >= count;
                    var packet = new byte[n + 8];
                    packet[0] = type;
                    packet[1] = (byte)(last && endOfMessage ? 0x01 : 0x00);
                    packet[2] = (byte)((n + 8) >> 8);
                    packet[3] = (byte)(n + 8);
                    packet[4] = (byte)(Spid >> 8);
                    packet[5] = (byte)Spid;
                    packet[6] = ++_packetId;
                    packet[7] = 0;
                    Buffer.BlockCopy(data, off, packet, 8, n);
                    _stream.Write(packet, 0, packet.Length);
                    off += n;
                } while (off < count);
                _stream.Flush();
            }
        }

        public void Close()
        {
            try { _stream.Dispose(); } catch { }
        }
    }
}

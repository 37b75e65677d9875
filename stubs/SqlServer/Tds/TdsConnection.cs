// Stand-in for SQL Server (stubs/SqlServer): TDS packets on one client socket ([MS-TDS] 2.2.3), and the
// request/response stream (channel) that a response is written to: the socket itself, or one session of
// a MARS connection (Smp.cs).
using System;
using System.Collections.Generic;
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

    /// <summary>One TDS request/response stream: a plain connection, or one SMP session of a MARS connection.</summary>
    abstract class TdsChannel
    {
        byte _packetId;
        public ushort Spid;

        /// <summary>Set when the client sent an attention on this stream; no more rows are written then.</summary>
        public volatile bool Attention;
        /// <summary>Attention acknowledgements sent before their ATTENTION message was taken from the queue.</summary>
        public int EarlyAcks;

        public abstract int PacketSize { get; }

        /// <summary>Sends bytes as packets of the negotiated size; the last one carries end-of-message when <paramref name="endOfMessage"/>.</summary>
        public abstract void Send(byte type, byte[] data, int count, bool endOfMessage);

        /// <summary>Cuts bytes into TDS packets (8-byte header and at most PacketSize bytes in all).</summary>
        protected List<byte[]> Packets(byte type, byte[] data, int count, bool endOfMessage)
        {
            var list = new List<byte[]>();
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
                list.Add(packet);
                off += n;
            } while (off < count);
            return list;
        }
    }

    sealed class TdsConnection : TdsChannel
    {
        readonly Stream _stream;
        readonly object _sendLock = new object();
        int _packetSize = 4096;

        public override int PacketSize => _packetSize;

        public void SetPacketSize(int size) => _packetSize = size;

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

        /// <summary>Reads exactly <paramref name="count"/> bytes; false when the client has gone.</summary>
        public bool ReadExactly(byte[] buf, int count)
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

        public override void Send(byte type, byte[] data, int count, bool endOfMessage)
        {
            lock (_sendLock)
            {
                foreach (var packet in Packets(type, data, count, endOfMessage))
                    _stream.Write(packet, 0, packet.Length);
                _stream.Flush();
            }
        }

        /// <summary>Writes bytes as they are (the SMP packets of a MARS connection).</summary>
        public void WriteRaw(byte[] data)
        {
            lock (_sendLock)
            {
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
            }
        }

        public void Close()
        {
            try { _stream.Dispose(); } catch { }
        }
    }
}

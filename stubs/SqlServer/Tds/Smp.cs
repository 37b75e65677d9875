// Stand-in for SQL Server (stubs/SqlServer): MARS, the Session Multiplex Protocol ([MC-SMP]) that a client
// speaks after LOGIN7 when both sides set the MARS option of PRELOGIN. Every SMP packet has a 16-byte header
// (SMID 0x53, FLAGS, SID, LENGTH with the header, SEQNUM, WNDW). The client opens a session with SYN, sends
// its TDS packets in DATA packets, acknowledges with ACK and closes with FIN. Each session is a TDS
// request/response stream of its own; all of them share the connection's SQL Server session (TdsSession).
//
// Flow control: a side may send DATA packets whose SEQNUM (1, 2, ...) stays below the WNDW that the other
// side last announced (in any packet of that session). The stand-in keeps what a session has to send in
// that session's queue, so a reader that the client leaves open holds back only its own session.
using System;
using System.Collections.Generic;
using System.IO;

namespace SqlServerStandIn.Tds
{
    sealed class SmpConnection
    {
        public const byte Smid = 0x53;
        public const byte Syn = 0x01, Ack = 0x02, Fin = 0x04, Data = 0x08;

        readonly TdsConnection _conn;
        readonly Dictionary<ushort, SmpSession> _sessions = new Dictionary<ushort, SmpSession>();

        public SmpConnection(TdsConnection conn)
        {
            _conn = conn;
        }

        public int PacketSize => _conn.PacketSize;
        public ushort Spid => _conn.Spid;

        /// <summary>
        /// Reads SMP packets until the client goes, handing each complete TDS message to <paramref name="received"/>
        /// with the session it came on.
        /// </summary>
        public void ReadLoop(Action<SmpSession, TdsMessage> received)
        {
            var header = new byte[16];
            while (_conn.ReadExactly(header, 16))
            {
                if (header[0] != Smid) throw new TdsProtocolException("SMP packet expected on a MARS connection");
                byte flags = header[1];
                ushort sid = BitConverter.ToUInt16(header, 2);
                uint length = BitConverter.ToUInt32(header, 4);
                uint seq = BitConverter.ToUInt32(header, 8);
                uint window = BitConverter.ToUInt32(header, 12);
                if (length < 16 || length > 16 + 65536) throw new TdsProtocolException("bad SMP packet length");
                var payload = new byte[length - 16];
                if (!_conn.ReadExactly(payload, payload.Length)) return;
                _sessions.TryGetValue(sid, out var session);
                switch (flags)
                {
                    case Syn:
                        if (session != null) throw new TdsProtocolException("SMP session " + sid + " opened twice");
                        _sessions[sid] = new SmpSession(this, sid, window) { Spid = _conn.Spid };
                        break;
                    case Ack:
                        session?.Acknowledged(window);
                        break;
                    case Fin:
                        if (session != null)
                        {
                            session.Close();
                            _sessions.Remove(sid);
                        }
                        break;
                    case Data:
                        if (session == null) throw new TdsProtocolException("DATA for SMP session " + sid + ", which is not open");
                        foreach (var msg in session.Received(seq, window, payload))
                            received(session, msg);
                        break;
                    default:
                        throw new TdsProtocolException("unknown SMP flags " + flags);
                }
            }
        }

        public void Write(ushort sid, byte flags, uint seq, uint window, byte[] payload)
        {
            int n = payload?.Length ?? 0;
            var packet = new byte[16 + n];
            packet[0] = Smid;
            packet[1] = flags;
            BitConverter.GetBytes(sid).CopyTo(packet, 2);
            BitConverter.GetBytes((uint)(16 + n)).CopyTo(packet, 4);
            BitConverter.GetBytes(seq).CopyTo(packet, 8);
            BitConverter.GetBytes(window).CopyTo(packet, 12);
            if (n > 0) Buffer.BlockCopy(payload, 0, packet, 16, n);
            _conn.WriteRaw(packet);
        }
    }

    /// <summary>One SMP session: a TDS request/response stream of a MARS connection.</summary>
    sealed class SmpSession : TdsChannel
    {
        /// <summary>How many DATA packets beyond the last one received the client may send.</summary>
        const uint ReceiveWindow = 16;
        /// <summary>An ACK goes when the window has moved this far since it was last announced.</summary>
        const uint AckStep = 8;

        readonly SmpConnection _mux;
        public readonly ushort Id;
        readonly Queue<byte[]> _out = new Queue<byte[]>();
        readonly MemoryStream _in = new MemoryStream();
        TdsMessage _message;
        MemoryStream _messagePayload;
        uint _sent, _sendWindow;          // last SEQNUM sent; the client's window
        uint _received, _announced = 4;   // last SEQNUM received; the window last announced (the client starts with 4)
        bool _closed;

        public SmpSession(SmpConnection mux, ushort id, uint clientWindow)
        {
            _mux = mux;
            Id = id;
            _sendWindow = clientWindow;
        }

        public override int PacketSize => _mux.PacketSize;

        public override void Send(byte type, byte[] data, int count, bool endOfMessage)
        {
            lock (this)
            {
                if (_closed) return;
                foreach (var p in Packets(type, data, count, endOfMessage)) _out.Enqueue(p);
                Pump();
            }
        }

        uint Window => _received + ReceiveWindow;

        /// <summary>Sends what the client's window lets through. Called under the session's lock.</summary>
        void Pump()
        {
            while (!_closed && _out.Count > 0 && _sent + 1 < _sendWindow)
            {
                var p = _out.Dequeue();
                _sent++;
                _announced = Window;
                _mux.Write(Id, SmpConnection.Data, _sent, _announced, p);
            }
        }

        public void Acknowledged(uint clientWindow)
        {
            lock (this)
            {
                _sendWindow = clientWindow;
                Pump();
            }
        }

        /// <summary>A DATA packet of the client: the TDS messages it completes.</summary>
        public List<TdsMessage> Received(uint seq, uint clientWindow, byte[] payload)
        {
            var done = new List<TdsMessage>();
            lock (this)
            {
                _received = seq;
                _sendWindow = clientWindow;
                _in.Write(payload, 0, payload.Length);
                TakePackets(done);
                if (Window - _announced >= AckStep)
                {
                    _announced = Window;
                    _mux.Write(Id, SmpConnection.Ack, _sent, _announced, null);
                }
                Pump();
            }
            return done;
        }

        void TakePackets(List<TdsMessage> done)
        {
            var buf = _in.GetBuffer();
            int len = (int)_in.Length, off = 0;
            while (len - off >= 8)
            {
                int plen = (buf[off + 2] << 8) | buf[off + 3];
                if (plen < 8) throw new TdsProtocolException("bad packet length");
                if (len - off < plen) break;
                if (_message == null)
                {
                    _message = new TdsMessage { Type = buf[off], Status = buf[off + 1] };
                    _messagePayload = new MemoryStream();
                }
                _messagePayload.Write(buf, off + 8, plen - 8);
                if ((buf[off + 1] & 0x01) != 0)
                {
                    _message.Payload = _messagePayload.ToArray();
                    done.Add(_message);
                    _message = null;
                    _messagePayload = null;
                }
                off += plen;
            }
            var rest = new byte[len - off];
            Buffer.BlockCopy(buf, off, rest, 0, rest.Length);
            _in.SetLength(0);
            _in.Write(rest, 0, rest.Length);
        }

        /// <summary>FIN of the client: what is still queued for the session is dropped.</summary>
        public void Close()
        {
            lock (this)
            {
                _closed = true;
                _out.Clear();
            }
        }
    }
}

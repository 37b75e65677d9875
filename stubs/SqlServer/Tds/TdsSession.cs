// Stand-in for SQL Server (stubs/SqlServer): one client connection: PRELOGIN, LOGIN7, then requests
// (SQL batch, RPC, transaction manager) and attention signals. With MARS (Smp.cs) the requests come on
// several SMP sessions; one thread runs them in the order they arrive, all on the connection's one
// Session (one PostgreSQL connection, one transaction, session context, current database), and each
// response goes back on the stream its request came on. A result is read whole from PostgreSQL before it
// is sent, so a reader that the client keeps open holds nothing on the PostgreSQL connection.
using System;
using System.Collections.Concurrent;
using System.Threading;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn.Tds
{
    sealed class TdsSession
    {
        readonly TdsConnection _conn;
        readonly ServerOptions _options;
        readonly int _spid;
        Session _session;
        readonly BlockingCollection<(TdsChannel channel, TdsMessage msg)> _queue = new BlockingCollection<(TdsChannel, TdsMessage)>();
        bool _mars;
        /// <summary>The stream whose request is running.</summary>
        volatile TdsChannel _running;

        public TdsSession(TdsConnection conn, ServerOptions options, int spid)
        {
            _conn = conn;
            _options = options;
            _spid = spid;
            _conn.Spid = (ushort)spid;
        }

        public void Run()
        {
            try
            {
                var pre = _conn.ReadMessage();
                if (pre == null) return;
                if (pre.Type != PacketType.PreLogin) return;
                _mars = ClientAsksForMars(pre.Payload);
                SendPreLogin();
                var login = _conn.ReadMessage();
                if (login == null || login.Type != PacketType.Login7) return;
                if (!Login(login)) return;

                var reader = new Thread(ReadLoop) { IsBackground = true, Name = "tds-read-" + _spid };
                reader.Start();
                foreach (var (channel, msg) in _queue.GetConsumingEnumerable())
                {
                    if (msg.Type == PacketType.Attention)
                    {
                        if (channel.EarlyAcks > 0) { channel.EarlyAcks--; continue; }
                        channel.Attention = false;
                        new TdsResponse(channel, _options.ServerName).Finish(attentionAck: true);
                        continue;
                    }
                    Handle(channel, msg);
                    // the PostgreSQL connection was ended (ALTER DATABASE ... WITH ROLLBACK IMMEDIATE): so is this one, as SQL Server ends a killed session
                    if (_session.PgBroken) break;
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is System.Net.Sockets.SocketException || e is ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[{_spid}] session ended: {e}");
            }
            finally
            {
                _session?.Dispose();
                _conn.Close();
            }
        }

        void ReadLoop()
        {
            try
            {
                if (_mars)
                    new SmpConnection(_conn).ReadLoop(Received);
                else
                {
                    while (true)
                    {
                        var msg = _conn.ReadMessage();
                        if (msg == null) break;
                        Received(_conn, msg);
                    }
                }
            }
            catch (Exception e)
            {
                if (_options.Log && !(e is System.IO.IOException || e is ObjectDisposedException)) Console.Error.WriteLine($"[{_spid}] connection ended: {e.Message}");
            }
            finally
            {
                _queue.CompleteAdding();
            }
        }

        /// <summary>A request or attention of the client; an attention stops the stream's running statement at once.</summary>
        void Received(TdsChannel channel, TdsMessage msg)
        {
            if (msg.Type == PacketType.Attention)
            {
                if (_options.Log) Console.Error.WriteLine($"[{_spid}] {DateTime.Now:HH:mm:ss.fff} attention{(channel is SmpSession s ? " on session " + s.Id : "")} (running: {_running == channel && _session?.Running != null})");
                channel.Attention = true;
                if (_running == channel)
                {
                    try { _session?.Running?.Cancel(); } catch (Exception e) { if (_options.Log) Console.Error.WriteLine($"[{_spid}] cancel failed: {e.Message}"); }
                }
            }
            _queue.Add((channel, msg));
        }

        void Handle(TdsChannel channel, TdsMessage msg)
        {
            var resp = new TdsResponse(channel, _options.ServerName) { Cancelled = () => channel.Attention };
            _running = channel;
            try
            {
                if ((msg.Status & 0x18) != 0)
                    _session.Reset((msg.Status & 0x10) != 0, resp);
                switch (msg.Type)
                {
                    case PacketType.SqlBatch:
                        {
                            var r = new TdsReader(msg.Payload);
                            Session.SkipAllHeaders(r);
                            string sql = r.Unicode((r.Length - r.Position) / 2);
                            _session.ExecuteBatch(sql, resp);
                            break;
                        }
                    case PacketType.Rpc:
                        _session.ExecuteRpc(Session.ParseRpc(msg.Payload), resp);
                        break;
                    case PacketType.TransactionManager:
                        TransactionManager(msg.Payload, resp);
                        break;
                    default:
                        // Bulk load messages and any other type not listed are refused with a
                        // not-supported error, where SQL Server accepts bulk load (the rows that
                        // follow an INSERT BULK) on the same connection.
                        throw SqlServerError.NotSupported("TDS message type " + msg.Type + (msg.Type == PacketType.BulkLoad ? " (bulk load)" : ""));
                }
            }
            catch (Exception e) when (e is SqlServerError || e is TdsProtocolException || e is Npgsql.NpgsqlException)
            {
                var err = e as SqlServerError ?? (e is Npgsql.PostgresException pe ? SqlServerError.FromPostgres(pe) : new SqlServerError(50000, 16, e.Message));
                if (_options.Log) Console.Error.WriteLine($"[{_spid}] error {err.Number}: {err.Message}");
                _options.ErrorLog.Error("spid" + _spid, err);
                resp.Error(err);
                resp.Done(DoneStatus.Error, CurCmd.None, 0);
            }
            finally
            {
                _running = null;
            }
            if (channel.Attention)
            {
                channel.Attention = false;
                channel.EarlyAcks++;
                resp.Finish(attentionAck: true);
            }
            else resp.Finish();
        }

        static string IsolationName(byte level)
        {
            switch (level)
            {
                case 1: return "READ UNCOMMITTED";
                case 2: return "READ COMMITTED";
                case 3: return "REPEATABLE READ";
                case 4: return "SERIALIZABLE";
                case 5: return "SNAPSHOT";
                default: return null;
            }
        }

        void TransactionManager(byte[] payload, TdsResponse resp)
        {
            var r = new TdsReader(payload);
            Session.SkipAllHeaders(r);
            int type = r.UShort();
            switch (type)
            {
                case 5: // TM_BEGIN_XACT
                    {
                        var iso = IsolationName(r.Byte());
                        if (!r.AtEnd) r.BVarChar();
                        _session.Begin(iso, resp);
                        break;
                    }
                case 7: // TM_COMMIT_XACT
                case 8: // TM_ROLLBACK_XACT
                    {
                        string name = r.AtEnd ? "" : r.BVarChar();
                        byte flags = r.AtEnd ? (byte)0 : r.Byte();
                        if (type == 7) _session.Commit(resp);
                        else if (name.Length > 0 && _session.InTransaction && _session.HasSavepoint(name)) _session.RollbackTo(name);
                        else _session.RollbackAll(resp);
                        if ((flags & 0x01) != 0)
                        {
                            var iso = r.AtEnd ? null : IsolationName(r.Byte());
                            _session.Begin(iso, resp);
                        }
                        break;
                    }
                case 9: // TM_SAVE_XACT
                    _session.Save(r.BVarChar());
                    break;
                default:
                    // Only begin, commit, rollback and save are served; the requests for
                    // distributed transactions (enlist, promote, DTC address) are refused, where
                    // SQL Server answers them.
                    throw SqlServerError.NotSupported("Distributed transactions (transaction manager request " + type + ")");
            }
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
        }

        // ---------------------------------------------------------------- PRELOGIN, LOGIN7

        /// <summary>The MARS option (token 4) of the client's PRELOGIN.</summary>
        static bool ClientAsksForMars(byte[] p)
        {
            for (int k = 0; k + 5 <= p.Length && p[k] != 0xFF; k += 5)
            {
                int off = (p[k + 1] << 8) | p[k + 2], len = (p[k + 3] << 8) | p[k + 4];
                if (p[k] == 4) return len >= 1 && off < p.Length && p[off] == 1;
            }
            return false;
        }

        void SendPreLogin()
        {
            // The option table answers encryption with 0x02 (not supported), so no TLS handshake
            // follows and everything, the LOGIN7 password included, goes in clear; SQL Server
            // would agree to encryption here.
            var w = new TdsWriter();
            // option table: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (on when the client asks for it)
            byte[][] data =
            {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                BitConverter.GetBytes(_spid),
                new byte[] { (byte)(_mars ? 1 : 0) }
            };
            int offset = data.Length * 5 + 1;
            for (int k = 0; k < data.Length; k++)
            {
                w.Byte((byte)k);
                w.UShortBE(offset);
                w.UShortBE(data[k].Length);
                offset += data[k].Length;
            }
            w.Byte(0xFF);
            foreach (var d in data) w.Bytes(d);
            var bytes = w.ToArray();
            _conn.Send(PacketType.TabularResult, bytes, bytes.Length, true);
        }

        bool Login(TdsMessage msg)
        {
            var p = msg.Payload;
            var r = new TdsReader(p);
            string Str(int at)
            {
                int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2);
                return len == 0 ? "" : new TdsReader(p, off).Unicode(len);
            }
            int packetSize = BitConverter.ToInt32(p, 8);
            byte flags2 = p[25];
            string host = Str(36), user = Str(40), app = Str(48), database = Str(68);
            int pwOff = BitConverter.ToUInt16(p, 44), pwLen = BitConverter.ToUInt16(p, 46);
            var pw = new byte[pwLen * 2];
            for (int k = 0; k < pw.Length; k++)
            {
                byte b = (byte)(p[pwOff + k] ^ 0xA5);
                pw[k] = (byte)((b >> 4) | (b << 4));
            }
            string password = System.Text.Encoding.Unicode.GetString(pw);

            var resp = new TdsResponse(_conn, _options.ServerName);
            _session = new Session(_options, _spid) { AppName = app, HostName = host };
            try
            {
                // A login that asks for integrated authentication is refused outright, where SQL
                // Server would go on to the SSPI exchange and accept a Windows login.
                if ((flags2 & 0x80) != 0)
                    throw new SqlServerError(18452, 14, "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication. (The SQL Server stand-in takes SQL logins only.)");
                // A LOGIN7 that carries a new password is refused, where SQL Server changes the
                // password and then logs in.
                if (BitConverter.ToUInt16(p, 88) > 0 && BitConverter.ToUInt16(p, 86) > 0)
                    throw new SqlServerError(18456, 14, $"Login failed for user '{user}'. (Changing the password at login is not supported by the SQL Server stand-in.)");
                _session.LogIn(user, password, database);
            }
            catch (SqlServerError e)
            {
                if (_options.Log) Console.Error.WriteLine($"[{_spid}] login of '{user}' refused: {e.Message}");
                _options.ErrorLog.Error("Logon", e);
                resp.Error(e);
                if (e.Number == 4060 || e.Number == 942) resp.Error(new SqlServerError(18456, 14, $"Login failed for user '{user}'."));
                resp.Done(DoneStatus.Error, CurCmd.None, 0);
                resp.Finish();
                return false;
            }
            if (_options.Log) Console.Error.WriteLine($"[{_spid}] login '{user}' to '{_session.Database}' from {app}");
            resp.EnvChange(1, _session.Database, "master");
            resp.Info(5701, $"Changed database context to '{_session.Database}'.", 0, 2);
            // The collation sent is always the one fixed value, where SQL Server reports the
            // collation of the database just entered.
            resp.EnvChangeBytes(7, TdsType.DefaultCollation, null);
            resp.EnvChange(2, "us_english", "");
            resp.Info(5703, "Changed language setting to us_english.", 0, 1);
            resp.LoginAck("Microsoft SQL Server", 15, 0, 2000);
            int size = packetSize < 512 ? 4096 : Math.Min(packetSize, 32767);
            resp.EnvChange(4, size.ToString(), _conn.PacketSize.ToString());
            resp.Done(DoneStatus.Final, CurCmd.None, 0);
            resp.Finish();
            _conn.SetPacketSize(size);
            return true;
        }
    }
}

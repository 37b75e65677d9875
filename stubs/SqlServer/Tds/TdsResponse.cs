// Stand-in for SQL Server (stubs/SqlServer): writes the tokens of one response ([MS-TDS] 2.2.7) and
// sends them as tabular-result packets.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn.Tds
{
    sealed class ColumnInfo
    {
        public string Name;
        public TdsType Type;
        public bool Nullable = true;

        public ColumnInfo(string name, TdsType type)
        {
            Name = name;
            Type = type;
        }
    }

    static class DoneStatus
    {
        public const ushort Final = 0x00;
        public const ushort More = 0x01;
        public const ushort Error = 0x02;
        public const ushort InXact = 0x04;
        public const ushort Count = 0x10;
        public const ushort Attention = 0x20;
        public const ushort ServerError = 0x100;
    }

    static class CurCmd
    {
        public const ushort None = 0;
        public const ushort Select = 0xC1;
        public const ushort Insert = 0xC3;
        public const ushort Delete = 0xC4;
        public const ushort Update = 0xC5;
        public const ushort Execute = 0xE0;
    }

    sealed class TdsResponse
    {
        const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;

        readonly TdsChannel _conn;
        readonly TdsWriter _w = new TdsWriter();
        readonly string _serverName;
        byte _pendingToken;
        ushort _pendingStatus, _pendingCmd;
        long _pendingCount;
        bool _hasPending;
        bool _anyDone;

        public TdsResponse(TdsChannel conn, string serverName)
        {
            _conn = conn;
            _serverName = serverName;
        }

        /// <summary>Statements inside an RPC end with DONEINPROC instead of DONE.</summary>
        public bool InProc;

        /// <summary>Set when the client asked to stop (attention): no more rows are written.</summary>
        public Func<bool> Cancelled = () => false;

        void BeforeToken()
        {
            if (_hasPending)
            {
                WriteDone(_pendingToken, (ushort)(_pendingStatus | DoneStatus.More), _pendingCmd, _pendingCount);
                _hasPending = false;
            }
            if (_w.Length > _conn.PacketSize * 8L) FlushPartial();
        }

        void FlushPartial()
        {
            var all = _w.TakeAll();
            int size = _conn.PacketSize - 8;
            int whole = all.Length / size * size;
            if (whole == all.Length) whole -= size;
            if (whole > 0) _conn.Send(PacketType.TabularResult, all, whole, false);
            _w.Bytes(all, whole, all.Length - whole);
        }

        void WriteDone(byte token, ushort status, ushort cmd, long count)
        {
            _w.Byte(token);
            _w.UShort(status);
            _w.UShort(cmd);
            _w.Long(count);
            _anyDone = true;
        }

        /// <summary>Ends one statement. The DONE is held back until it is known whether more tokens follow.</summary>
        public void Done(ushort status, ushort cmd, long count)
        {
            BeforeToken();
            _pendingToken = InProc ? TokDoneInProc : TokDone;
            _pendingStatus = status;
            _pendingCmd = cmd;
            _pendingCount = count;
            _hasPending = true;
        }

        public void DoneProc(ushort status)
        {
            BeforeToken();
            _pendingToken = TokDoneProc;
            _pendingStatus = status;
            _pendingCmd = CurCmd.Execute;
            _pendingCount = 0;
            _hasPending = true;
        }

        /// <summary>Sends everything; the last DONE goes without the "more" bit.</summary>
        public void Finish(bool attentionAck = false)
        {
            if (_hasPending)
            {
                var status = _pendingStatus;
                if (attentionAck) WriteDone(_pendingToken, (ushort)(status | DoneStatus.More), _pendingCmd, _pendingCount);
                else WriteDone(_pendingToken, status, _pendingCmd, _pendingCount);
                _hasPending = false;
            }
            if (attentionAck) WriteDone(TokDone, DoneStatus.Attention, 0, 0);
            else if (!_anyDone) WriteDone(TokDone, DoneStatus.Final, 0, 0);
            var all = _w.TakeAll();
            _conn.Send(PacketType.TabularResult, all, all.Length, true);
        }

        public void ColMetadata(IList<ColumnInfo> cols)
        {
            BeforeToken();
            _w.Byte(0x81);
            _w.UShort(cols.Count);
            foreach (var c in cols)
            {
                _w.Int(0);
                _w.UShort(c.Nullable ? 0x0009 : 0x0008);
                c.Type.WriteTypeInfo(_w);
                _w.BVarChar(c.Name ?? "");
            }
        }

        public void Row(IList<ColumnInfo> cols, object[] values)
        {
            BeforeToken();
            _w.Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) cols[i].Type.WriteValue(_w, values[i]);
        }

        public void Error(SqlServerError e)
        {
            BeforeToken();
            Message(0xAA, e.Number, e.State, e.Class, e.Message, e.Procedure, e.LineNumber);
        }

        public void Info(int number, string text, byte cls = 0, byte state = 1)
        {
            BeforeToken();
            Message(0xAB, number, state, cls, text, "", 1);
        }

        void Message(byte token, int number, byte state, byte cls, string text, string proc, int line)
        {
            _w.Byte(token);
            var p = _w.Placeholder16();
            _w.Int(number);
            _w.Byte(state);
            _w.Byte(cls);
            _w.UsVarChar(text);
            _w.BVarChar(_serverName);
            _w.BVarChar(proc ?? "");
            _w.Int(line);
            _w.Fill16(p);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            BeforeToken();
            _w.Byte(0xE3);
            var p = _w.Placeholder16();
            _w.Byte(type);
            _w.BVarChar(newValue);
            _w.BVarChar(oldValue);
            _w.Fill16(p);
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            BeforeToken();
            _w.Byte(0xE3);
            var p = _w.Placeholder16();
            _w.Byte(type);
            _w.Byte((byte)(newValue?.Length ?? 0));
            if (newValue != null) _w.Bytes(newValue);
            _w.Byte((byte)(oldValue?.Length ?? 0));
            if (oldValue != null) _w.Bytes(oldValue);
            _w.Fill16(p);
        }

        public void LoginAck(string progName, byte major, byte minor, ushort build)
        {
            BeforeToken();
            _w.Byte(0xAD);
            var p = _w.Placeholder16();
            _w.Byte(1);
            // The TDS version sent here is the same for every client in this stub. SQL Server
            // answers with the version it settles on from the client's LOGIN7.
            _w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            _w.BVarChar(progName);
            _w.Byte(major);
            _w.Byte(minor);
            _w.Byte((byte)(build >> 8));
            _w.Byte((byte)build);
            _w.Fill16(p);
        }

        public void ReturnStatus(int status)
        {
            BeforeToken();
            _w.Byte(0x79);
            _w.Int(status);
        }

        public void ReturnValue(int ordinal, string name, TdsType type, object value)
        {
            BeforeToken();
            _w.Byte(0xAC);
            _w.UShort(ordinal);
            _w.BVarChar(name);
            _w.Byte(0x01);
            _w.Int(0);
            _w.UShort(0x0009);
            var t = type.ForOutput();
            t.WriteTypeInfo(_w);
            t.WriteValue(_w, value);
        }

        /// <summary>Raw token bytes (PRELOGIN response).</summary>
        public void Raw(byte[] bytes)
        {
            _w.Bytes(bytes);
            _anyDone = true;
        }
    }
}

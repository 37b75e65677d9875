// Stand-in for SQL Server (stubs/SqlServer): little-endian readers and writers over TDS message bytes.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn.Tds
{
    /// <summary>Reads the payload of one TDS message (all packets joined).</summary>
    sealed class TdsReader
    {
        readonly byte[] _data;
        public int Position;

        public TdsReader(byte[] data, int position = 0)
        {
            _data = data;
            Position = position;
        }

        public int Length => _data.Length;
        public bool AtEnd => Position >= _data.Length;

        void Need(int n)
        {
            if (Position + n > _data.Length)
                throw new TdsProtocolException("The request ended unexpectedly.");
        }

        public byte Byte()
        {
            Need(1);
            return _data[Position++];
        }

        public byte Peek()
        {
            Need(1);
            return _data[Position];
        }

        public ushort UShort()
        {
            Need(2);
            var v = (ushort)(_data[Position] | (_data[Position + 1] << 8));
            Position += 2;
            return v;
        }

        public ushort UShortBE()
        {
            Need(2);
            var v = (ushort)((_data[Position] << 8) | _data[Position + 1]);
            Position += 2;
            return v;
        }

        public short Short() => (short)UShort();

        public int Int()
        {
            Need(4);
            var v = BitConverter.ToInt32(_data, Position);
            Position += 4;
            return v;
        }

        public uint UInt() => (uint)Int();

        public long Long()
        {
            Need(8);
            var v = BitConverter.ToInt64(_data, Position);
            Position += 8;
            return v;
        }

        public ulong ULong() => (ulong)Long();

        public byte[] Bytes(int n)
        {
            Need(n);
            var b = new byte[n];
            Buffer.BlockCopy(_data, Position, b, 0, n);
            Position += n;
            return b;
        }

        /// <summary>UTF-16 string of <paramref name="chars"/> characters.</summary>
        public string Unicode(int chars)
        {
            Need(chars * 2);
            var s = Encoding.Unicode.GetString(_data, Position, chars * 2);
            Position += chars * 2;
            return s;
        }

        public string BVarChar() => Unicode(Byte());
        public string UsVarChar() => Unicode(UShort());

        public byte[] Raw => _data;
    }

    /// <summary>Collects the tokens of one response and hands them out as TDS packets.</summary>
    sealed class TdsWriter
    {
        readonly MemoryStream _buf = new MemoryStream();

        public long Length => _buf.Length;

        public void Byte(byte v) => _buf.WriteByte(v);
        public void Bytes(byte[] v) => _buf.Write(v, 0, v.Length);
        public void Bytes(byte[] v, int offset, int count) => _buf.Write(v, offset, count);

        public void UShort(int v)
        {
            _buf.WriteByte((byte)v);
            _buf.WriteByte((byte)(v >> 8));
        }

        public void UShortBE(int v)
        {
            _buf.WriteByte((byte)(v >> 8));
            _buf.WriteByte((byte)v);
        }

        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void ULong(ulong v) => Bytes(BitConverter.GetBytes(v));

        public void Unicode(string s) => Bytes(Encoding.Unicode.GetBytes(s ?? ""));

        public void BVarChar(string s)
        {
            s = s ?? "";
            if (s.Length > 255) s = s.Substring(0, 255);
            Byte((byte)s.Length);
            Unicode(s);
        }

        public void UsVarChar(string s)
        {
            s = s ?? "";
            if (s.Length > 65535) s = s.Substring(0, 65535);
            UShort(s.Length);
            Unicode(s);
        }

        /// <summary>Writes a length placeholder and returns its position.</summary>
        public long Placeholder16()
        {
            var p = _buf.Position;
            UShort(0);
            return p;
        }

        /// <summary>Fills a placeholder with the number of bytes written after it.</summary>
        public void Fill16(long placeholder)
        {
            var len = _buf.Position - placeholder - 2;
            if (len > 0xFFFF) throw new InvalidOperationException("token too long");
            var end = _buf.Position;
            _buf.Position = placeholder;
            UShort((int)len);
            _buf.Position = end;
        }

        public byte[] ToArray() => _buf.ToArray();

        public byte[] TakeAll()
        {
            var a = _buf.ToArray();
            _buf.SetLength(0);
            return a;
        }
    }

    sealed class TdsProtocolException : Exception
    {
        public TdsProtocolException(string message) : base(message) { }
    }
}

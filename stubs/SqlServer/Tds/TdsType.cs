// Stand-in for SQL Server (stubs/SqlServer): SQL Server data types as TDS carries them (TYPE_INFO and
// values, [MS-TDS] 2.2.5.4-2.2.5.5), read from RPC parameters and written into result sets.
using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn.Tds
{
    enum SqlKind
    {
        Bit, TinyInt, SmallInt, Int, BigInt, Real, Float, Decimal, Money, SmallMoney,
        DateTime, SmallDateTime, Date, Time, DateTime2, DateTimeOffset,
        NVarChar, NChar, VarChar, Char, NText, Text, Xml,
        VarBinary, Binary, Image, UniqueIdentifier
    }

    sealed class TdsType
    {
        /// <summary>SQL_Latin1_General_CP1_CI_AS, the collation the stand-in reports for every string.</summary>
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Encoding Ansi = GetAnsi();

        static Encoding GetAnsi()
        {
            try { return Encoding.GetEncoding(1252); }
            catch { return Encoding.GetEncoding(28591); }
        }

        public SqlKind Kind;
        /// <summary>Maximum length in bytes for strings and binaries; -1 for (max).</summary>
        public int MaxLength;
        public byte Precision;
        public byte Scale;

        public TdsType(SqlKind kind, int maxLength = 0, byte precision = 0, byte scale = 0)
        {
            Kind = kind;
            MaxLength = maxLength;
            Precision = precision;
            Scale = scale;
        }

        public bool IsString => Kind == SqlKind.NVarChar || Kind == SqlKind.NChar || Kind == SqlKind.VarChar ||
                                Kind == SqlKind.Char || Kind == SqlKind.NText || Kind == SqlKind.Text || Kind == SqlKind.Xml;

        public bool IsBinary => Kind == SqlKind.VarBinary || Kind == SqlKind.Binary || Kind == SqlKind.Image;

        bool IsPlp => Kind == SqlKind.Xml || (MaxLength == -1 && (Kind == SqlKind.NVarChar || Kind == SqlKind.VarChar || Kind == SqlKind.VarBinary));

        /// <summary>The type as T-SQL spells it, e.g. nvarchar(50), decimal(18,2).</summary>
        public string SqlName
        {
            get
            {
                switch (Kind)
                {
                    case SqlKind.Decimal: return $"decimal({Precision},{Scale})";
                    case SqlKind.Time: return $"time({Scale})";
                    case SqlKind.DateTime2: return $"datetime2({Scale})";
                    case SqlKind.DateTimeOffset: return $"datetimeoffset({Scale})";
                    case SqlKind.NVarChar:
                    case SqlKind.NChar:
                        return Kind.ToString().ToLowerInvariant() + "(" + (MaxLength == -1 ? "max" : (MaxLength / 2).ToString()) + ")";
                    case SqlKind.VarChar:
                    case SqlKind.Char:
                    case SqlKind.VarBinary:
                    case SqlKind.Binary:
                        return Kind.ToString().ToLowerInvariant() + "(" + (MaxLength == -1 ? "max" : MaxLength.ToString()) + ")";
                    default: return Kind.ToString().ToLowerInvariant();
                }
            }
        }

        public override string ToString() => SqlName;

        // ---------------------------------------------------------------- TYPE_INFO

        public static TdsType ReadTypeInfo(TdsReader r)
        {
            byte t = r.Byte();
            switch (t)
            {
                case 0x30: return new TdsType(SqlKind.TinyInt) { IsFixedLength = true };
                case 0x32: return new TdsType(SqlKind.Bit) { IsFixedLength = true };
                case 0x34: return new TdsType(SqlKind.SmallInt) { IsFixedLength = true };
                case 0x38: return new TdsType(SqlKind.Int) { IsFixedLength = true };
                case 0x7F: return new TdsType(SqlKind.BigInt) { IsFixedLength = true };
                case 0x3B: return new TdsType(SqlKind.Real) { IsFixedLength = true };
                case 0x3E: return new TdsType(SqlKind.Float) { IsFixedLength = true };
                case 0x3C: return new TdsType(SqlKind.Money) { IsFixedLength = true };
                case 0x7A: return new TdsType(SqlKind.SmallMoney) { IsFixedLength = true };
                case 0x3D: return new TdsType(SqlKind.DateTime) { IsFixedLength = true };
                case 0x3A: return new TdsType(SqlKind.SmallDateTime) { IsFixedLength = true };
                case 0x26:
                    switch (r.Byte())
                    {
                        case 1: return new TdsType(SqlKind.TinyInt);
                        case 2: return new TdsType(SqlKind.SmallInt);
                        case 4: return new TdsType(SqlKind.Int);
                        default: return new TdsType(SqlKind.BigInt);
                    }
                case 0x68: r.Byte(); return new TdsType(SqlKind.Bit);
                case 0x6D: return new TdsType(r.Byte() == 4 ? SqlKind.Real : SqlKind.Float);
                case 0x6E: return new TdsType(r.Byte() == 4 ? SqlKind.SmallMoney : SqlKind.Money);
                case 0x6F: return new TdsType(r.Byte() == 4 ? SqlKind.SmallDateTime : SqlKind.DateTime);
                case 0x24: r.Byte(); return new TdsType(SqlKind.UniqueIdentifier);
                case 0x6A:
                case 0x6C:
                case 0x37:
                case 0x3F:
                    {
                        r.Byte();
                        byte p = r.Byte(), s = r.Byte();
                        return new TdsType(SqlKind.Decimal, 0, p, s);
                    }
                case 0x28: return new TdsType(SqlKind.Date);
                case 0x29: return new TdsType(SqlKind.Time, 0, 0, r.Byte());
                case 0x2A: return new TdsType(SqlKind.DateTime2, 0, 0, r.Byte());
                case 0x2B: return new TdsType(SqlKind.DateTimeOffset, 0, 0, r.Byte());
                case 0xA5:
                case 0xAD:
                    {
                        int len = r.UShort();
                        return new TdsType(t == 0xA5 ? SqlKind.VarBinary : SqlKind.Binary, len == 0xFFFF ? -1 : len);
                    }
                case 0x25:
                case 0x2D:
                    return new TdsType(t == 0x25 ? SqlKind.VarBinary : SqlKind.Binary, r.Byte()) { IsLegacyByteLength = true };
                case 0xA7:
                case 0xAF:
                case 0xE7:
                case 0xEF:
                    {
                        int len = r.UShort();
                        // The client's five collation bytes are read and dropped, so varchar and
                        // char values are always decoded and encoded with the one ANSI code page
                        // of this class, where SQL Server uses the code page of the collation that
                        // comes with the value.
                        r.Bytes(5);
                        var kind = t == 0xA7 ? SqlKind.VarChar : t == 0xAF ? SqlKind.Char : t == 0xE7 ? SqlKind.NVarChar : SqlKind.NChar;
                        return new TdsType(kind, len == 0xFFFF ? -1 : len);
                    }
                case 0x27:
                case 0x2F:
                    return new TdsType(t == 0x27 ? SqlKind.VarChar : SqlKind.Char, r.Byte()) { IsLegacyByteLength = true };
                case 0x23:
                case 0x63:
                    r.Int();
                    r.Bytes(5);
                    return new TdsType(t == 0x23 ? SqlKind.Text : SqlKind.NText, -1);
                case 0x22:
                    r.Int();
                    return new TdsType(SqlKind.Image, -1);
                case 0xF1:
                    // Any schema collection named for a typed xml parameter is skipped, so its
                    // value is not checked against the schema as SQL Server would check it.
                    if (r.Byte() != 0)
                    {
                        r.BVarChar();
                        r.BVarChar();
                        r.UsVarChar();
                    }
                    return new TdsType(SqlKind.Xml, -1);
                case 0xF3:
                    // Table-valued parameters are refused here, while SQL Server accepts them in
                    // RPC calls.
                    throw new SqlServerError(8047, 16, "Table-valued parameters are not supported by the SQL Server stand-in.");
                case 0x62:
                    // sql_variant parameters are refused here, while SQL Server accepts them in
                    // RPC calls.
                    throw new SqlServerError(8047, 16, "sql_variant parameters are not supported by the SQL Server stand-in.");
                default:
                    throw new TdsProtocolException($"Unknown TDS data type 0x{t:X2}.");
            }
        }

        public void WriteTypeInfo(TdsWriter w)
        {
            switch (Kind)
            {
                case SqlKind.Bit: w.Byte(0x68); w.Byte(1); break;
                case SqlKind.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case SqlKind.SmallInt: w.Byte(0x26); w.Byte(2); break;
                case SqlKind.Int: w.Byte(0x26); w.Byte(4); break;
                case SqlKind.BigInt: w.Byte(0x26); w.Byte(8); break;
                case SqlKind.Real: w.Byte(0x6D); w.Byte(4); break;
                case SqlKind.Float: w.Byte(0x6D); w.Byte(8); break;
                case SqlKind.Money: w.Byte(0x6E); w.Byte(8); break;
                case SqlKind.SmallMoney: w.Byte(0x6E); w.Byte(4); break;
                case SqlKind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case SqlKind.SmallDateTime: w.Byte(0x6F); w.Byte(4); break;
                case SqlKind.UniqueIdentifier: w.Byte(0x24); w.Byte(16); break;
                case SqlKind.Decimal:
                    w.Byte(0x6A);
                    w.Byte(DecimalLength(Precision));
                    w.Byte(Precision);
                    w.Byte(Scale);
                    break;
                case SqlKind.Date: w.Byte(0x28); break;
                case SqlKind.Time: w.Byte(0x29); w.Byte(Scale); break;
                case SqlKind.DateTime2: w.Byte(0x2A); w.Byte(Scale); break;
                case SqlKind.DateTimeOffset: w.Byte(0x2B); w.Byte(Scale); break;
                case SqlKind.NVarChar:
                case SqlKind.NText:
                    w.Byte(0xE7); w.UShort(MaxLength == -1 || Kind == SqlKind.NText ? 0xFFFF : MaxLength); w.Bytes(DefaultCollation); break;
                case SqlKind.NChar: w.Byte(0xEF); w.UShort(MaxLength); w.Bytes(DefaultCollation); break;
                case SqlKind.VarChar:
                case SqlKind.Text:
                    w.Byte(0xA7); w.UShort(MaxLength == -1 || Kind == SqlKind.Text ? 0xFFFF : MaxLength); w.Bytes(DefaultCollation); break;
                case SqlKind.Char: w.Byte(0xAF); w.UShort(MaxLength); w.Bytes(DefaultCollation); break;
                case SqlKind.VarBinary:
                case SqlKind.Image:
                    w.Byte(0xA5); w.UShort(MaxLength == -1 || Kind == SqlKind.Image ? 0xFFFF : MaxLength); break;
                case SqlKind.Binary: w.Byte(0xAD); w.UShort(MaxLength); break;
                case SqlKind.Xml: w.Byte(0xF1); w.Byte(0); break;
                default: throw new InvalidOperationException("type " + Kind);
            }
        }

        /// <summary>Text, ntext and image are written as their (max) successors.</summary>
        public TdsType ForOutput()
        {
            switch (Kind)
            {
                // Columns of these kinds are sent with the TYPE_INFO of nvarchar(max),
                // varchar(max) and varbinary(max) and as PLP values, where SQL Server sends text,
                // ntext and image with their own type codes and a text pointer.
                case SqlKind.NText: return new TdsType(SqlKind.NVarChar, -1);
                case SqlKind.Text: return new TdsType(SqlKind.VarChar, -1);
                case SqlKind.Image: return new TdsType(SqlKind.VarBinary, -1);
                default: return this;
            }
        }

        static byte DecimalLength(int precision) => (byte)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17);

        static int TimeLength(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;

        // ---------------------------------------------------------------- values from the client

        /// <summary>Reads one value of this type; NULL comes back as DBNull.</summary>
        public object ReadValue(TdsReader r)
        {
            switch (Kind)
            {
                case SqlKind.Bit:
                case SqlKind.TinyInt:
                case SqlKind.SmallInt:
                case SqlKind.Int:
                case SqlKind.BigInt:
                case SqlKind.Real:
                case SqlKind.Float:
                case SqlKind.Money:
                case SqlKind.SmallMoney:
                case SqlKind.DateTime:
                case SqlKind.SmallDateTime:
                case SqlKind.UniqueIdentifier:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        return ReadFixed(r, len);
                    }
                case SqlKind.Decimal:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        bool positive = r.Byte() == 1;
                        var mag = new BigInteger(Concat(r.Bytes(len - 1), new byte[] { 0 }));
                        if (!positive) mag = -mag;
                        return ToDecimal(mag, Scale);
                    }
                case SqlKind.Date:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        return ReadDate(r);
                    }
                case SqlKind.Time:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        return ReadTime(r, len);
                    }
                case SqlKind.DateTime2:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        var t = ReadTime(r, len - 3);
                        return ReadDate(r).Add(t);
                    }
                case SqlKind.DateTimeOffset:
                    {
                        int len = r.Byte();
                        if (len == 0) return DBNull.Value;
                        var t = ReadTime(r, len - 5);
                        var utc = ReadDate(r).Add(t);
                        var offset = TimeSpan.FromMinutes(r.Short());
                        return new DateTimeOffset(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified) + offset, offset);
                    }
                case SqlKind.NVarChar:
                case SqlKind.NChar:
                case SqlKind.VarChar:
                case SqlKind.Char:
                case SqlKind.VarBinary:
                case SqlKind.Binary:
                case SqlKind.Xml:
                    {
                        byte[] bytes;
                        if (IsPlp)
                            bytes = ReadPlp(r);
                        else if (MaxLength <= 255 && IsLegacyByteLength)
                        {
                            int len = r.Byte();
                            bytes = len == 0xFF ? null : r.Bytes(len);
                        }
                        else
                        {
                            int len = r.UShort();
                            bytes = len == 0xFFFF ? null : r.Bytes(len);
                        }
                        return bytes == null ? DBNull.Value : Decode(bytes);
                    }
                case SqlKind.NText:
                case SqlKind.Text:
                case SqlKind.Image:
                    {
                        int len = r.Int();
                        if (len == -1) return DBNull.Value;
                        return Decode(r.Bytes(len));
                    }
                default:
                    throw new TdsProtocolException("cannot read " + Kind);
            }
        }

        /// <summary>Set for the old one-byte-length char/varchar/binary types (0x25, 0x27, 0x2D, 0x2F).</summary>
        public bool IsLegacyByteLength;

        /// <summary>Set for the fixed-length types (INT4, BIT ...), whose values carry no length byte.</summary>
        public bool IsFixedLength;

        object Decode(byte[] bytes)
        {
            switch (Kind)
            {
                case SqlKind.VarBinary:
                case SqlKind.Binary:
                case SqlKind.Image:
                    return bytes;
                case SqlKind.VarChar:
                case SqlKind.Char:
                case SqlKind.Text:
                    return Ansi.GetString(bytes);
                default:
                    {
                        var s = Encoding.Unicode.GetString(bytes);
                        if (Kind == SqlKind.Xml && s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
                        return s;
                    }
            }
        }

        object ReadFixed(TdsReader r, int len)
        {
            switch (Kind)
            {
                case SqlKind.Bit: return r.Byte() != 0;
                case SqlKind.TinyInt: return r.Byte();
                case SqlKind.SmallInt: return r.Short();
                case SqlKind.Int: return r.Int();
                case SqlKind.BigInt: return r.Long();
                case SqlKind.Real: return BitConverter.ToSingle(r.Bytes(4), 0);
                case SqlKind.Float: return BitConverter.ToDouble(r.Bytes(8), 0);
                case SqlKind.Money:
                    {
                        long hi = r.Int();
                        long lo = r.UInt();
                        return ((hi << 32) | lo) / 10000m;
                    }
                case SqlKind.SmallMoney: return r.Int() / 10000m;
                case SqlKind.DateTime:
                    {
                        int days = r.Int();
                        uint ticks = r.UInt();
                        return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * 10000000.0 / 300.0));
                    }
                case SqlKind.SmallDateTime:
                    {
                        int days = r.UShort();
                        int minutes = r.UShort();
                        return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
                    }
                case SqlKind.UniqueIdentifier: return new Guid(r.Bytes(16));
                default: throw new TdsProtocolException("cannot read " + Kind);
            }
        }

        /// <summary>Reads a value from a fixed-length TYPE_INFO (INT4, BIT ...), which has no length byte.</summary>
        public object ReadFixedValue(TdsReader r)
        {
            switch (Kind)
            {
                case SqlKind.Bit:
                case SqlKind.TinyInt: return ReadFixed(r, 1);
                case SqlKind.SmallInt: return ReadFixed(r, 2);
                case SqlKind.Int:
                case SqlKind.Real:
                case SqlKind.SmallMoney:
                case SqlKind.SmallDateTime: return ReadFixed(r, 4);
                default: return ReadFixed(r, 8);
            }
        }

        static DateTime ReadDate(TdsReader r)
        {
            int days = r.Byte() | (r.Byte() << 8) | (r.Byte() << 16);
            return new DateTime(1, 1, 1).AddDays(days);
        }

        TimeSpan ReadTime(TdsReader r, int len)
        {
            long v = 0;
            for (int i = 0; i < len; i++) v |= (long)r.Byte() << (8 * i);
            for (int i = Scale; i < 7; i++) v *= 10;
            return new TimeSpan(v);
        }

        static byte[] ReadPlp(TdsReader r)
        {
            ulong total = r.ULong();
            if (total == 0xFFFFFFFFFFFFFFFF) return null;
            var ms = new System.IO.MemoryStream();
            while (true)
            {
                int chunk = r.Int();
                if (chunk == 0) break;
                var b = r.Bytes(chunk);
                ms.Write(b, 0, b.Length);
            }
            return ms.ToArray();
        }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        static decimal ToDecimal(BigInteger mantissa, int scale)
        {
            // Decimal values in TDS can hold up to 38 digits, but System.Decimal holds at most 28
            // or 29, so excess digits are cut from the right by integer division (no rounding);
            // SQL Server keeps all 38 digits, and numbers it would accept can come out truncated
            // here, or as overflow error 8115 once the scale is used up.
            while (scale > 28 || BigInteger.Abs(mantissa) > MaxDecimalMantissa)
            {
                if (scale == 0) throw new SqlServerError(8115, 16, "Arithmetic overflow error converting numeric to data type numeric.");
                mantissa = BigInteger.Divide(mantissa, 10);
                scale--;
            }
            bool neg = mantissa.Sign < 0;
            var bytes = BigInteger.Abs(mantissa).ToByteArray();
            var b = new byte[12];
            Buffer.BlockCopy(bytes, 0, b, 0, Math.Min(12, bytes.Length));
            return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), neg, (byte)scale);
        }

        static readonly BigInteger MaxDecimalMantissa = BigInteger.Parse("79228162514264337593543950335");

        // ---------------------------------------------------------------- values to the client

        public void WriteValue(TdsWriter w, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (Kind)
            {
                case SqlKind.Bit:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(1); w.Byte((byte)(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0)); return;
                case SqlKind.TinyInt:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(1); w.Byte(Convert.ToByte(NumberOf(value), CultureInfo.InvariantCulture)); return;
                case SqlKind.SmallInt:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(2); w.UShort(Convert.ToInt16(NumberOf(value), CultureInfo.InvariantCulture)); return;
                case SqlKind.Int:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(4); w.Int(Convert.ToInt32(NumberOf(value), CultureInfo.InvariantCulture)); return;
                case SqlKind.BigInt:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(8); w.Long(Convert.ToInt64(NumberOf(value), CultureInfo.InvariantCulture)); return;
                case SqlKind.Real:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(4); w.Bytes(BitConverter.GetBytes(Convert.ToSingle(NumberOf(value), CultureInfo.InvariantCulture))); return;
                case SqlKind.Float:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(NumberOf(value), CultureInfo.InvariantCulture))); return;
                case SqlKind.Money:
                    {
                        if (isNull) { w.Byte(0); return; }
                        long v = (long)Math.Round(Convert.ToDecimal(NumberOf(value), CultureInfo.InvariantCulture) * 10000m);
                        w.Byte(8); w.Int((int)(v >> 32)); w.UInt((uint)v); return;
                    }
                case SqlKind.SmallMoney:
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(4); w.Int((int)Math.Round(Convert.ToDecimal(NumberOf(value), CultureInfo.InvariantCulture) * 10000m)); return;
                case SqlKind.Decimal:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var d = Convert.ToDecimal(NumberOf(value), CultureInfo.InvariantCulture);
                        var mag = ScaledMantissa(d, Scale);
                        int len = DecimalLength(Precision);
                        w.Byte((byte)len);
                        w.Byte((byte)(mag.Sign < 0 ? 0 : 1));
                        var bytes = BigInteger.Abs(mag).ToByteArray();
                        var outb = new byte[len - 1];
                        Buffer.BlockCopy(bytes, 0, outb, 0, Math.Min(bytes.Length, outb.Length));
                        w.Bytes(outb);
                        return;
                    }
                case SqlKind.DateTime:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var dt = DateOf(value);
                        var baseDate = new DateTime(1900, 1, 1);
                        int days = (int)Math.Floor((dt - baseDate).TotalDays);
                        long ticks300 = (long)Math.Round((dt - baseDate.AddDays(days)).Ticks * 300.0 / 10000000.0);
                        if (ticks300 >= 25920000) { days++; ticks300 -= 25920000; }
                        w.Byte(8); w.Int(days); w.UInt((uint)ticks300); return;
                    }
                case SqlKind.SmallDateTime:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var dt = DateOf(value);
                        var baseDate = new DateTime(1900, 1, 1);
                        int days = (int)Math.Floor((dt - baseDate).TotalDays);
                        int minutes = (int)Math.Round((dt - baseDate.AddDays(days)).TotalMinutes);
                        if (minutes >= 1440) { days++; minutes -= 1440; }
                        w.Byte(4); w.UShort(days); w.UShort(minutes); return;
                    }
                case SqlKind.Date:
                    {
                        if (isNull) { w.Byte(0); return; }
                        w.Byte(3); WriteDate(w, DateOf(value)); return;
                    }
                case SqlKind.Time:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var t = TimeOf(value);
                        w.Byte((byte)TimeLength(Scale)); WriteTime(w, t); return;
                    }
                case SqlKind.DateTime2:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var dt = DateOf(value);
                        w.Byte((byte)(TimeLength(Scale) + 3)); WriteTime(w, dt.TimeOfDay); WriteDate(w, dt.Date); return;
                    }
                case SqlKind.DateTimeOffset:
                    {
                        if (isNull) { w.Byte(0); return; }
                        DateTimeOffset dto = value is DateTimeOffset o ? o :
                            value is DateTime d ? new DateTimeOffset(d.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(d, DateTimeKind.Local) : d) :
                            DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
                        var utc = dto.UtcDateTime;
                        w.Byte((byte)(TimeLength(Scale) + 5)); WriteTime(w, utc.TimeOfDay); WriteDate(w, utc.Date); w.UShort((short)dto.Offset.TotalMinutes); return;
                    }
                case SqlKind.UniqueIdentifier:
                    {
                        if (isNull) { w.Byte(0); return; }
                        var g = value is Guid gg ? gg : Guid.Parse(value.ToString());
                        w.Byte(16); w.Bytes(g.ToByteArray()); return;
                    }
                case SqlKind.NVarChar:
                case SqlKind.NChar:
                case SqlKind.NText:
                case SqlKind.Xml:
                    WriteBytes(w, isNull ? null : Encoding.Unicode.GetBytes(StringOf(value)));
                    return;
                case SqlKind.VarChar:
                case SqlKind.Char:
                case SqlKind.Text:
                    WriteBytes(w, isNull ? null : Ansi.GetBytes(StringOf(value)));
                    return;
                case SqlKind.VarBinary:
                case SqlKind.Binary:
                case SqlKind.Image:
                    WriteBytes(w, isNull ? null : value as byte[] ?? Encoding.UTF8.GetBytes(value.ToString()));
                    return;
                default:
                    throw new InvalidOperationException("type " + Kind);
            }
        }

        void WriteBytes(TdsWriter w, byte[] bytes)
        {
            if (IsPlp || Kind == SqlKind.NText || Kind == SqlKind.Text || Kind == SqlKind.Image)
            {
                if (bytes == null) { w.ULong(0xFFFFFFFFFFFFFFFF); return; }
                w.ULong((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    w.Int(bytes.Length);
                    w.Bytes(bytes);
                }
                w.Int(0);
                return;
            }
            if (bytes == null) { w.UShort(0xFFFF); return; }
            int max = MaxLength > 0 ? MaxLength : 8000;
            if (bytes.Length > max)
                throw new SqlServerError(8152, 16, "String or binary data would be truncated.");
            if ((Kind == SqlKind.NChar || Kind == SqlKind.Char || Kind == SqlKind.Binary) && bytes.Length < MaxLength)
            {
                var padded = new byte[MaxLength];
                Buffer.BlockCopy(bytes, 0, padded, 0, bytes.Length);
                if (Kind != SqlKind.Binary)
                {
                    var pad = Kind == SqlKind.NChar ? Encoding.Unicode.GetBytes(" ") : new byte[] { 0x20 };
                    for (int i = bytes.Length; i < MaxLength; i++) padded[i] = pad[(i - bytes.Length) % pad.Length];
                }
                bytes = padded;
            }
            w.UShort(bytes.Length);
            w.Bytes(bytes);
        }

        void WriteTime(TdsWriter w, TimeSpan t)
        {
            long v = t.Ticks;
            long div = 1;
            for (int i = Scale; i < 7; i++) div *= 10;
            v = (long)Math.Round((double)v / div);
            int len = TimeLength(Scale);
            for (int i = 0; i < len; i++) w.Byte((byte)(v >> (8 * i)));
        }

        static void WriteDate(TdsWriter w, DateTime d)
        {
            int days = (int)(d.Date - new DateTime(1, 1, 1)).TotalDays;
            w.Byte((byte)days); w.Byte((byte)(days >> 8)); w.Byte((byte)(days >> 16));
        }

        static BigInteger ScaledMantissa(decimal d, int scale)
        {
            d = Math.Round(d, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(d);
            int cur = (bits[3] >> 16) & 0xFF;
            bool neg = bits[3] < 0;
            var b = new byte[13];
            Buffer.BlockCopy(BitConverter.GetBytes(bits[0]), 0, b, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(bits[1]), 0, b, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(bits[2]), 0, b, 8, 4);
            var m = new BigInteger(b);
            if (cur < scale) m *= BigInteger.Pow(10, scale - cur);
            return neg ? -m : m;
        }

        static object NumberOf(object v)
        {
            if (v is bool b) return b ? 1 : 0;
            if (v is string s) return decimal.Parse(s, CultureInfo.InvariantCulture);
            if (v is TimeSpan ts) return ts.Ticks;
            return v;
        }

        static DateTime DateOf(object v)
        {
            if (v is DateTime d) return d;
            if (v is DateTimeOffset o) return o.DateTime;
            if (v is string s) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (v is TimeSpan t) return new DateTime(1900, 1, 1).Add(t);
            return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }

        static TimeSpan TimeOf(object v)
        {
            if (v is TimeSpan t) return t;
            if (v is DateTime d) return d.TimeOfDay;
            if (v is DateTimeOffset o) return o.TimeOfDay;
            return TimeSpan.Parse(v.ToString(), CultureInfo.InvariantCulture);
        }

        public static string StringOf(object v)
        {
            switch (v)
            {
                case string s: return s;
                case bool b: return b ? "1" : "0";
                case DateTime d: return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                case byte[] bytes: return "0x" + BitConverter.ToString(bytes).Replace("-", "");
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }
    }
}

/*
 * Encodes and decodes the building blocks of a binary device protocol: a variable-length unsigned
 * integer (UintVar), one-byte booleans, fixed 12-byte device ids, length-prefixed ASCII and UTF-8
 * strings, arrays, versions, timestamps and several composite records. Every type derives directly
 * or indirectly from BlockClass and supplies Length and ToByteArray, so a composite serializes by
 * concatenating its parts' bytes in order and reports the sum of their lengths. Parsing
 * constructors take a byte array and a start index and read fields one after another, moving the
 * offset on by each parsed part's length, so the field order in a parsing constructor must match
 * the order in ToByteArray. Most composite parsers turn any failure into ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/* Implementation der UbaseType, siehe UGWP-API
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    // UintVar Klasse
    public class UintVar : BlockClass
    {
        public uint Value { get; private set; }
        /// <summary>
        /// Encoded bytes; ToByteArray returns this same array, so a caller that modifies the
        /// returned array changes this instance.
        /// </summary>
        public byte[] Data { get; private set; }

        // Konstruktor
        public UintVar(byte[] uintVarData, int startindex = 0)
        {
            // Only the start index is checked; reading continuation bytes past the end of the
            // array raises IndexOutOfRangeException from the indexing itself.
            if (uintVarData == null || startindex < 0 || startindex >= uintVarData.Length)
            {
                throw new System.ArgumentException();
            }

            // Each byte with the PDU.BIT_7 flag set means one more byte follows; the fifth byte is
            // taken without testing its flag, so at most five bytes are consumed.
            byte b0 = uintVarData[startindex];

            if ((b0 & PDU.BIT_7) > 0)
            {
                byte b1 = uintVarData[startindex + 1];
                if ((b1 & PDU.BIT_7) > 0)
                {
                    byte b2 = uintVarData[startindex + 2];
                    if ((b2 & PDU.BIT_7) > 0)
                    {
                        byte b3 = uintVarData[startindex + 3];
                        if ((b3 & PDU.BIT_7) > 0)
                        {
                            Data = new byte[5];
                            Data[0] = b0;
                            Data[1] = b1;
                            Data[2] = b2;
                            Data[3] = b3;
                            Data[4] = uintVarData[startindex + 4];
                        }
                        else
                        {
                            Data = new byte[4];
                            Data[0] = b0;
                            Data[1] = b1;
                            Data[2] = b2;
                            Data[3] = b3;
                        }
                    }
                    else
                    {
                        Data = new byte[3];
                        Data[0] = b0;
                        Data[1] = b1;
                        Data[2] = b2;
                    }
                }
                else
                {
                    Data = new byte[2];
                    Data[0] = b0;
                    Data[1] = b1;
                }
            }
            else
            {
                Data = new byte[1];
                Data[0] = b0;
            }
            // The one and two byte forms decode through ParseShort, the three to five byte forms
            // through ParseInt; both rebuild Value from the low seven bits of each byte.
            if (Data.Length > 0)
            {
                if (Data.Length <= 2)
                {
                    ParseShort();
                }
                else
                {
                    ParseInt();
                }
            }
        }

        // Konstruktor mit uint
        public UintVar(uint value)
        {
            Value = value;
            // Values not above byte.MaxValue minus PDU.BIT_7 stay one raw byte; larger ones choose
            // the byte count from thresholds of 14, 21 and 28 one-bits, so values up to 16383 take
            // two bytes, up to 2097151 three, up to 268435455 four, and anything larger five.
            if (value > byte.MaxValue - PDU.BIT_7)
            {
                List<char> bits;

                if (value > 0b11_1111_1111_1111)
                {
                    if (value > 0b1_1111_1111_1111_1111_1111)
                    {
                        if (value > 0b1111_1111_1111_1111_1111_1111_1111)
                        {
                            // Data is allocated before SetMsBit runs because SetMsBit reads
                            // Data.Length to decide how many group flags to insert.
                            Data = new byte[5];

                            // 32 Bit plus 8 = 40 Bit: Kodieren auf 35bit Nutzung 5 7Bit Teile
                            bits = SetMsBit((Convert.ToString((Int64)Value, 2)).PadLeft(5 * 8, '0').ToList());

                            // Each eight-character slice of the flagged bit string becomes one
                            // output byte, highest group first.
                            Data[0] = ParseBits(bits.GetRange(0, 8));
                            Data[1] = ParseBits(bits.GetRange(8, 8));
                            Data[2] = ParseBits(bits.GetRange(16, 8));
                            Data[3] = ParseBits(bits.GetRange(24, 8));
                            Data[4] = ParseBits(bits.GetRange(32, 8));
                        }
                        else
                        {
                            Data = new byte[4];

                            // 28-Bit Value: Kodieren auf 28bit Nutzung als Group von 7 Bit
                            bits = SetMsBit((Convert.ToString((Int64)Value, 2)).PadLeft(4 * 8, '0').ToList());

                            Data[0] = ParseBits(bits.GetRange(0, 8));
                            Data[1] = ParseBits(bits.GetRange(8, 8));
                            Data[2] = ParseBits(bits.GetRange(16, 8));
                            Data[3] = ParseBits(bits.GetRange(24, 8));
                        }
                    }
                    else
                    {
                        // Example: 16384 needs the three groups 0000001, 0000000, 0000000 and
                        // comes out as 0x81 0x80 0x00.
                        Data = new byte[3];

                        // 21-Bit Value: Kodieren auf 21bit Nutzung als Group von 7 Bit
                        bits = SetMsBit((Convert.ToString((Int64)Value, 2)).PadLeft(3 * 8, '0').ToList());

                        Data[0] = ParseBits(bits.GetRange(0, 8));
                        Data[1] = ParseBits(bits.GetRange(8, 8));
                        Data[2] = ParseBits(bits.GetRange(16, 8));
                    }
                }
                else
                {
                    // Example: 128 pads to 0000000010000000, SetMsBit turns it into
                    // 1000000100000000, giving bytes 0x81 0x00, which ParseShort decodes back to
                    // 128.
                    Data = new byte[2];

                    // 14-Bit Value: Kodieren auf 14bit Nutzung als Group von 7 Bit
                    bits = SetMsBit((Convert.ToString((Int64)Value, 2)).PadLeft(2 * 8, '0').ToList());
                    Data[0] = ParseBits(bits.GetRange(0, 8));
                    Data[1] = ParseBits(bits.GetRange(8, 8));
                }
            }
            else
            {
                Data = new byte[1];
                Data[0] = (byte)value;
            }
        }

        // Konstruktor mit short
        public UintVar(short value)
            : this((uint)value)
        { }

        // Konstruktor mit byte
        public UintVar(byte value)
            : this((uint)value)
        { }

        /// <summary>
        /// Works on eight-character binary strings: a single byte is read whole, while two bytes
        /// put the low seven bits of the first at positions 2 to 8 and those of the second at 9 to
        /// 15 of a 16-character string, that is (b0 &amp; 0x7F) &lt;&lt; 7 | (b1 &amp; 0x7F); 0x81
        /// 0x00 gives 128.
        /// </summary>
        private void ParseShort()
        {
            char[] b0 = Convert.ToString(Data[0], 2).PadLeft(8, '0').ToArray();

            if (Data.Length == 1)
            {
                Value = Convert.ToByte(new string(b0), 2);
            }
            else
            {
                char[] b1 = Convert.ToString(Data[1], 2).PadLeft(8, '0').ToArray();

                char[] bits = Enumerable.Repeat('0', 16).ToArray();
                Array.Copy(b1, 1, bits, 9, 7);
                Array.Copy(b0, 1, bits, 2, 7);

                Value = Convert.ToUInt16(new string(bits), 2);
            }
        }

        /// <summary>
        /// Appends each byte's eight binary characters and then removes the first of them again, so
        /// only the low seven bits accumulate; three to five bytes give a 21, 28 or 35 character
        /// string read in base 2. Example: 0x81 0x80 0x00 yields 0000001 0000000 0000000, which is
        /// 16384.
        /// </summary>
        private void ParseInt()
        {
            char[] b0 = Convert.ToString(Data[0], 2).PadLeft(8, '0').ToArray();
            char[] b1 = Convert.ToString(Data[1], 2).PadLeft(8, '0').ToArray();
            char[] b2 = Convert.ToString(Data[2], 2).PadLeft(8, '0').ToArray();

            List<char> result = new List<char>();
            result.InsertRange(result.Count, b0);
            result.RemoveAt(result.Count - 8);
            result.InsertRange(result.Count, b1);
            result.RemoveAt(result.Count - 8);
            result.InsertRange(result.Count, b2);
            result.RemoveAt(result.Count - 8);

            if (Data.Length > 3)
            {
                int b3val = Data.Length > 3 ? Data[3] : 0;
                char[] b3 = Convert.ToString(b3val, 2).PadLeft(8, '0').ToArray();
                result.InsertRange(result.Count, b3);
                result.RemoveAt(result.Count - 8);

                if (Data.Length > 4)
                {
                    int b4val = Data.Length > 4 ? Data[4] : 0;
                    char[] b4 = Convert.ToString(b4val, 2).PadLeft(8, '0').ToArray();
                    result.InsertRange(result.Count, b4);
                    result.RemoveAt(result.Count - 8);
                }
            }

            Value = Convert.ToUInt32(new string(result.ToArray()), 2);
        }

        // Einfuegen des Hochkomma-Bits (Bit_7) fuer die einzelnen Gruppen von 7 Bit
        private List<char> SetMsBit(List<char> bits)
        {
            bits.Insert(bits.Count - 7, '0'); // Letztes Byte ein '0' am Anfang

            if (Data.Length > 2)
            {
                bits.Insert(bits.Count - 15, '1');
                bits.RemoveAt(0);
                if (Data.Length > 3)
                {
                    bits.Insert(bits.Count - 23, '1');
                    bits.RemoveAt(0);
                    if (Data.Length > 4)
                    {
                        bits.Insert(bits.Count - 31, '1');
                        bits.RemoveAt(0);
                    }
                }
            }

            bits.RemoveAt(0);
            bits[0] = '1'; // Das erste vorlaueufige Byte aufgefuellt.

            return bits;
        }

        // Parst das bit Array in Byte-Werte
        private byte ParseBits(List<char> range)
        {
            // Reads an eight-character slice of '0' and '1' as a base-2 byte.
            return Convert.ToByte(new string(range.ToArray()), 2);
        }

        // ToSting-Override
        public override string ToString()
        {
            // Example output: DEC: 128 = HEX: 81-00.
            return string.Format("DEC: {0} = HEX: {1}", Value, BitConverter.ToString(Data));
        }

        // Equals-Override
        public override bool Equals(object obj)
        {
            // Two UintVars are equal only when Value and the encoded bytes both match; any other
            // object falls back to the base comparison.
            if (obj is UintVar)
            {
                UintVar v = (UintVar)obj;
                return ((v.Value == Value) && (v.Data != null) && v.Data.SequenceEqual(Data));
            }
            else
            {
                return base.Equals(obj);
            }
        }

        // GetHashCode-Override
        public override int GetHashCode()
        {
            // Hashes Value alone, which stays consistent with Equals because equal instances share
            // Value.
            return Value.GetHashCode();
        }

        // Length-Override
        public override int Length
        {
            get { return Data.Length; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            return Data;
        }
    }

    // BooleanType Klasse
    public class BooleanAA : BlockClass
    {
        public bool Bool { get; private set; }

        // Consrtuktoren
        public BooleanAA(byte[] data, int startindex)
        {
            // At least Length, one byte, must remain from startindex.
            if (data == null || (data.Length - startindex) < Length)
            {
                throw new System.ArgumentException("Falsche Daten");
            }
            Bool = data[startindex] == 255;
        }

        public BooleanAA(bool value)
        {
            Bool = value;
        }

        // Length-Override
        public override int Length
        {
            get { return 1; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            if (Bool)
            {
                return new byte[] { 255 };
            }
            else
            {
                return new byte[] { 0 };
            }
        }

        public byte ToByte()
        {
            if (!Bool)
            {
                return 0;
            }
            else
            {
                return 255;
            }
        }
    }

    // Grund-Id (12Byte) Klasse
    public class DeviceID : BlockClass
    {
        public byte[] ID { get; private set; }
        public string IdAsName
        {
            // BitConverter renders the twelve bytes as upper-case hex pairs joined by hyphens.
            get { return BitConverter.ToString(ID); }
        }

        // Konstruktoren
        public DeviceID(byte[] data, int startindex = 0)
        {
            if (data == null || (data.Length - startindex) < Length)
            {
                throw new System.ArgumentException("Falsche Daten");
            }

            ID = new byte[Length];
            Array.Copy(data, startindex, ID, 0, Length);
        }

        // Length-Override
        public override int Length
        {
            get { return 12; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            return ID;
        }

        public override string ToString()
        {
            return IdAsName;
        }
    }

    // String Klasse
    public class ID : BlockClass
    {
        public UintVar IntVar { get; private set; }
        public String Value { get; private set; }

        // Konstruktoren
        public ID(byte[] data, int startindex)
        {
            // The prefix is decoded first; the text starts right after its encoded bytes.
            IntVar = new UintVar(data, startindex);

            if (data.Length < IntVar.Data.Length + IntVar.Value)
            {
                throw new System.ArgumentException();
            }

            if (IntVar.Value > 0)
            {
                // GetEncoding is virtual and C# dispatches to the override even inside a base
                // constructor, so AAString instances decode UTF-8 here.
                Value = GetEncoding().GetString(data, startindex + IntVar.Data.Length, (int)IntVar.Value);
            }
            else
            {
                Value = "";
            }
        }

        public ID(String encoding_string)
        {
            // Null or empty input yields an empty Value with a zero prefix, so ToByteArray writes
            // only the prefix.
            if (String.IsNullOrEmpty(encoding_string))
            {
                Value = "";
                IntVar = new UintVar(0);
            }
            else
            {
                Value = encoding_string;
                var tmp = GetEncoding().GetBytes(encoding_string);
                // The prefix holds the encoded byte count, not the character count; in AAString's
                // UTF-8 an ä counts as two bytes.
                IntVar = new UintVar((uint)tmp.Length);
            }
        }

        // Encodings Typ (ANSI oder Unicode)
        protected virtual Encoding GetEncoding()
        {
            return Encoding.ASCII;
        }

        // Length-Override
        public override int Length
        {
            // Recomputes the byte count from Value each time; it matches the prefix because both
            // come from the same encoding.
            get { return IntVar.Length + GetEncoding().GetByteCount(Value); }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            // A zero prefix means no text bytes follow.
            if (IntVar.Value == 0)
            {
                return IntVar.ToByteArray();
            }
            else
            {
                List<byte> bytes = new List<byte>();
                bytes.AddRange(IntVar.ToByteArray());
                bytes.AddRange(GetEncoding().GetBytes(Value));
                return bytes.ToArray();
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    // String Typ (UTF8) Klasse
    public class AAString : ID
    {
        public AAString(byte[] data, int startindex)
            : base(data, startindex)
        { }

        public AAString(String encoding_string)
            : base(encoding_string)
        { }

        protected override Encoding GetEncoding()
        {
            return Encoding.UTF8;
        }
    }

    // Dynamic Array - # [1 ... N] ] Klasse
    public class BlockArray<T> : BlockClass where T : BlockClass
    {
        private List<T> Elements { get; set; }
        /// <summary>
        /// Running sum of element lengths, taken when each element is added.
        /// </summary>
        private int element_length;

        /// <summary>
        /// A null first element gives an empty array whose serialized form is just the prefix for
        /// zero.
        /// </summary>
        public BlockArray(T first = null)
        {
            Elements = new List<T>();
            if (first != null)
            {
                Elements.Add(first);
                element_length = first.Length;
            }
            else
            {
                element_length = 0;
            }
        }

        public BlockArray<T> AddElement(T element)
        {
            Elements.Add(element);
            element_length += element.Length;
            // Returns the array itself so AddElement calls can be chained.
            return this;
        }
        public int CurrentCount
        {
            get { return Elements.Count; }
        }

        public T GetAt(int index)
        {
            return Elements[index];
        }

        // Length-Override
        public override int Length
        {
            // Example: elements of 3 and 4 bytes make element_length 7, so Length is the length of
            // UintVar(7) plus 7.
            get { return new UintVar((uint)element_length).Length + element_length; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<byte>();
            // The prefix is rebuilt from element_length in the same way Length computes it, so
            // both agree.
            bytes.AddRange(new UintVar((uint)element_length).ToByteArray());
            foreach (T element in Elements)
            {
                bytes.AddRange(element.ToByteArray());
            }
            return bytes.ToArray();
        }

        public override string ToString()
        {
            // Produces = followed by bracketed elements separated by commas, e.g. =[a],[b]; the
            // comma added before the first element is removed, and an empty array gives just =.
            StringBuilder sb = new StringBuilder("=");
            foreach (T element in Elements)
            {
                sb.Append(",[");
                sb.Append(element.ToString());
                sb.Append("]");
            }
            if (sb.Length > 1)
            {
                sb.Remove(1, 1);    // Erstes Komma entfernen
            }
            return sb.ToString();
        }
    }

    // Dynamic Array Enum - # [1 ... N] ] Klasse
    public class BlockEnumArray<E> : BlockClass where E : IConvertible
    {
        private List<E> Elements { get; set; }

        public BlockEnumArray(E enumValue)
        {
            // The IConvertible constraint also admits numbers and strings, so the enum requirement
            // is checked at run time in both constructor and AddElement.
            if (!typeof(E).IsEnum)
            {
                throw new System.ArgumentException();
            }
            Elements = new List<E>();
            Elements.Add(enumValue);
        }

        public BlockEnumArray<E> AddElement(E element)
        {
            if (!typeof(E).IsEnum)
            {
                throw new System.ArgumentException();
            }
            Elements.Add(element);
            return this;
        }

        // Length-Override
        public override int Length
        {
            get { return new UintVar((uint)Elements.Count).Length + Elements.Count; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<byte>();
            bytes.AddRange(new UintVar((uint)Elements.Count).ToByteArray());
            foreach (E element in Elements)
            {
                // Convert.ToInt32 yields the enum's numeric value; the byte cast keeps its low
                // eight bits.
                bytes.Add((byte)Convert.ToInt32(element));
            }
            return bytes.ToArray();
        }

        public override string ToString()
        {
            // Joins the enum names produced by Convert.ToString with a comma and space.
            string s = "";
            foreach (E element in Elements)
            {
                if (!String.IsNullOrEmpty(s))
                {
                    s += ", ";
                }
                s += Convert.ToString(element);
            }
            return s;
        }
    }

    // Version Klasse
    public class Version : BlockClass
    {
        public UintVar Major { get; private set; }
        public UintVar Minor { get; private set; }
        public UintVar Patch { get; private set; }

        // Konstruktoren
        public Version(byte[] data, int startindex)
        {
            try
            {
                // Each part starts where the previous part's encoded bytes end; any failure,
                // including reading past the array, is rethrown as ArgumentException with the
                // cause as inner exception.
                Major = new UintVar(data, startindex);
                Minor = new UintVar(data, startindex + Major.Data.Length);
                Patch = new UintVar(data, startindex + Major.Data.Length + Minor.Data.Length);
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Falsche Daten zum Parsen!", e);
            }
        }

        public Version(byte major, byte minor, short patch)
        {
            Major = new UintVar(major);
            Minor = new UintVar(minor);
            Patch = new UintVar(patch);
        }

        /// <summary>
        /// The chained constructor cuts Major and Minor to bytes; Patch is then rebuilt from the
        /// full Build number, with Math.Max turning the -1 that System.Version reports for a
        /// missing build into 0.
        /// </summary>
        public Version(System.Version v) : this((byte)v.Major, (byte)v.Minor, (byte)v.Build)
        {
            Patch = new UintVar((uint)Math.Max(v.Build, 0));
        }

        // Create .NET Version
        public System.Version CreateSystemVersion()
        {
            return new System.Version((int)Major.Value, (int)Minor.Value, (int)Patch.Value);
        }

        // Length-Override
        public override int Length
        {
            get { return Major.Length + Minor.Length + Patch.Length; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<byte>();
            bytes.AddRange(Major.ToByteArray());
            bytes.AddRange(Minor.ToByteArray());
            bytes.AddRange(Patch.ToByteArray());
            return bytes.ToArray();
        }

        public override string ToString()
        {
            // Each part prints through UintVar.ToString, so the text contains DEC and HEX pairs
            // joined by dots rather than plain numbers.
            return String.Format("{0}.{1}.{2}", Major, Minor, Patch);
        }
    }

    // DeviceGroupInfo Klasse
    public class DeviceGroupInfo : BlockClass
    {
        public ID DeviceGroupID { get; private set; }
        public AAString Name { get; private set; }
        public AAString Location { get; private set; }

        // Konstruktoren
        public DeviceGroupInfo(byte[] data, int startindex)
        {
            try
            {
                DeviceGroupID = new ID(data, startindex);
                Name = new AAString(data, startindex + DeviceGroupID.Length);
                Location = new AAString(data, startindex + DeviceGroupID.Length + Name.Length);
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Falsche Daten zum Parsen!", e);
            }
        }

        /// <summary>
        /// The ID is kept as passed; a null name or location becomes an empty string through the
        /// AAString string constructor.
        /// </summary>
        public DeviceGroupInfo(ID deviceGroupID, string name, string location)
        {
            DeviceGroupID = deviceGroupID;
            Name = new AAString(name);
            Location = new AAString(location);
        }

        // Length-Override
        public override int Length
        {
            get { return DeviceGroupID.Length + Name.Length + Location.Length; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<byte>();
            bytes.AddRange(DeviceGroupID.ToByteArray());
            bytes.AddRange(Name.ToByteArray());
            bytes.AddRange(Location.ToByteArray());
            return bytes.ToArray();
        }

        public override string ToString()
        {
            return String.Format("{0} (Name={1}, Location={2})", DeviceGroupID, Name, Location);
        }
    }

    // TimeStamp Klasse
    public class TimeStampAA : UintVar
    {
        public DateTime TimeStamp
        {
            get
            {
                DateTime time = new DateTime(2000, 1, 1, 0, 0, 0);
                // Converts back by adding Value seconds to the same epoch the DateTime constructor
                // subtracts.
                return time.AddSeconds(Value);
            }
        }

        // Konstruktoren
        public TimeStampAA(byte[] data, int startindex)
            : base(data, startindex)
        { }

        public TimeStampAA(uint value)
            : base(value)
        { }

        public TimeStampAA(byte value)
            : base(value)
        { }

        public TimeStampAA(short value)
            : base(value)
        { }

        /// <summary>
        /// Fractional seconds are dropped by the uint cast; example: one day after the epoch is
        /// 86400 seconds, above 16383 and below 2097152, so it encodes in three bytes.
        /// </summary>
        public TimeStampAA(DateTime time)
            : base((uint)time.Subtract(new DateTime(2000, 1, 1, 0, 0, 0)).TotalSeconds)
        { }
    }

    // Time Klasse
    public class TimeAA : BlockClass
    {
        public TimeStampAA Time { get; private set; }
        public short UTC { get; private set; }

        // Konstruktoren
        public TimeAA(byte[] data, int startindex)
        {
            try
            {
                Time = new TimeStampAA(data, startindex);
                short utc = PDU.CheckConvertInt16(data, startindex + Time.Data.Length, true);
                // Integer division truncates toward zero, so a read value of -20 gives -5 and 22
                // gives 5.
                UTC = (short)(utc / 4);
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Falsche Daten zum Parsen!", e);
            }
        }

        public TimeAA(DateTime time, short utc)
        {
            Time = new TimeStampAA(time);
            // Only offsets from -12 to 14 hours are accepted here; the parsing constructor applies
            // no such range check.
            if (utc < -12 || utc > 14)
            {
                throw new System.ArgumentException("Falsche Daten");
            }

            UTC = utc;
        }

        // Length-Override
        public override int Length
        {
            get { return Time.Length + 2; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<byte>();
            bytes.AddRange(Time.ToByteArray());
            // BitConverter writes the two bytes in the machine's native byte order.
            bytes.AddRange(BitConverter.GetBytes((short)(UTC * 4)));
            return bytes.ToArray();
        }

        public override string ToString()
        {
            // Shows the timestamp shifted by UTC hours, in the current culture's long date and
            // long time formats.
            DateTime time = Time.TimeStamp;
            time = time.AddHours(UTC);
            return time.ToLongDateString() + " " + time.ToLongTimeString();
        }
    }

    // Timing Klasse
    public class Timing : BlockClass
    {
        public TimingMode Mode { get; private set; }
        public UintVar TimeIn10Sec { get; private set; }

        // Konstruktoren
        public Timing(TimingMode mode = TimingMode.Default, uint timeIn10Sec = 0)
        {
            Mode = mode;
            TimeIn10Sec = new UintVar(timeIn10Sec);
        }

        // Length-Override
        public override int Length
        {
            get { return 1 + TimeIn10Sec.Length; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>() { (byte)Mode };
            bytes.AddRange(TimeIn10Sec.ToByteArray());

            return bytes.ToArray();
        }
    }

    // DTC Info Klasse
    public class DtcInfo : BlockClass
    {
        public UintVar DtcID { get; private set; }
        public UintVar TimeInSec { get; private set; }
        public BooleanAA IsFailing { get; private set; }
        public BooleanAA HasFailed { get; private set; }
        public BooleanAA TestCompleted { get; private set; }

        // Konstruktor
        public DtcInfo(byte[] data, int startindex = 0)
        {
            try
            {
                int datastartindex = startindex;
                DtcID = new UintVar(data, datastartindex);
                datastartindex += DtcID.Length;
                TimeInSec = new UintVar(data, datastartindex);
                datastartindex += TimeInSec.Length;
                // Each boolean occupies one byte, so the post-increment moves the index to the
                // next one.
                IsFailing = new BooleanAA(data, datastartindex++);
                HasFailed = new BooleanAA(data, datastartindex++);
                TestCompleted = new BooleanAA(data, datastartindex++);
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("DTC Info", e);
            }
        }

        public Dtc.DTC CreateDTCStruct()
        {
            return new Dtc.DTC(DtcID.Value);
        }

        // Length-Override
        public override int Length
        {
            // The 3 counts the three one-byte booleans.
            get { return DtcID.Length + TimeInSec.Length + 3; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(DtcID.ToByteArray());
            bytes.AddRange(TimeInSec.ToByteArray());
            bytes.AddRange(IsFailing.ToByteArray());
            bytes.AddRange(HasFailed.ToByteArray());
            bytes.AddRange(TestCompleted.ToByteArray());

            return bytes.ToArray();
        }
    }

    // DeviceDefinition Klasse
    public class DeviceDefinition : BlockClass
    {
        public DeviceID DeviceID { get; private set; }

        public ID id { get; private set; }

        public DeviceID Host { get; private set; }
        public ProductClass DeviceType { get; private set; }

        // Konstruktor
        public DeviceDefinition(byte[] data, int startindex = 0)
        {
            try
            {
                int datastartindex = startindex;
                DeviceID = new DeviceID(data, datastartindex);
                datastartindex += DeviceID.Length;
                Host = new DeviceID(data, datastartindex);
                datastartindex += Host.Length;
                // If the type byte lies past the end of the array, the resulting
                // IndexOutOfRangeException is wrapped as ArgumentException.
                DeviceType = (ProductClass)data[datastartindex++];
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Device Definition", e);
            }
        }

        // Length-Override
        public override int Length
        {
            get { return DeviceID.Length + Host.Length + 1; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(DeviceID.ToByteArray());
            bytes.AddRange(Host.ToByteArray());
            bytes.Add((byte)DeviceType);

            return bytes.ToArray();
        }

        public override string ToString()
        {
            return String.Format("Typ: {0}, Geräte ID: {1}, Host: {2}", DeviceType.ToString(), DeviceID, Host);
        }
    }

    // ActivatorInfo Klasse
    public class ActivatorInfo : BlockClass
    {
        public DeviceID DeviceID { get; private set; }
        public UintVar ActivatorID { get; private set; }
        public ActivatorState State { get; private set; }

        // Konstruktor
        public ActivatorInfo(byte[] data, int startindex = 0)
        {
            try
            {
                int datastartindex = startindex;
                DeviceID = new DeviceID(data, datastartindex);
                datastartindex += DeviceID.Length;
                ActivatorID = new UintVar(data, datastartindex);
                datastartindex += ActivatorID.Length;
                State = (ActivatorState)data[datastartindex++];
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Activator", e);
            }
        }

        // Length-Override
        public override int Length
        {
            get { return DeviceID.Length + ActivatorID.Length + 1; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(DeviceID.ToByteArray());
            bytes.AddRange(ActivatorID.ToByteArray());
            bytes.Add((byte)State);

            return bytes.ToArray();
        }
    }

    // DeviceParameter Nofify Block Klasse
    public class DeviceParameterNotfBlock : BlockClass
    {
        public AAString Name { get; private set; }
        public DeviceParameterType Type { get; private set; }
        public object Value { get; private set; }
        public Status Result { get; private set; }
        /// <summary>
        /// Set only for BYTE_ARRAY values; it holds the array's length prefix and is read again by
        /// Length, ToByteArray and ValueAsString.
        /// </summary>
        public UintVar _byte_array_length;

        // Konstruktor
        public DeviceParameterNotfBlock(byte[] data, int startindex = 0)
        {
            try
            {
                int datastartindex = startindex;
                Name = new AAString(data, datastartindex);
                datastartindex += Name.Length;
                Type = (DeviceParameterType)data[datastartindex++];
                switch (Type)
                {
                    case DeviceParameterType.UINTVAR:
                        Value = new UintVar(data, datastartindex);
                        datastartindex += ((UintVar)Value).Length;
                        break;
                    case DeviceParameterType.BOOLEAN:
                        Value = new BooleanAA(data, datastartindex);
                        datastartindex++;
                        break;
                    case DeviceParameterType.STRING:
                        Value = new AAString(data, datastartindex);
                        datastartindex += ((AAString)Value).Length;
                        break;
                    case DeviceParameterType.SHORT:
                        // SHORT values occupy a fixed two bytes.
                        Value = PDU.CheckConvertInt16(data, datastartindex, true);
                        datastartindex += 2;
                        break;
                    case DeviceParameterType.BYTE_ARRAY:
                        _byte_array_length = new UintVar(data, datastartindex);
                        // The comparison runs in long so a huge decoded length cannot overflow;
                        // example: with a 20-byte array, the value at 10 and a one-byte prefix, at
                        // most 9 bytes fit, so a declared length of 12 throws.
                        if ((long)_byte_array_length.Value > (long)data.Length - datastartindex - _byte_array_length.Length)
                        {
                            throw new System.ArgumentException("Falsche Daten");
                        }
                        Value = new byte[_byte_array_length.Value];
                        Array.Copy(data, datastartindex + _byte_array_length.Length, (byte[])Value, 0, _byte_array_length.Value);
                        datastartindex += _byte_array_length.Length + (int)_byte_array_length.Value;
                        break;
                    default:
                        // An unknown type byte ends up as ArgumentException because the outer
                        // catch wraps every exception that is not already an ArgumentException.
                        throw new NotImplementedException();
                }
                Result = (Status)data[datastartindex++];
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Device Parameter Notification Block", e);
            }
        }

        // Length-Override
        public override int Length
        {
            get
            {
                int value_length = 0;
                if (Value is BlockClass)
                {
                    value_length = ((BlockClass)Value).Length;
                }
                else if (Value is short)
                {
                    value_length = 2;
                }
                else if (Value is byte[])
                {
                    value_length = _byte_array_length.Length + (int)_byte_array_length.Value;
                }
                else
                {
                    throw new NotImplementedException();
                }
                // The 2 covers the type byte and the Status byte.
                return Name.Length + value_length + 2;
            }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(Name.ToByteArray());
            bytes.Add((byte)Type);
            if (Value is BlockClass)
            {
                bytes.AddRange(((BlockClass)Value).ToByteArray());
            }
            else if (Value is short)
            {
                // The short is written in native byte order through BitConverter.
                bytes.AddRange(BitConverter.GetBytes((short)Value));
            }
            else if (Value is byte[])
            {
                bytes.AddRange(_byte_array_length.ToByteArray());
                bytes.AddRange((byte[])Value);
            }
            else
            {
                throw new NotImplementedException();
            }
            bytes.Add((byte)Result);

            return bytes.ToArray();
        }

        public string ValueAsString()
        {
            string s = "";
            if (Value is BlockClass)
            {
                s = ((BlockClass)Value).ToString();
            }
            else if (Value is short)
            {
                s = ((short)Value).ToString();
            }
            else if (Value is byte[])
            {
                s = string.Format("{0} bytes: {1}", _byte_array_length.Value, BitConverter.ToString((byte[])Value));
            }
            else
            {
                throw new NotImplementedException();
            }
            return string.Format("{0} = {1}", Name, s);
        }
    }

    // DeviceParameterCmd Block Klasse
    public class DeviceParameterCmdBlock : BlockClass
    {
        public AAString Name { get; private set; }
        public DeviceParameterType Type { get; private set; }
        public object Value { get; private set; }
        public UintVar _byte_array_length;

        // Konstruktor
        public DeviceParameterCmdBlock(PropertyName name, DeviceParameterType type, object value, object byteArrayUintVar = null)
        {
            try
            {
                Name = new AAString(name.ToString());
                Type = type;
                Value = value;
                // A byte array value needs its UintVar length passed here, because Length and
                // ToByteArray read _byte_array_length for byte[] values; an argument of another
                // type fails the cast and is wrapped as ArgumentException.
                _byte_array_length = (UintVar)byteArrayUintVar;
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Device Parameter Command Block", e);
            }
        }

        // Length-Override
        public override int Length
        {
            get
            {
                int value_length;
                if (Value is BlockClass)
                {
                    value_length = ((BlockClass)Value).Length;
                }
                else if (Value is short)
                {
                    value_length = 2;
                }
                else if (Value is byte[])
                {
                    value_length = _byte_array_length.Length + (int)_byte_array_length.Value;
                }
                else
                {
                    throw new NotImplementedException();
                }
                // The 1 is the type byte.
                return Name.Length + value_length + 1;
            }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(Name.ToByteArray());
            bytes.Add((byte)Type);
            if (Value is BlockClass)
            {
                bytes.AddRange(((BlockClass)Value).ToByteArray());
            }
            else if (Value is short)
            {
                bytes.AddRange(BitConverter.GetBytes((short)Value));
            }
            else if (Value is byte[])
            {
                bytes.AddRange(_byte_array_length.ToByteArray());
                bytes.AddRange((byte[])Value);
            }
            else
            {
                throw new NotImplementedException();
            }

            return bytes.ToArray();
        }

        public string ValueAsString()
        {
            string s = "";
            if (Value is BlockClass)
            {
                s = ((BlockClass)Value).ToString();
            }
            else if (Value is short)
            {
                s = ((short)Value).ToString();
            }
            else if (Value is byte[])
            {
                s = string.Format("{0} bytes: {1}", _byte_array_length.Value, BitConverter.ToString((byte[])Value));
            }
            else
            {
                throw new NotImplementedException();
            }
            return string.Format("CMD: {0} = {1}", Name, s);
        }
    }

    // DeviceParameterRes Block Klasse
    public class DeviceParameterResBlock : BlockClass
    {
        public AAString Name { get; private set; }
        public Status Result { get; private set; }

        // Konstruktor
        public DeviceParameterResBlock(byte[] data, int startindex = 0)
        {
            try
            {
                int datastartindex = startindex;
                Name = new AAString(data, datastartindex);
                datastartindex += Name.Length;
                Result = (Status)data[datastartindex++];
            }
            catch (System.ArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("Device Parameter Result Block", e);
            }
        }

        // Length-Override
        public override int Length
        {
            get { return Name.Length + 1; }
        }

        // ToByteArray-Override
        public override byte[] ToByteArray()
        {
            List<Byte> bytes = new List<Byte>();
            bytes.AddRange(Name.ToByteArray());
            bytes.Add((byte)Result);

            return bytes.ToArray();
        }

        public string ResultAsString()
        {
            return string.Format("{0} Result: {1}", Name, Result.ToString());
        }
    }

}

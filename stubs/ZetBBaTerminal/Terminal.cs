// Stand-in for the ZET-BBa DS time terminal (a stand-in for the device, not its firmware).
// It speaks the MB90574 telegram protocol as the host side of timeCard (006 SeltaVia, ZetBBa)
// uses it, described in notes/seltavia.md §3a: it listens on TCP, answers the host's commands
// (version, sensors, access key, AES session, display line, online mode, data pushes, access file)
// and, once the host has set it online, sends the online requests (time, persons, absences,
// projects, access decisions, bookings, command poll, access file pull). Everything it receives is
// printed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZetBBaTerminal
{
    /// <summary>
    /// Booking types of the 30-byte booking record.
    /// </summary>
    public enum BookingKind : byte
    {
        Come = 0, Go = 1, ProjectChange = 2, ProjectBegin = 3, ProjectEnd = 4, Message = 5, Access = 6, System = 7
    }

    /// <summary>
    /// A person record (128 bytes) as the host sends it.
    /// </summary>
    public class PersonRecord
    {
        public uint PersonalNo, CardKey;
        public string Name, FlexiTime, Holiday, RestHoliday;
        public bool Coming;
        public int Project;
        public byte[] AccessData;

        public static PersonRecord Parse(byte[] r, int o)
        {
            if (r.Length < o + 128 || BitConverter.ToInt16(r, o) != -1)
                return null;
            return new PersonRecord
            {
                PersonalNo = BitConverter.ToUInt32(r, o + 4),
                CardKey = BitConverter.ToUInt32(r, o + 8),
                Name = Terminal.Text(r, o + 12, 22),
                FlexiTime = Terminal.Text(r, o + 68, 7),
                Coming = r[o + 76] == 1,
                Holiday = Terminal.Text(r, o + 78, 6),
                RestHoliday = Terminal.Text(r, o + 85, 6),
                Project = BitConverter.ToInt32(r, o + 92),
                AccessData = r.Skip(o + 96).Take(21).ToArray()
            };
        }

        public override string ToString()
        {
            return string.Format("Person {0} card {1} \"{2}\" GZ {3} Url {4}/{5} {6} Prj {7} ZuKo {8}", PersonalNo, CardKey, Name,
                FlexiTime, Holiday, RestHoliday, Coming ? "anwesend" : "abwesend", Project, BitConverter.ToString(AccessData));
        }
    }

    /// <summary>
    /// The access file as the terminal received it (pushed or pulled).
    /// </summary>
    public class AccessFile
    {
        public List<byte[]> Persons = new List<byte[]>();
        public List<byte[]> Blocks = new List<byte[]>(); // the settings block first, then the time lists
        public byte[] Signature;
        public bool Verified;

        public byte[] SignedData()
        {
            return Persons.SelectMany(p => p).Concat(Blocks.SelectMany(b => b)).ToArray();
        }
    }

    public class Terminal : IDisposable
    {
        public const byte ACK_LEN_ERROR = 2, ACK_CONFIRMATION = 5;
        private const int ONLINE_BUFLEN = 160;
        private const int HEADER = 14;

        private readonly TcpListener listener;
        private readonly TextWriter output;
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly List<string> received = new List<string>();
        private Thread thread;
        private volatile bool running;
        private TcpClient client;
        private NetworkStream stream;
        private byte[] sessionKey;
        private int number;
        private uint transaction;
        private byte? nakNext;
        private bool commErrorNext;
        private AccessFile incoming;
        private List<byte> update;

        public Terminal(int port, TextWriter output = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.output = output ?? TextWriter.Null;
        }

        #region state
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        public string VersionText { get; set; } = "ZET-BBa DS/1.09.10/3.17.0/1.16.3";
        public int SensorCount { get; set; } = 1;
        public int PollIntervalMs { get; set; } = 2000;
        public int ReplyTimeoutMs { get; set; } = 10000;
        /// <summary>
        /// The RSA modulus the host set as access key (null = not initialised).
        /// </summary>
        public byte[] AccessKey { get; set; }
        public bool HostOnline { get; private set; }
        public bool OnlineMode { get; private set; }
        public bool Connected { get { return client != null; } }
        public bool SessionEncrypted { get { return sessionKey != null; } }
        /// <summary>
        /// Number of host frames that arrived AES-encrypted.
        /// </summary>
        public int EncryptedFrames { get; private set; }
        public string DisplayLine { get; private set; }
        public TimeSpan ClockOffset { get; private set; }
        public List<PersonRecord> Persons { get; } = new List<PersonRecord>();
        public List<string> Projects { get; } = new List<string>();
        public List<string> Absences { get; } = new List<string>();
        public Queue<byte[]> StoredBookings { get; } = new Queue<byte[]>();
        public AccessFile AccessFile { get; private set; }

        /// <summary>
        /// What the terminal received and did, one line each.
        /// </summary>
        public string[] Received { get { lock (received) return received.ToArray(); } }
        #endregion

        #region control
        public void Start()
        {
            listener.Start();
            running = true;
            thread = new Thread(Run) { IsBackground = true, Name = "ZetBBaTerminal" };
            thread.Start();
            Print("Terminal wartet auf 127.0.0.1:{0} ({1})", Port, VersionText);
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            CloseClient();
            thread?.Join(2000);
        }

        /// <summary>
        /// The next host command is answered with this acknowledge code instead of its answer.
        /// </summary>
        public void NakNext(byte ack) { nakNext = ack; }

        /// <summary>
        /// The next host command is answered with the comm-error frame 52 FF 00 00.
        /// </summary>
        public void CommErrorNext() { commErrorNext = true; }

        public bool WaitFor(Func<Terminal, bool> condition, int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                if (condition(this)) return true;
                Thread.Sleep(20);
            }
            return condition(this);
        }
        #endregion

        #region online requests (the terminal asks, the host answers)
        /// <summary>
        /// Sends an online request once the host has set the terminal online and returns the
        /// host's reply (header and data).
        /// </summary>
        public byte[] Request(short function, int p1, int p2, byte[] data = null)
        {
            return OnConnection(() => Transact(function, p1, p2, data));
        }

        public DateTime RequestTime()
        {
            var r = Request(2, 0, 0);
            var t = new DateTime(r[HEADER] + 1900, r[HEADER + 1], r[HEADER + 2], r[HEADER + 3], r[HEADER + 4], r[HEADER + 5]);
            Print("Zeit vom Host: {0:dd.MM.yyyy HH:mm:ss}", t);
            return t;
        }

        public PersonRecord RequestPerson(uint no, bool byCard)
        {
            var r = Request(3, byCard ? 0 : 1, (int)no);
            var p = BitConverter.ToInt32(r, 6) == 1 ? PersonRecord.Parse(r, HEADER) : null;
            Print(p != null ? p.ToString() : "Person nicht gefunden");
            return p;
        }

        public List<string> RequestAbsences()
        {
            return OnConnection(() =>
            {
                var list = new List<string>();
                var r = Transact(4, 0, 0, null);
                int count = BitConverter.ToInt32(r, 6);
                Print("Abwesenheiten: {0}, Prüfsumme {1}", count, BitConverter.ToInt32(r, 10));
                for (int i = 0; i < count; i++)
                {
                    r = Transact(4, 1, i, null);
                    list.Add(string.Format("{0} {1}", r[HEADER + 4], Text(r, HEADER + 6, 5)));
                    Print("Abwesenheit {0}", list.Last());
                }
                return list;
            });
        }

        public List<string> RequestProjects()
        {
            return OnConnection(() =>
            {
                var list = new List<string>();
                var r = Transact(5, 0, 0, null);
                int count = BitConverter.ToInt32(r, 6);
                Print("Projekte: {0}", count);
                for (int i = 0; i < count; i++)
                {
                    r = Transact(5, 1, 0, null);
                    list.Add(string.Format("{0} {1}", BitConverter.ToUInt32(r, HEADER + 4), Text(r, HEADER + 8, 16)));
                    Print("Projekt {0}", list.Last());
                }
                return list;
            });
        }

        /// <summary>
        /// A card at the reader: returns the host's access code (0 = allowed) and the visitor name.
        /// </summary>
        public Tuple<byte, string> RequestAccess(uint card, int sensor = 1, DateTime? time = null)
        {
            var data = new List<byte>(BitConverter.GetBytes(sensor));
            data.AddRange(Encoding.ASCII.GetBytes((time ?? DateTime.Now).ToString("ddMMyyyyHHmmss")));
            var r = Request(6, 0, (int)card, data.ToArray());
            var reply = Tuple.Create(r[HEADER], Text(r, HEADER + 1, 20));
            Print("Zutritt Karte {0}: Code {1} {2}", card, reply.Item1, reply.Item2);
            return reply;
        }

        /// <summary>
        /// A booking at the terminal: returns the host's receive state (0 = Ok, 1 = Locked).
        /// </summary>
        public int Book(uint card, BookingKind kind, DateTime time, int project = 0, byte reason = 0, byte value = 0)
        {
            var r = Request(7, 0, 0, BookingRecord(card, kind, time, project, reason, value));
            int state = BitConverter.ToInt32(r, HEADER);
            Print("Buchung {0} Karte {1}: {2}", kind, card, state == 0 ? "Ok" : "Locked");
            return state;
        }

        /// <summary>
        /// Asks for the host's next queued command and carries it out; returns its bytes.
        /// </summary>
        public byte[] Poll()
        {
            return OnConnection(PollOnce);
        }

        /// <summary>
        /// Pulls the access file (signature, persons, time lists), checks its signature and tells
        /// the host the result.
        /// </summary>
        public bool LoadAccessFile()
        {
            return OnConnection(PullAccessFile);
        }

        /// <summary>
        /// Keeps a booking in the terminal's memory for the host to fetch (02 10 / 02 11).
        /// </summary>
        public void StoreBooking(uint card, BookingKind kind, DateTime time, int project = 0)
        {
            lock (StoredBookings) StoredBookings.Enqueue(BookingRecord(card, kind, time, project, 0, 0));
        }
        #endregion

        #region connection
        private void Run()
        {
            while (running)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch { continue; }
                client = c;
                stream = c.GetStream();
                stream.ReadTimeout = ReplyTimeoutMs;
                sessionKey = null;
                HostOnline = false;
                Print("Host verbunden: {0}", c.Client.RemoteEndPoint);
                try { Serve(); }
                catch (Exception e) { if (running) Print("Verbindung: {0}", e.Message); }
                CloseClient();
                HostOnline = false;
                sessionKey = null;
                Print("Host getrennt");
            }
        }

        private void CloseClient()
        {
            var c = client;
            client = null;
            try { c?.Close(); } catch { }
        }

        private void Serve()
        {
            var lastRequest = DateTime.Now;
            while (running && client != null)
            {
                if (client.Client.Poll(20000, SelectMode.SelectRead))
                {
                    if (!HandleCommand(ReadFrame()))
                        return;
                    continue;
                }
                if (!HostOnline)
                    continue;
                Action a;
                if (work.TryTake(out a))
                {
                    a();
                    lastRequest = DateTime.Now;
                }
                else if ((DateTime.Now - lastRequest).TotalMilliseconds >= PollIntervalMs)
                {
                    PollOnce();
                    lastRequest = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Runs f on the connection thread while the host has the terminal online.
        /// </summary>
        private T OnConnection<T>(Func<T> f)
        {
            var done = new TaskCompletionSource<T>();
            work.Add(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (!done.Task.Wait(ReplyTimeoutMs + PollIntervalMs + 5000))
                throw new TimeoutException("Terminal ist nicht online oder der Host antwortet nicht.");
            return done.Task.Result;
        }

        /// <summary>
        /// Sends one request (14-byte header + data, 160 bytes) and waits for the reply with its
        /// number; host commands arriving meanwhile are answered.
        /// </summary>
        private byte[] Transact(short function, int p1, int p2, byte[] data, bool headerless = false)
        {
            int no = ++number;
            var req = new List<byte>();
            req.AddRange(BitConverter.GetBytes(no));
            req.AddRange(BitConverter.GetBytes(function));
            req.AddRange(BitConverter.GetBytes(p1));
            req.AddRange(BitConverter.GetBytes(p2));
            if (data != null) req.AddRange(data);
            if (req.Count < ONLINE_BUFLEN) req.AddRange(new byte[ONLINE_BUFLEN - req.Count]);
            WriteFrame(req.ToArray());

            while (true)
            {
                var f = ReadFrame();
                if (f == null)
                    throw new IOException("Verbindung beendet");
                if (headerless ? f.Payload.Length >= 146 && f.Payload.Take(146).All(b => b == 0xFF)
                               : f.Payload.Length >= HEADER && BitConverter.ToInt32(f.Payload, 0) == no && BitConverter.ToInt16(f.Payload, 4) == function)
                    return f.Payload;
                if (!HandleCommand(f))
                    throw new IOException("Verbindung beendet");
            }
        }

        private byte[] PollOnce()
        {
            var r = Transact(1, 0, 0, null);
            var cmd = r.Skip(HEADER).ToArray();
            switch (cmd[0])
            {
                case 0x00:
                    break;
                case 0x01:
                    Print("Befehl vom Host: Host-Online zurücksetzen");
                    HostOnline = false;
                    break;
                case 0x02:
                    Print("Befehl vom Host: ZuKo Daten laden");
                    PullAccessFile();
                    break;
                case 0x03:
                    Print("Befehl vom Host: Relaistest Relais {0} für {1} s", cmd[4] == 0x12 ? 1 : 2, BitConverter.ToInt32(cmd, 8));
                    break;
                default:
                    Print("Befehl vom Host unbekannt: {0}", Hex(cmd.Take(16).ToArray()));
                    break;
            }
            return cmd;
        }

        private bool PullAccessFile()
        {
            var file = new AccessFile();
            var sig = new List<byte>();
            sig.AddRange(Transact(0x0C, 0, 0, null).Skip(HEADER).Take(128));
            sig.AddRange(Transact(0x0C, 1, 0, null).Skip(HEADER).Take(128));
            file.Signature = sig.ToArray();
            for (int i = 0; ; i++)
            {
                var person = Transact(0x0A, i, 0, null).Skip(HEADER).Take(128).ToArray();
                if (BitConverter.ToInt16(person, 0) != -1)
                    break;
                file.Persons.Add(person);
            }
            for (int i = 0; ; i += 4)
            {
                var r = Transact(0x0B, i, 0, null);
                int got = 0;
                for (int b = 0; b < 4; b++)
                {
                    var block = r.Skip(HEADER + b * 32).Take(32).ToArray();
                    if (block.All(x => x == 0))
                        break;
                    file.Blocks.Add(block);
                    got++;
                }
                if (got < 4)
                    break;
            }
            file.Verified = Verify(file.SignedData(), file.Signature);
            AccessFile = file;
            Print("ZuKo Datei geladen: {0} Person(en), {1} Block/Blöcke, Signatur {2}", file.Persons.Count, file.Blocks.Count, file.Verified ? "gültig" : "ungültig");
            foreach (var p in file.Persons)
                Print("  {0}", PersonRecord.Parse(p, 0));
            Transact(0x0C, 2, file.Verified ? 0 : 1, null, headerless: true);
            return file.Verified;
        }
        #endregion

        #region host commands (the host asks, the terminal answers)
        /// <summary>
        /// Answers one host command; false ends the connection.
        /// </summary>
        private bool HandleCommand(Frame f)
        {
            if (f == null)
                return false;
            var p = f.Payload;
            if (f.Raw)
            {
                Print("HOST> {0}  Reset", Hex(p));
                return false;
            }
            if (nakNext.HasValue)
            {
                Print("HOST> [{0}] {1}  -> Quittung {2}", f.Target, Hex(p), nakNext.Value);
                WriteFrame(new byte[] { 0x52, 0x01, nakNext.Value, 0x00 });
                nakNext = null;
                return true;
            }
            if (commErrorNext)
            {
                Print("HOST> [{0}] {1}  -> Kommunikationsfehler", f.Target, Hex(p));
                WriteRaw(new byte[] { 0x52, 0xFF, 0x00, 0x00 });
                commErrorNext = false;
                return true;
            }
            if (p.Length < 2)
            {
                Print("HOST> [{0}] {1}  unbekannt", f.Target, Hex(p));
                WriteRaw(new byte[] { 0x52, 0xFF, 0x00, 0x00 });
                return true;
            }
            switch (f.Target)
            {
                case 0:
                    return Kernel(p);
                case 1:
                    return Application(p);
                default:
                    return Sensor(f.Target, p);
            }
        }

        private bool Kernel(byte[] p)
        {
            int cmd = p[0] << 8 | p[1];
            switch (cmd)
            {
                case 0x022B:
                case 0x0206:
                    Note("Version", p);
                    var v = Encoding.ASCII.GetBytes(VersionText).ToList();
                    v.AddRange(new byte[Math.Max(1, 32 - v.Count)]);
                    WriteFrame(v.ToArray());
                    return true;
                case 0x0701:
                    Note("Anzahl Sensoren", p);
                    var s = new byte[52];
                    new byte[] { 0x55, 0x7C, 0xFA, 0x76, 0x00, 0x03, 0x09, 0x00 }.CopyTo(s, 0);
                    s[51] = (byte)SensorCount;
                    WriteFrame(s);
                    return true;
                case 0x0C01:
                case 0x0C07:
                    Note("Sensor " + (p[1] == 1 ? 1 : 2) + " starten", p);
                    Confirm();
                    return true;
                case 0x010B:
                    Note("RFID Modell", p);
                    WriteFrame(Encoding.ASCII.GetBytes("RFID-14443\0"));
                    return true;
                case 0x0A06:
                    Note("ZuKo Schlüssel lesen", p);
                    WriteFrame(AccessKey ?? new byte[] { 0x02 });
                    return true;
                case 0x0806:
                    AccessKey = p.Skip(5).Take(256).ToArray();
                    Note("ZuKo Schlüssel gesetzt (" + AccessKey.Length + " Bytes)", p.Take(5).ToArray());
                    Confirm();
                    return true;
                case 0x0B06:
                    Note("Verschlüsselung aktivieren", p);
                    if (AccessKey == null)
                    {
                        WriteFrame(new byte[] { 0x52, 0x01, ACK_LEN_ERROR, 0x00 });
                        return true;
                    }
                    var key = new byte[16];
                    using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.ImportParameters(new RSAParameters { Modulus = AccessKey, Exponent = new byte[] { 1, 0, 1 } });
                        WriteFrame(rsa.Encrypt(key, false));
                    }
                    sessionKey = key;
                    Print("AES Sitzung aktiv");
                    return true;
                case 0x0D01: case 0x0D02: case 0x0D03: case 0x0D04: case 0x0D05: case 0x0D06:
                    Note("Statistik " + p[1], p);
                    WriteFrame(new[] { 10, 5, 1, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
                    return true;
                case 0x03A8:
                    Note("Neustart", p);
                    Confirm();
                    return false;
                case 0x0200:
                    Note("Module stoppen", p);
                    Confirm();
                    return true;
                default:
                    return Update(0, p);
            }
        }

        private bool Sensor(byte target, byte[] p)
        {
            if (p[0] == 0x01 && p[1] == 0x00)
            {
                Note("Sensorversion (Ziel " + target + ")", p);
                var r = new byte[24];
                r[15] = 2; r[16] = 5; r[21] = 1; r[22] = 3;
                WriteFrame(r);
                return true;
            }
            return Update(target, p);
        }

        /// <summary>
        /// Firmware update: begin (04 00 len), chunks (05 offset data), signature halves
        /// (06 10 00 00 n ...), end (06 01); the kernel answers the end with 03.
        /// </summary>
        private bool Update(byte target, byte[] p)
        {
            switch (p[0])
            {
                case 0x04:
                    update = new List<byte>(new byte[BitConverter.ToInt32(p, 2)]);
                    Note("Update Beginn, " + update.Count + " Bytes", p);
                    Confirm();
                    return true;
                case 0x05:
                    int offset = BitConverter.ToInt32(p, 1);
                    for (int i = 5; i < p.Length && update != null && offset + i - 5 < update.Count; i++)
                        update[offset + i - 5] = p[i];
                    Print("HOST> [{0}] Update Daten ab {1}, {2} Bytes", target, offset, p.Length - 5);
                    Confirm();
                    return true;
                case 0x06:
                    if (p[1] == 0x10)
                    {
                        Note("Update Signatur Teil " + (p[4] + 1), p.Take(5).ToArray());
                        Confirm();
                    }
                    else
                    {
                        Note("Update Ende", p);
                        if (target == 0) WriteFrame(new byte[] { 0x03 });
                        else Confirm();
                    }
                    return true;
                default:
                    Note("unbekannt", p);
                    WriteRaw(new byte[] { 0x52, 0xFF, 0x00, 0x00 });
                    return true;
            }
        }

        private bool Application(byte[] p)
        {
            if (p[0] != 0x02)
            {
                Note("unbekannt", p);
                WriteRaw(new byte[] { 0x52, 0xFF, 0x00, 0x00 });
                return true;
            }
            switch (p[1])
            {
                case 0x01:
                    var t = new DateTime(p[2] + 1900, p[3], p[4], p[5], p[6], p[7]);
                    ClockOffset = t - DateTime.Now;
                    Note(string.Format("Uhrzeit {0:dd.MM.yyyy HH:mm:ss}", t), p);
                    Confirm();
                    return true;
                case 0x02:
                    Note("Status", p);
                    WriteFrame(new byte[4]);
                    return true;
                case 0x08:
                    Note("Personen Beginn", p);
                    Persons.Clear();
                    Confirm();
                    return true;
                case 0x03:
                    var person = PersonRecord.Parse(p, 2);
                    Note(person?.ToString() ?? "Person (ungültig)", p.Take(2).ToArray());
                    if (person != null) Persons.Add(person);
                    Confirm();
                    return true;
                case 0x09:
                    Note("Personen Ende (" + Persons.Count + ")", p);
                    Confirm();
                    return true;
                case 0x20:
                case 0x24:
                    Note(p[1] == 0x20 ? "Projekte Beginn" : "Abwesenheiten Beginn", p);
                    (p[1] == 0x20 ? Projects : Absences).Clear();
                    Confirm();
                    return true;
                case 0x22:
                    Projects.Add(string.Format("{0} {1}", BitConverter.ToUInt32(p, 6), Text(p, 10, 16)));
                    Note("Projekt " + Projects.Last(), p.Take(2).ToArray());
                    Confirm();
                    return true;
                case 0x26:
                    Absences.Add(string.Format("{0} {1}", p[6], Text(p, 8, 5)));
                    Note("Abwesenheit " + Absences.Last(), p.Take(2).ToArray());
                    Confirm();
                    return true;
                case 0x21:
                case 0x25:
                    Note(p[1] == 0x21 ? "Projekte Ende" : "Abwesenheiten Ende", p);
                    Confirm();
                    return true;
                case 0x10:
                case 0x11:
                    byte[] booking = null;
                    lock (StoredBookings) if (StoredBookings.Count > 0) booking = StoredBookings.Dequeue();
                    Note(p[1] == 0x10 ? "Erste Buchung" : "Nächste Buchung", p);
                    if (booking != null) WriteFrame(booking); else Confirm();
                    return true;
                case 0x2C:
                    DisplayLine = Text(p, 2, p.Length - 2);
                    Note("Anzeigezeile \"" + DisplayLine + "\"", p.Take(2).ToArray());
                    Confirm();
                    return true;
                case 0x2D:
                    OnlineMode = p.Length > 2 && p[2] == 1;
                    Note("Online Modus " + (OnlineMode ? 1 : 0), p);
                    Confirm();
                    return true;
                case 0x2F:
                    Note("Host online " + (p.Length > 2 ? p[2] : 0), p);
                    Confirm();
                    HostOnline = p.Length > 2 && p[2] == 1;
                    return true;
                case 0x44:
                    Note(string.Format("Relais {0} für {1} s", p[2] == 0x12 ? 1 : 2, BitConverter.ToInt16(p, 3)), p);
                    Confirm();
                    return true;
                case 0x40:
                    Note("ZuKo Datei Beginn", p);
                    incoming = new AccessFile();
                    Confirm();
                    return true;
                case 0x41:
                    for (int o = 2; o + 128 <= p.Length; o += 128)
                        incoming?.Persons.Add(p.Skip(o).Take(128).ToArray());
                    Note("ZuKo Person(en) " + (p.Length - 2) / 128, p.Take(2).ToArray());
                    Confirm();
                    return true;
                case 0x42:
                    for (int o = 2; o + 32 <= p.Length; o += 32)
                        incoming?.Blocks.Add(p.Skip(o).Take(32).ToArray());
                    Note("ZuKo Einstellungen und Zeitlisten " + (p.Length - 2) / 32, p.Take(2).ToArray());
                    Confirm();
                    return true;
                case 0x43:
                    var file = incoming ?? new AccessFile();
                    file.Signature = p.Skip(2).ToArray();
                    file.Verified = Verify(file.SignedData(), file.Signature);
                    AccessFile = file;
                    incoming = null;
                    Note("ZuKo Signatur " + (file.Verified ? "gültig" : "ungültig"), p.Take(2).ToArray());
                    if (file.Verified) Confirm(); else WriteFrame(new byte[] { 0xF5, 0x01 });
                    return true;
                default:
                    Note("unbekannt", p);
                    WriteRaw(new byte[] { 0x52, 0xFF, 0x00, 0x00 });
                    return true;
            }
        }

        /// <summary>
        /// Checks the host's SHA-256/RSA (PKCS#1 v1.5) signature with the access key and
        /// exponent 65537.
        /// </summary>
        private bool Verify(byte[] data, byte[] signature)
        {
            if (AccessKey == null || signature == null || signature.Length != AccessKey.Length)
                return false;
            using (var rsa = new RSACryptoServiceProvider())
            using (var sha = SHA256.Create())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = AccessKey, Exponent = new byte[] { 1, 0, 1 } });
                return rsa.VerifyHash(sha.ComputeHash(data), CryptoConfig.MapNameToOID("SHA256"), signature);
            }
        }
        #endregion

        #region framing: 52 target len(LE) payload; AES-128-ECB, zero padded, once the session is on
        private class Frame
        {
            public byte Target;
            public byte[] Payload;
            public bool Raw;
        }

        private Frame ReadFrame()
        {
            var first = ReadExact(1);
            if (first == null)
                return null;
            if (first[0] == 0x1B)
                return new Frame { Raw = true, Payload = new byte[] { 0x1B, ReadExact(1)?[0] ?? 0 } };
            if (first[0] != 0x52)
                return new Frame { Target = 0xFF, Payload = first };
            var head = ReadExact(3);
            if (head == null)
                return null;
            int len = head[1] | head[2] << 8;
            var data = ReadExact(len);
            if (data == null)
                return null;
            if (sessionKey != null)
            {
                int padded = (len + 15) / 16 * 16;
                if (padded > len && !WaitAvailable(padded - len, 300))
                {
                    // The host starts over without a session: a plain frame ends it.
                    Print("Klartext vom Host, AES Sitzung beendet");
                    sessionKey = null;
                }
                else
                {
                    var rest = ReadExact(padded - len);
                    data = Crypt(data.Concat(rest).ToArray(), false).Take(len).ToArray();
                    EncryptedFrames++;
                }
            }
            return new Frame { Target = head[0], Payload = data };
        }

        private bool WaitAvailable(int count, int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (client.Available < count && DateTime.Now < end)
                Thread.Sleep(5);
            return client.Available >= count;
        }

        private byte[] ReadExact(int count)
        {
            var buffer = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0)
                    return null;
                got += n;
            }
            return buffer;
        }

        private void Confirm()
        {
            WriteFrame(new byte[0]);
        }

        private void WriteFrame(byte[] payload)
        {
            var frame = new List<byte> { 0x52, 0x01 };
            frame.AddRange(BitConverter.GetBytes((ushort)payload.Length));
            if (sessionKey != null && payload.Length > 0)
            {
                var padded = new byte[(payload.Length + 15) / 16 * 16];
                payload.CopyTo(padded, 0);
                frame.AddRange(Crypt(padded, true));
            }
            else
                frame.AddRange(payload);
            WriteRaw(frame.ToArray());
        }

        private void WriteRaw(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private byte[] Crypt(byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = sessionKey;
                using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return t.TransformFinalBlock(data, 0, data.Length);
            }
        }
        #endregion

        #region helpers
        private byte[] BookingRecord(uint card, BookingKind kind, DateTime time, int project, byte reason, byte value)
        {
            var rec = new List<byte>();
            rec.AddRange(BitConverter.GetBytes(++transaction));
            rec.AddRange(BitConverter.GetBytes(card));
            rec.AddRange(Encoding.ASCII.GetBytes(time.ToString("ddMMyyyyHHmmss")));
            rec.Add((byte)kind);
            rec.Add(reason);
            rec.AddRange(BitConverter.GetBytes(project));
            rec.Add(1); // in use
            rec.Add(value);
            return rec.ToArray();
        }

        internal static string Text(byte[] data, int offset, int count)
        {
            count = Math.Max(0, Math.Min(count, data.Length - offset));
            return Encoding.ASCII.GetString(data, offset, count).Split('\0')[0];
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data.Take(24).ToArray()).Replace('-', ' ') + (data.Length > 24 ? " ..." : "");
        }

        private void Note(string what, byte[] p)
        {
            Print("HOST> {0}  {1}", Hex(p), what);
        }

        private void Print(string format, params object[] args)
        {
            var line = args.Length == 0 ? format : string.Format(format, args);
            lock (received) received.Add(line);
            lock (output) output.WriteLine(line);
        }
        #endregion
    }
}

/*
 * Implements IAccDeviceApplication in memory for the driver tests. Lookups answer from public
 * dictionaries and lists that the tests fill, and the driver callbacks append formatted strings
 * that the tests compare. Several members lock the collection they touch because drivers call them
 * from their communication thread while the test thread reads. One static RSA key pair is shared
 * by every instance: Attach gives its modulus and its decryption to a device's events, and
 * SignAccessData signs with it. Tests check the terminal's key against that same pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using SeltaVia;

namespace SeltaViaTests
{
    /// <summary>
    /// Test double of the Agent's device data source: the data the drivers ask for, and a record of
    /// what they hand over. There is no database: the contexts are null.
    /// </summary>
    public class FakeDeviceApplication : IAccDeviceApplication
    {
        /// <summary>
        /// The access-control key pair: its modulus goes to the terminal, it decrypts the session
        /// key and signs the access file.
        /// </summary>
        public static readonly RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider(2048);

        /// <summary>
        /// A unique temp folder per instance; the test classes delete it in Dispose.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "seltavia-tests-" + Guid.NewGuid().ToString("N"));
        public readonly List<tblDEVICE_COMMAND> Commands = new List<tblDEVICE_COMMAND>();
        public readonly Dictionary<int, AccessCode> Access = new Dictionary<int, AccessCode>();
        public readonly Dictionary<long, tblPERSON> Persons = new Dictionary<long, tblPERSON>();
        public readonly List<string> Bookings = new List<string>();
        public readonly List<string> Messages = new List<string>();

        public FakeDeviceApplication()
        {
            Directory.CreateDirectory(DataPath);
        }

        public string Name { get { return "timeCard Agent"; } }
        public Version Version { get { return new Version(26, 1, 8); } }
        /// <summary>
        /// A fixed clock, so the terminal's time request can be compared exactly.
        /// </summary>
        public DateTime GetTime(Device device) { return new DateTime(2025, 3, 14, 15, 9, 26); }

        /// <summary>
        /// Hands out a copy taken under the lock, so the driver can enumerate it while a test adds
        /// commands or MarkAsRead removes them.
        /// </summary>
        public List<tblDEVICE_COMMAND> GetCommand(int deviceId) { lock (Commands) return new List<tblDEVICE_COMMAND>(Commands); }
        public void RemoveCommand(int deviceCommandId) { }
        public void DeleteCommand(int deviceId, int command) { }
        /// <summary>
        /// Removing the command on MarkAsRead makes a due command go out only once. RemoveCommand
        /// and DeleteCommand keep nothing.
        /// </summary>
        public void MarkAsRead(int deviceCommandId) { lock (Commands) Commands.RemoveAll(c => c.Id == deviceCommandId); }

        public List<tblPROJECT> GetPROJECTs(Device device) { return new List<tblPROJECT>(); }
        public tblABSENCE[] GetABSENCEs(Device device, out int checksum) { checksum = 0; return new tblABSENCE[0]; }

        /// <summary>
        /// The cardNo flag is ignored; the number is looked up in Persons, and a missing entry
        /// gives null.
        /// </summary>
        public tblPERSON GetPERSON(Device device, int no, bool cardNo)
        {
            tblPERSON p;
            return Persons.TryGetValue(no, out p) ? p : null;
        }

        public tblACCESS_KEY GetPERSON_MAINACCESS(tblPERSON person)
        {
            // The access key is 4700 plus the personal number, e.g. personal number 17 gives
            // "4717", the CardKey the person request expects.
            return new tblACCESS_KEY { AccessKey = (4700 + person.PersonalNo).ToString() };
        }

        public ResponseSendPersonContainer GetPersonResponseContainer(Device device, int no, bool cardNo, string loggername)
        {
            // A lookup by card returns no person; the balances are fixed strings.
            return new ResponseSendPersonContainer { Person = cardNo ? null : GetPERSON(device, no, false), Gleitzeit = "+12:30", Urlaub = "30.0", Resturlaub = "12.5", CurrentProject = 0 };
        }

        public string GetProgramDataPath() { return DataPath; }

        /// <summary>
        /// Only the address and the subject are recorded, joined by '|'; the text is dropped.
        /// </summary>
        public void AddApplicationMessage(string address, string subject, string text) { lock (Messages) Messages.Add(address + "|" + subject); }
        public void AddMessage(Device device, uint cardNo, DateTime time, int reason) { lock (Messages) Messages.Add("message " + cardNo); }
        public void AddSystemMessage(Device device, uint cardNo, DateTime time, int prjNo, int reason, int value) { lock (Messages) Messages.Add("system " + cardNo); }
        public void AddAccessControlMessage(Device device, uint cardNo, DateTime time, int reason, int value) { lock (Messages) Messages.Add("access " + cardNo); }

        public void AddBooking(Device device, uint cardNo, DateTime time, int prjNo, int absence, int workOperation, bool comming)
        {
            // Coming bookings are marked KO and others GE, e.g. card 4711 coming at 07:58 without
            // project gives "4711 2025-03-14 07:58:00 0 KO".
            lock (Bookings) Bookings.Add(string.Format("{0} {1:yyyy-MM-dd HH:mm:ss} {2} {3}", cardNo, time, prjNo, comming ? "KO" : "GE"));
        }

        public CtxTcDevice GetDbContext() { return null; }
        public TIMECARDEntities GetPlainDbContext() { return null; }

        public bool IsVisitor(int cardNo, out string visitorName)
        {
            // Only card 9000 counts as a visitor.
            visitorName = cardNo == 9000 ? "Erika Besucher" : null;
            return visitorName != null;
        }

        public AccessCode IsAccessAllowed(Device device, int cardNo, EndDevice endDevice = null)
        {
            AccessCode code;
            // Cards without an entry in Access get UnknowAccessKey.
            return Access.TryGetValue(cardNo, out code) ? code : AccessCode.UnknowAccessKey;
        }

        public AccessCode IsAccessAllowed(Device device, int cardNo) { return IsAccessAllowed(device, cardNo, null); }

        /// <summary>
        /// No keys, week lists or time lists are returned, so the access file holds only the
        /// settings block from GetAccDeviceSettingsToSave.
        /// </summary>
        public List<int> GetAccKeysToSave(Device device) { return new List<int>(); }
        public AccessDay[] GetWeekAccess(string ackey) { return new AccessDay[7]; }
        public AccessTimeList[] GetTimeListsToSave(Device device) { return new AccessTimeList[0]; }

        public AccessSettings GetAccDeviceSettingsToSave(Device device)
        {
            return new AccessSettings
            {
                Relais_1 = new TimeWithFlags(5, 0, 0x80),
                Relais_2 = new TimeWithFlags(10, 0, 0),
                OpenTime = new TimeWithFlags(30, 1, 0x80),
                CloseTime_1 = new CloseTimeWithFlag(0, 0, 0),
                CloseTime_2 = new CloseTimeWithFlag(0, 0, 0),
                CloseTime_3 = new CloseTimeWithFlag(0, 0, 0)
            };
        }

        public byte[] SignAccessData(byte[] data)
        {
            // Hashes with SHA-256 and signs that hash with the shared key, so a terminal holding
            // the exported modulus can verify the access file.
            using (var sha256 = SHA256.Create())
                return Rsa.SignHash(sha256.ComputeHash(data), CryptoConfig.MapNameToOID("SHA256"));
        }

        /// <summary>
        /// What the Agent's DeviceMgr does on the access events: the terminal gets the modulus,
        /// and the session key is decrypted with PKCS#1 v1.5.
        /// </summary>
        public static void Attach(Device device)
        {
            device.AccEvent += (s, e) =>
            {
                // Marks the device as an access terminal and hands it only the public modulus
                // (ExportParameters(false) leaves out the private parts).
                e.IsAccTerminal = true;
                e.PublicKey = Rsa.ExportParameters(false).Modulus;
            };
            device.AccSessionDecryptEvent += (s, e) => e.DecryptedKey = Rsa.Decrypt(e.EncryptedData, false);
        }

        public static tblDEVICE Row(int id, Brabenia.TimeCard.EntityFramework.DeviceType type)
        {
            // A minimal active device row; the id is the one that command rows reference through
            // refDevice.
            return new tblDEVICE { Id = id, eType = (int)type, Name = "Gerät " + id, MaxInterruptionTimeInSec = 5, Active = true };
        }
    }
}

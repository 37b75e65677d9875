/*
 * Drives a lock hub reached over an SSL stream channel. Communicate reads one length-prefixed
 * telegram, dispatches it by its first byte to a telegram class, runs side handling for
 * credential, status and diagnostic telegrams, and writes back any response with the same two-byte
 * length framing. Door, time and parameter requests are not written directly: the Send methods
 * enqueue command telegrams in the inherited Commands queue, and CheckCommandQueue hands them out
 * one at a time in place of the response passed to it. Pending database commands are turned into
 * such requests on every third status request, or when a credential is presented in office mode 2.
 * openOfficeMode remembers, per lock name, until when office mode was granted, so that a
 * credential in mode 1 can end it early.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Class AA IP HUB
    /// </summary>
    public class AAIpHub : Device
    {
        /// <summary>
        /// Counts StatusRequest telegrams since the last command poll; Communicate resets it to 0
        /// once it passes 2.
        /// </summary>
        private int repeat;
        /// <summary>
        /// Alternates between 0 and 1 in CheckCommandQueue, so a queued command is handed out on at
        /// most every second call.
        /// </summary>
        private int count;
        /// <summary>
        /// Maps a six-digit hex lock name to the end of the office-mode window granted for it;
        /// CheckCancelOfficeMode pushes an entry to midnight of the current day.
        /// </summary>
        private Dictionary<string, DateTime> openOfficeMode;
        #region constructor
        /// <summary>
        /// The channel is built from the given port and certificate, and its logger name is taken
        /// from the device row; dbo must not be null here, because the base call dereferences it.
        /// </summary>
        public AAIpHub(IDeviceApplication app, int port, string cert, tblDEVICE dbo) :
            base(app, dbo, new Connection.SslStreamChannel(port, cert, "changeit", dbo.GetLoggerName()))
        {
            repeat = 0;
            count = 0;
            openOfficeMode = new Dictionary<string, DateTime>();
        }
        #endregion
        
        /// <summary>
        /// Only three actions are handled; any other value falls through the switch and does
        /// nothing. obj_1 and obj_2 are untyped, so callers must pass the types cast below.
        /// </summary>
        public override void SendAction(tblDEVICE.Action action, object obj_1 = null, object obj_2 = null)
        {
            switch (action)
            {
                case tblDEVICE.Action.GetVersion:
                    SendGetDeviceParameterCommand(PropertyName.LockVersions);
                    return;
                case tblDEVICE.Action.OpenDoor:
                    // obj_2 must be an int or null and obj_1 a string or null, or the casts throw;
                    // GetCommand passes the hex lock name and the command's Param_2.
                    int? openTime = (int?)obj_2;
                    string doorId = (string)obj_1;
                    Log.Info("Action DoorOpeningCommand name=" + doorId + " OpenTime " + ((openTime.HasValue) ? openTime.Value.ToString() : "NULL"));
                    // A missing open time becomes 60 seconds. SendDoorOpenningCommand then
                    // multiplies it by ten, giving a timing of 600.
                    SendDoorOpenningCommand(doorId, (openTime.HasValue) ? openTime.Value : 60);
                    return;
                case tblDEVICE.Action.Time:
                    SendGetTimeCommand();
                    return;
            }
        }

        /// <summary>
        /// Polls the application's command list for this device. Only entries whose ExecuteTime has
        /// passed and whose time-of-day window is still open are acted on. Command 2 opens a door
        /// for the rest of the window and is then marked as read. Every other command is forwarded
        /// to SendAction, and only the command-2 branch calls MarkAsRead.
        /// </summary>
        public override void GetCommand()
        {
            var cmds = DevApp.GetCommand(Dbo.Id);
            foreach (var tmpCmd in cmds)
            {
                if (tmpCmd.ExecuteTime <= DateTime.Now)
                {
                    // A null or zero Validation means the command has no window, so it is skipped
                    // entirely.
                    if (tmpCmd.Validation != null && tmpCmd.Validation != new TimeSpan())
                    {
                        // The window end is the ExecuteTime's date combined with Validation's
                        // hours, minutes and seconds; any whole days in Validation are dropped.
                        // For example, ExecuteTime 08:00 with Validation 17:30 gives an end of
                        // 17:30 on that same day.
                        TimeSpan validTime = (TimeSpan)tmpCmd.Validation;
                        // check validation time 
                        DateTime dtValidation = new DateTime(tmpCmd.ExecuteTime.Date.Year, tmpCmd.ExecuteTime.Date.Month,
                        tmpCmd.ExecuteTime.Date.Day,
                        validTime.Hours, validTime.Minutes, validTime.Seconds);
                        if (dtValidation > DateTime.Now)
                        {
                            string name = String.Empty;
                            // Command value 2 is the office-mode opening; negative command values
                            // reach the else branch and are cast to an action there.
                            if (tmpCmd.Command == 2)
                            { // open door in office mode
                                // Kommandos mit Param_2 = 4711 werden hier übersprungen
                                if (tmpCmd.Param_2.HasValue && tmpCmd.Param_2.Value == 4711)
                                    continue;
                                // Continuing the example, at 16:30 the remaining window is one
                                // hour, so the door is opened for 3600 seconds.
                                TimeSpan timeToStart = dtValidation - DateTime.Now;
                                int durationInSec = (int)timeToStart.TotalSeconds;
                                if (tmpCmd.Param_1.HasValue)
                                    name = String.Format("{0:X06}", (int)tmpCmd.Param_1.Value);
                                SendDoorOpenningCommand(name, durationInSec);
                                DevApp.MarkAsRead(tmpCmd.Id);
                            }
                            else
                            {
                                // Param_1 is formatted as six uppercase hex digits, zero-padded.
                                // For example, 0x1234AB gives "1234AB" and 255 gives "0000FF".
                                // Without Param_1 the name stays empty.
                                if (tmpCmd.Param_1.HasValue)
                                    name = String.Format("{0:X06}", (int)tmpCmd.Param_1.Value);
                                // The command number is cast straight to tblDEVICE.Action, so it
                                // only has an effect when it equals GetVersion, OpenDoor or Time.
                                SendAction((tblDEVICE.Action)tmpCmd.Command, name, tmpCmd.Param_2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a credential is presented in open mode 2 at the lock whose name is id. It
        /// scans the same command list as GetCommand, but matches entries stored with Command -2.
        /// For the first one whose window is open and whose hex Param_1 equals id, it opens the
        /// door for the remaining seconds and records the window end. No command is marked as read
        /// here, so the same entry can match again on the next credential.
        /// </summary>
        void CheckOpenOfficeMode(string id)
        {
            Log.Info("CheckOpenOfficeMode " + id + " Dbo.Id " + Dbo.Id.ToString());
            var cmds = DevApp.GetCommand(Dbo.Id);
            foreach (var tmpCmd in cmds)
            {
                Log.Info("CheckOpenOfficeMode  temCmd Id = " + tmpCmd.Id.ToString());
                if (tmpCmd.ExecuteTime <= DateTime.Now)
                {
                    if (tmpCmd.Validation != null && tmpCmd.Validation != new TimeSpan())
                    {
                        Log.Info("CheckOpenOfficeMode  ExecuteTime OK");
                        TimeSpan validTime = (TimeSpan)tmpCmd.Validation;
                        // check validation time 
                        DateTime dtValidation = new DateTime(tmpCmd.ExecuteTime.Date.Year, tmpCmd.ExecuteTime.Date.Month,
                        tmpCmd.ExecuteTime.Date.Day,
                        validTime.Hours, validTime.Minutes, validTime.Seconds);
                        if (dtValidation > DateTime.Now)
                        {
                            Log.Info("CheckOpenOfficeMode  Vaild OK");
                            // Negating the command means only entries whose Command is -2 qualify.
                            if (Convert.ToInt32(-tmpCmd.Command) == 2)
                            { // open door in office mode?
                                Log.Info("Türe darf aktuell im Office Mode geöffnet werden");
                                TimeSpan timeToStart = dtValidation - DateTime.Now;
                                int durationInSec = (int)timeToStart.TotalSeconds;
                                string name = String.Empty;
                                if (tmpCmd.Param_1.HasValue)
                                    name = String.Format("{0:X06}", (int)tmpCmd.Param_1.Value);
                                Log.Info("Türe darf aktuell im Office Mode geöffnet werden");
                                // id comes from the credential notification's ID, so this match
                                // relies on both sides producing the same uppercase six-digit hex
                                // form.
                                if (name.Equals(id))
                                { // check door name
                                    Log.Info("Office mode allowed for " + name + " Restime in sec " + durationInSec);
                                    SendDoorOpenningCommand(name, durationInSec);
                                    // The window end is stored or overwritten, so a later
                                    // credential in mode 1 can detect that office mode is still
                                    // running and cancel it.
                                    if (openOfficeMode.ContainsKey(name))
                                        openOfficeMode[name] = dtValidation;
                                    else
                                        openOfficeMode.Add(name, dtValidation);
                                    // Only the first matching command is used; later entries for
                                    // the same lock are ignored.
                                    return;
                                }
                                else
                                    Log.Info("Falsche Türe an diesem Hub, nächste Türe probieren");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Turns a diagnostic notification into a German text message. The DTC value is decoded
        /// into a category, a per-category type, a source and optional plain text for five known
        /// codes. The message is then either logged, for the offline/online code, or stored as an
        /// application message keyed by deviceMac. Exceptions are caught by the caller in
        /// Communicate.
        /// </summary>
        private void AddDtcMessage(DtcNotification dtcNotification)
        {
            DeviceID devId = dtcNotification.DeviceID;
            DtcInfo dtcInfo = dtcNotification.DTC;
            string deviceMac = String.Empty;
            // Bytes 5..7 of the ID form the key, as in the device list, e.g. 12 34 AB gives "1234AB";
            // IDs of 7 bytes or fewer leave it empty.
            if (devId.ID.Length > 7)
                deviceMac = String.Format("{0:X02}{1:X02}{2:X02}", devId.ID[5], devId.ID[6], devId.ID[7]);
            UintVar dtcId = dtcInfo.DtcID;
            UintVar timeInSec = dtcInfo.TimeInSec;
            BooleanAA dtcFailing = dtcInfo.IsFailing;
            BooleanAA dtcHasFailed = dtcInfo.HasFailed;
            BooleanAA dtcTestComplete = dtcInfo.TestCompleted;
            string header = "AssaAbloy Geräteproblem #DEVICE#: ";
            string text = "Das AssaAbloy Gerät #DEVICE# (" + devId.IdAsName + ") meldet folgendes Problem: \n";
            // The category and its sub-type are both derived from the raw DTC value by the Dtc.DTC
            // class.
            Dtc.DTC dtc = new Dtc.DTC(dtcId.Value);
            Dtc.Category category = dtc.Category;
            string subText = "Technische Fehlerbeschreibung\n";
            string information = String.Empty;
            switch (category)
            {
                case Dtc.Category.Application:

                    break;
                case Dtc.Category.Generic:
                    // Each per-category enum is indexed as category times 16 plus the category
                    // type. For example, a category value of 3 with CategoryType 2 gives 50.
                    // Values without a named member print as plain numbers.
                    Dtc.GenericType gen = (Dtc.GenericType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + gen.ToString();
                    break;
                case Dtc.Category.Electrical:
                    Dtc.ElectricalType el = (Dtc.ElectricalType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    string elType = el.ToString();
                    switch (el)
                    {
                        case Dtc.ElectricalType.VOLTAGE_BELOW_MIN: elType = "Spannung unterhalb Mindestspannung"; break;
                        case Dtc.ElectricalType.VOLTAGE_NEAR_MIN: elType = "Spannung nur gering über Mindestspannung"; break;
                    }
                    subText += "Kategorie: Elektrik" + "\nTyp: " + elType;
                    break;
                case Dtc.Category.User:
                    Dtc.UserType user = (Dtc.UserType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + user.ToString();
                    break;
                case Dtc.Category.Credential:
                    Dtc.CredentialType cred = (Dtc.CredentialType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + cred.ToString();
                    break;
                case Dtc.Category.Memory:
                    Dtc.MemoryType mem = (Dtc.MemoryType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + mem.ToString();
                    break;
                case Dtc.Category.Software:
                    Dtc.SoftwareType soft = (Dtc.SoftwareType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + soft.ToString();
                    break;
                // Application and Reserved add nothing to subText, so the message then carries
                // only its heading line for the technical description.
                case Dtc.Category.Reserved:

                    break;
                case Dtc.Category.Environment:
                    Dtc.EnvironmentType env = (Dtc.EnvironmentType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + env.ToString();
                    break;
                case Dtc.Category.Mechanical:
                    Dtc.MechanicalType mech = (Dtc.MechanicalType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + mech.ToString();
                    break;
                case Dtc.Category.Communication:
                    Dtc.CommunicationType com = (Dtc.CommunicationType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + com.ToString();
                    break;
                case Dtc.Category.HMI:
                    Dtc.HmiType hmi = (Dtc.HmiType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + hmi.ToString();
                    break;
                case Dtc.Category.Security:
                    Dtc.SecurityType sec = (Dtc.SecurityType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + sec.ToString();
                    break;
                case Dtc.Category.InputOutput:
                    Dtc.InputOutputType io = (Dtc.InputOutputType)Convert.ToInt32((int)category * 16 + dtc.CategoryType);
                    subText += "Kategorie: " + category.ToString() + "\nTyp: " + io.ToString();
                    break;
            }
            Dtc.SourceType source = dtc.Source;
            uint errValue = dtcId.Value;
            string errText = String.Empty;
            // Codes other than these five leave errText empty, so the header ends right after the
            // colon. The failing flag picks between the "active" and "cleared" wording for the
            // battery-low and offline codes.
            if (errValue == 0x111100) errText = "Batterie leer, bitte umgehend erneuern"; // 1118464
            if (errValue == 0x1A1100) errText = dtcFailing.Bool == true ? "Batterie schwach, bitte demnächst erneuern" : "Batterie wurde erneuert"; // 1708288
            if (errValue == 0x832B00) errText = dtcFailing.Bool == true ? "Gerät offline" : "Gerät wieder online"; // 8596224
            if (errValue == 0x541C00) errText = "AA Hub hat nach einem Reset neu gestartet"; // 5512192
            if (errValue == 0x541D00) errText = "AA Hub Watchdog Reset"; // 5512448
            header += errText;
            if (dtcFailing.Bool == true)
                text += "Dieser Fehler besteht aktuell:\n";
            else
                text += "Dieser Fehler wurde behoben und besteht aktuell nicht mehr:\n";
            text += errText + "\n\n";
            string sourceText = source.ToString();
            if (source == Dtc.SourceType.BACKUP_BATTERY) sourceText = "Batterie";
            text += subText + "\nQuelle: " + sourceText + "\n";
            DateTimeOffset date = DateTimeOffset.FromUnixTimeSeconds(timeInSec.Value);
            text += "Fehlercode:  0x" + errValue.ToString("X8") + "\n";
            // The offline/online code only goes to the log and never becomes an application
            // message.
            if (errValue == 0x832B00)
            {
                Log.Info(header);
                Log.Info(text);
            }
            else
                DevApp.AddApplicationMessage(deviceMac, header, text);
        }

        /// <summary>
        /// Ends a running office mode early, but only while the stored window end for id is still
        /// in the future. A one-second opening command is queued, which becomes a timing of 10.
        /// </summary>
        void CheckCancelOfficeMode(string id)
        {
            if (openOfficeMode.ContainsKey(id) && openOfficeMode[id] > DateTime.Now)
            {
                SendDoorOpenningCommand(id, 1);
                // Setting the end to midnight of the current day puts it in the past, so repeated
                // credentials do not resend the one-second opening until office mode is granted
                // again.
                openOfficeMode[id] = DateTime.Today;
            }
        }

        public override void Communicate()
        {
            // Every telegram is framed as a two-byte big-endian length followed by that many
            // bytes; a short header read is treated as a failed connection and thrown to the
            // caller.
            byte[] bs = Connection.Read(2);
            if (bs.Length != 2)
            {
                Log.Info("No data available from IP Hub on port " + Connection.Port + " (not running, wrong port, port blocked by firewall)");
                throw new ArgumentException("No data available from IP Hub on port " + Connection.Port + " (not running, wrong port, port blocked by firewall)");

            }
            // The length arrives high byte first; it is reversed for BitConverter on a
            // little-endian machine. For example, 00 1A becomes 1A 00, which reads as 26.
            Array.Reverse(bs);                          // network to cpu
            int len = BitConverter.ToInt16(bs, 0);      // AA-Hex Len
            // A zero length, or a negative one from a high bit in the first byte, is rejected
            // before any payload is read.
            if (len < 1)
            {
                throw new ArgumentException("Falsche Telegramlänge");
            }

            byte[] data = Connection.Read(len);   // AA-Hex Telegramdaten

            // A short or missing payload throws instead of being parsed, so no partial telegram
            // reaches the telegram constructors.
            if (data == null || data.Length != len)
            {
                throw new ArgumentException("Falsche Telegramdaten");
            }

            Telegram<AAIpHub> telegram = null;
            Telegram<AAIpHub> response = null;

            // Welche PDUId? Welches Telegram haben wir empfangen?
            PDUid id = (PDUid)data[0];
            Log.Info("AA Telegram von  " + id.ToString() + " " + ConvertBufferToString(data));
            if (Dbo != null)
                Log.Debug("From tblDEVICE Id " + Dbo.Id.ToString());
            // Felderstellung des Telegram erfolgt im Konstruktor des Telegram
            if (id == PDUid.CredentialNotification)
            {
                // The credential's lock ID starts right after the one-byte PDU id, at offset 1.
                ID devId = new ID(data, 1);
                CredentialNotification cred = new CredentialNotification(this, data);
                telegram = cred;
                // The response is created before the office-mode checks, and a null response
                // returns before they run. Any door command those checks enqueue is therefore
                // queued after this telegram's response already exists.
                response = telegram.CreateResponse();
                if (response == null) return;
                // Open mode 1 cancels a running office mode for this lock, and open mode 2 tries
                // to start one; other modes only produce the response.
                if (cred.OpenMode == 1)
                    this.CheckCancelOfficeMode(devId.Value);
                if (cred.OpenMode == 2)
                    this.CheckOpenOfficeMode(devId.Value);
            }
            else
            {
                switch (id)
                {

                    case PDUid.HelloRequest:
                        telegram = new HelloRequest(this, data);
                        break;
                    case PDUid.DeviceGroupInfoNotification:
                        telegram = new DeviceGroupInfoNotification(this, data);
                        break;

                    case PDUid.KeypadNotification:
                        telegram = new KeypadNotification(this, data);
                        break;
                    case PDUid.IndicationResult:
                        telegram = new IndicationResult(this, data);
                        break;
                    case PDUid.SetDoorModeResult:
                        telegram = new SetDoorModeResult(this, data);
                        break;
                    case PDUid.DoorOpeningResult:
                        telegram = new DoorOpeningResult(this, data);
                        break;
                    case PDUid.StatusRequest:
                        // The database command list is polled on every third StatusRequest, before
                        // the status telegram itself is built.
                        repeat++;
                        if (repeat > 2)            // Das ist der größte Abstand von AA-Hub-Pool :
                        {                       // Hier könnten wir z.b. mit der Device-Class abstimmen wann wir ihn uns  
                            GetCommand();       // Holen... Es könnte ja sein dass in 5 Minuten doch schon  probleme auftreten..
                            repeat = 0;
                        }
                        telegram = new StatusRequest(this, data);
                        break;
                    case PDUid.GetDeviceParameterResult:
                        telegram = new GetDeviceParameterResult(this, data);
                        break;
                    case PDUid.SetDeviceParameterResult:
                        telegram = new SetDeviceParameterResult(this, data);
                        break;
                    case PDUid.DeviceParameterNotification:
                        telegram = new DeviceParameterNotification(this, data);
                        break;
                    case PDUid.DeviceListResult:
                        telegram = new DeviceListResult(this, data);
                        break;
                    case PDUid.DoorStateNotification:
                        telegram = new DoorStateNotification(this, data);
                        break;
                    case PDUid.DTCNotification:
                        DtcNotification dtc = new DtcNotification(this, data);
                        try
                        {
                            AddDtcMessage(dtc);
                        }
                        catch (Exception e)
                        {
                            Log.Debug("AddDtcMessage Exception " + e.ToString());
                        }
                        telegram = dtc;
                        break;
                    case PDUid.GetDTCStatusResult:
                        telegram = new GetDtcStatusResult(this, data);
                        break;
                    case PDUid.SetCredentialResult:
                        telegram = new SetCredentialResult(this, data);
                        break;
                    case PDUid.DeleteCredentialResult:
                        telegram = new DeleteCredentialResult(this, data);
                        break;
                    case PDUid.CredentialManagementNotification:
                        telegram = new CredentialManagementNotification(this, data);
                        break;
                    case PDUid.GetDoorModeResult:
                        telegram = new GetDoorModesResult(this, data);
                        break;
                    case PDUid.DoorModeNotification:
                        telegram = new DoorModeNotification(this, data);
                        break;
                    case PDUid.GetTimeResult:
                        telegram = new GetTimeResult(this, data);
                        break;
                    case PDUid.TimeNotification:
                        telegram = new TimeNotification(this, data);
                        break;

                    // An unknown PDU id is logged and dropped without a response, so the hub gets
                    // no answer for it.
                    default:
                        Log.Fatal("Nicht unterstütztes Telegram mit PDU ID: 0x{0} = {1}", data[0].ToString("X"), data[0]);
                        return;

                }
                // Every known telegram type supplies its own response, and a null response means
                // nothing is written back.
                response = telegram.CreateResponse();
                if (response == null) return;
            }

            // we have a message to send
            data = response.ToArray();
            // The response gets the same framing as the incoming telegram: the length as a 16-bit
            // value, reversed to big-endian, followed by the payload.
            bs = BitConverter.GetBytes((System.Int16)data.Length);
            Array.Reverse(bs);
            byte[] send = new byte[data.Length + 2];
            Array.Copy(bs, send, bs.Length);
            Array.Copy(data, 0, send, 2, data.Length);
            Log.Info("AA Send Response " + ConvertBufferToString(send));
            Connection.Write(send);
        }

        /// <summary>
        /// Formats bytes as uppercase hex pairs joined by dashes; for example, { 0x0A, 0xFF } gives
        /// "0A-FF", and an empty buffer gives an empty string.
        /// </summary>
        private string ConvertBufferToString(byte[] buffer)
        {
            string tmp = String.Empty;
            for (int i = 0; i < buffer.Length; ++i)
            {
                tmp += String.Format("{0:X02}", buffer[i]) + "-";
            }
            // Trimming removes the dash that follows the last pair.
            return tmp.Trim(new char[] { '-' });
        }
        /// <summary>
        /// Prüft ob Kommand anstehen und fügt diese zum Response hinzu. Ist kein Response vorhanden wird eines erstellt.
        /// </summary>
        /// <param name="other"> Response falls vorhanden, sonst null</param>
        /// <returns></returns>
        internal Telegram<AAIpHub> CheckCommandQueue(Telegram<AAIpHub> other)
        {
            // When a command is pending and the previous call did not return one, the queued
            // command replaces other. Otherwise other is returned and count resets. With two
            // queued commands, successive calls return command A, then other, then command B.
            Log.Debug("Daten werden bearbeitet...");

            // ----- Wurde eine Kommando empfangen? -----
            if (Commands.Count > 0 && count == 0)
            {
                Log.Info("Neue Anfrage aus der Warteschlange wird generiert...");
                Telegram<AAIpHub> command = (Telegram<AAIpHub>)Commands.Dequeue();
                Log.Debug("Send to AAIpHub");
                if (DeviceID != null)
                {
                    Log.Debug(ConvertBufferToString(DeviceID));
                }
                if (Dbo != null)
                    Log.Debug("tblDEVICE Id " + Dbo.Id.ToString());
                Log.Debug(command);
                count = 1;
                return command;
            }
            count = 0;
            return other;
        }

        #region Befehle

        /// <summary>
        /// Befehl senden um den fernen Neustart zu veranlassen.
        /// </summary>
        public void SendRestartCommand()
        {
            Commands.Enqueue(new RestartCommand(this));
        }

        /// <summary>
        /// Befehl senden um die aktuelle Zeit vom AA Hub zu holen
        /// </summary>
        public void SendGetTimeCommand()
        {
            Commands.Enqueue(new GetTimeCommand(this, new DeviceID(DeviceID)));
        }

        /// <summary>
        /// Befehl senden um eine Tür mit einem Wort zu öffnen
        /// </summary>
        /// <param name="name">Lockname  6 Byte AA-Name im Org-Telegramm werden hier nur 3 Bytes verwendet zB.: AABBCC</param>
        public void SendDoorOpenningCommand(string name, int durationInSec)
        {
            Log.Info("SetDoorModeCommand. Name: " + name + " DurationInSec: " + durationInSec.ToString());
            ID id = new ID(name);
            // A duration of 0 selects the default timing; any other duration is sent as ten times
            // the seconds. For example, 60 seconds is sent as 600.
            Commands.Enqueue(new DoorOpeningCommand(this, id, true, true, (durationInSec == 0) ? new Timing(TimingMode.Default, 0) : new Timing(TimingMode.Time, (uint)(10 * durationInSec))));
        }

        /// <summary>
        /// Befehl senden um die Anzahl der Schlössser am AA-Hub zu erfassen
        /// </summary>
        public void SendGetDeviceListCommand()
        {
            Commands.Enqueue(new GetDeviceListCommand(this));
        }

        /// <summary>
        /// Befehl senden um eine Tür zu öffnen oder zu schließen
        /// </summary>
        /// <param name="groupId">Device-Group-Id welche zB 3Byte Lockname ergibt  00234184F200 oder aber 4Byte Authname 00231000200100</param>
        /// <param name="timing">Kann null sein, sonst eines der "Timings" Block zum senden</param>
        /// <param name="open">Türe soll öffnen oder schließen</param>
        /// <param name="useDefaultIndication">LED Signalisierung nach Defaultwerten</param>
        public void SendDoorOpeningCommand(ID groupId, Timing timing = null, bool open = true, bool useDefaultIndication = true)
        {
            // A null timing falls back to the default timing with value 0, the same as a zero
            // duration in SendDoorOpenningCommand.
            Commands.Enqueue(new DoorOpeningCommand(this, groupId, open, useDefaultIndication, (timing != null) ? timing : new Timing(TimingMode.Default, 0)));
        }

        /// <summary>
        /// Befehl senden um einen AA Hub Parameter zu holen (zB. LockVersions: smart lock und office mode software)
        /// </summary>
        /// <param name="enumValue">Parameter, der geholt werden soll</param>
        public void SendGetDeviceParameterCommand(PropertyName enumValue)
        {
            Commands.Enqueue(new GetDeviceParameterCommand(this, new DeviceID(DeviceID), new BlockEnumArray<PropertyName>(enumValue)));
        }

        /// <summary>
        /// Befehl senden um einem AA-Hub Parameter zu setzen
        /// </summary>
        /// <param name="commandBlock">Parameterblock der dem Befehl entspricht</param>
        public void SendSetDeviceParameterCommand(DeviceParameterCmdBlock commandBlock)
        {
            Commands.Enqueue(new SetDeviceParameterCommand(this, new DeviceID(DeviceID), new BlockArray<DeviceParameterCmdBlock>(commandBlock)));
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Always reports false for this device type.
        /// </summary>
        public override bool IsCalculationRunning()
        {
            return false;
        }

        #endregion
    }
}

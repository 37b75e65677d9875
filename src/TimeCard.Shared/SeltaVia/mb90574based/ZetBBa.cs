/*
 * Drives one ZetBBa_DS terminal over a framed link that can be AES-encrypted. Communicate is
 * polled under a lock and does one of three things per call: it pushes the signed ZuKo access
 * file, runs the handshake that reads versions, checks the ZuKo key and opens a crypto session, or
 * answers one device request and then dispatches due database commands. ToSendArray and
 * FromReceiveArray add or strip the four-byte frame header and pass payloads through Encrypt and
 * Decrypt. CreateAccessFile writes the access file, which the Read...FromAccessFile methods and
 * SendAccFileTransmit read back by fixed offsets. Most other public methods send one command and
 * check its acknowledgement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using SeltaVia.Connection;
using TcCore.Calculations;

namespace SeltaVia.mb90574based
{
    /// <summary>
    /// Terminal driver that adds a ZuKo access file, an AES session and a polled request loop to
    /// the MB90574Based protocol; ICryptDevice exposes Encrypt and Decrypt so telegrams can be
    /// transformed per session.
    /// </summary>
    public class ZetBBa : MB90574Based, ICryptDevice
    {
        /// <summary>
        ///  Zustand des Online-Betrieb
        /// </summary>
        public bool IsOnline { get; private set; }
        /// <summary>
        /// Versionsnummer der Applikation
        /// </summary>
        public Version VersionApp { get; protected set; }
        /// <summary>
        /// Versionsnummer des Kernels
        /// </summary>
        public Version VersionKernel { get; protected set; }
        /// <summary>
        /// Versionsnummer des Sensors
        /// </summary>
        public Version VersionRFIDIntern { get; protected set; }
        /// <summary>
        /// Versionsnummer des externen Sensors
        /// </summary>
        public Version VersionExternalSensor { get; protected set; }
        /// <summary>
        /// Versionsnummer des externen Sensors 2
        /// </summary>
        public Version VersionExternalSensor2 { get; protected set; }
        /// <summary>
        /// Anzahl an externen Sensoren (-1 = nicht unterstützt)
        /// </summary>
        public int SensorCount { get; private set; }

        /// <summary>
        /// Lokaler Verzeichnispfad
        /// </summary>
        private String path { get; set; }

        /// <summary>
        /// One access file per device, named after the database id (an id of 12 gives
        /// "ZuKoDevice12" under the program data folder); CreateAccessFile overwrites it and every
        /// reader opens it again by this path.
        /// </summary>
        public String LastCreatedAccessFile
        {
            get { return Path.Combine(path, "ZuKoDevice" + Dbo.Id); }
        }

        /// <summary>
        /// Status der Verwendung von Kryptofunktionen
        /// </summary>
        public bool UseCryptFeatures
        {
            // Tied to the AES instance: InitAES sets it, and ResetAES or a failed InitAES clears
            // it, so this flag alone decides whether telegrams are encrypted.
            get { return aes != null; }
        }

        /// <summary>
        /// True while a ZuKo transmission run has been started; SendAction clears it when a new
        /// file is armed, and the generic catch in Communicate clears it so a later call can retry.
        /// </summary>
        private volatile bool CommitingZuko = false;
        /// <summary>
        /// Armed by SendAction(SendAccData); while set, Communicate does nothing but the access
        /// file transfer and then returns.
        /// </summary>
        private volatile bool enforceZuko = false;
        /// <summary>
        /// Start of the three-minute window for the current ZuKo transfer; it is null until the
        /// first attempt, which stamps it, and SendAction resets it to null for each new file.
        /// </summary>
        private DateTime? lastOnlineBeforeZuko = null;

        /// <summary>
        /// Instanz des AES-Algorithmus
        /// </summary>
        private AesManaged aes;


        /// <summary>
        /// Initialisierung der Verschlüsselungsalgorithmen
        /// </summary>
        /// <param name="session_key">zufallsgenerierter Session Schlüssel</param>
        private void InitAES(byte[] session_key)
        {
            // A failure is logged and leaves aes null, so the device keeps talking unencrypted
            // rather than the caller getting an exception.
            try
            {
                aes = new AesManaged();
                // The zero IV is ignored in ECB mode, and zero padding lets the receiver strip the
                // fill bytes by using the plain length in the frame header.
                aes.Mode = CipherMode.ECB;
                aes.IV = new byte[16];
                aes.Key = session_key;
                aes.Padding = PaddingMode.Zeros;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Verschlüsselungsalgorithmus kann nicht initialisiert werden.");
                aes = null;
            }
        }

        /// <summary>
        /// Aufräumen der Crypto Ressoucen
        /// </summary>
        private void ResetAES()
        {
            // Safe to call repeatedly; Communicate calls it before each handshake because the
            // device may have a new key, and Dispose calls it before the base class releases the
            // channel.
            if (aes != null) aes.Dispose();
            aes = null;
        }


        /// <summary>
        /// Verschlüsselung eines Blockes mit der AES-128-Bit-ECB-Folge
        /// </summary>
        /// <param name="plain">Unverschlüsselte Daten</param>
        /// <returns>verschlüsselte Daten</returns>
        /// <exception cref="ApplicationException">Verschlüsselungsfehler</exception>
        public byte[] Encrypt(byte[] plain)
        {
            // Data passes through unchanged without a session, and for devices of type Select even
            // with one.
            if (!UseCryptFeatures || Type == DeviceType.Select) // wenn AES nicht initialisiert oder Bediengerät => Daten unverschlüsselt übernehmen
                return plain;
            try
            {
                if (Connection.TelegramLogging)
                {
                    Log.Trace("{0}", BitConverter.ToString(plain));
                    Log.Trace("{0} Byte(s) werden verschlüsselt...", plain.Length);
                }
            
                // Pads the data up to the next whole 16-byte block, for example 20 bytes become
                // (20/16 + 1) * 16 = 32 bytes with 12 trailing zeros; input that is already a
                // multiple of 16 is not copied.
                if (plain.Length%16 != 0)
                {
                    var count = plain.Length/16;
                    count = (count + 1)*16;
                    byte[] arr = Enumerable.Repeat((byte) 0x0, count).ToArray();
                    Array.Copy(plain, arr, plain.Length);
                    plain = arr;
                    Log.Trace("Blocklänge auf {0} Byte(s) angepasst...", plain.Length);
                }
                byte[] encrypted;

                // The ciphertext is written through a CryptoStream into a memory buffer; leaving
                // the inner using block flushes the final block before ToArray reads the buffer.
                using (var toStream = new MemoryStream())
                {
                    using (var encryptor = new AesCryptoServiceProvider())
                    {
                        using (var enc = new CryptoStream(toStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            enc.Write(plain, 0, plain.Length);
                        }
                    }
                    encrypted = toStream.ToArray();
                }

                return encrypted;
            }
            catch (Exception exp)
            {
                Log.Fatal(exp, "Fehler bei der Verschlüsselung aufgetreten.");
                // Errors are logged at fatal level and the exception is passed on, so the caller's
                // telegram exchange fails.
                throw exp;
            }
        }

        /// <summary>
        /// Entschlüsselung eines Blockes mit der AES-128-Bit-ECB-Folge
        /// </summary>
        /// <param name="encrypted">Verschlüsselte Daten</param>
        /// <returns>Unverschlüsselte Daten</returns>
        ///  <exception cref="ApplicationException">Entschlüsselungsfehler</exception>
        public byte[] Decrypt(byte[] encrypted, int length)
        {
            // Same pass-through rule as Encrypt, so both directions stay in step when no session
            // exists or the device type is Select.
            if (!UseCryptFeatures || Type == DeviceType.Select) // wenn AES nicht initialisiert oder Bediengerät => Daten unverschlüsselt übernehmen
                return encrypted;
            try
            {
                Log.Trace("{0} Byte(s) werden entschlüsselt...", encrypted.Length);

                byte[] decrypted;
                using (var toStream = new MemoryStream())
                {

                    using (var encryptor = new AesCryptoServiceProvider())
                    {
                        // Runs the decryptor in write mode into the memory buffer, so the
                        // plaintext is complete only after the CryptoStream has been disposed.
                        using (var enc = new CryptoStream(toStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            enc.Write(encrypted, 0, encrypted.Length);
                        }
                    }
                    decrypted = toStream.ToArray();

                    if (Connection.TelegramLogging)
                    {
                        Log.Trace("{0}", BitConverter.ToString(decrypted));
                    }
                }
                // Cuts the zero padding off using the plain length from the frame header; for
                // example a 32-byte block with length 20 returns the first 20 bytes, while a
                // length of 0 or one larger than the block returns the whole block.
                if (length > 0 && length <= decrypted.Length)
                {
                    var data = new byte[length];
                    Array.Copy(decrypted, 0, data, 0, data.Length);
                    return data;
                }
                return decrypted;
            }
            catch (Exception exp)
            {
                Log.Fatal(exp, "Fehler bei der Entschlüsselung aufgetreten.");
                throw exp;
            }
        }

        #region CTOR

        /// <summary>
        /// Initialisiert eine neue Instanz der ZetBBbased-Klasse
        /// </summary>
        /// <param name="app">Befehlsapplikation bei eingehenden Daten</param>
        /// <param name="type">Gerätetyp (Diskrimator)</param>
        /// <param name="connection">Verbindung</param>
        /// <param name="dbo">Datenbankobjekt</param>
        protected ZetBBa(IDeviceApplication app, DeviceType type, DeviceChannel connection, tblDEVICE dbo)
            : base(app, type, connection, dbo)
        {
            path = app.GetProgramDataPath();
        }


        /// <summary>
        /// Initialisiert eine neue Instanz der ZetBBa_DS-Klasse
        /// </summary>
        /// <param name="app">Befehlsapplikation bei eingehenden Daten</param>
        /// <param name="dbo">Datenbankobjekt</param>
        public ZetBBa(IDeviceApplication app, DeviceChannel connection, tblDEVICE dbo)
            : base(app, DeviceType.ZetBBa_DS, connection, dbo)
        {
            path = app.GetProgramDataPath();
        }
        /// <summary>
        /// Initialisiert eine neue Instanz der mb90574based-Klasse
        /// </summary>
        /// <param name="app">Befehlsapplikation bei eingehenden Daten</param>
        /// <param name="ip">IP-Adresse</param>
        /// <param name="port">TCP-Port</param>
        public ZetBBa(IDeviceApplication app, string ip, int port, tblDEVICE dbo)
            : base(app, DeviceType.ZetBBa_DS, new SeltaVia.Connection.TcpIpChannel(ip, port, dbo.MaxInterruptionTimeInSec, dbo.GetLoggerName()), dbo)
        {
            path = app.GetProgramDataPath();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Freigabe embedded Ressourcen
        /// </summary>
        public override void Dispose()
        {
            ResetAES();
            base.Dispose();
        }

        internal override void SendStartEvent()
        {
            base.SendStartEvent();
            // Clears the online flag so the next Communicate call repeats the handshake and starts
            // a new crypto session.
            IsOnline = false;
        }

        internal override void SendStopEvent()
        {
            base.SendStopEvent();
            IsOnline = false;
        }

        #region Online Commands

        /// <summary>
        /// Ids of device commands already passed to SendAction by GetCommand, so a command returned
        /// by several polls is dispatched only once per instance.
        /// </summary>
        private List<int> cachedDeviceCmd = new List<int>();

        private bool isCommandInCache(tblDEVICE_COMMAND cmd)
        {
            bool isIn = cachedDeviceCmd.Contains(cmd.Id);
            Log.Debug("Command added Result: " + isIn);
            return isIn;
        }
        /// <summary>
        /// Dispatches the command only the first time its id is seen, after recording the id; later
        /// polls only log a debug line.
        /// </summary>
        private void AddDeviceCommandToCache(tblDEVICE_COMMAND tempCmd)
        {
            if (!isCommandInCache(tempCmd))
            {
                cachedDeviceCmd.Add(tempCmd.Id);
                if (Log.IsDebugEnabled)
                {
                    foreach (var item in cachedDeviceCmd)
                    {
                        Log.Debug("Following command in cache: " + item);

                    }
                }

                // The stored command number is cast to tblDEVICE.Action and both stored parameters
                // are passed unchanged; SendAction ignores actions it does not handle.
                SendAction((tblDEVICE.Action)tempCmd.Command, tempCmd.Param_1, tempCmd.Param_2);
            }

            else
            {
                Log.Debug("Command already in cache: " + tempCmd.Command);
            }
        }

        /// <summary>
        /// Serialises Communicate, so the ZuKo transfer, the handshake and request handling never
        /// overlap on one device.
        /// </summary>
        private object lockobject = new object();

        /// <summary>
        /// Polled entry point; each call runs one branch and returns: the armed ZuKo transfer
        /// first, otherwise the handshake when offline, otherwise one request-response exchange
        /// followed by command dispatch.
        /// </summary>
        public override void Communicate()
        {
            lock (lockobject)
            {
                if (enforceZuko)
                {
                    try
                    {
                        // Only one transfer run is started while CommitingZuko is set; later calls
                        // skip to the timeout check and SetOnlineMode.
                        if (!CommitingZuko)
                        {
                            CommitingZuko = true;
                            if (!lastOnlineBeforeZuko.HasValue)
                            {
                                lastOnlineBeforeZuko = DateTime.Now;
                            }
                            bool wasSuccessful = false;
                            // Repeats the transfer after a SignatureErrorException while the loop
                            // is still running; once three minutes have passed since the first
                            // attempt, the loop is ended as if it had succeeded.
                            while (!wasSuccessful)
                            {
                                try
                                {

                                    wasSuccessful = SendAccFileTransmit();

                                    if (wasSuccessful)
                                    {
                                        enforceZuko = false;
                                        // After a confirmed transfer the pending SendAccData
                                        // command is deleted, so GetCommand does not queue the
                                        // same transfer again.
                                        DeleteZukoCommand((int)tblDEVICE.Action.SendAccData);
                                    }
                                }
                                catch (SignatureErrorException exp)
                                {
                                    Log.Debug(exp);
                                }
                                if (DateTime.Now - lastOnlineBeforeZuko.GetValueOrDefault() > new TimeSpan(0,3,0))
                                {
                                    enforceZuko = false;
                                    wasSuccessful = true;
                                }
                                enforceZuko = false;
                            }
                        }
                    }
                    catch (AccFileEndSuccessException)
                    {
                        enforceZuko = false;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        // Any other failure is only logged and frees CommitingZuko, so a later
                        // call can start a new run while enforceZuko is still set.
                        CommitingZuko = false;
                    }
                    // Disarms the transfer once the three-minute window has passed, whatever the
                    // outcome of this call.
                    if (DateTime.Now - lastOnlineBeforeZuko.GetValueOrDefault() > new TimeSpan(0, 3, 0))
                    {
                        enforceZuko = false;
                    }
                    // The device is put back into online mode after every transfer attempt before
                    // the call returns.
                    SetOnlineMode();
                    return;
                }

                bool isCalculating = false;
                // While the calculation runs the terminal is kept offline: the exception below
                // stops this poll before any device traffic.
                using (TIMECARDEntities db = ((IAccDeviceApplication)DevApp).GetPlainDbContext())
                {
                    isCalculating = DataBaseFunctions.IsCalculationRunning(db);
                }

                if (isCalculating)
                {
                    Log.Fatal("Calculation is Running. Terminal offline.");
                    throw new CalculationCurrentlyRunningException("Calculation is Running. Terminal offline.");
                }


                if (IsOnline == false)
                {
                    // The old session is dropped before the handshake, so every command up to
                    // ActivateCryptoFunctions is sent unencrypted.
                    ResetAES(); //= null; // Selbst wenn AES noch gesetzt ist, könnte es sein, dass der Schlüssel am Gerät geändert wurde
                    // ReadVersion throws NotSupportedException for a ZetBBa device without DS in
                    // its version text, which stops the handshake here.
                    ReadVersion();

                    DeviceType type = DeviceType.Unknow;
                    // A second version request supplies the device type that the rest of the
                    // handshake branches on.
                    ReadVersionAndType(out type);


                    // CA and RO variants are refused before any sensor or key traffic.
                    if (type == DeviceType.ZetBBa_CA || type == DeviceType.ZetBBa_RO)
                        throw new NotSupportedException("Device Type  not supported");

                    // Devices of type Select skip the sensor queries and the key check, so no AES
                    // session is started and Encrypt and Decrypt pass their data through.
                    if (type != DeviceType.Select)
                    {

                        try
                        {
                            // One sensor reads the first external sensor version, two or more also
                            // read the second; a failed version read is logged and does not stop
                            // the handshake.
                            int count = GetSensorCount();
                            if (count >= 1)
                            {
                                try
                                {
                                    ReadSensorVersion();
                                }
                                catch
                                {
                                    Log.Info("Sensor Version kann nicht bestimmt werden.");
                                }
                                if (count >= 2)
                                {
                                    try
                                    {
                                        ReadSensor2Version();
                                    }
                                    catch
                                    {
                                        Log.Info("RFID Sensor Version kann nicht bestimmt werden.");
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            Log.Trace(exp, "Error getting Sensorcount");
                        }
                        try
                        {
                            // Only InvalidOperationException, raised for a key that differs from
                            // the device's, aborts the handshake; any other key error is logged
                            // and the handshake goes on without encryption.
                            CheckAccKey();
                        }
                        catch (InvalidOperationException)
                        {
                            throw;
                        }
                        catch (Exception exp)
                        {
                            Log.Trace(exp);
                        }
                    }

                    
                    try
                    {
                        // Company text and online mode are sent only to ZetBBa_DS devices, and a
                        // failure of either is logged and ignored.
                        if (type == DeviceType.ZetBBa_DS)
                        {
                            SetCompanyName();
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.Trace(exp, "Error setting company name");
                    }

                    try
                    {
                        if (type == DeviceType.ZetBBa_DS)
                        {
                            SetOnlineMode();
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.Trace(exp, "Error setting company name");
                    } 

                    // Ends the handshake; IsOnline becomes true only if the device confirms,
                    // otherwise the next call starts the handshake again.
                    SendHostIsOnline(true);
                    return;
                }
                { // block for Stopwatch

                    // The stopwatch exists only when info logging is enabled and times each stage;
                    // a stage over 3000 ms gets an extra log line.
                    Stopwatch sw = null;
                    try
                    {
                        if (Log.IsInfoEnabled)
                        {
                            sw = new Stopwatch();
                            sw.Start();
                        }
                        // The frame read from the device is checked and decrypted by
                        // FromReceiveArray, which throws AcknowledgeException on a bad header or
                        // length.
                        byte[] data = FromReceiveArray(this.Connection.Read());
                        // At least six bytes are needed because the function code is read as a
                        // 16-bit value at offsets 4 and 5.
                        if (data == null || data.Length < 6) // Vorspann nicht in Array
                            return;

                        if (Log.IsInfoEnabled)
                        {
                            sw.Stop();
                            Log.Info($"StopWatch: RequestReceived in {sw.ElapsedMilliseconds} ms");
                            sw.Restart();
                        }


                        // The function code selects the request class that builds the answer; an
                        // unknown code only logs, sends no answer, and still dispatches commands
                        // below.
                        var function = BitConverter.ToInt16(data, 4);
                        RequestMB90574<MB90574Based> cmd = null;

                        switch (function)
                        {
                            case (int)OnlineRequest.SendCommand:
                                Log.Info("Funktion {0}...", OnlineRequest.SendCommand);
                                cmd = new RequestSendNextCommand(this, data);
                                break;
                            case (int)OnlineRequest.SendTime:
                                Log.Info("Funktion {0}...", OnlineRequest.SendTime);
                                cmd = new RequestSendTime(this, data);
                                break;
                            case (int)OnlineRequest.SendPerson:
                                Log.Info("Funktion {0}...", OnlineRequest.SendPerson);
                                cmd = new RequestSendPerson(this, data);
                                break;
                            case (int)OnlineRequest.SendAbsence:
                                Log.Info("Funktion {0}...", OnlineRequest.SendAbsence);
                                cmd = new RequestSendAbsence(this, data);
                                break;
                            case (int)OnlineRequest.SendProject:
                                Log.Info("Funktion {0}...", OnlineRequest.SendProject);
                                cmd = new RequestSendProject(this, data);
                                break;
                            case (int)OnlineRequest.ReceiveNextBooking:
                                Log.Info("Funktion {0}...", OnlineRequest.ReceiveNextBooking);
                                cmd = new RequestReceiveBooking(this, data);
                                break;
                            case (int)OnlineRequest.SendAccesAllowed:
                                Log.Info("Funktion {0}...", OnlineRequest.SendAccesAllowed);
                                cmd = new RequestSendAccessAllowed(this, data);
                                break;
                            case (int)OnlineRequest.SendAccPerson:
                                Log.Info("Funktion {0}...", OnlineRequest.SendAccPerson);
                                cmd = new RequestSendAccPerson(this, data);
                                break;
                            case (int)OnlineRequest.SendAccTimeList:
                                Log.Info("Funktion {0}...", OnlineRequest.SendAccTimeList);
                                cmd = new RequestSendAccTimeList(this, data);
                                break;
                            case (int)OnlineRequest.SendAccSignature:
                                Log.Info("Funktion {0}...", OnlineRequest.SendAccSignature);
                                cmd = new RequestSendAccSignature(this, data);
                                break;
                            default:
                                Log.Info("Funktion unbekannt: Nr {0}...", function);
                                break;
                        }
                        if (Log.IsInfoEnabled)
                        {
                            // Last timmed logg request
                            sw.Stop();
                            Log.Info($"StopWatch: {((OnlineRequest)function).ToString()} prepared in {sw.ElapsedMilliseconds} ms");
                            if (sw.ElapsedMilliseconds > 3000)
                            {
                                Log.Info("StopWatch: prepared elapsed bigger then 3000 ms");
                            }
                            sw.Restart();
                        }

                        if (cmd != null)
                        {
                            // The request object builds its answer from the received data, and
                            // ToSendArray frames and encrypts it before it is written.
                            var answer = cmd.CreateResponse();

                            if (Log.IsInfoEnabled)
                            {
                                // Last timmed logg request
                                sw.Stop();
                                Log.Info($"StopWatch: {((OnlineRequest)function).ToString()} created in {sw.ElapsedMilliseconds} ms");
                                if (sw.ElapsedMilliseconds > 3000)
                                {
                                    Log.Info("StopWatch: requestcreate elapsed bigger then 3000 ms");
                                }
                                sw.Restart();
                            }

                            this.Connection.Write(ToSendArray(answer));

                            if (Log.IsInfoEnabled)
                            {
                                // Last timmed logg request
                                sw.Stop();
                                Log.Info($"StopWatch: {((OnlineRequest)function).ToString()} send in {sw.ElapsedMilliseconds} ms");
                                if (sw.ElapsedMilliseconds > 3000)
                                {
                                    Log.Info("StopWatch: Send elapsed bigger then 3000 ms");
                                }
                                sw.Restart();
                            }
                        }
                        // After each exchange the database is polled for due commands, so queued
                        // actions reach the device between requests.
                        GetCommand();
                        if (Log.IsInfoEnabled)
                        {
                            // Last timmed logg request
                            sw.Stop();
                            Log.Info($"StopWatch: Get Commands finished in {sw.ElapsedMilliseconds} ms");
                            if (sw.ElapsedMilliseconds > 3000)
                            {
                                Log.Info("StopWatch elapsed bigger then 3000 ms");
                            }
                            sw.Restart();
                        }

                        return;


                    }
                    finally
                    {
                        if (Log.IsInfoEnabled)
                        {
                            sw.Stop();
                            Log.Info($"StopWatch: finally reached in {sw.ElapsedMilliseconds} ms");
                            if (sw.ElapsedMilliseconds > 3000)
                            {
                                Log.Info("StopWatch: finally elapsed bigger then 3000 ms");
                            }
                            sw.Restart();
                        }
                    }


                }




            }
        }
        private void DeleteZukoCommand(int command)
        {

            // Removes the stored command of this number for this device in the application's
            // database.
            DevApp.DeleteCommand(Dbo.Id, command);
        }
        /// <summary>
        /// Dispatches a command only if its execute time has passed and a non-zero Validation time
        /// of day, set on the execute date, is still in the future; for example execute time 08:00
        /// and Validation 17:30:00 stay valid until 17:30 that day, and at 18:00 the command is
        /// only logged as old.
        /// </summary>
        public override void GetCommand()
        {
            Log.Debug("Getting Command for device: " + Dbo.Id);
            foreach (var cmd in DevApp.GetCommand(Dbo.Id))
            {
                Log.Debug("command: " + cmd.Command);
                if (cmd.ExecuteTime <= DateTime.Now)
                {
                    // A missing Validation counts as zero and so marks the command as old.
                    if (cmd.Validation.GetValueOrDefault() != new TimeSpan(0, 0, 0))
                    {
                        TimeSpan timestamp_time = cmd.Validation.GetValueOrDefault();
                        if (new DateTime(cmd.ExecuteTime.Date.Year, cmd.ExecuteTime.Date.Month, cmd.ExecuteTime.Date.Day, timestamp_time.Hours, timestamp_time.Minutes, timestamp_time.Seconds) > DateTime.Now)
                        {
                            AddDeviceCommandToCache(cmd);
                        }
                        else
                        {
                            Log.Fatal("Command old1.");

                        }

                    }
                    else
                    {
                        Log.Fatal("Command old.");
                    }

                }
                else
                {
                    Log.Fatal("Command old.");
                }



            }

        }

        /// <summary>
        /// Maps a database action to queued online commands; actions not listed here are ignored.
        /// </summary>
        public override void SendAction(tblDEVICE.Action action, object obj_1 = null, object obj_2 = null)
        {

            switch (action)
            {
                case tblDEVICE.Action.ResetHostIsOnline:
                    EnqueCommand(new OnlineCmdResetHostIsOnline(this));
                    break;
                case tblDEVICE.Action.LoadAccData:
                    // The access file is rebuilt only when EnqueCommand reports that the command
                    // was queued.
                    if (EnqueCommand(new OnlineCmdLoadAccData(this)))
                        CreateAccessFile();
                    break;
                case tblDEVICE.Action.Rellaistest:
                    // Both parameters must be boxed ints, the relay number and the time; other
                    // types make the casts throw.
                    EnqueCommand(new OnlineCmdRelaisTest(this, (int)obj_1, (int)obj_2));
                    break;
                // Queues a reset of the host-online state, rebuilds the access file and arms the
                // transfer, clearing the timer and the run flag so the next Communicate call
                // starts a fresh three-minute transfer window.
                case tblDEVICE.Action.SendAccData:

                    if (EnqueCommand(new OnlineCmdResetHostIsOnline(this)))
                    {
                        CreateAccessFile();
                        lastOnlineBeforeZuko = null;
                        CommitingZuko = false;
                        enforceZuko = true;
                    }

                    break;
            }
        }
        /// <summary>
        /// Writes the access file as a 256-byte signature slot, a 16-bit person count, one record
        /// per access key, a 16-bit count of time lists plus one, the settings block and then the
        /// time lists; the signature covers only the person, settings and time list bytes, not the
        /// counts.
        /// </summary>
        public void CreateAccessFile()
        {
            // Needs the access-control interface of the application for keys, settings, time lists
            // and signing, and throws InvalidOperationException without it.
            if (!(DevApp is IAccDeviceApplication))
                throw new InvalidOperationException("Interface IAccDeviceApplication not implemented");
            IAccDeviceApplication app = (IAccDeviceApplication)DevApp;
            FileStream fs = null;
            try
            {
                using (CtxTcDevice db = app.GetDbContext())
                {
                    // FileMode.Create replaces any earlier file for this device.
                    fs = File.Open(LastCreatedAccessFile, FileMode.Create);
                    List<byte> signedData = new List<byte>();
                    byte[] sign = new byte[256];
                    // Zero placeholder that keeps the later offsets fixed; it is overwritten with
                    // the real signature once all signed data is known.
                    fs.Write(sign, 0, sign.Length);
                    var keys = app.GetAccKeysToSave(this);
                    // The person count is stored as a 16-bit value, and a null key list is written
                    // as zero persons.
                    var count = (short)(keys != null ? keys.Count() : 0);
                    var countBytes = BitConverter.GetBytes(count);
                    Log.Trace("personindex: " + fs.Position);
                    fs.Write(countBytes, 0, 2);
                    if (count > 0)
                    {
                        foreach (var key in keys)
                        {
                            try
                            {
                                var accesstimes = app.GetWeekAccess(key.ToString());

                                var person = tblPERSON.GetPersonResponseContainer(db, Convert.ToInt32(key), true, Dbo.GetLoggerName(), AccessDay.GetBytes(accesstimes));

                                // Each person needs exactly seven access day entries and an
                                // existing person row, otherwise InvalidDataException ends the
                                // whole file build.
                                if (accesstimes == null || accesstimes.Length != 7)
                                    throw new InvalidDataException($"WeekAccess Person: {person.Person.Surname} and Key: {key}");
                                if (person.Person == null)
                                    throw new InvalidDataException($"Key: {key} Person not found");
                                // The readers of this file treat each person record as 128 bytes
                                // long.
                                var person_data = ResponseSendPerson.GetBytes(person, key.ToString());
                                fs.Write(person_data, 0, person_data.Length);
                                signedData.AddRange(person_data);

                            }
                            catch (Exception ex)
                            {
                                Log.Fatal(JsonConvert.SerializeObject(ex));
                                throw ex;
                            }
                        }
                    }
                    var settings = app.GetAccDeviceSettingsToSave(this);
                    var timelists = app.GetTimeListsToSave(this);
                    var tlcount = (short)(timelists != null ? timelists.Length : 0);
                    // At most 15 time lists are accepted; the stored count adds one for the
                    // settings block, so 3 time lists are written as 4.
                    if (tlcount > 15)
                        throw new InvalidDataException("max supported time lists = 15");
                    // TL oder Settings(+1)!!!!
                    var tlcountBytes = BitConverter.GetBytes((short)(tlcount + 1));
                    Log.Trace("Timerindex: " + fs.Position);

                    fs.Write(tlcountBytes, 0, 2);
                    var setting_data = AccessSettings.GetBytes(settings);
                    fs.Write(setting_data, 0, setting_data.Length);
                    signedData.AddRange(setting_data);
                    if (timelists != null)
                    foreach (var tl in timelists)
                    {
                        byte[] tl_data = AccessTimeList.GetBytes(tl);
                        fs.Write(tl_data, 0, tl_data.Length);
                        signedData.AddRange(tl_data);
                    }
                    // The signature must come back as exactly 256 bytes; it is written over the
                    // placeholder at offset 0 before the file is flushed.
                    sign = app.SignAccessData(signedData.ToArray());
                    if (sign == null || sign.Length != 256)
                        throw new InvalidDataException("internal error");
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Write(sign, 0, sign.Length);
                    fs.Flush();
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // The stream is closed in every case, so a failed build leaves a partly written
                // file behind.
                if (fs != null)
                    fs.Close();
            }
        }
        /// <summary>
        /// Returns the 128-byte person record at the given zero-based index, or null when the index
        /// is not below the stored count; for index 2 it reads from offset 2 * 128 + 256 + 2 = 514.
        /// </summary>
        internal byte[] ReadPersonDataFromAccessFile(int index)
        {
            FileStream fs = null;
            try
            {
                Log.Trace(" ReadPersonDataFromAccessFile(int index) " + index);

                fs = File.Open(LastCreatedAccessFile, FileMode.Open);
                fs.Seek(256, SeekOrigin.Begin);
                var buffer = new byte[2];
                if (fs.Read(buffer, 0, buffer.Length) != buffer.Length)
                    throw new InvalidDataException("Person count read error");
                short person_count = BitConverter.ToInt16(buffer, 0);
                if (index >= person_count)
                    return null;
                fs.Seek(index * 128 + 256 + 2, SeekOrigin.Begin);
                var person = new byte[128];
                if (fs.Read(person, 0, person.Length) != person.Length)
                    throw new InvalidDataException("Person structure read error");

                return person;

            }
            finally
            {
                if (fs != null) fs.Close();
            }

        }

        /// <summary>
        /// Returns up to four consecutive 32-byte entries starting at index, counted over the
        /// settings block and time lists; for example 3 persons and index 0 start at offset 3 * 128
        /// + 256 + 2 + 2 = 644.
        /// </summary>
        internal byte[] ReadListDataFromAccessFile(int index)
        {
            FileStream fs = null;
            try
            {
                Log.Trace(" ReadListDataFromAccessFile(int index) " + index);
                fs = File.Open(LastCreatedAccessFile, FileMode.Open);
                fs.Seek(256, SeekOrigin.Begin);
                var buffer = new byte[2];
                if (fs.Read(buffer, 0, buffer.Length) != buffer.Length)
                    throw new InvalidDataException("Person count read error");
                short person_count = BitConverter.ToInt16(buffer, 0);
                fs.Seek(person_count * 128 + 256 + 2, SeekOrigin.Begin);
                if (fs.Read(buffer, 0, buffer.Length) != buffer.Length)
                    throw new InvalidDataException("Person count read error");

                short timelist_count = BitConverter.ToInt16(buffer, 0);

                // An index above the count returns null, while an index equal to the count returns
                // an empty array because the loop below reads nothing.
                if (index > timelist_count)
                    return null;

                fs.Seek(person_count * 128 + 256 + 2 + 2 + index * 32, SeekOrigin.Begin);
                List<byte> list4 = new List<byte>();
                var list = new byte[32];
                // Stops at four entries or at the end of the list, so index 4 with a stored count
                // of 6 returns 64 bytes.
                for (int i = 0; i < 4 && index + i < timelist_count; i++)
                {
                    if (fs.Read(list, 0, list.Length) != list.Length)
                        throw new InvalidDataException("List structure read error");
                    list4.AddRange(list);
                }
                return list4.ToArray();

            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// Index 0 returns the first 128 bytes of the 256-byte signature and any other index
        /// returns the second half.
        /// </summary>
        internal byte[] ReadSignatureFromAccessFile(int index)
        {
            FileStream fs = null;
            try
            {
                Log.Trace(" ReadSignatureFromAccessFile(int index) " + index);
                fs = File.Open(LastCreatedAccessFile, FileMode.Open);
                var signature = new byte[128];
                if (index != 0)
                {
                    fs.Seek(128, SeekOrigin.Begin);
                }

                if (fs.Read(signature, 0, signature.Length) != signature.Length)
                    throw new InvalidDataException("Signature read error");

                return signature;
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// Startet das Zugangsdaten-Senden
        /// </summary>
        public void SendAccFileBegin()
        {
            Log.Info("ZuKo Datei Übertragung beginnt...");
            CommandSetAccBegin command = new CommandSetAccBegin(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("ZuKo Daten können übertragen werden.");
            else
                throw new AcknowledgeException(command.Ack, "Keine Bestätigung erhalten.");
        }

        /// <summary>
        /// Sendet die Zugangsdaten
        /// </summary>
        public bool SendAccFileTransmit()
        {
            // Sends the begin command and then streams the whole file; every step must be
            // confirmed, otherwise AcknowledgeException ends the transfer, and true is returned
            // only after the signature is confirmed.
            Log.Info("ZuKo Datei Übertragung beginnt...");
            CommandSetAccBegin command = new CommandSetAccBegin(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("ZuKo Daten können übertragen werden.");
            else
                throw new AcknowledgeException(command.Ack, "Keine Bestätigung erhalten.");
            Log.Info("ZuKo Daten Übertragung...");
            FileStream fs = null;
            try
            {
                fs = File.Open(LastCreatedAccessFile, FileMode.Open);

                // Read Signature (256)
                byte[] signature = new byte[256];
                if (fs.Read(signature, 0, signature.Length) != signature.Length)
                    throw new InvalidDataException("Signature read error");
                byte[] buffer = new byte[2];
                if (fs.Read(buffer, 0, buffer.Length) != buffer.Length)
                    throw new InvalidDataException("Person count read error");
                short person_count = BitConverter.ToInt16(buffer, 0);
                // Persons go out in pairs, so 5 persons take 3 commands, and the last one carries
                // a null second record.
                for (int i = 0; i < person_count; i += 2)
                {
                    byte[] person1 = new byte[128];
                    if (fs.Read(person1, 0, person1.Length) != person1.Length)
                        throw new InvalidDataException("ZuKo Datei Personenstruktkur");
                    byte[] person2 = null;
                    if (i + 1 < person_count)
                    {
                        person2 = new byte[128];
                        if (fs.Read(person2, 0, person2.Length) != person2.Length)
                            throw new InvalidDataException("ZuKo Datei Personenstruktur");
                    }

                    CommandSetAccTransmitPerson command2 = new CommandSetAccTransmitPerson(this, person1, person2);
                    SendCommandAndReceive(command2);
                    if (command2.Ack == Ack.CONFIRMATION)
                        Log.Info("ZuKo Person(en) übertragen.");
                    else
                        throw new AcknowledgeException(command2.Ack, "ZuKo Person(en) nicht übertragen.");
                }

                if (fs.Read(buffer, 0, buffer.Length) != buffer.Length)
                    throw new InvalidDataException("Person count read error");
                // This count includes the settings block, which is read here as one of the 32-byte
                // entries and sent together with the time lists in a single command.
                short timelist_count = BitConverter.ToInt16(buffer, 0);
                List<byte> timelists = new List<byte>();
                for (int i = 0; i < timelist_count; i++)
                {
                    byte[] timelist = new byte[32];
                    if (fs.Read(timelist, 0, timelist.Length) != timelist.Length)
                        throw new InvalidDataException("ZuKo Datei Zeitlistenstruktur");
                    timelists.AddRange(timelist);
                }
                CommandSetAccTransmitTimeList command3 = new CommandSetAccTransmitTimeList(this, timelists.ToArray());
                SendCommandAndReceive(command3);
                if (command3.Ack == Ack.CONFIRMATION)
                    Log.Info("ZuKo Listen und Einstellungen übertragen.");
                else
                    throw new AcknowledgeException(command3.Ack, "ZuKo Listen und Einstellungen nicht übertragen.");

                // The signature is sent last, after all signed data is on the device.
                CommandSetAccTransmitSignature command4 = new CommandSetAccTransmitSignature(this, signature);
                SendCommandAndReceive(command4);
                if (command4.Ack == Ack.CONFIRMATION)
                {
                    Log.Info("ZuKo Dateisignatur übertragen.");
                    return true;
                }
                else
                    throw new AcknowledgeException(command4.Ack, "ZuKo Dateisignatur nicht übertragen.");

            }
            finally
            {
                if (fs != null) fs.Close();
            }

        }
        /// <summary>
        /// Ermittelt die Versionsnummer einer Komponente
        /// </summary>
        /// <param name="component">Gerätekomponente</param>
        /// <returns>Versionsnummer oder NULL wenn diese nicht unterstützt wird</returns>
        public override Version GetComponentVersion(DeviceComponent component)
        {
            switch (component)
            {
                case DeviceComponent.Application:
                    return VersionApp;
                case DeviceComponent.Kernel:
                    return VersionKernel;
                case DeviceComponent.RFIDIntern:
                    return VersionRFIDIntern;
                case DeviceComponent.ExternalSensor:
                    return VersionExternalSensor;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Ruft die Versionsnummer des Gerätes ab
        /// </summary>
        /// <returns>Versionsnummer des Gerätes</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        public virtual Version ReadVersionAndType(out DeviceType type)
        {
            CommandGetZetBBVersion command = new CommandGetZetBBVersion(this);
            SendCommandAndReceive(command);
            Log.Info(command.Return.ToString());
            // Sets the base Version from the reply and returns the device type through the out
            // parameter for the handshake branches.
            Version = command.Return.VersionApplication;
            type = command.Return.DevType;
            return Version;
        }

        /// <summary>
        /// Sendet eine Resetanfrage an das Gerät
        /// </summary>
        public void Reset()
        {
            try
            {
                Log.Info("Version wird ausgelesen...");
                CommandReset command = new CommandReset(this);
                SendCommandAndReceive(command);
            }
            catch (Exception ex)
            {
                // Any failure of the reset request is logged and swallowed.
                Log.Info(ex, "Warnung: Resetanfrage nicht beantwortet. Fehler wird ignoriert.");
            }
        }

        /// <summary>
        /// Ruft die Versionsnummer des Gerätes ab
        /// </summary>
        /// <returns>Versionsnummer des Gerätes</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        public virtual void ReadVersion()
        {
            Log.Info("Version wird ausgelesen...");

            CommandGetZetBBVersion command = new CommandGetZetBBVersion(this);
            SendCommandAndReceive(command);
            Log.Info(command.Return.ToString());

            // A version text that contains "ZetBBa" but not "DS" is refused before any version
            // field is stored.
            if (command.Return.VersionMessage.Contains("ZetBBa") && !command.Return.VersionMessage.Contains("DS"))
            {
                throw new NotSupportedException("This Device is not Suported");
            }

            VersionApp = command.Return.VersionApplication;
            VersionKernel = command.Return.VersionKernel;
            VersionRFIDIntern = command.Return.VersionRFIDIntern;
            Version = VersionApp;
        }
        /// <summary>
        /// ruft die Sensor-Versionsnummer des Gerätes ab
        /// </summary>
        /// <returns>Versionsnummer des Sensors</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        public void ReadSensorVersion()
        {
            CommandGetSensorVersion command = new CommandGetSensorVersion(this, false);
            SendCommandAndReceive(command);
            Log.Info(command.Return);
            // A null reply leaves the stored sensor version unchanged.
            if (command.Return != null)
                VersionExternalSensor = command.Return.VersionExtSensor;
        }
        /// <summary>
        /// ruft die Sensor-Versionsnummer des Gerätes ab
        /// </summary>
        /// <returns>Versionsnummer des Sensors</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        public void ReadSensor2Version()
        {
            CommandGetSensorVersion command = new CommandGetSensorVersion(this, true);
            SendCommandAndReceive(command);
            Log.Info(command.Return);
            if (command.Return != null)
                VersionExternalSensor2 = command.Return.VersionExtSensor;
        }
        /// <summary>
        /// Ruft die Anzahl der möglichen externen Sensoren ab
        /// </summary>
        /// <returns>Anzahl der Sensoren (-1 = nicht unterstützt)</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public int GetSensorCount()
        {
            Log.Info("Anzahl RFID Sensoren wird ausgelesen...");
            CommandGetSensorCount command = new CommandGetSensorCount(this);
            SendCommandAndReceive(command);
            Log.Info(command.Return);
            // Stores the count in SensorCount and returns the same value.
            return SensorCount = command.Return.Count;
        }
        /// <summary>
        /// Prüft, ob das Gerät als Read-Only ausgelegt ist
        /// </summary>
        /// <returns>Read-Only-Status</returns>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public bool IsRFIDDeviceReadOnly()
        {
            Log.Info("Read only Flag wird geprüft...");
            CommandGetRFIDReadOnly command = new CommandGetRFIDReadOnly(this);
            SendCommandAndReceive(command);
            Log.Info(command.Return);
            return command.Return.ReadOnly;
        }
        /// <summary>
        /// Prüft den Zugangsschlüssel im Gerät
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void CheckAccKey()
        {
            Log.Info("ZuKo Schlüssel wird geprüft...");
            byte[] publicKey;
            CommandGetAccKey command = new CommandGetAccKey(this);
            // The base class decides whether this is an access control device and supplies its
            // public key; for other devices the method returns after the request without starting
            // a session.
            command.IsAccDevice = IsAccessControlDevice(out publicKey);
            command.PublicKey = publicKey;
            SendCommandAndReceive(command);
            Log.Info(command.Return);
            if (!command.IsAccDevice) return;

            // An uninitialised device is given the key; a device with a different key makes the
            // method throw InvalidOperationException, and in both other cases the crypto session
            // is started.
            if (command.Return.IsNotInitialized)
                InitialiseAccKey(command.PublicKey);
            else if (!command.Return.IsIdentical)
            {
                Log.Fatal("Unterschiedliche ZuKo Schlüssel. Kommunikation nicht möglich.");
                throw new InvalidOperationException("invalid access control key");
            }
            ActivateCryptoFunctions();
        }

        /// <summary>
        /// Sendet den Zustand des Erfassungs-Systems
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void SendHostIsOnline(bool pIsOnline)
        {
            Log.Info("Onlinestatus {0} wird gesendet...");
            CommandSetHostIsOnline command = new CommandSetHostIsOnline(this, pIsOnline);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
            {
                Log.Info("Online Status erfolgreich gesetzt.");
                // Only a confirmed true value sets IsOnline; sending false never clears it.
                if (pIsOnline)
                    IsOnline = true;
            }
        }

        /// <summary>
        /// Sendet den Zustand des Erfassungs-Systems
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void SetOnlineMode(bool online = true)
        {
            Log.Info($"Onlinestatus {online} wird gesendet...");
            CommandSetOnlineMode command = new CommandSetOnlineMode(this, online);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
            {
                Log.Info("Online Status erfolgreich gesetzt.");

            }
        }
        /// <summary>
        /// Aktiviert die Zugangsrelais am Gerät
        /// </summary>
        /// <param name="no">1 oder 2</param>
        /// <param name="timeInSec">Zeitlänge, wie lange das Relais aktiviert wird in secs</param>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void ActivateRelais(int no, Int16 timeInSec)
        {
            Log.Info("Relais {0} wird für {1} sek. aktiviert...", no, timeInSec);
            CommandActivateRelais command = new CommandActivateRelais(this, no, timeInSec);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Ack übermittelt.");

            // After sending, the terminal status is read back, and a missing confirmation is only
            // logged, not thrown.
            CommandGetTerminalStatus statCommand = new CommandGetTerminalStatus(this);
            SendCommandAndReceive(statCommand);
            Log.Info(statCommand.Return);
            if (statCommand.Ack != Ack.CONFIRMATION)
                Log.Error("Relais nicht aktiviert.");
        }
        /// <summary>
        /// Ruft die Statistik des Gerätes ab
        /// </summary>
        /// <param name="type">Statistiktyp (Tageswerte/Gesamtsummen)</param>
        /// <param name="read">Lesefunktionen</param>
        /// <param name="write">Schreibfunktionen</param>
        /// <param name="erasePage">Löschen des Speichers</param>
        /// <param name="error">Fehleranzahl</param>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void GetStatistic(StatisticType type, out int read, out int write, out int erasePage, out int error)
        {
            Log.Info("Statistic wird ausgelesen...");
            CommandGetStatistic command = new CommandGetStatistic(this, type);
            SendCommandAndReceive(command);
            Log.Info(command.Return.ToString());
            read = command.Return.Read;
            write = command.Return.Write;
            erasePage = command.Return.ErasePages;
            error = command.Return.Errors;
        }
        /// <summary>
        /// Setzt die interne Uhr des Gerätes
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void SetTime(DateTime dateTime)
        {
            Log.Info("Datum {0} wird gesetzt...", dateTime.ToString("dd.MM.yyyy HH:mm:ss"));
            CommandSetTime command = new CommandSetTime(this, dateTime);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Neue Datum übermittelt.");

            CommandGetTerminalStatus statCommand = new CommandGetTerminalStatus(this);
            SendCommandAndReceive(statCommand);
            Log.Info(statCommand.Return);
            if (statCommand.Ack != Ack.CONFIRMATION)
                Log.Error("Zeit nicht übernommen.");
        }


        /// <summary>
        /// Setzt die erste Firmenzeile des Gerätes
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void SetCompanyName(string company = null, string app = null)
        {
            if (Dbo != null && String.IsNullOrEmpty(company) && string.IsNullOrEmpty(app))
            {
                using (var db = ((IAccDeviceApplication)DevApp).GetDbContext())
                {
                    foreach (var line in db.tblDEVICE_DISPLAYLINE.Where(line => line.refDevice == Dbo.Id).ToArray())
                    {
                        if (line.LineNo == 1)
                        {
                            company = line.TextLeft;
                            app = line.TextRight;
                        }
                    }
                }
            }
            Log.Info("Texte {0} und {1} werden übernommen...", company, app);
            // Both texts are encoded as ASCII, and a missing confirmation is not treated as an
            // error.
            CommandSetFirstLineText command = new CommandSetFirstLineText(this, company, app, Encoding.ASCII);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Neue Zeile übernommen.");
        }

        /// <summary>
        /// Bereitet die Übertragung der Personendaten zum Gerät vor
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitPersonBegin()
        {
            Log.Info("Personen werden übertragen...");
            CommandSendPersonBegin command = new CommandSendPersonBegin(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Personenübertragung kann beginnen.");
            else
                throw new AcknowledgeException(command.Ack);
        }
        /// <summary>
        /// Bereitet die Übertragung der Personendaten ab
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitPersonEnd()
        {
            Log.Info("Personenübertragung wird beendet...");
            CommandSendPersonEnd command = new CommandSendPersonEnd(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Personenübertragung beendet.");
            else
                throw new AcknowledgeException(command.Ack);
        }
        /// <summary>
        /// Überträgt eine Person an das Gerät
        /// </summary>
        /// <param name="person">Personendatensatz</param>
        /// <param name="main_access">Hauptzugang</param>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitPerson(ResponseSendPersonContainer person, tblACCESS_KEY main_access)
        {
            // A null person or access key returns silently without sending anything.
            if (person == null || main_access == null) return;
            Log.Info($"Person {person.Person.Firstname} {person.Person.Surname} wird übertragen...");
            CommandSendPerson command = new CommandSendPerson(this, person, main_access);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Person erfolgreich übertragen.");
            else
                throw new AcknowledgeException(command.Ack, "Person nicht übertragen.");
        }
        /// <summary>
        /// Bereitet die Übertragung der Projekte zum Gerät vor
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitProjectBegin()
        {
            Log.Info("Projekte werden übertragen...");
            CommandSendProjectBegin command = new CommandSendProjectBegin(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Projektübertragung kann beginnen.");
            else
                throw new AcknowledgeException(command.Ack);
        }

        /// <summary>
        /// Bereitet die Übertragung der Projekte vor
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitProjectEnd()
        {
            Log.Info("Projektübertragung wird beendet...");
            CommandSendProjectEnd command = new CommandSendProjectEnd(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Projektübertragung beendet.");
            else
                throw new AcknowledgeException(command.Ack);
        }
        /// <summary>
        /// Überträgt ein Projekt an das Gerät
        /// </summary>
        /// <param name="person">Projektendatensatz</param>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitProject(tblPROJECT project)
        {
            if (project == null) return;
            Log.Info($"Projekt {project.Name} wird übertragen...");
            CommandSendProject command = new CommandSendProject(this, project);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Projekt erfolgreich übertragen.");
            else
                throw new AcknowledgeException(command.Ack, "Projekt nicht übertragen.");
        }
        /// <summary>
        /// Bereitet die Übertragung der Abwesenheiten vor
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitAbsenceBegin()
        {
            Log.Info("Abwesenheiten werden übertragen...");
            CommandSendAbsenceBegin command = new CommandSendAbsenceBegin(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Abwesenheitsübertragung kann beginnen.");
            else
                throw new AcknowledgeException(command.Ack);
        }
        /// <summary>
        /// Bereitet die Übertragung der Abwesenheiten vor
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitAbsenceEnd()
        {
            Log.Info("Abwesenheitsübertragung wird beendet...");
            CommandSendAbsenceEnd command = new CommandSendAbsenceEnd(this);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Abwesenheitsübertragung beendet.");
            else
                throw new AcknowledgeException(command.Ack);
        }
        /// <summary>
        /// Sendet eine Abwesenheit an das Gerät
        /// </summary>
        /// <param name="person">Abwesenheitsendatensatz</param>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        public void TransmitAbsence(tblABSENCE absence)
        {
            if (absence == null) return;
            Log.Info($"Abwesenheit {absence.Name} wird übertragen...");
            CommandSendAbsence command = new CommandSendAbsence(this, absence);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Info("Abwesenheit erfolgreich übertragen.");
            else
                throw new AcknowledgeException(command.Ack, "Abwesenheit nicht übertragen.");
        }
        /// <summary>
        /// Liest die erste Buchung aus dem Speicher des Gerätes aus
        /// </summary>
        /// <returns>true wenn es eine Buchung gibt</returns>
        public bool ReadBooking(bool first)
        {
            Log.Info((first ? "Erste" : "Nächste") + " Buchung aus dem Speicher wird ausgelesen...");
            // The flag selects the first stored booking or the next one after the previous read; a
            // reply without a booking returns false, which ends a read loop.
            CommandGetBooking command = new CommandGetBooking(this, first);
            SendCommandAndReceive(command);
            if (command.Result.Booking == null)
            {
                Log.Info("Keine Buchung vorhanden.");
                return false;
            }
            Log.Info(command.Result.ToString());
            try
            {
                Log.Info("Buchung wird übernommen...");

                // The booking is stored with a flag that is true only for type Comming; a storage
                // failure is logged and passed on, so the caller stops reading.
                DevApp.AddBooking(this,
                    command.Result.Booking.CardNo,
                    command.Result.Booking.Time,
                    command.Result.Booking.ProjectNo,
                    command.Result.Booking.Reason,
                    command.Result.Booking.Value,
                    command.Result.Booking.Type == BookingType.Comming);
            }
            catch (Exception exp)
            {
                Log.Info(exp, "Buchung konnte nicht übernommen werden.");
                throw;
            }
            return true;
        }



        /// <summary>
        /// Sendet eine Updatedatei an das Bediengerät
        /// </summary>
        /// <param name="path">Pfad zu den Dateien</param>
        /// <param name="updateModul">Updatemodul</param>
        /// <param name="filename">Updatedatei</param>
        /// <param name="signfilename">Updatesignatur</param>
        /// <exception cref="InvalidDataException">Dateien entsprechen nicht den Anforderungen</exception>
        public void SendUpdate(string path, UpdateModul updateModul, string filename, string signfilename)
        {
            Log.Info($"Modul {updateModul.ToString()}, UpdatePath {path}");

            // Eingaben prüfen und zulässigkeit berechnen
            Log.Info("Updatedaten werden eingelesen.");
            // An empty update file is refused before anything is sent to the device.
            byte[] update = File.ReadAllBytes(Path.Combine(path, filename));
            if (update == null || update.Length == 0) throw new InvalidDataException("update file");

            // Module stoppen
            Log.Info("Module werden gestoppt.");
            CommandSendStopModuls commandStop = new CommandSendStopModuls(this);
            SendCommandAndReceive(commandStop);
            if (commandStop.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Module können nicht gestoppt werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }


            // Sensor Update aktivieren
            if (updateModul == UpdateModul.Sensor
                || updateModul == UpdateModul.RFID_Sensor)
            {
                Log.Info("Sensor Modul wird gestartet.");
                CommandSendStartSensorModul sensorStart = new CommandSendStartSensorModul(this, false);
                SendCommandAndReceive(sensorStart);
                if (sensorStart.Ack != Ack.CONFIRMATION)
                {
                    Log.Info("Sensor Modul kann nicht gestartet werden.");
                    throw new AcknowledgeException(commandStop.Ack);
                }
            }
            else if (updateModul == UpdateModul.Sensor2
                || updateModul == UpdateModul.RFID_Sensor2)
            {
                Log.Info("Sensor 2 Modul wird gestartet.");
                CommandSendStartSensorModul sensorStart = new CommandSendStartSensorModul(this, true);
                SendCommandAndReceive(sensorStart);
                if (sensorStart.Ack != Ack.CONFIRMATION)
                {
                    Log.Info("Sensor 2 Modul kann nicht gestartet werden.");
                    throw new AcknowledgeException(commandStop.Ack);
                }
            }

            // Updatestart
            Log.Info("Datenlänge wird übertragen.");
            CommandSendUpdateBegin commandStart = new CommandSendUpdateBegin(this, updateModul, update.Length);
            SendCommandAndReceive(commandStart);
            if (commandStart.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Update kann nicht gestartet werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }
            // Updatedaten übertragen
            int pos = 0;
            // Sends the image in blocks of at most 256 bytes, for example 600 bytes as 256, 256
            // and 88, and stops at the first block that is not confirmed.
            while (pos < update.Length)
            {
                int len = Math.Min(256, update.Length - pos);
                Log.Info("{0} von {1} Bytes...", pos + len, update.Length);
                CommandSendUpdate command = new CommandSendUpdate(this, updateModul, update, pos, len);
                SendCommandAndReceive(command);
                pos += len;
                if (command.Ack != Ack.CONFIRMATION)
                {
                    Log.Info("Update Daten können nicht gesendet werden.");
                    throw new AcknowledgeException(commandStop.Ack);
                }
            }
            // Updatesignatur lesen
            Log.Info("Signatur wird eingelesen.");
            byte[] signature = File.ReadAllBytes(Path.Combine(path, signfilename));
            if (signature == null || signature.Length == 0) throw new InvalidDataException("sign file");

            // Updatesignatur 1. erilesen
            Log.Info("Signatur Teil 1. wird übertragen");
            // The signature is sent in two parts, chosen by the flag true for part 1 and false for
            // part 2.
            CommandSendUpdateSign commandSign = new CommandSendUpdateSign(this, updateModul, signature, true);
            SendCommandAndReceive(commandSign);
            if (commandSign.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Updatesignatur kann nicht gesendet werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }
            // Updatesignatur 2. erilesen
            Log.Info("Signatur Teil 2. wird übertragen");
            commandSign = new CommandSendUpdateSign(this, updateModul, signature, false);
            SendCommandAndReceive(commandSign);
            if (commandSign.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Updatesignatur 2 kann nicht gesendet werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }
            // Waits two seconds before the end command asks the device to check the update.
            Thread.Sleep(2000);
            // Update Ende (Prüfung und Übernahme)

            CommandSendUpdateEnd commandEnd = new CommandSendUpdateEnd(this, updateModul);

            SendCommandAndReceive(commandEnd);
            if (commandEnd.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Update kann nicht beendet werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }
            // For RFID_Sensor2 the method ends after the end command, without the flash wait or
            // the restart.
            if (updateModul == UpdateModul.RFID_Sensor2)
                return;

            Log.Info("Flash - Schreiben...");
            // Waits 20 seconds for the flash write before asking for a restart.
            Thread.Sleep(20000);

            CommandRestart commandReset = new CommandRestart(this);
            SendCommandAndReceive(commandReset);
            if (commandReset.Ack != Ack.CONFIRMATION)
            {
                Log.Info("Restart kann nicht ausgeführt werden.");
                throw new AcknowledgeException(commandStop.Ack);
            }

            // Bei RFID Sensor Updates wird von der MB90574 aus ein Reset ausgelöst
            // und die Verbindung geht verloren. Es folgt kein Acknowledge.
            CommandDummyAfterRestart commandReset2 = new CommandDummyAfterRestart(this);
            SendCommandAndReceive(commandReset2);
        }


        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the host public key to a device that has no key yet; a refusal is not treated as
        /// an error, and the crypto activation that follows goes ahead either way.
        /// </summary>
        private void InitialiseAccKey(byte[] publicKey)
        {
            Log.Fatal("Neuer ZuKo Schlüssel wird gesetzt...");
            CommandSetAccKey command = new CommandSetAccKey(this, publicKey);
            SendCommandAndReceive(command);
            if (command.Ack == Ack.CONFIRMATION)
                Log.Fatal("Neuer ZuKo Schlüssel erfolgreich übernommen.");
        }
        /// <summary>
        /// Aktivierung der Verschlüsselung im Gerät und auch auf der Clientseite
        /// </summary>
        /// <exception cref="AcknowledgeException">Falscher LRC</exception>
        /// <exception cref="NotSupportedException">Funktion nicht unterstützt</exception>
        private void ActivateCryptoFunctions()
        {
            Log.Info("Crypto Funktionen werden aktiviert...");
            CommandActivateCrypto command = new CommandActivateCrypto(this);
            SendCommandAndReceive(command);
            Log.Info("Session wird entschlüsselt...");
            // The device sends the session key in encrypted form; DecryptSessionKey must produce
            // exactly 16 bytes, otherwise ArgumentException is thrown and no AES session is
            // created.
            DecryptSessionKey(command.CryptedSession);
            if (SessionKey == null || SessionKey.Length != 16)
                throw new ArgumentException("invalid session decryption");
            InitAES(SessionKey);
        }

        /// <summary>
		/// übersetzt eine Befehlstruktur in ein Datenarray
		/// </summary>
		/// <param name="pdu">Befehlstruktur</param>
		/// <returns>Datenarray</returns>
        protected override byte[] ToSendArray(TelegramMB90574<MB90574Based> pdu) {
			// Datenlänge ohne LRC-Byte
			int dataLength = pdu.Length;
            // The length written to the header is taken before encryption, so the receiver can
            // strip the padding that Encrypt adds.
            byte[] data = pdu.ToArray();
            // bei Acknowledge -> gesammtes Frame zurückgeben
            if (pdu is ResultACK || pdu is CommandReset) return data;
            // Datenbytes bei Transport verschlüsseln
            data = Encrypt(data);
            // Datenarray der Übertragungseinheit
            List<byte> frame = new List<byte>() { 0x52, (byte)pdu.Target };	// Kopf
			// Datenlänge ohne LRC und ohne Vorspann
			frame.AddRange(BitConverter.GetBytes((UInt16)dataLength));	// Länge ohne LRC!
            // Frame layout: header byte 0x52, target byte, the 16-bit plain length, then the
            // payload, encrypted while a session exists.
            frame.AddRange(data);   // Datenbytes der Frame einfügen
            return frame.ToArray();
		}

        /// <summary>
		/// entschlüsselt das Datenarray empfangener Frames und gibt ein entschlüssles Datenarray oder ein "CONFIRMATION" zurück.
		/// </summary>
		/// <param name="data">Datenarray der empfangenen Frame</param>
		/// <returns>Datenarray des Bedinggerätes oder bei "CONFIRMATION" als [0]</returns>
		/// <exception cref="AcknowledgeException">Exception mit falschem LRC</exception>
		protected override byte[] FromReceiveArray(byte[] data) {
			// Checks the 0x52 header and the length field, decrypts the payload, and turns an
			// empty or single zero payload into a confirmation telegram.
			int dataLength = 0;
			if(data == null  || data.Length < 4)	// Längenprüfung Frame
                throw new AcknowledgeException(Ack.LEN_ERROR);	
            // A four-byte frame with 0xFF as its second byte and zero length is reported as a
            // communication error from the device.
            if (data.Length == 4 && data[0] == 0x52 && data[1] == 0xFF && data[2] == 0x00 && data[2] == 0x00)
            {
                Log.Fatal("Kommunikationsfehler! Gerät {0}", ToString());
                throw new AcknowledgeException(Ack.LRC_ERROR);
            }
            if (data[0] != 0x52)     // Erkennungszeichen
            { 
                Log.Fatal("Falsches Paket! Gerät {0}", ToString());
                throw new AcknowledgeException(Ack.LRC_ERROR);
            }

            dataLength = BitConverter.ToInt16(data, 2);
            // A length that differs from the payload size is accepted only with an active session
            // and a payload that is a multiple of 16, for example length 20 with 32 received
            // bytes.
            if (dataLength < 0 || dataLength != data.Length - 4)
                if (!(UseCryptFeatures && dataLength > 0 && (data.Length - 4) % 16 == 0))
                    throw new AcknowledgeException(Ack.LEN_ERROR);  // Längenfehler

            // Datenbytes entschlüssel...
            byte[] d = new byte[data.Length - 4];
            Array.Copy(data, 4, d, 0, d.Length);
            // Decrypt cuts the payload back to the header length, so padding never reaches the
            // request classes.
            data = Decrypt(d, dataLength);

            if (data.Length == 0 || (data.Length == 1 && data[0] == 0))
            {
                // Acknowledge erstellen
                Log.Info("Ack: {0}", Ack.CONFIRMATION);
                // An empty or single zero payload is turned into a confirmation telegram, so
                // callers handle it like any other acknowledgement.
                return new ResultACK(this, Ack.CONFIRMATION).ToArray();
            }
            return data;
        }
        #endregion
    }
}

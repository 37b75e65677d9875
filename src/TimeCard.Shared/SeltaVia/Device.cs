using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using SeltaVia.Connection;
using SeltaVia.mb90574based;

namespace SeltaVia
{
    /// <summary>
    /// Base for one networked device: owns its channel, its queue of pending commands and the
    /// attached readers, and raises access-control, session-key and state events.
    /// </summary>
    public abstract class Device : IDisposable
    {
        public readonly IDeviceApplication DevApp;

        public byte[] DeviceID { get; set; }
        public TransponderType TypeKey { get; set; }
        public System.Version Version { get; set; }
        public NLog.Logger Log { get; private set; }
        public tblDEVICE Dbo { get; set; }
        public string IP { get; set; }
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Maps the stored database type to the communication type; ZetBBa becomes ZetBBa_DS and
        /// AccessBox becomes ABOX1, and any other stored type yields Unknow. Dbo must be set before
        /// this is read.
        /// </summary>
        public DeviceType Type
        {
            get
            {
                switch (Dbo.GetTypeAsEnum())
                {
                    case Brabenia.TimeCard.EntityFramework.DeviceType.ZetBBa: return DeviceType.ZetBBa_DS;
                    case Brabenia.TimeCard.EntityFramework.DeviceType.Select: return DeviceType.Select;
                    case Brabenia.TimeCard.EntityFramework.DeviceType.AccessBox: return DeviceType.ABOX1;
                    case Brabenia.TimeCard.EntityFramework.DeviceType.AAIpHub: return DeviceType.AA_IP_HUB;
                    case Brabenia.TimeCard.EntityFramework.DeviceType.UZLanModul: return DeviceType.UZ_LAN_MODUL;
                    default: return DeviceType.Unknow;

                };
            }
        }
        public DeviceChannel Connection { get; private set; }
        /// <summary>
        /// Keyed by EndDevice.Name, so two readers with the same name cannot both be held.
        /// </summary>
        public Dictionary<string, EndDevice> EndDevices = new Dictionary<string, EndDevice>();
        public Queue<object> Commands = new Queue<object>();
        /// <summary>
        /// Set only by DecryptSessionKey; null until a handler has supplied a decrypted key.
        /// </summary>
        protected byte[] SessionKey { get; private set; }

        /// <summary>
        /// The channel is required: its Ip is read here, so a null connection throws before the
        /// object is usable.
        /// </summary>
        public Device(IDeviceApplication app, Brabenia.TimeCard.EntityFramework.tblDEVICE dbo, DeviceChannel connection)
        {
            DevApp = app;

            Dbo = dbo;
            ApplicationName = app.Name;
            ApplicationVersion = app.Version;

            IsDisposed = false;
            // Logger is chosen per database record, so each device writes to its own log stream.
            Log = NLog.LogManager.GetLogger(Dbo.GetLoggerName());

            this.Connection = connection;
            Log.Info("Geräteobjekt vom Typ {0} wurde erstellt.", Dbo.GetTypeAsEnum().ToString());
            IP = connection.Ip.ToString();

            TypeKey = TransponderType.Unknow;
            Version = new System.Version();
        }


        /// <summary>
        /// Can be called more than once; only the first call clears state and releases the channel,
        /// later calls only log again.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                this.Clear();

                if (this.Connection != null && !this.Connection.IsDisposed)
                {
                    this.Connection.Dispose();
                }

                this.Connection = null;
            }
            Log.Info("Geräteobjekt vom Typ {0} wurde disposed.", Dbo.GetTypeAsEnum().ToString());
            IsDisposed = true;

        }

        /// <summary>
        /// Entfernt alle Commands, die in der Queue noch abgearbeitet werden müssen.
        /// </summary>
        public virtual void Clear()
        {
            Commands.Clear();
            EndDevices.Clear();
        }

        /// <summary>
        /// Fügt dem Device ein Command hinzu
        /// </summary>
        /// <param name="cmd"></param>
        public bool EnqueCommand(CommandMB90574<MB90574Based> cmd)
        {
            if (Commands.Count == 0)  // exactly once setting
            {
                Commands.Enqueue(cmd);
                return true;
            }
            else
            {
                // Assumes every queued object is a PDU; anything else makes this cast throw.
                var pdu = (PDU)Commands.Peek();

                // Structural comparison compares the byte arrays element by element, not by
                // reference.
                if (!System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(pdu.bytes.ToArray(), cmd.bytes.ToArray()))
                {
                    Commands.Enqueue(cmd); // new or changed  setting 

                    return true;
                }
                else
                {
                    return false;  // exactly once setting
                }
            }
        }


        public abstract void Communicate();



        #region Events

        #region AccessControl

        /// <summary>
        /// Liest die ECDH-Session aus (wenn angegeben) und fragt nach, ob ein AA einen Public Key hat.
        /// Wenn ja, wird der Public Key zurückgeliefert.
        /// </summary>
        /// <returns></returns>
        public event AccEventHandler AccEvent;
        /// <summary>
        /// Returns false with a null key when no handler is attached. The key is passed on only
        /// when a handler marks the device as an access terminal.
        /// </summary>
        protected bool IsAccessControlDevice(out byte[] PublicKey)
        {
            PublicKey = null;

            if (this.AccEvent == null) return false;

            
            // Frage nach, ob AccessControl
            AccEventArgs args = new AccEventArgs();
            AccEvent(this, args);  // könnte auch den Public Key liefern.

            if (args.IsAccTerminal)
                PublicKey = args.PublicKey;

            return args.IsAccTerminal;
        }



        /// <summary>
        /// Liest die sessionID aus und entschlüsselt den SessionKey
        /// für den AES-Encryptor.
        /// </summary>
        /// <param name="data"></param>
        public event AccSessionDecryptEventHandler AccSessionDecryptEvent;
        /// <summary>
        /// Clears the previous key first, so with no handler attached, or a handler that leaves
        /// DecryptedKey unset, SessionKey ends up null.
        /// </summary>
        protected void DecryptSessionKey(byte[] data)
        {
            this.SessionKey = null;
            if (this.AccSessionDecryptEvent == null) return;

            // Frage nach, ob AccessControl
            AccSessionDecryptEventArgs args = new AccSessionDecryptEventArgs(data);
            this.AccSessionDecryptEvent(this, args);  // Entschlüsselt den Sessionkey

            this.SessionKey = args.DecryptedKey;
             
        }

        #endregion


        /// <summary>
        /// Sendet einen Event, wenn ein End Device zur Liste hinzugefügt wurde
        /// </summary>
        public event EndDeviceEventHandler AddPairedDevice;

        /// <summary>
        /// Sendet einen Event, wenn für eine Lesereinheit eine Firmware Abfrage erfolgreich war
        /// </summary>
        public event EndDeviceEventHandler DeviceVersion;
        
        /// <summary>
        /// Wird von SendStartEvent() ausgelöst
        /// </summary>
        public event EventHandler Started;
        
        /// <summary>
        /// Wird von SendStopEvent() ausgelöst
        /// </summary>
        public event EventHandler Stopped;
        
        /// <summary>
        /// Wird vom Device Communicate() ausgelöst
        /// </summary>
        public event DeviceStateEventHandler Communicated;

        #endregion
        #region Methods

        /// <summary>
        /// Wert der die Zeit zwischen die Kommunikationen beschreibt. Sie gibt auch immer die Zeit für den nächste Thread sleep Aufruf aus.
        /// </summary>
        /// <returns></returns>
        public int GetPoolingIntervalInSec()
        {
            // Throws once Dispose has run, because Connection is then null.
            return this.Connection.PoolingIntervalInSec;
        }

        internal string ApplicationName { get; private set; }
        internal System.Version ApplicationVersion { get; private set; }


        /// <summary>
        /// Setzt die Liste von End Devices zurück.
        /// </summary>
        internal virtual void ResetEndDevices()
        {
            this.EndDevices.Clear();
        }

        /// <summary>
        /// Lässt ein End Device zur Liste hinzufügen.
        /// </summary>
        /// <param name="endDevice"></param>
        internal virtual void AddEndDevice(EndDevice endDevice)
        {
            // Dictionary.Add throws on a duplicate name, and a null name also throws; in both
            // cases no event is raised.
            this.EndDevices.Add(endDevice.Name, endDevice);

            if (this.AddPairedDevice != null)
                this.AddPairedDevice(this, new EndDeviceEventArgs(endDevice));
        }

        /// <summary>
        /// Lässt einem End Device eine Device Version zuordnen
        /// </summary>
        /// <param name="endDevice"></param>
        internal virtual void SetDeviceVersion(EndDevice endDevice)
        {
            if (this.DeviceVersion != null)
                this.DeviceVersion(this, new EndDeviceEventArgs(endDevice));
        }

        internal virtual void SendStartEvent()
        {
            if (this.Started != null)
                this.Started(this, new EventArgs());
        }
        internal virtual void SendStopEvent()
        {
            if (this.Stopped != null)
                this.Stopped(this, new EventArgs());
        }

        internal virtual void SendCommunicateEvent(Exception exc = null)
        {
            if (this.Communicated != null)
                this.Communicated(this, new DeviceStateEventArgs(exc));
        }

        /// <summary>
        /// Interface Methode zum senden aktionen an das Gerät
        /// </summary>
        /// <param name="action"></param>
        /// <param name="obj_1"></param>
        /// <param name="obj_2"></param>
        public abstract void SendAction(tblDEVICE.Action action, object obj_1 = null, object obj_2 = null);

        /// <summary>
        /// Holt Remote Procedure Calls
        /// </summary>
        public abstract void GetCommand();

        /// <summary>
        /// Überprüft ob eine Thread für eine Berechnung gerade ausgeführt wird.
        /// </summary>
        /// <returns></returns>
        public abstract bool IsCalculationRunning();

        public virtual Version GetComponentVersion(DeviceComponent component)
        {
            return null;
        }

        #endregion
        #region Helpers
        public static string DeviceTypeName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Bonobox: return "BRANETOR";
                case DeviceType.ZetBB: return "ZET-BB";
                case DeviceType.ZetBBa_DS: return "ZET-BBa DS";
                case DeviceType.ZetBBa_RO: return "ZET-BBa RO";
                case DeviceType.ZetBBa_CA: return "ZET-BBa CA";
                case DeviceType.ABOX1 : return "ABOX1";
                case DeviceType.MTTime: return "Kernel MT";
                case DeviceType.Select: return "Select";
                case DeviceType.Terminal3 : return "Terminal 3";
                case DeviceType.AA_IP_HUB : return "Assa Abloy IP Hub";
                case DeviceType.UZ_LAN_MODUL : return "Uhlmann & Zacher LAN Modul";
                default: return "Unbekannt";
            }
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;
namespace SeltaVia.mb90574based
{
    /**
     * \brief Result returns the terminal state for a application
     */
    public class ResultTerminalStatus : ResultMB90574<MB90574Based, CommandGetTerminalStatus>
    {
        /// <summary>
        /// Offset added to a nonzero State for the trace text, e.g. State 5 is shown as "Terminal
        /// error: 172005".
        /// </summary>
        public static int BRABENIA_ERR_TERMINAL_BASE = 172000;

        /**
         * \brief Return the states errorcode
         */
        public int State { get; private set; }

        #region public
        // create a Telegram from result from user
        public ResultTerminalStatus(CommandGetTerminalStatus cmd, byte[] data)
            : base(cmd, data)
        {
            // Zero means OK; null or empty data leaves State at 0.
            State = 0;
            if (data != null && data.Length >= 1)
            {
                // A 2-byte reply is read as Int16 and any other length as Int32, in machine byte
                // order; ToInt32 throws ArgumentException for 1 or 3 bytes.
                if (data.Length == 2)
                {
                    State = BitConverter.ToInt16(data, 0);
                }
                else
                {
                    State = BitConverter.ToInt32(data, 0);
                }
            }
        }

        /**
         * \brief returns a text for traceing
         */
        public override string ToString()
        {
            if (State != 0)
                return string.Format("Terminal error: {0}", BRABENIA_ERR_TERMINAL_BASE + State);
            else
                return "OK";
        }
        #endregion
    }

    /// Result returns the Terminal Version for an app
    public class ResultZetBBVersionType : ResultMB90574<MB90574Based, CommandGetZetBBVersion>
    {
        /// The (original) messagetext from terminal
        /// For a Branetor terminal it is something
        /// like ZET-BB/1.09.10/3.17.0/1.16.3 - RO
        public string VersionMessage { get; private set; }

        /// The type of Branetor terminal
        public DeviceType DevType { get; private set; }

        /// Terminal kernelversion
        public System.Version VersionKernel { get; private set; }

        /// Terminal applicationversion
        public System.Version VersionApplication { get; private set; }

        public System.Version VersionRFIDIntern { get; private set; }

        #region constructor
        public ResultZetBBVersionType(CommandGetZetBBVersion cmd, byte[] data)
            : base(cmd, data)
        {
        }
        #endregion

        /**
         * \brief Makes the result structure from the data
         */
        public override void Parse(byte[] data)
        {
            // Shorter input throws before any field is reset, so the previous values stay in
            // place.
            if (data == null || data.Length < 9)
            {
                throw new ArgumentException("invalid bonobox version data");
            }

            /// message have at lease 9chars, so it must be original bonobox 
            VersionMessage = new ASCIIEncoding().GetString(data).TrimEnd('\0');

            // Reset first, so "NOT ZET-BB" or an empty message leaves DevType Unknow and all
            // versions null.
            DevType = DeviceType.Unknow;
            VersionKernel = null;
            VersionApplication = null;
            VersionRFIDIntern = null;

            /// get all version parts 
            if (!string.IsNullOrEmpty(VersionMessage) && !VersionMessage.Equals("NOT ZET-BB"))
            {
                // Fields are split on '/': the type name, then the kernel version, the application
                // version and, for some types, the RFID version.
                var parts = VersionMessage.Split('/');

                // With three or more parts, the first part must match a known type name exactly,
                // otherwise Parse throws.
                if (parts.Length >= 3)
                {
                    if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.ZetBBa_RO)))
                        DevType = DeviceType.ZetBBa_RO;
                    else if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.ZetBBa_CA)))
                        DevType = DeviceType.ZetBBa_CA;
                    else if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.ABOX1)))
                        DevType = DeviceType.ABOX1;
                    else if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.MTTime)))
                        DevType = DeviceType.Select;
                    else if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.ZetBBa_DS)) || parts[0].Equals("ZET-BBA"))
                        DevType = DeviceType.ZetBBa_DS;
                    else
                        throw new ArgumentException(string.Format("Unkonw terminal type {0}", parts[0]));

                    // The System.Version constructor throws on text that is not a numeric version,
                    // so a malformed part aborts Parse.
                    VersionKernel = new Version(parts[1]);
                    VersionApplication = new Version(parts[2]);

                    // The fourth part is read only for ZetBBa_DS; other types leave
                    // VersionRFIDIntern null.
                    if (DevType == DeviceType.ZetBBa_DS && parts.Length >= 4)
                        VersionRFIDIntern = new Version(parts[3]);
                }
                else if (parts[0].Equals(SeltaVia.Device.DeviceTypeName(DeviceType.MTTime)))
                {
                    // This short form needs at least two parts, because parts[1] is read; the
                    // application version becomes 0.0.
                    DevType = DeviceType.Select;
                    VersionKernel = new Version(parts[1]);
                    VersionApplication = new Version();
                }
            }

            // Runs last, after this class has filled its own fields.
            base.Parse(data);
        }

        /// returns a text for logging
        public override string ToString()
        {
            // When DevType is None the raw message is returned; the RFID version is appended only
            // for ZetBBa_DS.
            return DevType != DeviceType.None ? string.Format("{0} Version {1}{2}", SeltaVia.Device.DeviceTypeName(DevType), VersionApplication,
                DevType == DeviceType.ZetBBa_DS ? ", RFID " + VersionRFIDIntern : "") : VersionMessage;
        }
    }

    /// Base class for all telegram based on mb90574 chip
    public abstract class TelegramMB90574<T> : Telegram<T> where T : MB90574Based
    {
        /// Used terminal application
        public TargetApp Target { get; protected set; }

        /// Telegram ack
        public Ack Ack { get; set; }

        #region constructor
        /// <summary>
        /// Defaults to the application target unless a caller names another.
        /// </summary>
        public TelegramMB90574(T device, TargetApp target = TargetApp.ID_APPLIC)
            : base(device)
        {
            Target = target;
        }
        #endregion

        /// Standard buffer lenth of MB90574 data
        public static int ONLINE_BUFLEN = 160;

        /// Maximal Datalen of MB90574 data
        public static uint ONLINE_MAXDATA = 146;
    }

    /// Base class for MB90574 Notification
    public abstract class NotificationMB90574<T> : TelegramMB90574<T> where T : MB90574Based
    {
        #region constructor
        protected NotificationMB90574(T device, TargetApp target = TargetApp.ID_APPLIC)
            : base(device, target)
        {
            Log.Info("Notification wird erstellt...");
        }

        /// Create a notification from the buffer (from terminal)
        protected NotificationMB90574(T device, byte[] data, TargetApp target = TargetApp.ID_APPLIC)
            : this(device, target)
        {
            Parse(data);
        }
        #endregion

        /// <summary>
        /// Notifications get no reply; null tells the caller to send nothing.
        /// </summary>
        internal override Telegram<T> CreateResponse()
        {
            return null;
        }
    }

    /// Base class for MB90574 Result (to a Command)
    public abstract class ResultMB90574<T, C> : TelegramMB90574<T> where T : MB90574Based where C : CommandMB90574<T>
    {
        public C Command { get; private set; }
        #region constructor
        /// <summary>
        /// Parse is called here in the base constructor, before any derived constructor body runs,
        /// so Parse overrides must not depend on fields set there.
        /// </summary>
        protected ResultMB90574(C cmd, byte[] data, TargetApp target = TargetApp.ID_APPLIC)
            : base(cmd.Device, target)
        {
            // save the command
            this.Command = cmd;

            // Generate result structure from result buffer
            Parse(data);
        }
        #endregion

        internal override Telegram<T> CreateResponse()
        {
            return null;
        }
    }

    /// Base class for all MB90574 Commands
    public abstract class CommandMB90574<T> : TelegramMB90574<T> where T : MB90574Based
    {
        #region constructor
        protected CommandMB90574(T device, TargetApp target = TargetApp.ID_APPLIC)
            : base(device, target)
        { }
        #endregion

        /// Parse & process the result of MB90574 commands
        internal override void ParseResult(byte[] data)
        {
            // A single 0x55 byte counts as confirmation; any other reply, including null, is
            // handed to ResultACK.
            if (data != null && data.Length == 1 && data[0] == 0x55)
            {
                // final prog acked
                this.Ack = Ack.CONFIRMATION;
            }
            else
            {
                // final prog answer with a control frame
                new ResultACK(this.Device, data);
            }
        }
    }

    /// Base class for all MB90574 response
    public abstract class ResponseMB90574<T> : TelegramMB90574<T> where T : MB90574Based
    {
        #region Variables
        /// The request of the response
        public RequestMB90574<T> Request { get; private set; }

        /// The message number
        public int Number { get; protected set; }

        /// Function identifier
        public short Function { get; protected set; }

        /// 1.Paramter for executing a function
        public int Param_1 { get; protected set; }
        /// 2.Paramter for executing a function
        public int Param_2 { get; protected set; }
        #endregion
        #region constructor
        /// Construct a response message from a request
        protected ResponseMB90574(RequestMB90574<T> request)
            : base(request.Device)
        {
            // The header is copied so the response echoes the request's number, function and both
            // parameters.
            this.Request = request;
            this.Number = Request.Number;
            Function = Request.Function;
            Param_1 = Request.Param_1;
            Param_2 = Request.Param_2;
        }
        #endregion

        internal override Telegram<T> CreateResponse()
        {
            return null;
        }

        #region internal
        /// Makes the result with head informations from member and the datas
        protected byte[] GenerateResultWithHeader(byte[] data = null)
        {
            var result = new List<byte>();
            // Header is 4+2+4+4 = 14 bytes in BitConverter (machine) order, the same layout that
            // RequestMB90574 decodes.
            result.AddRange(BitConverter.GetBytes(Number));
            result.AddRange(BitConverter.GetBytes(Function));
            result.AddRange(BitConverter.GetBytes(Param_1));
            result.AddRange(BitConverter.GetBytes(Param_2));
            if (data != null)
            {
                result.AddRange(data);
            }

            // Pads with zeros up to ONLINE_BUFLEN (160); longer results are not truncated.
            if (result.Count < ONLINE_BUFLEN)
                result.AddRange(new byte[ONLINE_BUFLEN - result.Count]);

            return result.ToArray();
        }
        #endregion
    }

    /// Base class for all MB90574 Requests
    public abstract class RequestMB90574<T> : TelegramMB90574<T> where T : MB90574Based
    {
        #region Variables
        /// The message number
        public int Number { get; protected set; }

        /// Function identifier
        public short Function { get; protected set; }

        /// 1.Paramter for executing a function
        public int Param_1 { get; protected set; }
        /// 2.Paramter for executing a function
        public int Param_2 { get; protected set; }
        #endregion

        #region constructor
        /// Construct a command from a buffer
        protected RequestMB90574(T device, byte[] data) :
            base(device)
        {
            // The 14-byte header (number, function, two parameters) is mandatory.
            if (data == null || data.Length < 14)
                throw new InvalidDataException("online MB90574 request data");

            // Decoded explicitly as little-endian, independent of machine byte order, e.g. bytes
            // 01 02 00 00 give 513.
            Number = ((int)data[0]) + (((int)data[1]) << 8) + (((int)data[2]) << 16) + (((int)data[3]) << 24);
            Function = (short)(((int)data[4]) + (((int)data[5]) << 8));
            Param_1 = ((int)data[6]) + (((int)data[7]) << 8) + (((int)data[8]) << 16) + (((int)data[9]) << 24);
            Param_2 = ((int)data[10]) + (((int)data[11]) << 8) + (((int)data[12]) << 16) + (((int)data[13]) << 24);
            Log.Debug("Number {0}, Function: {1}, Param 1: {2}, Param 2: {3}", Number, Function, Param_1, Param_2);

            // Parse receives the whole buffer, header included.
            Parse(data);
        }
        #endregion

        internal abstract TelegramMB90574<T> CreateResponse();
    }
}

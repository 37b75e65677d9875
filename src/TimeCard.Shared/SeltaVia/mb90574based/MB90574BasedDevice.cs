using System.Collections.Generic;
using Brabenia.TimeCard.EntityFramework;
using SeltaVia.Connection;
using TcCore.Calculations;

namespace SeltaVia.mb90574based
{
    /// <summary>
    /// Base of the terminals built on the MB90574 controller: the host sends one command at a
    /// time and waits for its answer (SendCommandAndReceive); the subclass frames and unframes the
    /// telegrams (ToSendArray/FromReceiveArray).
    /// </summary>
    public abstract class MB90574Based : BrabeniaDevice
    {
        #region Ctors
        protected MB90574Based(IDeviceApplication app, DeviceType type, DeviceChannel connection, tblDEVICE dbo)
            : base(app, type, connection, dbo)
        {
            UseESC = false;
        }
        #endregion

        /// <summary>
        /// Acknowledges in the older ESC form (1B &lt;ack&gt;) instead of 52 01 &lt;ack&gt; 00.
        /// </summary>
        public bool UseESC { get; protected set; }

        /// <summary>
        /// Absences announced to the terminal by the last SendAbsence request; it then fetches them
        /// by index.
        /// </summary>
        public tblABSENCE[] AbsencesToSend { get; internal set; }

        /// <summary>
        /// Projects still to be fetched by the terminal, the next one first.
        /// </summary>
        public List<tblPROJECT> ProjectsToSend { get; internal set; }

        /// <summary>
        /// Frames a telegram for sending.
        /// </summary>
        protected abstract byte[] ToSendArray(TelegramMB90574<MB90574Based> pdu);

        /// <summary>
        /// Unframes received data; a confirmation comes back as an acknowledge telegram.
        /// </summary>
        protected abstract byte[] FromReceiveArray(byte[] data);

        /// <summary>
        /// Sends a command and waits for the terminal's answer. An acknowledge telegram sets the
        /// command's Ack (the caller decides what a missing confirmation means); any other answer
        /// is the command's result, decoded by its ParseResult, and counts as confirmation. A
        /// command with a follow-up (IWithCommand) sends it right after.
        /// </summary>
        protected internal void SendCommandAndReceive(CommandMB90574<MB90574Based> command)
        {
            Log.Debug("{0} wird gesendet...", command.GetType().Name);
            Connection.Write(ToSendArray(command));
            byte[] data = FromReceiveArray(Connection.Read());

            if (IsAcknowledge(data))
            {
                command.Ack = new ResultACK(this, data).Acknowledge;
                if (command.Ack != Ack.CONFIRMATION)
                    Log.Warn("{0}: Quittung {1}", command.GetType().Name, command.Ack);
            }
            else
            {
                command.ParseResult(data);
                command.Ack = Ack.CONFIRMATION;
            }

            var withCommand = command as IWithCommand<MB90574Based>;
            if (withCommand != null)
            {
                var next = withCommand.GetAfterAckCommand();
                if (next != null)
                    SendCommandAndReceive(next);
            }
        }

        /// <summary>
        /// Whether data is an acknowledge telegram: 1B &lt;ack&gt; with ESC, else 52 00|01 &lt;ack&gt; 00.
        /// </summary>
        private bool IsAcknowledge(byte[] data)
        {
            if (data == null)
                return false;
            if (UseESC)
                return data.Length == 2 && data[0] == 0x1B;
            return data.Length == 4 && data[0] == 0x52 && (data[1] == 0x01 || data[1] == 0x00) && data[3] == 0x00;
        }

        /// <summary>
        /// Asks the database whether the balance calculation is running; the terminal stays
        /// offline meanwhile.
        /// </summary>
        public override bool IsCalculationRunning()
        {
            using (TIMECARDEntities db = DevApp.GetPlainDbContext())
            {
                return DataBaseFunctions.IsCalculationRunning(db);
            }
        }
    }
}

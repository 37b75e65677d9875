namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// ZuKo Befehl, damit die Mechanische Schließanlage Entsperrt wird.
    /// </summary>
    public class DoorOpeningCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Pdu Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.DoorOpeningCommand; }
        }

        /// <param name="open">true= öffnen, false= schließen</param>
        /// <param name="useDefaultIndication">Parameter wird nicht beachtet: immer false verwenden</param>
        /// <param name="timing">Timing der Öffnung</param>
        public DoorOpeningCommand(AAIpHub device, ID groupID, bool open, bool useDefaultIndication, Timing timing)
            : base(device)
        {
            // timing is dereferenced here before any bytes are written, so a null value fails
            // before the command is built.
            Log.Info(" DoorOpeningCommand Mode " + timing.Mode.ToString() + " timing " + timing.TimeIn10Sec);

            bytes.Add((byte)PduID);
            bytes.AddRange(groupID.ToByteArray());
            // Each flag becomes exactly one byte through BooleanAA. The timing bytes close the
            // command.
            bytes.Add(new BooleanAA(open).ToByte()); // true= öffnen, false= schließen
            bytes.Add(new BooleanAA(useDefaultIndication).ToByte());
            bytes.AddRange(timing.ToByteArray());
        }
    }
}

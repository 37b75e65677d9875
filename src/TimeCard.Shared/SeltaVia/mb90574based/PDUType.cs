namespace SeltaVia.mb90574based
{
    /// <summary>
    /// Kommunikationsart, Paket-Typ
    /// </summary>
    public enum PDUSign
    {
        /// <summary>
        /// Ein Datenpaket wird empfangen, darauf muss eine Antwort folgen (NACK).
        /// </summary>
        MAGIC_BYTE = (byte)'R',
        /// <summary>
        /// Escape
        /// </summary>
        ESC = 0x1B,
        /// <summary>
        /// Escape im Datenpaket
        /// </summary>
        ESC_ESC = 0x1B,
        /// <summary>
        /// Start des Datenpaketes, kann ohne weitere Parameter gesendet werden.
        /// </summary>
        ESC_START = 0xAA,
        /// <summary>
        /// Ende des Datenpaketes
        /// </summary>
        ESC_ENDE = 0x55,
        /// <summary>
        /// Erfolgreich gesendetes Datenpaket wird quittiert.
        /// </summary>
        TX_WAIT = 0xCC,
        /// <summary>
        /// Es fand eine Empfangsquittierung für ein einzelnes Block-Paket statt.
        /// </summary>
        ACK_NO_BLOCK = 0xFF,
        /// <summary>
        /// Es fand eine Empfangsquittierung für einen Datenstrom aus einem oder mehreren Paketen statt.
        /// </summary>
        ACK_NO_STREAM = 0xFE,
        /// <summary>
        /// This value is distinct from ESC and ESC_ESC, which share 0x1B as the same byte.
        /// </summary>
        APPLICATION_NBR = 0x02,
    }

    /// <summary>
    /// Unknown is 0, so an unset value maps to it.
    /// </summary>
    public enum SciType
    {
        Unknown = 0,
        ORGA_HIS924 = 1,
        PHIL_TDA8007 = 2,
    }

    public enum StatisticType
    {
        IP = 1,
        ICMP = 2,
        TCP = 3,
        ExtSensor = 4,
        System = 5,
        Flash = 6,
    }

    /// <summary>
    /// Values 0x08 and 0x09 are not used here.
    /// </summary>
    public enum OnlineRequest
    {
        SendCommand = 0x01,
        SendTime = 0x02,
        SendPerson = 0x03,
        SendAbsence = 0x04,
        SendProject = 0x05,
        SendAccesAllowed = 0x06,
        ReceiveNextBooking = 0x07,
        SendAccPerson = 0x0A,
        SendAccTimeList = 0x0B,
        SendAccSignature = 0x0C,
    }

    public enum BookingType
    {
        /// <summary>
        /// Values are sent as raw bytes, so the member names must not be renumbered.
        /// </summary>
        Comming = 0x00,
        Going = 0x01,
        PrjChange = 0x02,
        PrjBegin = 0x03,
        PrjEnd = 0x04,
        Message = 0x05,
        AccessControl = 0x06,
        System = 0x07,
        // A project booking with a new project (project change).
        ProjectBooking = PrjChange,
    }

    public enum BookingReceiveState
    {
        Ok = 0x00,
        Locked = 0x01
    }
}

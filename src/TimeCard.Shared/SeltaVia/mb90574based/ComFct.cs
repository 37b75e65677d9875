/*
 * Numbers the int-backed function codes of a device command set. Related codes sit in adjacent
 * ranges, and several groups come as BEGIN/END pairs around a payload code, such as SENDMABEGIN,
 * SENDMA and SENDMAEND.
 */
namespace SeltaVia.mb90574based
{
    public enum ComFct : int
    {
        SENDTIME = 0x01,
        GETLASTERROR = 0x02,

        SENDMA = 0x03,
        DELALLMA = 0x04,
        SENDTEXT = 0x05,
        RECVVERSION = 0x06,
        SET_UPDATEMOD = 0x07,
        SENDMABEGIN = 0x08,
        SENDMAEND = 0x09,

        /// <summary>
        /// Declared out of numeric order: 0x0C follows 0x0D and 0x0E here, and 0x0A is unassigned.
        /// </summary>
        RECVBUCHUNGEN = 0x0B,
        RECVCNTBUCHUNGEN = 0x0D,
        RECVNEXTBUCHUNG = 0x0E,
        RECVALLBUCHUNGEN = 0x0C,
        RECVALLCNTBUCHUNGEN = 0x0F,
        RECVFIRSTALLBUCHUNG = 0x10,
        RECVNEXTALLBUCHUNG = 0x11,

        SENDBUCHUNGBEGIN = 0x12,
        SENDBUCHUNGEND = 0x13,

        /// <summary>
        /// A second block starts at 0x20, leaving 0x14–0x1F unassigned.
        /// </summary>
        SENDPRJBEGIN = 0x20,
        SENDPRJEND = 0x21,
        SENDPRJ = 0x22,
        DELALLPRJ = 0x23,
        SENDABWBEGIN = 0x24,
        SENDABWEND = 0x25,
        SENDABW = 0x26,
        DELALLABW = 0x27,
        RECVAUSWART = 0x28,
        SENDAUSWART = 0x29,
        RECVSCITYP = 0x2A,
        /// <summary>
        /// 0x2B is skipped between RECVSCITYP and this code.
        /// </summary>
        SEND_NAMEFIRMAAPPL = 0x2C,
        SEND_ONLINEMODE = 0x2D,
        RECV_ONLINEMODE = 0x2E,
        SEND_HOSTISONLINE = 0x2F,

        ZUKOBEGIN = 0x40,
        ZUKOPERSONEN = 0x41,
        ZUKOLISTE = 0x42,
        ZUKOEND = 0x43,

        ACTIVATE_RELAIS = 0x44,
    }
}

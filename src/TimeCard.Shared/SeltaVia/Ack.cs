/*
 * Acknowledgement codes of device communication; TcpIpChannel.Write raises LEN_ERROR when a send
 * is short.
 */
namespace SeltaVia
{
    /// <summary>
    ///     Quittungscodes der Gerätekommunikation
    /// </summary>
    public enum Ack
    {
        OK = 0,
        TIMEOUT = 1,
        LEN_ERROR = 2,
        LRC_ERROR = 3,
        BUFFER_TOO_SMALL = 4,
        CONFIRMATION = 5
    }
}

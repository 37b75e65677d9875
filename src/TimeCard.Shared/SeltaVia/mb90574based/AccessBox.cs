using Brabenia.TimeCard.EntityFramework;
using SeltaVia.Connection;

namespace SeltaVia.mb90574based
{
    /// <summary>
    /// The access box (ABOX1): an MB90574 access-control unit on TCP that speaks the ZET-BBa
    /// protocol without display, company line and online mode.
    /// </summary>
    public class AccessBox : ZetBBa
    {
        public AccessBox(IDeviceApplication app, string ip, int port, tblDEVICE dbo)
            : base(app, DeviceType.ABOX1, new TcpIpChannel(ip, port, dbo.MaxInterruptionTimeInSec, dbo.GetLoggerName()), dbo)
        {
        }
    }
}

/*
 * Entity recording one logon: its time, the system and database user, an optional SPID, the
 * application, the host name and the host IP.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblLOGON_HISTORY
    {
        public DateTime LogonTime { get; set; }

        public string SystemUser { get; set; }

        public string DbUser { get; set; }

        public int? SPID { get; set; }

        public string AppName { get; set; }

        public string HostName { get; set; }

        public string HostIp { get; set; }
    }
}

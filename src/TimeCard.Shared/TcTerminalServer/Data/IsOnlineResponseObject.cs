/*
 * Reply to an online check: a Response with an optional terminal configuration and a list of
 * device commands, both public fields that default to null.
 */
using Brabenia.TimeCard.TcTerminalServer.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class IsOnlineResponseObject : Response
    {
        [DataMember]
        public TerminalConfigData config = null;
        [DataMember]
        public List<DeviceCommando> comandos = null;
    }
}

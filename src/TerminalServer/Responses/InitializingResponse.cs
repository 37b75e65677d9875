/*
 * Response to initialization that adds the terminal configuration to the inherited Response
 * fields; ConfigData is serialized under its property name.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using Brabenia.TimeCard.TcTerminalServer.Responses;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TerminalServer.Responses
{
    [DataContract]
    public class InitializingResponse : Response
    {
        [DataMember]
        public TerminalConfigData ConfigData { get; set; }
    }
}

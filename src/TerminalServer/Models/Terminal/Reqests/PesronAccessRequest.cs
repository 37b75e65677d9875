/*
 * Request payload that carries an access key string together with its AccessKeyType. Both are
 * opt-in data members beside the shared request data.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.EntityFramework;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Reqests
{
    [DataContract]
    public class PesronAccessRequest : TcTerminalServer.Data.RequestData
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public AccessKeyType Type { get; set; } 
    }
}

using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Reqests
{
    /// <summary>
    /// Zum mitteilen des Status von einem Update <see cref="UpdateStateResponse.UpdateState"/>  Request
    /// </summary>
    [DataContract]
    public class UpdateStateRequest : TcTerminalServer.Data.RequestData
    {
        [DataMember]
        public int updateState { get; set; }
        [DataMember]
        public string errorMessage { get; set; }

    }
}

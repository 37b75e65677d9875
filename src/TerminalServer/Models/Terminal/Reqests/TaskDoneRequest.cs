using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Reqests
{
    /// <summary>
    /// Zum mitteilen der erledigten Projektleiteraufgabe zum Server
    /// </summary>
    [DataContract]
    public class TaskDoneRequest : TcTerminalServer.Data.RequestData
    {
        [DataMember]
        public List<int> TasksDone { get; set; } = new List<int>();
    }
}

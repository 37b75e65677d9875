/*
 * Response listing workers. The list is serialized under the name "Workers".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses {

  [DataContract]
  public class AbsencePresenceResponse : Response {

    [DataMember(Name = "Workers")]
    public List<Worker> Workers { get; set; }
  }
}

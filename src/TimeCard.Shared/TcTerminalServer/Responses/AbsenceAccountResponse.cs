/*
 * Response listing the absence accounts on top of the shared success and error fields.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class AbsenceAccountResponse : Response
  {
    [DataMember]
    public IList<AbsenceAccount> AbsenceAccounts { get; set; }
  }
}

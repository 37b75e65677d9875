/*
 * Response listing mails for the terminal.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public sealed class MailListResponse : Response
  {
    [DataMember]
    public IList<Mail> Mails { get; set; }
  }
}

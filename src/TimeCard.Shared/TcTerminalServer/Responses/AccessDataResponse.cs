/*
 * Response carrying the access data for a terminal.
 */
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class AccessDataResponse : Response
  {
    [DataMember]
    public AccessData AccessData { get; set; }
  }
}

/*
 * Request stating how many mails to fetch.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  public class GetMailsRequest : RequestData
  {
    [DataMember]
    public int Count { get; set; }
  }
}

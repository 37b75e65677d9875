/*
 * Request naming by Id the mail to mark as read.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  public class SetMailAsReadRequest : RequestData
  {
    [DataMember]
    public int Id { get; set; }
  }
}

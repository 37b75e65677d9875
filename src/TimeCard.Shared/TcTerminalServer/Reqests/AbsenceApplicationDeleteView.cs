/*
 * Request naming by Id the absence application to delete.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  [DataContract]
  public class AbsenceApplicationDeleteView : RequestData
  {
    [DataMember]
    public int Id { get; set; }
  }
}

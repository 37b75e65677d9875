/*
 * Response carrying the app data.
 */
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class AppDataResponse : Response
  {
    [DataMember]
    public AppData AppData { get; set; }
  }
}

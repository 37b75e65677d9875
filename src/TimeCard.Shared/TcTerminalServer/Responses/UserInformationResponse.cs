/*
 * Response carrying the user information.
 */
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class UserInformationResponse : Response
  {
    [DataMember]
    public UserInformation UserInformation { get; set; }
  }
}

/*
 * Response carrying one absence application's details.
 */
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class AbsenseApplicationResponse : Response
  {
    [DataMember]
    public AbsenceApplicationDetailsView AbsenseApplication { get; set; }

    /// <summary>
    /// Stores the given details as they are. A null argument leaves the property null.
    /// </summary>
    public AbsenseApplicationResponse(AbsenceApplicationDetailsView absenseApplication)
    {
      this.AbsenseApplication = absenseApplication;
    }

    public AbsenseApplicationResponse(){}
  }
}

/*
 * Request whose two flags decide whether deactivated projects and activities are included.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  public class ProjectAndActivitiesRequest : RequestData
  {
    [DataMember]
    public bool GetDeactivatedProjectsAsWell { get; set; }
    [DataMember]
    public bool GetDeactivatedActivitiesAsWell { get; set; }
  }
}

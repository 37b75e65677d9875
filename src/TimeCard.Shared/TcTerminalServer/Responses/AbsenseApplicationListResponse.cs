/*
 * Response for an absence application list. It carries the applications in two forms, the account
 * balances and a user name, each as set by the code that builds it.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;
using Brabenia.TimeCard.WebServer.Models;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class AbsenseApplicationListResponse : Response
  {
    [DataMember]
    public IList<AbsenceApplicationViewForT3> AbsenseApplications { get; set; }
    [DataMember]
    public IList<AbsenceApplicationDetailsView> AbsenseApplicationsDetials { get; set; }
    /// <summary>
    /// Each entry pairs an account name with a unit and a value.
    /// </summary>
    [DataMember]
    public IList<TerminalServer.Models.Terminal.Data.BalanceNameUnitValue> CalcAccoutns { get; set; }
    [DataMember]
    public string UserName { get; set; }

  }
}

/*
 * Data-contract response that adds a user group list to the shared Response base; the list stays
 * null until set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public sealed class UserGroupsListResponse : Response
  {
    [DataMember]
    public IList<Data.Group> UserGroups { get; set; }
  }
}

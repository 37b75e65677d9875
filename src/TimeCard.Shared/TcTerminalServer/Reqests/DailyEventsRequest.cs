/*
 * Request with a list of events and an optional date range. Both dates are null unless the caller
 * sets them, and the event list starts empty.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using Brabenia.TimeCard.WebServer.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  [DataContract]
  public class DailyEventsRequest : RequestData
  {
    [DataMember] 
    public IList<Data.Event> Events = new List<Data.Event>();
    [DataMember]
    public DateTime? StartDate = null;
    [DataMember]
    public DateTime? EndtDate = null;
  }
}

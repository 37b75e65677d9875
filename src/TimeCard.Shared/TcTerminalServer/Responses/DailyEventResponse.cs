/*
 * Response with a list of events, which starts empty, and a list of account balances given as
 * name, unit and value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Data;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  public class DailyEventResponse : Response
  {
    [DataMember]
    public IList<Brabenia.TimeCard.TcTerminalServer.Data.Event> Events = new List<Brabenia.TimeCard.TcTerminalServer.Data.Event>();
    [DataMember]
    public IList<BalanceNameUnitValue> Ballance { get; set; }
  }
}

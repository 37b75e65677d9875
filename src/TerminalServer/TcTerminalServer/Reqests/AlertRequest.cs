/*
 * Request that adds an alert booking to the shared request data.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TcTerminalServer.Reqests
{
  public class AlertRequest : RequestData
  {
    public AlertBooking AlertBooking { get; set; }
  }
}

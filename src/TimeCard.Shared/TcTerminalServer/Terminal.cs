/*
 * State of one connected terminal: identity, versions, device type, pending actions and the two
 * latest connection times. Clones are shallow.
 */
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.TcTerminalServer
{
  public class Terminal : ICloneable
  {
    /// <summary>
    /// A new terminal reports its last connection 30 seconds before creation and its previous one
    /// 90 seconds before.
    /// </summary>
    private DateTime lastconn = DateTime.Now.AddSeconds(-30);
    private DateTime? prevconn = DateTime.Now.AddSeconds(-90);
    public Terminal() { }

    public string TerminalId { get; set; }
    public string TerminalName { get; set; }
    public string TerminalVersion { get; set; }
    public string TerminalFirmwareVersion { get; set; }
    public string LastRequestId { get; set; }
    /// <summary>
    /// Each set shifts the old value into the previous connection. For example, if the last
    /// connection was at T and it is then set to X, the previous connection becomes T.
    /// </summary>
    public DateTime LastConnection { get => lastconn; set { prevconn = lastconn; lastconn = value; } }
    /// <summary>
    /// prevconn is set at start and only ever gets non-null values, so .Value does not throw.
    /// </summary>
    public DateTime PreviouseConnection { get => prevconn.Value; set => prevconn = value; }

    public List<string> nextTerminalActions { get; set; }

    public DeviceType DeviceType { get; set; }

    /// <summary>
    /// MemberwiseClone copies fields, so a clone shares the nextTerminalActions list with the
    /// original.
    /// </summary>
    public Terminal Clone() => (Terminal)MemberwiseClone();

    object ICloneable.Clone() => (Terminal)MemberwiseClone();
  }
}

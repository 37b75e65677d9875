/*
 * List of terminals that holds at most one entry per TerminalId when filled through its own Add.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.TcTerminalServer
{
  public class TerminalList : List<Terminal>
  {
    /// <summary>
    /// Hides List.Add, so calls made through a List&lt;Terminal&gt; reference skip the check.
    /// </summary>
    public new void Add(Terminal item)
    {
      if (this.Count > 0)
      {
        int index = FindIndex(t => t.TerminalId == item.TerminalId);
        // A match is replaced at the same position, so order is kept.
        if (index >= 0) this[index] = item;
        else base.Add(item);
      }
      else
      {
        base.Add(item);
      }
    }
  }
}

/*
 * Sends one absence record to the application, its body produced by ResponseSendAbsence.GetBytes
 * after the two opening bytes.
 */
using Brabenia.TimeCard.EntityFramework;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSendAbsence : CommandMB90574<MB90574Based>
  {
    public CommandSendAbsence(MB90574Based device, tblABSENCE absence) : base (device, TargetApp.ID_APPLIC)
    {
      bytes.Add(0x2);
      bytes.Add(0x26);
      bytes.AddRange(ResponseSendAbsence.GetBytes(absence));
    }
  }
}

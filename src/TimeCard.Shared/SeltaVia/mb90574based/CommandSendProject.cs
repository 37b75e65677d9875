/*
 * Sends one project record, its body produced by ResponseSendProject.GetBytes, after the opening
 * bytes 0x2 and 0x22.
 */
using Brabenia.TimeCard.EntityFramework;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSendProject : CommandMB90574<MB90574Based>
  {
    public CommandSendProject(MB90574Based device, tblPROJECT project) : base(device, TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0x2);
      bytes.Add((byte)0x22);
      bytes.AddRange(ResponseSendProject.GetBytes(project));
    }
  }
}

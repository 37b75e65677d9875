/*
 * Sends one person record whose bytes come from ResponseSendPerson.GetBytes together with the
 * access key; a null access throws NullReferenceException.
 */
using Brabenia.TimeCard.EntityFramework;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSendPerson : CommandMB90574<MB90574Based>
  {
    public CommandSendPerson(MB90574Based device, ResponseSendPersonContainer person, tblACCESS_KEY access) : base(device, TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0x2);
      bytes.Add((byte)0x3);
      bytes.AddRange(ResponseSendPerson.GetBytes(person, access.AccessKey));
    }
  }
}

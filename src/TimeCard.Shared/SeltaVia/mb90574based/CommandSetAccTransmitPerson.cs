/*
 * Sends 0x2, 0x41 and the first person block, then the second block only when it is non-null and
 * non-empty; a null first block makes AddRange throw.
 */
using System.Collections.Generic;

namespace SeltaVia.mb90574based
{
  public class CommandSetAccTransmitPerson : CommandMB90574<MB90574Based>
  {
    public CommandSetAccTransmitPerson (MB90574Based device, byte[] person_data_1, byte[] person_data_2) : base (device,
      TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0x2);
      bytes.Add((byte)0x41);
      bytes.AddRange(person_data_1);
      if (person_data_2!=null && person_data_2.Length >0)
      {
        bytes.AddRange(person_data_2);
      }
    }
  }
}

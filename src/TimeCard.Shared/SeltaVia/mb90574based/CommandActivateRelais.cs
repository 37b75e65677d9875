/*
 * Builds an application command that switches one of two relays for a given number of seconds.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandActivateRelais : CommandMB90574 <MB90574Based>
  {
        public CommandActivateRelais (MB90574Based device, int no, Int16 timeInSec) : base(device, TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0x2);
      bytes.Add((byte)0x44);
      // Relay 1 gives 1*16+2 = 0x12; any other number, not only 2, gives 0x22.
      if(no==1)
      {
        bytes.Add((byte)(0x1 *16+2));
      }
      else
      {
        bytes.Add((byte)(0x2*16+2));
      }
      // The Int16 duration adds two bytes in the machine's byte order.
      bytes.AddRange(BitConverter.GetBytes(timeInSec));
    }
  }
}

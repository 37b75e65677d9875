/*
 * Sends 0x02 and 0x43 followed by the signature bytes exactly as given.
 */
using System.Collections.Generic;

namespace SeltaVia.mb90574based
{
  public class CommandSetAccTransmitSignature : CommandMB90574<MB90574Based>
  {
    public CommandSetAccTransmitSignature (MB90574Based device, byte[] signature) : base (
      device,
       TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0X02);
      bytes.Add((byte)0X43);
      bytes.AddRange(signature);
    }
  }
}

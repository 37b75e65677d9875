/*
 * Builds the set-time command: the PDU id byte, the device id, then the time and utc value encoded
 * together by TimeAA.
 */
using System;
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class SetTimeCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.SetTimeCommand;

    public SetTimeCommand(AAIpHub device, DeviceID deviceID, DateTime time, Int16 utc = 0)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(deviceID.ToByteArray());
      // utc defaults to 0 and is passed to TimeAA unchanged.
      bytes.AddRange(new TimeAA(time, utc).ToByteArray());
    }
  }
}

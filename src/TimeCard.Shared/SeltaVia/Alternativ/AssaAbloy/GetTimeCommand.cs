/*
 * Builds the get-time request: the GetTimeCommand PDU id byte followed by the target device id.
 */
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetTimeCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.GetTimeCommand;

    public GetTimeCommand(AAIpHub device, DeviceID deviceID)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(deviceID.ToByteArray());
    }
  }
}

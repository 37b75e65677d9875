/*
 * Builds the clear-DTC command telegram from three parts: the ClearDTCCommand PDU id byte, the
 * target device id, and the DTC id encoded as a UintVar.
 */
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class ClearDtcCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.ClearDTCCommand;

    public ClearDtcCommand(AAIpHub device, DeviceID deviceID, int dtcID = 0)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(deviceID.ToByteArray());
      // The int dtcID is cast to uint before encoding, so the default of 0 is encoded as UintVar
      // 0.
      bytes.AddRange(new UintVar((uint)dtcID).ToByteArray());
    }
  }
}

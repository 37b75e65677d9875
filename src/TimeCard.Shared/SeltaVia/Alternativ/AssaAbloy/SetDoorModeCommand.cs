/*
 * Builds the set-door-mode command. It writes the PDU id, the group id, the mode byte, the encoded
 * duration and the execute-mode byte. The finished bytes are logged as hex.
 */
using System;
using System.Collections.Generic;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class SetDoorModeCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.SetDoorModeCommand;

    public SetDoorModeCommand(AAIpHub device, ID groupID, DoorMode mode, Timing duration, ExecuteMode execute)
      :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(groupID.ToByteArray());
      bytes.Add((byte)mode);
      bytes.AddRange(duration.ToByteArray());
      bytes.Add((byte)execute);

      // The log line uses ToArray, so it shows the telegram exactly as built at this point.
      Log.Debug($"SetDoorModeCommand (1) {bytes.Count} Bytes: {BitConverter.ToString(ToArray())}");
    }
  }
}

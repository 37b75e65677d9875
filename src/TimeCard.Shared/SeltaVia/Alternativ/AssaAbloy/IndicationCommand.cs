/*
 * Builds an indication command for a door. It writes the PDU id, the group id, the door side byte,
 * the encoded indication list and the timing, in that order. CredentialNotification and
 * KeypadNotification use it to answer refused access.
 */
using System.Collections.Generic;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class IndicationCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.IndicationCommand;

    public IndicationCommand(AAIpHub device, ID groupID, DoorSide doorSide, 
      BlockEnumArray<Indication> Indications, Timing timing)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(groupID.ToByteArray());
      bytes.Add((byte)doorSide);
      bytes.AddRange(Indications.ToByteArray());
      bytes.AddRange(timing.ToByteArray());
    }
  }
}

/*
 * Builds the audit-trail request for one device. It writes the PDU id, the device id, a two-byte
 * sequence number, a reserved byte and the read-sequence byte.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetAuditTrailCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.GetAuditTrailCommand;

    public GetAuditTrailCommand(AAIpHub device, DeviceID deviceID,
      UInt16 sequenceNo, ReadSequence readSequence, byte reserved = 0)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(deviceID.ToByteArray());
      // The sequence number goes out as two bytes in the machine's byte order. The reserved byte
      // comes before readSequence on the wire, although it is the last parameter.
      bytes.AddRange(BitConverter.GetBytes(sequenceNo));
      bytes.Add(reserved);
      bytes.Add((byte)readSequence);
    }
  }
}

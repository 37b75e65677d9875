/*
 * Decodes an audit trail packet from a hub into typed fields. Parse checks the leading PDU id
 * byte, then walks one index through the device id, the fixed-width fields and a counted list of
 * credential blocks. Each step advances by the length the previous element reports, and the data
 * then goes to the base parser. Any failure other than an ArgumentException surfaces as an
 * ArgumentException wrapping the cause.
 */
using System;
using SeltaVia.Alternativ.AssaAbloy.Credentials;

namespace SeltaVia.Alternativ.AssaAbloy
{
  /// <summary>
  /// Audit trail entry: device id, sequence number, a reserved byte, message type, access decision
  /// and credential blocks.
  /// </summary>
  public class AuditTrailNotification : Notification<AAIpHub>
  {
    public virtual PDUid PduID => PDUid.AuditTrailNotification;

    public DeviceID DeviceID { get; private set; }
    public Int16 SequenceNo { get; private set; }
    public byte Reserved { get; private set; }
    public AuditTrailMessageType MessageType { get; private set; }
    public TimeStampAA Time { get; private set; }
    public AccessDecision AccessDecision { get; private set; }
    public BlockArray<CredentialBlock> Credentials { get; private set; }

    public AuditTrailNotification(AAIpHub device, byte[] data)
    :base(device, data)
    {
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        int index = 0;
        // The pre-increment skips the PDU id byte, so the device id starts at offset 1.
        DeviceID = new DeviceID(data, ++index);
        index += DeviceID.Length;
        SequenceNo = BitConverter.ToInt16(data, index);
        index += 2;
        // With a device id of length L, the sequence number takes offsets 1+L and 2+L, and the
        // next three bytes sit at 3+L, 4+L and 5+L, so the credential count starts at 6+L.
        Reserved = data[index++];
        MessageType = (AuditTrailMessageType)data[index++];
        AccessDecision = (AccessDecision)data[index++];
        // The credential count is a variable-length integer. Each block then advances the index by
        // its own length.
        Credentials = new BlockArray<CredentialBlock>();
        UintVar NoOfCredentials = new UintVar(data, index);
        index += NoOfCredentials.Length;
        for (int i = 0; i < (long)NoOfCredentials.Value; i++)
        {
          CredentialBlock cred =
            CredentialBlock.ReadCredential(data, index);
          index += cred.Length;
          Credentials.AddElement(cred);
        }

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/AuditTrailNotification Data", e);
      }
    }
  }
}

/*
 * Parses the reply to a set-credential command: the PDU id byte, a device id, then one status
 * byte. Failures other than ArgumentException are wrapped in an ArgumentException.
 */
using System;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class SetCredentialResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.SetCredentialResult;

    public DeviceID DeviceID { get; private set; }
    public Status Result { get; private set; }

    public SetCredentialResult(AAIpHub device, byte[] data)
    :base(device, data)
    {     
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        DeviceID = new DeviceID(data, 1);
        // The status byte follows the variable-length device id, at offset 1 plus DeviceID.Length.
        Result = (Status)data[1 + DeviceID.Length];

        Log.Debug($"Endgerät {DeviceID.ID}, Result {Result.ToString()}");

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("DoorControl/SetCredentialResult Data", e);
      }
    }
  }
}

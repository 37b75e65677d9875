/*
 * Parses the reply to a set-door-mode command: the PDU id byte, a group id, then one status byte
 * at offset 1 plus GroupID.Length. Failures other than ArgumentException are wrapped in an
 * ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class SetDoorModeResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.SetDoorModeResult;

    public ID GroupID { get; private set; }
    public Status Result { get; private set; }

    public SetDoorModeResult(AAIpHub device, byte[] data)
    :base(device, data)
    {     
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        GroupID = new ID(data, 1);
        Result = (Status)data[1 + GroupID.Length];

        Log.Debug($"Endgerät {GroupID.Value}, Result {Result.ToString()}");

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("DoorControl/SetDoorModeResult Data", e);
      }
    }
  }
}

/*
 * Parses the reply to a get-time request: the PDU id byte, the device id, then a TimeAA value that
 * is logged with the device. Failures other than ArgumentException are wrapped in an
 * ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetTimeResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.GetTimeResult;

    public DeviceID DeviceID { get; private set; }
    public TimeAA Time { get; private set; }

    public GetTimeResult(AAIpHub device, byte[] data)
    :base(device, data)
    {
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        int index = 1;
        DeviceID = new DeviceID(data, index);
        index += DeviceID.Length;
        // The time starts directly after the variable-length device id, so its offset is 1 plus
        // DeviceID.Length.
        Time = new TimeAA(data, index);
        index += Time.Length;

        Log.Debug("Gerät {0}, eingestellte Zeit: {1}", DeviceID, Time);

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/GetTimeResult Data", e);
      }
    }
  }
}

/*
 * Parses the reply to a clear-DTC command. The first byte must be the ClearDTCResult PDU id. After
 * it come the device id and a single status byte. Failures other than ArgumentException, such as
 * an index past the end of a short array, are wrapped in an ArgumentException that carries the
 * original as inner exception.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class ClearDtcResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.ClearDTCResult;

    public DeviceID DeviceID { get; private set; }
    public Status Result { get; private set; }

    public ClearDtcResult(AAIpHub device, byte[] data)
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
        // The status byte sits right after the variable-length device id. With a 5-byte device id,
        // for example, it is read from offset 6.
        Result = (Status)data[index++];

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/ClearDtcResult Data", e);
      }
    }
  }
}

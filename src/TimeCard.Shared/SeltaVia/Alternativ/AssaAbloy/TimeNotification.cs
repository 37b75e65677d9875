/*
 * Decodes a time notification from a hub. After checking the leading PDU id byte, Parse reads a
 * device id from byte 1 and a time value right after it, then calls the base parser. Failures
 * other than ArgumentException are rethrown as an ArgumentException wrapping the cause.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  /// <summary>
  /// Time notification from a device: device id followed by a time value.
  /// </summary>
  public class TimeNotification : Notification<AAIpHub>
  {
    public virtual PDUid PduID => PDUid.TimeNotification;

    public DeviceID DeviceID { get; private set; }
    public TimeAA Time { get; private set; }

    public TimeNotification(AAIpHub device, byte[] data)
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
        DeviceID = new DeviceID(data, ++index);
        index += DeviceID.Length;
        Time = new TimeAA(data, index++);
        index += Time.Length;

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/TimeNotification Data", e);
      }
    }
  }
}

/*
 * Parses a DTC notification: the DTCNotification PDU id byte, a device id, then a DtcInfo entry.
 * Errors other than ArgumentException are wrapped in an ArgumentException.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class DtcNotification : Notification<AAIpHub>
  {
    /// <summary>
    /// Unlike the other telegrams, PduID here is virtual, so a subclass can change the id that
    /// Parse accepts.
    /// </summary>
    public virtual PDUid PduID => PDUid.DTCNotification;

    public DeviceID DeviceID { get; private set; }
    public DtcInfo DTC { get; private set; }

    public DtcNotification(AAIpHub device, byte[] data)
    :base(device, data)
    {
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        // index starts at 0 and is pre-incremented, so the device id is read from offset 1, right
        // after the PDU id.
        int index = 0;
        DeviceID = new DeviceID(data, ++index);
        index += DeviceID.Length;
        DTC = new DtcInfo(data, index);
        index += DTC.Length;
        
        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/DtcNotification Data", e);
      }
    }
  }
}

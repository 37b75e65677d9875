/*
 * Parses a DTC status reply: the PDU id byte, a device id, then DtcInfo entries until the data
 * ends. There is no count field. Each entry is added to DTCs and passed to DtcAdded. A subclass
 * can override DtcAdded to react to every entry as it is read.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetDtcStatusResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.GetDTCStatusResult;

    public DeviceID DeviceID { get; private set; }
    public BlockArray<DtcInfo> DTCs { get; private set; }

    public GetDtcStatusResult(AAIpHub device, byte[] data)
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
        DTCs = new BlockArray<DtcInfo>();
        // The loop reads entries until the end of the data, so data ending right after the device id
        // gives an empty list.
        while (data.Length > index)
        {
          DtcInfo d = new DtcInfo(data, index);
          index += d.Length;
          DTCs.AddElement(d);
          DtcAdded(d);
        }
        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/GetDtcStatusResult Data", e);
      }
    }

    /// <summary>
    /// This hook does nothing here. It is called once per entry, in wire order, before base.Parse
    /// runs.
    /// </summary>
    protected virtual void DtcAdded(DtcInfo dd)
    {
    }
  }
}

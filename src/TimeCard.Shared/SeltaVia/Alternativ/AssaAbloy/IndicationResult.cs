/*
 * Parses the reply to an indication command: the PDU id byte, a group id, then one status byte
 * that is logged with the group id. Failures other than ArgumentException are wrapped in an
 * ArgumentException.
 */
using System;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class IndicationResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.IndicationResult;

    public ID GroupID { get; private set; }
    public Status State { get; private set; }

    public IndicationResult(AAIpHub device, byte[] data)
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
        // The status byte follows the group id directly, at offset 1 plus GroupID.Length.
        State = (Status)data[1 + GroupID.Length];

        Log.Info($"Indication: Endgerät {GroupID.Value}, Status {State.ToString()}");

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OutputToUser/IndicationResult Data", e);
      }
    }
  }
}

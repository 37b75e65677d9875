/*
 * Handles a status request from the hub. Parse checks the PDU id and reads the status from byte 1.
 * CreateResponse builds an Ok StatusResponse and hands it to Device.CheckCommandQueue, which
 * returns the telegram sent back.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class StatusRequest : Request<AAIpHub>
  {
    public PDUid PduID => PDUid.StatusRequest;

    public Status Status { get; private set; }

    public StatusRequest(AAIpHub device, byte[] data)
    : base(device, data)
    { }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        Status = (Status)data[1];

        Log.Debug("Status: {0}", Status.ToString());

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/StatusRequest", e);
      }
    }

    /// <summary>
    /// The reply is always built with Status.Ok, whatever status was received.
    /// </summary>
    internal override Telegram<AAIpHub> CreateResponse()
    {
      return Device.CheckCommandQueue(new StatusResponse(Device, Status.Ok));
    }
  }
}

/*
 * A two-byte status response: the StatusResponse PDU id followed by the status value.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
  public class StatusResponse : Response<AAIpHub>
  {
    public PDUid PduID => PDUid.StatusResponse;

    public Status Status { get; private set; }

    public StatusResponse(AAIpHub device, Status status)
    : base(device)
    {
      Status = status;
      bytes.Add((byte)PduID);
      bytes.Add((byte)Status);
    }
  }
}

/*
 * Builds the device-list request, which consists of the GetDeviceListCommand PDU id byte alone.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetDeviceListCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.GetDeviceListCommand;

    public GetDeviceListCommand (AAIpHub device)
    :base(device)
    {
      bytes.Add((byte)PduID);
    }
  }
}

/*
 * Sends the two bytes 0x2 and 0x00 to the kernel, with no payload.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSendStopModuls : CommandMB90574<MB90574Based>
  {
    public CommandSendStopModuls (MB90574Based device) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x2);
      bytes.Add((byte)0x00);
    }
  }
}

/*
 * Sends the two bytes 0x1B and 0x1 to the kernel, with no payload.
 */
namespace SeltaVia.mb90574based
{
  public class CommandReset : CommandMB90574<MB90574Based>
  {
    public CommandReset(MB90574Based device) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x1B);
      bytes.Add((byte)0x1);
    }
  }
}

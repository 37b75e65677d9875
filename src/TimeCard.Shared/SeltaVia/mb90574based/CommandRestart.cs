/*
 * Holds two kernel commands with fixed two-byte bodies, 1 0 and 3 0xA8; neither overrides
 * ParseResult, so their replies go to the base handling.
 */
namespace SeltaVia.mb90574based
{
  public class CommandDummyAfterRestart : CommandMB90574<MB90574Based>
  {
    public CommandDummyAfterRestart(MB90574Based device) : base(device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x1);
      bytes.Add((byte)0x00);
    }
  }
  
  public class CommandRestart : CommandMB90574<MB90574Based>
  {
    public CommandRestart (MB90574Based device) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x3);
      bytes.Add((byte)0xA8);
    }
  }
}

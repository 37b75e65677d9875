/*
 * Sends a fixed four-byte kernel query and wraps the reply in a ResultZetBBVersionType exposed as
 * Return.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetZetBBVersion : CommandMB90574<MB90574Based>
  {
    public ResultZetBBVersionType Return { get; private set; }
    public CommandGetZetBBVersion (MB90574Based device) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0X2);
      bytes.Add((byte)0X2B);
      bytes.Add((byte)0x00);
      bytes.Add((byte)0x00);
    }

    internal override void ParseResult (byte[] data)
    {
      Return = new ResultZetBBVersionType (this, data);
    }
  }
}

/*
 * Sends a fixed four-byte kernel query and wraps the reply in a ResultBranetorVersionType, which
 * Result holds only after a reply has been parsed.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetBranetorVersion : CommandMB90574<MB90574Based>
  {
    public ResultBranetorVersionType Result { get; private set; }
    
    public CommandGetBranetorVersion(MB90574Based device) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x02);
      bytes.Add((byte)0x06);
      bytes.Add((byte)0x00);
      bytes.Add((byte)0x00);
    }

    internal override void ParseResult(byte[] data)
    {
      Result = new ResultBranetorVersionType(this, data);
    }
  }
}

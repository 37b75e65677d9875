/*
 * Sends a fixed four-byte application query and exposes the reply as a ResultTerminalStatus in
 * Return, which is null before parsing.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetTerminalStatus : CommandMB90574<MB90574Based>
  {
    public ResultTerminalStatus Return { get; private set; }

    public CommandGetTerminalStatus (MB90574Based device) : base (
      device,
      TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0X02);
      bytes.Add((byte)0X02);
      bytes.Add((byte)0x00);
      bytes.Add((byte)0x00);
    }
    internal override void ParseResult (byte[] data)
    {
      Return = new ResultTerminalStatus (this, data);
    }
  }
}

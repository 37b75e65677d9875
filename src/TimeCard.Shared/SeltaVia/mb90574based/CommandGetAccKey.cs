/*
 * Sends a fixed three-byte kernel query and passes the raw reply, together with the command
 * itself, to ResultAccCheckKey, which is exposed as Return.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetAccKey : CommandMB90574<MB90574Based>
  {
    public bool IsAccDevice { get; set; }
    public byte[] PublicKey { get; set; }
    /// <summary>
    /// Stays null until ParseResult has run.
    /// </summary>
    public ResultAccCheckKey Return { get; private set; }

    public CommandGetAccKey (MB90574Based device) : base(
      device,
      TargetApp.ID_KERNEL)
    {
      bytes.Add ((byte) 0xA);
      bytes.Add ((byte) 0x6);
      bytes.Add ((byte) 0);
    }

    internal override void ParseResult (byte[] data)
    {
      Return = new ResultAccCheckKey (this, data);
    }
  }
}

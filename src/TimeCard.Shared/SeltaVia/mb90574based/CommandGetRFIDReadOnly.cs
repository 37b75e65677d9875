/*
 * Sends the two bytes 1 and 11 to the kernel and wraps the reply in a ResultRFIDReadOnly, exposed
 * as Return.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetRFIDReadOnly : CommandMB90574<MB90574Based>
  {
    public ResultRFIDReadOnly Return { get; private set; }

    public CommandGetRFIDReadOnly (MB90574Based device) : base (
      device, TargetApp.ID_KERNEL)
    {
      bytes.Add ((byte)1);
      bytes.Add ((byte) 11);
    }

    internal override void ParseResult (byte[] data)
    {
      Return = new ResultRFIDReadOnly (this, data);
    }
  }
}

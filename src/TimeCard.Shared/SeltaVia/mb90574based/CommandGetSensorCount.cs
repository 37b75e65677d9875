/*
 * Sends the two bytes 7 and 1 to the kernel and exposes the parsed reply as a ResultSensorCount.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetSensorCount : CommandMB90574<MB90574Based>
  {
    public ResultSensorCount Return { get; private set; }

    public CommandGetSensorCount (MB90574Based device) : base (
      device, TargetApp.ID_KERNEL)
    {
      bytes.Add ((byte)7);
      bytes.Add ((byte)1);
    }

    internal override void ParseResult (byte[] data)
    {
      Return = new ResultSensorCount (this, data);
    }
  }
}

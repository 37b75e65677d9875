/*
 * Requests a booking from the application, sending 0x10 when first is true and 0x11 otherwise, and
 * wraps the reply in a ResultBooking.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetBooking : CommandMB90574<MB90574Based>
  {
    public ResultBooking Result { get; private set; }
    
    public CommandGetBooking(MB90574Based device, bool first) : base (device, TargetApp.ID_APPLIC)
    {
      bytes.Add((byte) 0x2);
      if (first)
        bytes.Add((byte) 0x10);
      else
        bytes.Add((byte) 0x11);
    }

    internal override void ParseResult(byte[] data)
    {
      Result = new ResultBooking(this, data);
    }
  }
}

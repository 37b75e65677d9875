/*
 * Sends the two bytes 0x2 and 0x21 to the application, with no payload.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSendProjectEnd : CommandMB90574<MB90574Based>
  {
    public CommandSendProjectEnd (MB90574Based device) : base (device, TargetApp.ID_APPLIC)
    {
      bytes.Add ((byte) 0x2);
      bytes.Add ((byte) 0x21);
    }
  }
}

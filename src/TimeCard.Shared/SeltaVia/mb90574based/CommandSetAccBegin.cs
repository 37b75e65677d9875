/*
 * Sends 0x2 and 0x40 to the application, with no payload.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSetAccBegin : CommandMB90574<MB90574Based>
  {
    public CommandSetAccBegin (MB90574Based device) : base (
      device,
      TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0X2);
      bytes.Add((byte)0X40);
    }
  }
}

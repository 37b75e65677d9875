/*
 * Sends 0x02 and 0x43, the same opening bytes as CommandSetAccTransmitSignature, but with no
 * signature after them.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSetAccEnd : CommandMB90574<MB90574Based>
  {
    public CommandSetAccEnd (MB90574Based device) : base (
      device,
      TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0X02);
      bytes.Add((byte)0X43);
    }
  }
}

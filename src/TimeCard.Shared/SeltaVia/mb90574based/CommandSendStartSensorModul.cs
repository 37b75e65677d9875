/*
 * Sends 0x0C, then 0x07 for the second sensor or 0x01 otherwise, then 0x01, to the kernel.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSendStartSensorModul : CommandMB90574<MB90574Based>
  {
    public CommandSendStartSensorModul(MB90574Based device, bool sensor_2) : base (device, TargetApp.ID_KERNEL)
    {
      bytes.Add((byte)0x0C);
      bytes.Add((byte)(sensor_2 ? 0x07 : 0x01));
      bytes.Add((byte)0x01);
    }
  }
}

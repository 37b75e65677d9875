/*
 * Sends 0x02 and 0x42 followed by all time list bytes in one telegram.
 */
using System.Collections.Generic;

namespace SeltaVia.mb90574based
{
  public class CommandSetAccTransmitTimeList : CommandMB90574<MB90574Based>
  {
    public CommandSetAccTransmitTimeList (MB90574Based device, byte[] all_time_list_data) : base (
      device,
       TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)0X02);
      bytes.Add((byte)0X42);
      bytes.AddRange(all_time_list_data);
    }
  }
}

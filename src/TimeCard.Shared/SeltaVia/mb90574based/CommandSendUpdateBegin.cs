/*
 * Opens an update by sending 4, 0 and the total byte count as a four-byte integer to the target
 * that CheckTargetApp picks for the module.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSendUpdateBegin : CommandMB90574<MB90574Based>
  {
    public CommandSendUpdateBegin (MB90574Based device, UpdateModul modul, int sendBytes) : base(device, CheckTargetApp(modul))
    {
      bytes.Add((byte)4);
      bytes.Add((byte)0x00);
      bytes.AddRange(BitConverter.GetBytes(sendBytes));
    }

    /// <summary>
    /// Sensor and RFID_Sensor go to ID_SENSOR, Sensor2 and RFID_Sensor2 to ID_SENSOR2, and every
    /// other module to ID_KERNEL.
    /// </summary>
    private static TargetApp CheckTargetApp(UpdateModul modul)
    {
      switch (modul)
      {
        case UpdateModul.Sensor:
        case UpdateModul.RFID_Sensor:
          return TargetApp.ID_SENSOR;
        case UpdateModul.Sensor2:
        case UpdateModul.RFID_Sensor2:
          return TargetApp.ID_SENSOR2;
        default:
          return TargetApp.ID_KERNEL;
      }
    }
  }
}

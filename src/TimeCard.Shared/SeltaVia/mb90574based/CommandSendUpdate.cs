/*
 * Sends one chunk of an update image: the byte 5, the offset as four bytes, then length bytes read
 * from data at that same offset, sent to the target CheckTargetApp picks.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.mb90574based
{
  public class CommandSendUpdate : CommandMB90574<MB90574Based>
  {
    public CommandSendUpdate (MB90574Based device, UpdateModul modul, byte[] data, int offset, int length) : base(device, CheckTargetApp(modul))
    {
      bytes.Add((byte)5);
      bytes.AddRange(BitConverter.GetBytes(offset));
      var buffer = new byte[length];
      // Because offset indexes into data, data is the whole image; offset plus length beyond
      // data.Length makes Array.Copy throw.
      Array.Copy(data, offset, buffer, 0, buffer.Length);
      bytes.AddRange(buffer);
    }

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

/*
 * Sends an update signature in two blocks: the first carries bytes 0 to 255 of data after a header
 * ending in 0, and the second carries everything from byte 256 on after a header ending in 1.
 * FirstBlock decides both the payload and how the reply is handled.
 */
using System;
using System.Collections.Generic;

namespace SeltaVia.mb90574based
{
  public class CommandSendUpdateSign : CommandMB90574<MB90574Based>
  {
    public bool FirstBlock { get; private set; }
    public CommandSendUpdateSign(MB90574Based device, UpdateModul modul, byte[] data, bool first_block = true) : base(device, CheckTargetApp(modul))
    {
      FirstBlock = first_block;

      bytes.Add((byte)6);
      bytes.Add((byte)0x10);
      bytes.Add((byte)0x00);
      bytes.Add((byte)0x00);
      if (first_block)
      {
        bytes.Add((byte)0);
      }
      else
      {
        bytes.Add((byte)1);
      }

      // data must hold at least 256 bytes; with 300 bytes the first block copies 256 and the
      // second 300 - 256 = 44.
      var buffer = new byte[first_block ? 256 : data.Length-256];
      Array.Copy(data, first_block ? 0 : 256, buffer, 0, buffer.Length);
      bytes.AddRange(buffer);

    }

    internal override void ParseResult(byte[] data)
    {
      // Any non-null reply to the first block counts as confirmation; the second block, or a null
      // reply, goes to base.ParseResult.
      if (FirstBlock && data != null)
      {
        Ack = Ack.CONFIRMATION;
        return;
      }
      base.ParseResult(data);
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

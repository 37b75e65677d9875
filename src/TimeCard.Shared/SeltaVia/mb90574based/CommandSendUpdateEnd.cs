/*
 * Closes an update with the bytes 6 and 1. For modules that are not sensors it appends 1, 0, 0 and
 * treats a reply starting with 3 as confirmation; sendToSensor, set once in the constructor, links
 * these two steps.
 */
namespace SeltaVia.mb90574based
{
  public class CommandSendUpdateEnd : CommandMB90574<MB90574Based>
  {
    readonly bool sendToSensor;

    public CommandSendUpdateEnd (MB90574Based device, UpdateModul modul) : base(device, CheckTargetApp(modul))
    {
      bytes.Add((byte)6);
      bytes.Add((byte)1);
      switch (modul)
      {
        case UpdateModul.Sensor:
        case UpdateModul.Sensor2:
        case UpdateModul.RFID_Sensor:
        case UpdateModul.RFID_Sensor2:
            // The four sensor modules send only the two bytes and leave all reply handling to the
            // base.
            sendToSensor = true;
          break;

        default:
            sendToSensor = false;
          bytes.Add((byte)1);
          bytes.Add((byte)0);
          bytes.Add((byte)0);
          break;
      }

    }

      internal override void ParseResult(byte[] data)
      {
          // Null, empty or other replies, and every sensor reply, fall through to
          // base.ParseResult.
          if (!sendToSensor && data != null && data.Length >=1 && data[0] == 3)
          {
              Ack = Ack.CONFIRMATION;
              return;
          }
          base.ParseResult(data);
      }

      private static TargetApp CheckTargetApp(UpdateModul modul)
      {
          // Maps modules to targets in the same way as the begin and chunk commands.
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

/*
 * Reads a sensor version in two telegrams: CommandGetSensorVersion goes to the kernel with the
 * same bytes as CommandSendStartSensorModul, and once it is confirmed, GetAfterAckCommand creates
 * CommandGetSensorVersion_Part2, which is sent to a sensor target and parses the reply.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetSensorVersion_Part2 : CommandMB90574<MB90574Based>
  {
    public ResultSensorVersion Return { get; private set; }
    
    /// <summary>
    /// Reuses the first command's device and targets 4 when Sensor2 is set, 3 otherwise.
    /// </summary>
    public CommandGetSensorVersion_Part2(CommandGetSensorVersion cmd) : base (cmd.Device,
      (TargetApp)(cmd.Sensor2 ? 4 : 3))
    {
      bytes.Add((byte) 0x1);
      bytes.Add((byte) 0x00);
    }

    internal override void ParseResult(byte[] data)
    {
      Return = new ResultSensorVersion(this, data);
    }
  }


  public class CommandGetSensorVersion : CommandMB90574<MB90574Based>, IWithCommand<MB90574Based>
  {
    CommandGetSensorVersion_Part2 second_telegram;
    public readonly bool Sensor2;

    /// <summary>
    /// Null until GetAfterAckCommand has created the follow-up, and then until that follow-up has
    /// parsed its reply.
    /// </summary>
    public ResultSensorVersion Return
    {
      get
      {
        if (second_telegram != null)
        {
          return second_telegram.Return;
        }

        return null;
      }
    }

    public CommandGetSensorVersion (MB90574Based device, bool sensor_2 = false) : base(device, TargetApp.ID_KERNEL)
    {
      Sensor2 = sensor_2;
      bytes.Add((byte)0x0C);
      if (Sensor2)
      {
        bytes.Add((byte)0x07);
      }
      else
      {
        bytes.Add((byte)0x01);
      }
      bytes.Add((byte)0x1);

      second_telegram = null;
    }

    public CommandMB90574<MB90574Based> GetAfterAckCommand()
    {
      // Without a confirmation no follow-up is created, so Return stays null.
      if (Ack != Ack.CONFIRMATION)
      {
        Log.Debug("Keine Bestätigung erhalten, weitere Schritte werden unterbrochen.");
        return null;
      }
      Log.Debug("Bestätigung erhalten...");
      return second_telegram = new CommandGetSensorVersion_Part2(this);
    }
  }
}

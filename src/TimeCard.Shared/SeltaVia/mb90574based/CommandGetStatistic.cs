/*
 * Asks the kernel for statistics of one StatisticType, sent as a single byte, and passes the
 * command, SType included, to the ResultStatistic that parses the reply.
 */
namespace SeltaVia.mb90574based
{
  public class CommandGetStatistic : CommandMB90574<MB90574Based>
  {
    public StatisticType SType { get; private set; }
    public ResultStatistic Return { get; private set; }
    public CommandGetStatistic (MB90574Based device,StatisticType type) : base (
      device,
      TargetApp.ID_KERNEL)
    {
      this.SType = type;
      bytes.Add((byte)0X0D);
      bytes.Add((byte)type);
    }

    internal override void ParseResult (byte[] data)
    {
      Return = new ResultStatistic (this, data);
    }
  }
}

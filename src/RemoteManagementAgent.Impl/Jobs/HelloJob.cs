/*
 * Quartz job that only logs a fixed greeting at Info level each time it fires; nothing is read
 * from the job context.
 */
using log4net;
using Quartz;
using System;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent.Jobs
{
  public class HelloJob : IJob
  {
    public static readonly ILog Logger = LogManager.GetLogger(typeof(HelloJob));

    public async Task Execute(IJobExecutionContext context)
    {
      Logger.Info("Hello World!");
      await Task.FromResult(0);
    }
  }
}

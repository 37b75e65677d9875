/*
 * Quartz job that only writes a fixed info-level log line each time it runs.
 */
using log4net;
using Quartz;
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

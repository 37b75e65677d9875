using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net.Appender;
using Quartz;
using Quartz.Impl;
using RmaBackend;
using Welrodex.Tc10RemoteManagementAgent;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Xunit;

// The agent keeps its state in static members and in one folder: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RemoteManagementAgent.Tests
{
    /// <summary>
    /// %ProgramData% of the tests (set before the agent's code first reads it), the agent's folder in
    /// it, and the log.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "rma-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ProgramData = Path.Combine(Root, "ProgramData");
        public static readonly string AgentDir = Path.Combine(ProgramData, "Welrodex", "Remote Management Agent für timeCard 10");
        public static readonly MemoryAppender Log = new MemoryAppender();

        static TestEnvironment()
        {
            if (Path.AltDirectorySeparatorChar != '\\')
                throw new InvalidOperationException("The agent's paths need MONO_IOMAP=all (test.runsettings sets it)");
            Environment.SetEnvironmentVariable("ProgramData", ProgramData);
            Directory.CreateDirectory(AgentDir);
            log4net.Config.BasicConfigurator.Configure(Log);
        }

        /// <summary>
        /// Clears what an earlier test left: stored credentials (but the system's), state files,
        /// licence files, the log, and the agent's static state.
        /// </summary>
        public static void Reset()
        {
            foreach (var file in Directory.GetFiles(AgentDir))
                if (Path.GetFileName(file) != "system.credentials")
                    File.Delete(file);
            Log.Clear();
            Startup.Maintenance = false;
        }

        public static void StoreBackendCredentials(string username = "rma", string password = "secret")
        {
            Persistence.InitCustomerId("customer-1");
            Persistence.StoreCredentials("backend", new StoredCredentials { Username = username, Password = password });
        }

        public static string LogText => string.Join("\n", Log.GetEvents().Select(x => x.RenderedMessage));

        /// <summary>
        /// Runs one job once through a Quartz scheduler, with the job data that Startup gives the
        /// jobs, and returns what it threw (innermost), or null.
        /// </summary>
        public static async Task<Exception> RunJob<TJob>(string backend, string product = "premium") where TJob : IJob
        {
            var data = new JobDataMap
            {
                { "backend", backend },
                { "target", "/timecard10" },
                { "organisation", "Test Organisation" },
                { "product", product },
                { "update-channel", "/updates/rma" },
            };
            var scheduler = await new StdSchedulerFactory(new NameValueCollection
            {
                { "quartz.scheduler.instanceName", "test-" + Guid.NewGuid().ToString("N") },
            }).GetScheduler();
            var listener = new DoneListener();
            scheduler.ListenerManager.AddJobListener(listener);
            await scheduler.Start();
            await scheduler.ScheduleJob(JobBuilder.Create<TJob>().UsingJobData(data).Build(), TriggerBuilder.Create().StartNow().Build());
            var done = await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromSeconds(60)));
            await scheduler.Shutdown(true);
            Assert.True(done == listener.Done.Task, typeof(TJob).Name + " did not finish");
            var e = listener.Done.Task.Result;
            while (e?.InnerException != null)
                e = e.InnerException;
            return e;
        }

        private sealed class DoneListener : IJobListener
        {
            public readonly TaskCompletionSource<Exception> Done = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            public string Name => "done";
            public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
            {
                Done.TrySetResult(jobException);
                return Task.CompletedTask;
            }
        }
    }

    /// <summary>
    /// The backend stand-in, in this process on a free port, with one user "rma"/"secret".
    /// </summary>
    public sealed class BackendFixture : IDisposable
    {
        public RmaBackendServer Server { get; }

        public BackendFixture()
        {
            Server = new RmaBackendServer(0, Path.Combine(TestEnvironment.Root, "backend-" + Guid.NewGuid().ToString("N")),
                new Dictionary<string, string> { { "rma", "secret" } });
            Server.Start();
        }

        /// <summary>
        /// Everything the stand-in has stored (logins, data, uploads, drive), relative paths.
        /// </summary>
        public string[] Received()
        {
            return Directory.GetFiles(Server.DataDir, "*", SearchOption.AllDirectories)
                .Where(x => !x.StartsWith(Path.Combine(Server.DataDir, "drive")))
                .Select(x => x.Substring(Server.DataDir.Length)).ToArray();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}

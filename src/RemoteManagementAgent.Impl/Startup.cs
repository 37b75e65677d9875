using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Quartz;
using Quartz.Impl;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using Welrodex.Tc10RemoteManagementAgent.Jobs;
using Welrodex.Tc10RemoteManagementAgent.License;

namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// The worker that the host (Welrodex.Tc10RemoteManagementAgent.Server.exe) creates from this
    /// assembly: StartRole sets up the Quartz scheduler with the agent's jobs, Run blocks until
    /// StopRole shuts it down.
    ///
    /// Without a verified licence file or without backend credentials the agent is in maintenance
    /// mode: only MaintenanceJob (and HelloJob) run; MaintenanceJob restarts the agent once both are
    /// there, and the restarted agent schedules the reporting jobs.
    /// </summary>
    public class Startup
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(Startup));

        /// <summary>
        /// The timeCard login that setup gives the agent, and the hash of its password as timeCard
        /// stores it (hex): from the settings, so that CheckTimeCardConnectionJob can replace the
        /// default password.
        /// </summary>
        public static string DefUsernameTimeCard => GetSetting("timecard-default-username", "AppSettings", string.Empty);
        public static string DefPasswordTimeCard => GetSetting("timecard-default-password", "AppSettings", string.Empty);
        public static string DefPasswordHashTimeCard => GetSetting("timecard-default-password-hash", "AppSettings", string.Empty);

        /// <summary>
        /// True while the agent lacks a verified licence or its backend credentials.
        /// </summary>
        public static bool Maintenance { get; set; }

        /// <summary>
        /// One long-running job (backup, update) at a time.
        /// </summary>
        public static readonly SemaphoreSlim ExclusiveExecution = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The licence files whose signature CheckLicense has verified, ordered by folder and
        /// creation time; empty until a check succeeds.
        /// </summary>
        public static IReadOnlyList<string> LicenseFiles { get; private set; } = new string[0];

        /// <summary>
        /// The reporting jobs, their interval setting ("&lt;job&gt;-interval", minutes) and its default.
        /// </summary>
        private static readonly (Type job, int minutes)[] ReportingJobs =
        {
            (typeof(SendStatus), 15),
            (typeof(SendLicences), 60),
            (typeof(SendDevices), 15),
            (typeof(UpdateService), 60),
            (typeof(BackupJob), 24 * 60),
        };

        private IScheduler scheduler;
        private readonly ManualResetEventSlim stopped = new ManualResetEventSlim(false);

        public void StartRole()
        {
            log4net.Config.XmlConfigurator.Configure();
            Logger.Info("Starting Remote Management Agent");

            string organisation = null;
            string product = null;
            bool licensed = false;
            try
            {
                CheckLicense();
                organisation = LicenceUtils.GetOrganisation(LicenseFiles.Last());
                product = LicenceUtils.GetProduct(LicenseFiles.Last());
                licensed = true;
                Logger.InfoFormat("Licensed to {0} ({1})", organisation, product);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("Licence check failed: {0}", e.Message);
            }

            var backend = GetSetting("backend", "AppSettings");
            if (string.IsNullOrEmpty(backend))
                Logger.Error("No backend configured (appSettings \"backend\")");

            Maintenance = !licensed || string.IsNullOrEmpty(backend) || !HasBackendCredentials();
            if (Maintenance)
                Logger.Info("Starting in maintenance mode");

            var data = new JobDataMap
            {
                { "backend", (backend ?? string.Empty).TrimEnd('/') },
                { "target", GetSetting("target", "AppSettings", "/") },
                { "organisation", organisation ?? string.Empty },
                { "product", product ?? string.Empty },
                { "update-channel", GetSetting("update-channel", "AppSettings", string.Empty) },
            };

            scheduler = new StdSchedulerFactory(new NameValueCollection
            {
                { "quartz.scheduler.instanceName", "RemoteManagementAgent" },
                { "quartz.threadPool.maxConcurrency", "4" },
            }).GetScheduler().GetAwaiter().GetResult();

            var delay = 0;
            Schedule(typeof(MaintenanceJob), 5, data, delay);
            Schedule(typeof(HelloJob), 60, data, delay);
            if (!Maintenance)
            {
                foreach (var (job, minutes) in ReportingJobs)
                {
                    if (job == typeof(UpdateService) && string.IsNullOrEmpty(data.GetString("update-channel")))
                    {
                        Logger.Warn("No update channel configured (appSettings \"update-channel\"): no updates");
                        continue;
                    }
                    // Started one after the other, so that backup and update do not meet at the gate.
                    delay += 10;
                    Schedule(job, minutes, data, delay);
                }
            }

            scheduler.Start().GetAwaiter().GetResult();
        }

        public void Run()
        {
            stopped.Wait();
        }

        public void StopRole()
        {
            Logger.Info("Stopping Remote Management Agent");
            try
            {
                scheduler?.Shutdown(false).GetAwaiter().GetResult();
            }
            finally
            {
                stopped.Set();
            }
        }

        private void Schedule(Type jobType, int defaultMinutes, JobDataMap data, int delaySeconds)
        {
            var key = jobType.Name + "-interval";
            var minutes = defaultMinutes;
            var setting = GetSetting(key, "AppSettings");
            if (setting != null && (!int.TryParse(setting, out minutes) || minutes <= 0))
            {
                Logger.WarnFormat("Invalid {0} ({1}): using {2} minutes", key, setting, defaultMinutes);
                minutes = defaultMinutes;
            }

            var job = JobBuilder.Create(jobType)
                .WithIdentity(jobType.Name)
                .UsingJobData(data)
                .Build();
            var trigger = TriggerBuilder.Create()
                .WithIdentity(jobType.Name)
                .StartAt(DateTimeOffset.UtcNow.AddSeconds(delaySeconds))
                .WithSimpleSchedule(x => x.WithIntervalInMinutes(minutes).RepeatForever())
                .Build();
            scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
            Logger.InfoFormat("Scheduled {0} every {1} minute(s)", jobType.Name, minutes);
        }

        /// <summary>
        /// Backend credentials are complete with a customer id, a username and a password.
        /// </summary>
        private static bool HasBackendCredentials()
        {
            try
            {
                Persistence.InitCustomerId();
                var creds = Persistence.ReadCredentials("backend");
                return !string.IsNullOrEmpty(creds.CustomerId) && !string.IsNullOrEmpty(creds.Username) && !string.IsNullOrEmpty(creds.Password);
            }
            catch (Exception e)
            {
                Logger.WarnFormat("No backend credentials: {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Verifies the signature of the licence files that appSettings "license-file" names (a
        /// path whose file name may hold wildcards; the folder is searched recursively) and keeps
        /// the valid ones in LicenseFiles. Throws when none is valid.
        /// </summary>
        public static void CheckLicense()
        {
            var spec = GetSetting("license-file", "AppSettings");
            if (string.IsNullOrEmpty(spec))
            {
                LicenseFiles = new string[0];
                throw new ApplicationException("No licence file configured (appSettings \"license-file\")");
            }
            spec = Environment.ExpandEnvironmentVariables(spec);

            string[] valid = null;
            try
            {
                valid = Signer.Verify(Path.GetDirectoryName(spec), Path.GetFileName(spec));
            }
            finally
            {
                LicenseFiles = valid ?? new string[0];
            }
            if (LicenseFiles.Count == 0)
                throw new ApplicationException("No valid licence file: " + spec);
            Logger.DebugFormat("Valid licence file(s): {0}", string.Join(", ", LicenseFiles));
        }

        /// <summary>
        /// A value of the host's configuration: section "AppSettings" is appSettings, any other
        /// section a name/value section of that name. Missing or empty values give defaultValue.
        /// </summary>
        public static string GetSetting(string key, string section, string defaultValue = null)
        {
            NameValueCollection settings = string.Equals(section, "AppSettings", StringComparison.OrdinalIgnoreCase)
                ? ConfigurationManager.AppSettings
                : ConfigurationManager.GetSection(section) as NameValueCollection;
            var value = settings?[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}

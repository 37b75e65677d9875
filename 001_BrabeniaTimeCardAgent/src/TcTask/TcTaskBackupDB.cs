/*
 * Creates a database backup when scheduled: ExecuteTask logs before and after, and CreateBackup
 * passes the main connection string and the EAU connection to
 * DatabaseBackup.BackupTCandAUDatabases. Failures are logged as Fatal with the exception
 * serialized to JSON and are not rethrown, so the closing Debug message appears even after a
 * failed backup.
 */
using System;
using Agent;
using CommonDBMgr;
using NLog;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class TcTaskBackupDB : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        static private ILogger Log = LogManager.GetCurrentClassLogger();

        public TcTaskBackupDB()
        {
            // CheckTerminalDreiOnlineTask finds the backup time by this exact name, so the two
            // must match.
            this.name = "Datensicherung erstellen";
        }

        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Datenbank wird gesichert...");
            CreateBackup();
            Agent.App.log.Debug("Datenbanksicherung ist beendet.");
            return;
        }

        private void CreateBackup()
        {
            try
            {
                Log.Info("Datenbanksicherung wird erstellt...");
                DatabaseBackup.BackupTCandAUDatabases(App.ConnectionString, App.InitConnectionEAU());
                return;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Error createing backup: " +
                    Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }
    }
}

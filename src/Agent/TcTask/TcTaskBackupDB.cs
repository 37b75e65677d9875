/*
 * Backs up both databases in one call, passing the application connection string and a newly
 * initialized connection from InitConnectionEAU. Its name text matches the scheduled-task name
 * that CheckTerminalDreiOnlineTask looks up to suppress terminal messages during backups. Failures
 * are caught inside CreateBackup, so the end message is logged even after a failed backup.
 */
using Microsoft.Web.Administration;
using Brabenia.TimeCard.Agent;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using NLog;
using System;
using CommonDBMgr;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.Agent.TcTask
{
    internal class TcTaskBackupDB : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        static NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
        public TcTaskBackupDB() : base()
        {
            this.name = "Datensicherung erstellen";
        }

        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Datenbank wird gesichert...");
            this.CreateBackup();
            Agent.App.log.Debug("Datenbanksicherung ist beendet.");
        }

        private void CreateBackup()
        {
            try
            {
                Log.Info("Datenbanksicherung wird erstellt...");
                DatabaseBackup.BackupTCandAUDatabases(Agent.App.ConnectionString, Agent.App.InitConnectionEAU());
            }
            catch (Exception e)
            {
                // The exception is logged both as an exception object and serialized to JSON in
                // the message text.
                Log.Fatal(e, "Error createing backup: " + JsonConvert.SerializeObject(e));
            }
        }
    }
}

/*
 * Scheduled task that backs up the time card and EAU databases in one call, using the app's
 * connection string and a newly initialised EAU connection. CreateBackup catches and logs any
 * failure, so ExecuteTask still writes its completion message.
 */
using System;
using CommonDBMgr;
using Brabenia.TimeCard.Core;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask {
    class TcTaskBackupDB : TimeCardScheduledTask {

        /// <summary>
        /// Class-level NLog logger used for the backup messages, separate from App.log, which
        /// ExecuteTask uses.
        /// </summary>
        static NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        public TcTaskBackupDB() {
            name = "Datensicherung erstellen";
        }

        public override void ExecuteTask() {
            App.log.Debug( "Datenbank wird gesichert..." );
            CreateBackup();
            App.log.Debug( "Datenbanksicherung ist beendet." );
        }

        private void CreateBackup() {
            try {
                Log.Info( "Datenbanksicherung wird erstellt..." );
                DatabaseBackup.BackupTCandAUDatabases( App.ConnectionString , App.InitConnectionEAU() );
            }
            catch ( Exception ex ) {
                // The exception is serialized to JSON so that all of its properties appear in the
                // log entry.
                Log.Fatal( ex , $"Error createing backup: {JsonConvert.SerializeObject(ex)}" );
            }
        }
    }
}

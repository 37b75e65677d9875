/*
 * Logs that the backup-cleanup settings are being checked, then passes a fresh context to
 * DbBackupFileRemove.BackupFileRemove and disposes it afterwards; no exception is caught here.
 */
using Brabenia.TimeCard.DbMgr;
using TcCore.DatabaseBackup;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class TcTaskBackupFileRemove : TimeCardScheduledTask
    {
        public TcTaskBackupFileRemove()
        {
            this.name = "Datensicherungen bereinigen";
        }

        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Einstellungen zum Aufräumen der DB Sicherungen werden geprüft...");
            using (var db = Agent.App.CreateCtx())
            {
                DbBackupFileRemove.BackupFileRemove(db);
            }
        }
    }

}

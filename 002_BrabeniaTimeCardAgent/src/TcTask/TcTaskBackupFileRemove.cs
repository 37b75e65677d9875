/*
 * Deletes old database backup files according to one settings row. IntValue is the retention in
 * days, BooleanValue decides whether first-of-month backups are kept, and StringValue is the
 * folder. When no row exists, an in-memory fallback is used: 7 days, first-of-month backups kept,
 * and the configured backup path. A file is deleted only when it is older than the retention, has
 * a .bak or .zip extension, and its name starts with the fixed prefix.
 */
using Microsoft.Web.Administration;
using Brabenia.TimeCard.Agent;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class TcTaskBackupFileRemove : TcCore.TaskScheduler.TimeCardScheduledTask
    {

        public TcTaskBackupFileRemove() : base()
        {
            this.name = "Datensicherungen bereinigen";
        }

        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Einstellungen zum Aufräumen der DB Sicherungen werden geprüft...");

            using (var context = Agent.App.CreateCtx())
            {
                context.eAccessKeyType.First();
                // First() throws on an empty view, and nothing in this method catches it, so the
                // exception ends the run. The view supplies the key of the backup settings row.
                var keys = context.viewSettingsKeyname.First();
                var backup_settings = context.tblSETTINGS.Where(x => x.Key == keys.KeyDbSave).FirstOrDefault();

                if (backup_settings == null)
                {
                    Agent.App.log.Fatal("Sicherungspfad Einstellungen nicht vorhanden.");
                    Agent.App.log.Debug("Default Verzeichnis wird geprüft.");
                    // The fallback row is never added to the context, so the SaveChanges at the
                    // end does not store it.
                    backup_settings = new EntityFramework.tblSETTINGS()
                    {
                        Key = keys.KeyDbSave,
                        IntValue = 7,
                        BooleanValue = true,
                        StringValue = System.IO.Path.Combine(Agent.App.Config.Get(Settings.BackupPath))
                    };
                }

                // A missing IntValue becomes 0 here, so a null, zero or negative value keeps every
                // backup.
                int max_days = backup_settings.IntValue.GetValueOrDefault();
                if (max_days <= 0)
                {
                    Log.Debug("Es werden keine DB Sicherungen automatisch gelöscht.");
                    return;
                } //Datesbackup immer behalten

                // The <ProgramData> placeholder is replaced by the common application data folder,
                // so the stored path can stay independent of the machine.
                string backup_path = backup_settings.StringValue.Replace("<ProgramData>", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
                Agent.App.log.Debug("Älter als {0} Tage Sicherungen werden im Verzeichnis {1} gelöscht...", max_days, backup_path);

                // A null BooleanValue counts as true, which means first-of-month backups are kept
                // by default.
                bool keep_first_monthly_backup = backup_settings.BooleanValue.GetValueOrDefault(true);
                if (keep_first_monthly_backup)
                {
                    Agent.App.log.Debug("Erste Sicherungen des Monats werden beibehalten...");
                }
                // With max_days 7 and a run on 10 June at 12:00, only files created before 3 June
                // at 12:00 are selected, oldest first. GetFiles throws if the folder does not
                // exist.
                List<FileInfo> backup_files = Directory.GetFiles(backup_path).Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddDays(-1 * max_days)).OrderBy(f => f.CreationTime).ToList();
                int deleted_files = 0;
                foreach (FileInfo single_file in backup_files)
                {
                    // string.Equals here is ordinal and case-sensitive, so a file ending in .BAK
                    // or .Zip is never deleted.
                    if (single_file.Extension.Equals(".bak") || single_file.Extension.Equals(".zip"))
                    {
                        if (single_file.Name.IndexOf("TIMECARD_") == 0)
                        {
                            if (keep_first_monthly_backup)
                            {
                                // The check uses the file's creation day, so a backup created on 1
                                // March is kept at any age, while an equally old one from 2 March
                                // is deleted.
                                if (single_file.CreationTime.Day == 1) continue;
                            }
                            Agent.App.log.Info("Alte Sicherung {0} wird automatisch gelöscht...", single_file.Name);
                            single_file.Delete();
                            deleted_files++;
                        }
                    }
                }

                Agent.App.log.Debug("Sicherungen erfolgreich aufgeräumt ({0} Datei(en) gelöscht).", deleted_files);
                context.SaveChangesWithoutNotify();
            }
        }
    }
}

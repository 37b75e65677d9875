/*
 * Deletes old database backup files from a folder named in a settings row. BackupFileRemove takes
 * its setting key names from the first viewSettingsKeyname row and looks up the backup-path row
 * and the keep-first-of-month row. If either row is missing, it uses defaults built in memory. It
 * then deletes matching files older than the configured number of days. It returns false when
 * cleanup is turned off, and true after a scan, even one that deletes nothing.
 */
using NLog;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace TcCore.DatabaseBackup
{
    public class DbBackupFileRemove
    {
        private static ILogger log = LogManager.GetCurrentClassLogger();

        public static bool BackupFileRemove(TIMECARDEntities ctx)
        {

            // If null, retrieve original db object from the database to prevent entity implicit setting of the isModified flag in EF6.8 for e.g. KeyDbSave key.
            _ = ctx.eAccessKeyType.First();
            // First throws when the view has no rows, so at least one key-name row must exist.
            var keys = ctx.viewSettingsKeyname.First();

            // get Db Setting values
            tblSETTINGS db_settings = ctx.tblSETTINGS.Where(x => x.Key == keys.KeyDbSave).FirstOrDefault();
            if (db_settings == null)
            {
                log.Fatal("Sicherungspfad Einstellungen nicht vorhanden.");
                log.Debug("Default Verzeichnis wird geprüft.");
                var app_settings = new Brabenia.TimeCard.Core.ApplicationProperties();
                // This default is never added to the context, so SaveChanges does not store it.
                // Its BooleanValue of false makes the check below return false, so a missing row
                // means nothing is deleted.
                db_settings = new tblSETTINGS { Key = keys.KeyDbSave, IntValue = 7, BooleanValue = false, StringValue = Path.Combine(app_settings.Get(Brabenia.TimeCard.Core.Settings.BackupPath)) };
            }
            var except_first_of_month = ctx.tblSETTINGS.Where(x => x.Key == keys.KeySaveMonth).FirstOrDefault();
            if (except_first_of_month == null)
                except_first_of_month = new tblSETTINGS { Key = keys.KeySaveMonth, BooleanValue = false };

            // A null IntValue becomes 0, which also turns cleanup off.
            int max_days = db_settings.IntValue.GetValueOrDefault();
            if (max_days <= 0 || !(bool)db_settings.BooleanValue)
            {
                log.Debug("Es werden keine DB Sicherungen automatisch gelöscht.");
                return false;
            }
            // The "<ProgramData>" placeholder is replaced with the machine-wide application data
            // folder.
            string path = db_settings.StringValue.Replace("<ProgramData>", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            log.Debug("Älter als {0} Tage Sicherungen werden im Verzeichnis {1} gelöscht...", max_days, path);
            // A null flag counts as false, so first-of-month backups are not kept.
            bool except = except_first_of_month.BooleanValue.HasValue ? (bool)except_first_of_month.BooleanValue : false;
            if (except)
                log.Debug("Erste Sicherungen des Monats werden beibehalten...");

            // remove old files
            var files = Directory.GetFiles(path).Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddDays(-1 * max_days)).OrderBy(f => f.CreationTime).ToList();
            int removed = 0;
            // Files arrive oldest first. Example: with max_days 7, only files created more than
            // seven days before now are in the list.
            foreach (FileInfo fi in files)
            {
                // The comparison is case-sensitive, so ".BAK" or ".Zip" files are kept.
                if (!fi.Extension.Equals(".bak") && !fi.Extension.Equals(".zip")) // currently no changes in the code, TIMECARD_ -> Backup files should be deleted (if client still does changes with their own SQL tool)
                    continue;

                // Only names that start with "TIMECARD_" are deleted.
                if (fi.Name.IndexOf("TIMECARD_") != 0)
                    continue;

                // When the flag is set, a file created on the 1st of any month is kept.
                if (except && fi.CreationTime.Day == 1)
                    continue;

                log.Info("Alte Sicherung {0} wird automatisch gelöscht...", fi.Name);
                fi.Delete();
                removed++;
            }

            log.Debug("Sicherungen erfolgreich aufgeräumt ({0} Datei(en) gelöscht).", removed);
            // Saves any entities the context is already tracking as changed. The default rows
            // built above are not among them.
            ctx.SaveChanges();
            return true;
        }
    }
}

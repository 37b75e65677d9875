/*
 * Scheduled task that deletes old database backup files, using the stored backup setting or an
 * in-memory default. The setting's IntValue is the age in days, its StringValue is the folder and
 * its BooleanValue decides whether first-of-month backups are kept. Only .bak or .zip files whose
 * names start with "TIMECARD_" and that are older than the age limit are deleted.
 */
using Brabenia.TimeCard.Core;
using System;
using System.IO;
using System.Linq;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class TcTaskBackupFileRemove : TimeCardScheduledTask
    {

        public TcTaskBackupFileRemove()
        {
            name = "Datensicherungen bereinigen";
        }

        public override void ExecuteTask()
        {
            App.log.Debug("Einstellungen zum Aufräumen der DB Sicherungen werden geprüft...");
            using (var db = App.CreateCtx())
            {
                // First() throws when the table or view has no rows, which ends the task before
                // any file is touched.
                var access = db.eAccessKeyType.First();
                var keys = db.viewSettingsKeyname.First();
                var set = db.tblSETTINGS.Where(x => x.Key == keys.KeyDbSave).FirstOrDefault();

                string sFolder;
                // If no backup setting is stored, a default is built in memory only: 7 days, keep
                // first-of-month backups, and the configured backup path.
                if (set == null)
                {
                    App.log.Fatal("Sicherungspfad Einstellungen nicht vorhanden.");
                    App.log.Debug("Default Verzeichnis wird geprüft.");
                    set = new Brabenia.TimeCard.EntityFramework.tblSETTINGS()
                    {
                        Key = keys.KeyDbSave,
                        IntValue = 7,
                        BooleanValue = true,
                        StringValue = Path.Combine(App.Config.Get(Settings.BackupPath))
                    };
                }

                var max_days = set.IntValue.GetValueOrDefault();
                // Zero or a missing IntValue turns automatic deletion off entirely.
                if (max_days <= 0)
                {
                    Log.Debug("Es werden keine DB Sicherungen automatisch gelöscht.");
                    return;
                }

                // The placeholder "<ProgramData>" is replaced with the machine-wide application
                // data folder, so a stored path can stay machine-independent.
                sFolder = set.StringValue.Replace("<ProgramData>", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));

                App.log.Debug("Älter als {0} Tage Sicherungen werden im Verzeichnis {1} gelöscht...", max_days, sFolder);
                // A null BooleanValue is treated as true, so monthly backups are kept unless the
                // setting explicitly says otherwise.
                var delOnlyActualMonth = set.BooleanValue ?? true;
                if (delOnlyActualMonth)
                {
                    App.log.Debug("Erste Sicherungen des Monats werden beibehalten...");
                }

                // Only files directly in the folder are checked; subfolders are not searched.
                // Example: max_days=7 and today March 20 makes the cutoff March 13, so a file
                // created March 10 qualifies and one created March 15 does not.
                var files = Directory.GetFiles(sFolder)
                    .Select(f => new FileInfo(f))
                    .Where(f => f.CreationTime < DateTime.Now.AddDays(-1 * max_days))
                    .OrderBy(f => f.CreationTime)
                    .ToList();

                var d = 0;
                foreach (var file in files)
                {
                    if (file.Extension.Equals(".bak") || file.Extension.Equals(".zip"))
                    {
                        if (file.Name.IndexOf("TIMECARD_") == 0)
                        {
                            if (delOnlyActualMonth)
                            {
                                // With the flag set, a backup created on March 1 survives even
                                // though it is past the cutoff, while one from March 5 is deleted.
                                if (file.CreationTime.Day == 1)// wenn erster Tag des Monats
                                {
                                    continue; // Sicherung nicht löschen
                                }
                            }
                            App.log.Info("Alte Sicherung {0} wird automatisch gelöscht...", file.FullName);
                            file.Delete();
                            // Counts deleted files for the summary log line.
                            d++;
                        }
                    }
                }
                App.log.Debug("Sicherungen erfolgreich aufgeräumt ({0} Datei(en) gelöscht).", d);

                db.SaveChangesWithoutNotify();
            }
        }
    }
}

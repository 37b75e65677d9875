/*
 * Runs the installer's settings page, whose buttons restore a database backup, fill the database
 * with demo data, reset it, back it up, reset the administrator account, and switch the stored log
 * level. Each long operation follows the same shape: show the spinner and disable the settings
 * grid, stop the application's processes and IIS hosts (asking whether to go on if that fails), do
 * the database work on a thread-pool task, restart the processes, then hide the spinner and report
 * through MainWindow's message box. Because the spinner methods go through the dispatcher,
 * background tasks can call them. A restore passes from the click handler through
 * TryRestoreDatabase's confirmation into RestoreAsync. Licence data is exported before a restore
 * and imported again once the restore has succeeded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonDBMgr;
using Installer;
using Ionic.Zip;
using Microsoft.Win32;
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DatabaseUpdate;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.DbMgr.utils;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Installation.Reporting;
using Brabenia.TimeCard.Installer.Sys;
using Brabenia.TimeCard.Installer.UI.Utils;
using Brabenia.TimeCard.InstallerLib;
using Brabenia.TimeCard.InstallerLib.Installation.SQL_Server;
using Brabenia.TimeCard.TcDbMgr;
using TcCore.Licence.Export;
using TcCore.utils;
using static CommonDBMgr.DatabaseBackup;
using Newtonsoft.Json;
using Brabenia.TimeCard.Installer.Installation.IIS;
using eAU_DatabaseUpdate;
using eAU_DbMgr.Direct;
using System.Collections.Generic;

namespace Brabenia.TimeCard.Installer.UI
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Raised only by the back button, and always with isSuccessFull false, so the host can
        /// leave this page.
        /// </summary>
        public event EventHandler<FinishedEventArgs> Finished;
        public Settings()
        {
            // Must run first, because HideSpinner and LoadSettings use the named controls Spinner,
            // GridSettings and cbLogLevel that it creates.
            InitializeComponent();
            // Starts with the spinner hidden and the settings grid enabled; the change is queued
            // on the dispatcher rather than applied in place.
            HideSpinner();
            LoadSettings();
        }

        /// <summary>
        /// Exports licence data from the current database before the user picks a file, so
        /// RestoreAsync can import it back after the restore. A failed export is only logged, and
        /// the restore can still go ahead.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (TIMECARDEntities db = new TIMECARDEntities(MainWindow.Connection))
                {
                    LicenseExportUtils.Export(db);
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Error(JsonConvert.SerializeObject(ex));
            }

            OpenFileDialog dialog = new OpenFileDialog();
            // Only files whose names start with the backup prefix and end in .bak or .zip are
            // offered; GetDateFromFilePath later parses that name.
            dialog.Filter = "Datenbanksicherung(TIMECARD_*.bak;TIMECARD_*.zip)|TIMECARD_*.bak;TIMECARD_*.zip";

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    string path = dialog.FileName;
                    // The entity here only carries the chosen path and the time read from its name
                    // to TryRestoreDatabase and RestoreAsync; it is not added to any context.
                    tblDBSAVES backupes = new tblDBSAVES
                    {
                        Path = path,
                        Created = GetDateFromFilePath(dialog.FileName)
                    };

                    // Returns before the restore finishes, because RestoreAsync is async void; the
                    // catch below only sees errors thrown before that point.
                    TryRestoreDatabase(backupes);
                }
                catch (Exception ex)
                {
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = JsonConvert.SerializeObject(ex),
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                }
            }
        }

        private void btnDemoModus_Click(object sender, RoutedEventArgs e)
        {
            // The prompt depends on whether the database already holds data. A populated database
            // gets a warning that all data is deleted first, and an empty one gets a plain
            // question. In both cases No leaves the handler without touching anything.
            if (DatabaseUtils.CheckIFDatabaseIsPopulated(MainWindow.Connection))
            {
                if (!MainWindow.RequestFlag(true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = "Änderungen an der Datenbank wurden erkannt. Möchten Sie wirklich Demodaten einfügen? " +
                    "Dabei werden alle Daten zuerst gelöscht. Ein Migrationsversuch der aktuellen " +
                    "Lizenzeninformationen wird dabei durchgeführt.",
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Warn,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.YesNo,
                    Title = "Warnung"
                }))
                {
                    return;
                }
            }
            else
            {
                if (!MainWindow.RequestFlag(true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = "Soll die Datenbank mit Demodaten befüllt werden? Ein Migrationsversuch der aktuellen " +
                    "Lizenzeninformationen wird dabei durchgeführt.",
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Question,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.YesNo,
                    Title = "Sicherheitsfrage"
                }))
                {
                    return;
                }
            }

            // Not awaited: the click handler returns at once, and the demo setup reports its own
            // results.
            InstallDemoDBAsync();
        }

        /// <summary>
        /// Stops the processes and IIS hosts, empties the database and loads the demo data set on a
        /// background task, then restarts the processes. Every path that ends this method hides the
        /// spinner: cancel, success, a false result and an exception.
        /// </summary>
        private async void InstallDemoDBAsync()
        {
            ShowSpinner();
            // Processes that use the database have to be stopped before it is reset. If stopping
            // fails, OK carries on anyway, while Cancel hides the spinner and returns with nothing
            // changed.
            if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
            {
                if (!MainWindow.RequestFlag(true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = "Der Agent und IIS-Applikationen konnten nicht beendet werden. " +
                          "Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. " +
                          "Klicken Sie OK um fortzufahren.",
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Exclamation,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.OkCancel,
                    Title = "Fehler"
                }))
                {
                    HideSpinner();
                    return;
                }
            }

            await Task.Run(() =>
            {
                try
                {
                    // ResetDB runs first so the demo data goes into an emptied database.
                    // SetupDemoMiddleEarth reports failure through its return value as well as
                    // through exceptions.
                    DemoDbUtils.ResetDB();
                    if (DemoDbUtils.SetupDemoMiddleEarth())
                    {
                        HideSpinner();
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = "Demodaten wurde erfolgreich eingefügt. IIS wird neugestartet.",
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Erfolg"
                        });
                    }
                    else
                    {
                        HideSpinner();
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = "Ein Fehler ist aufgetreten. Eine genaue Fehlerbeschreibung ist in den Protokollen zu finden. IIS wird neugestartet.",
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                    }

                    // Runs after either result of SetupDemoMiddleEarth, so a false result still
                    // brings the processes back up as the message announces.
                    ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
                }
                catch (Exception ex)
                {
                    HideSpinner();
                    // GetBaseException walks to the innermost exception, so a SqlException wrapped
                    // by the data layer is still recognised.
                    Exception innerE = ex.GetBaseException();
                    // A server error whose text contains the licences-used marker gets its own
                    // message pointing to trial licences. Any other failure shows the serialized
                    // exception.
                    if (innerE is SqlException && ((SqlException)innerE).Message.Contains("All Lics used"))
                    {
                        MainWindow.Instance.NLog.Fatal("Fehler bei der Datenbankinstallation aufgetreten: Nicht genügend Lizenzen. Testlizenzen können genutzt werden.");
                        MainWindow.Instance.NLog.Fatal("Demodaten können nicht übernommen werden." + JsonConvert.SerializeObject(ex));
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = "Demodaten können nicht übernommen werden.\nFehler:\nNicht genügend Lizenzen. Testlizenzen können genutzt werden.",
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                    }
                    else
                    {
                        string msg = "Fehler beim Einrichten der Demo-Datenbank. Grund:\n" + JsonConvert.SerializeObject(ex);
                        MainWindow.Instance.NLog.Error(msg);
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = msg,
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                    }
                }
            });
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call does nothing when no handler is attached.
            Finished?.Invoke(this, new FinishedEventArgs
            {
                isSuccessFull = false,
            });
        }

        /// <summary>
        /// Reads the backup time from a file name shaped prefix_YYYYMMDD_HHMMSS. The second
        /// underscore-separated segment gives year (characters 0–3), month (4–5) and day (6–7), and
        /// the third gives hour, minute and second as pairs. Further segments, and characters past
        /// these positions, are ignored.
        /// </summary>
        private DateTime GetDateFromFilePath(string path)
        {
            try
            {
                // Only the last extension is stripped, so a .zip or .bak suffix does not end up in
                // the time segment.
                string onlyFileName = Path.GetFileNameWithoutExtension(path);
                string date = onlyFileName.Split('_')[1];
                string time = onlyFileName.Split('_')[2];

                return new DateTime(
                    Convert.ToInt32(date.Substring(0, 4)),
                    Convert.ToInt32(date.Substring(4, 2)),
                    Convert.ToInt32(date.Substring(6, 2)),
                    Convert.ToInt32(time.Substring(0, 2)),
                    Convert.ToInt32(time.Substring(2, 2)),
                    Convert.ToInt32(time.Substring(4, 2)));
            }
            catch (Exception)
            {
                // Every parse failure lands here. A name without two underscores throws on the
                // index, and a short or non-numeric segment throws in Substring or Convert. An
                // impossible value such as month 13 throws in the DateTime constructor. Callers
                // then show DateTime.MinValue, which formats as 01.01.0001 00:00:00.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Dispatcher.BeginInvoke queues the change on the UI thread, so thread-pool tasks can call
        /// this. Because the method is async void, callers do not wait for the change. Disabling
        /// GridSettings blocks further clicks while an operation runs.
        /// </summary>
        private async void ShowSpinner()
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                Spinner.Visibility = Visibility.Visible;
                Spinner.Spin = true;
                // Forces a layout pass so the spinner's new state takes effect at once.
                Spinner.UpdateLayout();
                GridSettings.IsEnabled = false;
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Counterpart of ShowSpinner, queued the same way. It re-enables GridSettings, so every
        /// exit of a long operation needs it to leave the page usable.
        /// </summary>
        private async void HideSpinner()
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                Spinner.Visibility = Visibility.Hidden;
                Spinner.Spin = false;
                Spinner.UpdateLayout();
                GridSettings.IsEnabled = true;
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Runs the whole restore on a thread-pool task. It stops the processes, backs up both
        /// databases for safety and unpacks the chosen file into a temp folder. It then restores
        /// the main and eAU databases, updates their schemas and re-applies passwords and the role.
        /// Finally it resets two settings, restarts the processes and re-imports licences. If a
        /// schema update fails, RestoreFromTempBAK is called for both catalogs before the error is
        /// reported.
        /// </summary>
        private async void RestoreAsync(tblDBSAVES backup)
        {
            await Task.Run(async () =>
            {
                bool flag = true;
                // Processes must be stopped before the databases are replaced; Cancel returns here
                // before anything is touched.
                if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
                {
                    if (!MainWindow.RequestFlag(true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = "Der Agent und IIS-Applikationen konnten nicht beendet werden. " +
                              "Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. " +
                              "Klicken Sie OK um fortzufahren.",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Exclamation,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.OkCancel,
                        Title = "Fehler"
                    }))
                    {
                        HideSpinner();
                        return;
                    }
                }

                try
                {
                    ShowSpinner();
                    // Safety backup of the current main and eAU databases, taken before anything
                    // is overwritten; flag records whether it failed.
                    string backupFilePath = BackupTCandAUDatabases(MainWindow.Connection, MainWindow.EAUconnection);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = $"Neue Datensicherung wurde erfolgreich erstellt:{backupFilePath}",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });
                    flag = false;
                }
                catch (Exception ex)
                {
                    HideSpinner();
                    string error = "DB Sicherungsinformationen können nicht geladen werden. " +
                        "Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei. " +
                        "Grund:\n" +
                        JsonConvert.SerializeObject(ex);
                    MainWindow.Instance.NLog.Fatal(error);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = error,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                    flag = true;
                }

                // When the safety backup failed, the user decides. No restarts the stopped
                // processes and gives up, while Yes restores without that safety copy.
                if (flag)
                {
                    if (!MainWindow.RequestFlag(allowYesNoCancel: true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = "Eine Sicherungsversuch der Datenbank ist fehlgeschlagen, wollen Sie trotzdem fortfahren?",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.YesNo,
                        Title = "Hinweis"
                    }))
                    {
                        ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
                        HideSpinner();
                        return;
                    }
                }

                ApplicationProperties appConfig = new ApplicationProperties();
                // Unpacked backups go into a temp subfolder of the configured backup path, which
                // is created on first use.
                string tempPath = Path.Combine(appConfig.Get(Brabenia.TimeCard.Core.Settings.BackupPath), "temp");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                try
                {
                    // Work path for this backup, named after the file without its extension. For a
                    // zip it becomes a folder holding the extracted entries. Content left from an
                    // earlier attempt is cleared first.
                    string filePath = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(backup.Path));
                    if (Directory.Exists(filePath))
                    {
                        DeleteFilesAndFoldersIn(filePath);
                    }

                    // A zip may hold the backups of both databases; each entry is extracted into
                    // the work folder.
                    if (backup.Path.EndsWith(".zip"))
                    {
                        using (ZipFile zip1 = ZipFile.Read(backup.Path))
                        {
                            zip1.UseZip64WhenSaving = Zip64Option.AsNecessary;
                            foreach (ZipEntry zipEntry in zip1)
                            {
                                zipEntry.Extract(filePath);
                            }
                        }
                    }
                    else if (backup.Path.EndsWith(".bak"))
                    {
                        // For a .bak the copy goes to the work path as a file, not a folder. The
                        // Directory.Exists test further down is then false, and the restore reads
                        // the original file at backup.Path.
                        if (File.Exists(backup.Path))
                        {
                            File.Copy(backup.Path, filePath, overwrite: true);
                        }
                    }
                    else
                    {
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = "Falsches Dateiformat",
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                        // Any other extension ends the restore with a format error before either
                        // database is changed.
                        return;
                    }

                    TCGenerateUpdateSkripts.Instance().RenewSAPassword();
                    // Manager for the main catalog, built from the stored host, instance and
                    // catalog settings; the user falls back to DefaultValues.SQLDbUser when none
                    // is stored.
                    TcDbRequestManager manager = new TcDbRequestManager(
                        dataSource: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLHost),
                        instance: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLServer),
                        catalog: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLDatabase),
                        user: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLDbUser, DefaultValues.SQLDbUser),
                        appId: appConfig.Get(Brabenia.TimeCard.Core.SecretSettings.AppId));

                    try
                    {
                        string settingsBackupFileToRestore = null;
                        string eAUsettingsBackupFileToRestore = null;

                        // In the folder case, backup files are picked by name prefix. The eAU
                        // names do not start with the main prefix, so the two are told apart. If
                        // several entries share a prefix, the last one enumerated wins.
                        if (Directory.Exists(filePath))
                        {
                            foreach (string file in Directory.EnumerateFileSystemEntries(filePath).ToList())
                            {
                                // Keeps the text after the last backslash, which is the entry's
                                // own name.
                                string fileName = file.Substring(file.LastIndexOf("\\") + 1);
                                if (fileName.StartsWith("TIMECARD_"))
                                {
                                    settingsBackupFileToRestore = file;
                                }
                                else
                                {
                                    if (fileName.StartsWith("eAU_TIMECARD_"))
                                    {
                                        eAUsettingsBackupFileToRestore = file;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Single-file case: a main backup is restored on its own, with an
                            // empty eAU file name. An eAU-only or unknown file leaves
                            // settingsBackupFileToRestore null, so the check below also reports a
                            // missing file and returns.
                            if (Path.GetFileName(backup.Path).StartsWith("TIMECARD_"))
                            {
                                settingsBackupFileToRestore = backup.Path;
                                eAUsettingsBackupFileToRestore = string.Empty;
                            }
                            else if (Path.GetFileName(backup.Path).StartsWith("eAU_TIMECARD_"))
                            {
                                string msg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Diese Datensicherung kann nicht geladen werden. Grund: Eine eAU-Datensicherung darf nicht ohne zugehörige timeCard-Datensicherung geladen werden.\n";
                                MainWindow.Instance.NLog.Fatal(msg);
                                HideSpinner();
                                MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                                {
                                    Message = msg,
                                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                                    Title = "Fehler"
                                });
                            }
                            else
                            {
                                string msg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Diese Datensicherung kann nicht geladen werden. Grund: Keine TIMECARD-Datensicherung.\n";
                                MainWindow.Instance.NLog.Fatal(msg);
                                HideSpinner();
                                MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                                {
                                    Message = msg,
                                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                                    Title = "Fehler"
                                });
                            }
                        }


                        // The main backup is required, and without it neither database is
                        // restored.
                        if (string.IsNullOrEmpty(settingsBackupFileToRestore))
                        {
                            string msg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Datensicherungsdatei nicht gefunden.\n";
                            MainWindow.Instance.NLog.Fatal(msg);
                            HideSpinner();
                            MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                            {
                                Message = msg,
                                MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                                MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                                Title = "Fehler"
                            });
                            return;
                        }
                        // The main database goes first, and its role password and wrap-up scripts
                        // are applied right after it. The eAU wrap-up then runs on the eAU
                        // connection before that database is itself restored.
                        manager.RestoreBackup(settingsBackupFileToRestore, true);
                        // The role password comes from the stored setting, with a fixed default
                        // when none is stored.
                        manager.AlterRole("app_role_brabenia", appConfig.Get(Brabenia.TimeCard.Core.SecretSettings.User_2, "<app-role-password>"));
                        TCGenerateUpdateSkripts.Instance().ExecuteWrapUp();

                        using (ContextTIMECARD context = new ContextTIMECARD(dbConnection: MainWindow.EAUconnection, readOnly: true))
                        {
                            EAUGenerateUpdateSkripts.Instance().ExecuteWrapUp(context);
                        }

                        // Second manager, for the eAU catalog, with the same host, instance, user
                        // and app id as the main one.
                        EAUDbRequestManager eAUmanager = new EAUDbRequestManager(
                            dataSource: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLHost),
                            instance: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLServer),
                            catalog: appConfig.Get(Brabenia.TimeCard.Core.Settings.EAUDatabase),
                            user: appConfig.Get(Brabenia.TimeCard.Core.Settings.SQLDbUser, DefaultValues.SQLDbUser),
                            appId: appConfig.Get(Brabenia.TimeCard.Core.SecretSettings.AppId));

                        // Skipped for a single .bak file, where the eAU name is an empty string,
                        // and for a folder without an eAU entry.
                        if (!string.IsNullOrWhiteSpace(eAUsettingsBackupFileToRestore))
                        {
                            eAUmanager.RestoreBackup(eAUsettingsBackupFileToRestore, true);
                        }

                        using (ContextTIMECARD context = new ContextTIMECARD(dbConnection: MainWindow.Connection, readOnly: true))
                        {
                            // The value is discarded. Because FirstOrDefault returns null when the
                            // version row is absent, reading StringValue then throws, and the
                            // outer catch reports the restore as failed.
                            _ = context.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.database.version").StringValue;

                            try
                            {
                                // Brings the restored main database up to the current schema. A
                                // false result is turned into an exception so it takes the same
                                // rollback path.
                                if (!await SQLServerInstaller.CreateAndUpdateTcDatabaseAsync(MainWindow.Connection))
                                {
                                    throw new Exception("See Logs for Error");
                                }
                            }
                            catch (Exception ex)
                            {
                                MainWindow.Instance.NLog.Fatal("Failed performing Update: " + JsonConvert.SerializeObject(ex));
                                // RestoreFromTempBAK is called for both catalogs, not only the one
                                // whose update failed, before the error is rethrown to the outer
                                // catch.
                                manager.RestoreFromTempBAK("TIMECARD");
                                eAUmanager.RestoreFromTempBAK("eAU_TIMECARD");
                                throw ex;
                            }

                            // The eAU schema update only runs when an eAU backup was restored. Its
                            // failure triggers the same two-catalog call and is wrapped with an
                            // eAU-specific message.
                            if (!string.IsNullOrEmpty(eAUsettingsBackupFileToRestore))
                            {

                                try
                                {
                                    if (!await SQLServerInstaller.CreateAndUpdateeAUDatabaseAsync(MainWindow.EAUconnection))
                                    {
                                        throw new Exception("See Logs for Error");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MainWindow.Instance.NLog.Fatal("Failed performing Update: " + JsonConvert.SerializeObject(ex));
                                    manager.RestoreFromTempBAK("TIMECARD");
                                    eAUmanager.RestoreFromTempBAK("eAU_TIMECARD");
                                    throw new Exception("eAU Datenbankupdate ist fehlgeschlagen", ex);
                                }
                            }


                            // Reached only after every update that ran has succeeded.
                            TCGenerateUpdateSkripts.Instance().ChangeUsersPassword();
                            SQLServerHelper.ChangeSaUserToCustomUser(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure from picking files through the updates ends here. If showing
                        // the message fails too, the main window's plain log gets a short note.
                        try
                        {
                            string msg = $"Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten.Datensicherungsdatei.\n Grund:\n{JsonConvert.SerializeObject(ex)} ";
                            MainWindow.Instance.NLog.Fatal(msg);
                            HideSpinner();
                            MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                            {
                                Message = msg,
                                MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                                MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                                Title = "Fehler"
                            });
                        }
                        catch
                        {
                            MainWindow.Instance.Log("Error RestoreAsync", true);
                        }

                        // Ends the restore; the settings, licence and cleanup steps below only run
                        // after a successful restore.
                        return;
                    }

                    try
                    {
                        using (ContextTIMECARD context = new ContextTIMECARD(dbConnection: MainWindow.Connection, readOnly: true))
                        {
                            // Turns SMTP off in the restored data, as the success message states.
                            // The key name comes from the first row of the key-name view. Each
                            // setting has its own try, so one failure does not block the other.
                            tblSETTINGS.InsertOrCreate(context.viewSettingsKeyname.FirstOrDefault().KeySmtpEnabled, false, context);
                            context.SaveChangesWithoutNotify();
                        }
                    }
                    catch (Exception ex)
                    {
                        MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
                    }

                    try
                    {
                        using (ContextTIMECARD context = new ContextTIMECARD(dbConnection: MainWindow.Connection, readOnly: true))
                        {
                            // Clears the calculation-running flag so a value captured in the
                            // backup does not carry over.
                            tblSETTINGS.InsertOrCreate(context.viewSettingsKeyname.FirstOrDefault().CalculationCurrentlyRunning, false, context);
                            context.SaveChangesWithoutNotify();
                        }
                    }
                    catch (Exception ex)
                    {
                        MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
                    }

                    try
                    {
                        // Writes the connection string into the IIS configuration again. A failure
                        // is only logged, and the restore still counts as successful.
                        IISInstaller.ConfigADConnectionStringToWebConfig();
                    }
                    catch (Exception ex)
                    {
                        MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
                    }

                    ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
                    // Stores the installer's current version in the application settings once the
                    // restore is done.
                    appConfig.Add(Brabenia.TimeCard.Core.Settings.Version, TcCore.utils.Versioning.Version);
                    HideSpinner();
                    // backup.Created comes from GetDateFromFilePath, so a name that could not be
                    // parsed shows 01.01.0001 00:00:00 here.
                    string msge = string.Format("Die Datensicherung vom {0:dd.MM.yyyy HH:mm:ss} konnte erfolgreich wiederhergestellt werden! Der IIS wird in Kürze neugestart. Die SMTP-Einstellungen wurden deaktiviert.\n" +
                        "Hinweis:\n Lizenzen werden übernommen, wenn die Lizenzinformationen in der geladenen Datenbanksicherung älter sind.",
                        backup.Created);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = msge,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });

                    try
                    {
                        // Imports the licence data that btnRestore_Click exported; a failure is
                        // shown to the user but does not undo the restore.
                        LicenseExportUtils.Import(new TIMECARDEntities(MainWindow.Connection));
                    }
                    catch (Exception ex)
                    {
                        string msg = $"Fehler beim Importieren der Lizenzen. Grund:\n{JsonConvert.SerializeObject(ex)}";
                        MainWindow.Instance.NLog.Error(msg);
                        MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = msg,
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                    }

                    // Removes the extracted files of a zip. For a .bak the work path is a file, so
                    // this test is false.
                    if (Directory.Exists(filePath))
                    {
                        DeleteFilesAndFoldersIn(filePath);
                    }
                }
                catch (Exception ex)
                {
                    // Reached for failures outside the inner restore block, such as preparing the
                    // work path, extracting a zip or running RenewSAPassword.
                    HideSpinner();
                    string error = "DB Sicherungsinformationen können nicht geladen werden. " +
                        "Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei. " +
                        "Grund:\n" +
                        JsonConvert.SerializeObject(ex);
                    MainWindow.Instance.NLog.Fatal(error);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = error,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                }
            });
        }

        /// <summary>
        /// Asks for confirmation showing the backup's time, warns when the file is not on this
        /// machine, then starts RestoreAsync. A null selection returns silently.
        /// </summary>
        private void TryRestoreDatabase(tblDBSAVES selObj)
        {
            if (selObj == null)
            {
                return;
            }

            string question = $"Soll die Sicherung vom {selObj.Created:dd.MM.yyyy HH:mm:ss} wiederhergestellt werden?" +
                " Ein Migrationsversuch der aktuellen Lizenzeninformationen wird dabei durchgeführt. ";
            if (!MainWindow.RequestFlag(allowYesNoCancel: true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
            {
                Message = question,
                MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Question,
                MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.YesNo,
                Title = "Sicherheitsfrage"
            }))
            {
                return;
            }

            try
            {
                ShowSpinner();
                string backupFilePath = selObj.Path;
                // A file missing locally may still be meant for a remote server, so OK continues
                // while Cancel hides the spinner and stops.
                if (!File.Exists(backupFilePath))
                {
                    string errorMsg = $"Zugehörige Dateisicherung {backupFilePath} ist nicht auf dem lokalen Maschine vorhanden. Wenn Sie versuchen ein Backup von einem Remoteserver zu laden, fahren Sie mit \"OK\" fort.";
                    if (!MainWindow.RequestFlag(allowYesNoCancel: true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = errorMsg,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Warn,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.OkCancel,
                        Title = "Fehler"
                    }))
                    {
                        HideSpinner();
                        return;
                    }
                }

                // Not awaited: control returns here once RestoreAsync reaches its first await, and
                // from then on it hides the spinner itself.
                RestoreAsync(selObj);
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(ex);
                HideSpinner();
                string error = "Datenbanksicherung kann nicht erstellt werden. " +
                    "Bitte prüfen Sie ob die Datenbankinstanz und die Datenbank erreichbar sind."
                    + JsonConvert.SerializeObject(ex);
                MainWindow.Instance.NLog.Fatal(error);

                MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = error,
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                    Title = "Fehler"
                });
            }
        }

        /// <summary>
        /// Asks through the installer's own message handler, and only Yes leads to ResetDBAsync.
        /// </summary>
        private void btnResetDB_Click(object sender, RoutedEventArgs e)
        {
            if (!((MainWindow)Application.Current.MainWindow)._installer.MessageBoxHandler.RequestFlag(allowYesNoCancel: true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
            {
                Message = "Datei TIMECARD_Create.sql aus dem Installationsverzeichnis neu installieren? Alle Daten außer der Lizenzen werden nicht übernommen.",
                MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Warn,
                MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.YesNo,
                Title = "Information"
            }))
            {
                return;
            }

            ResetDBAsync();
        }

        /// <summary>
        /// Same stop–work–restart pattern as the demo setup, but after ResetDB it imports report
        /// definitions instead of loading demo data.
        /// </summary>
        private async void ResetDBAsync()
        {
            ShowSpinner();
            if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
            {
                if (!MainWindow.RequestFlag(true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = "Der Agent und IIS-Applikationen konnten nicht beendet werden. " +
                          "Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. " +
                          "Klicken Sie OK um fortzufahren.",
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Exclamation,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.OkCancel,
                    Title = "Fehler"
                }))
                {
                    HideSpinner();
                    return;
                }
            }

            await Task.Run(() =>
            {
                try
                {
                    DemoDbUtils.ResetDB();
                    // Reports are imported from the configured install path into the freshly reset
                    // database before the processes start again.
                    Reporting.ImportReportsFromInstallPath(MainWindow.Connection, MainWindow.Config.Get(Brabenia.TimeCard.Core.Settings.InstallPath));

                    ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();

                    HideSpinner();
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = "Zurücksetzen der Datenbank erfolgreich. IIS wird neugestartet.",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });
                }
                catch (Exception ex)
                {
                    HideSpinner();
                    string msg = "Fehler beim Zurücksetzen der Datenbank. Grund:\n" + JsonConvert.SerializeObject(ex);
                    MainWindow.Instance.NLog.Error(msg);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = msg,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                }
            });
        }

        /// <summary>
        /// Unlike the other operations, no processes are stopped for a backup. ShowSpinner runs
        /// inside the task, so the spinner appears once the dispatcher handles the queued change.
        /// </summary>
        private async void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            await Task.Run(() =>
            {
                try
                {
                    ShowSpinner();
                    // Backs up the main and eAU databases together and returns the path shown in
                    // the success message.
                    string backupFilePath = BackupTCandAUDatabases(MainWindow.Connection, MainWindow.EAUconnection);
                    HideSpinner();
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = $"Neue Datensicherung wurde erfolgreich erstellt:{backupFilePath}",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });
                }
                catch (Exception ex)
                {
                    string error = "DB Sicherungsinformationen können nicht geladen werden. " +
                        "Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei."
                        + JsonConvert.SerializeObject(ex);
                    MainWindow.Instance.NLog.Fatal(error);
                    HideSpinner();
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = error,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                }
            });
        }

        /// <summary>
        /// Resets the account named TcAdmin. It clears the failed-login counter and sets the
        /// password to the user name, as the message says. It also deletes the account's TOTP
        /// entries.
        /// </summary>
        private void btnResetTcAdminPasswort_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (ContextTIMECARD context = new ContextTIMECARD(MainWindow.Connection))
                {
                    // If no such user exists, user is null and the next line throws; the catch
                    // turns that into the failure message.
                    var user = context.tblUSER.Where(u => u.UserName == "TcAdmin").FirstOrDefault();
                    var person = user.tblPERSON;
                    context.uspResetFailCounterForUser(person.Id);
                    context.uspChangeUserPwd(person.Id, "TcAdmin");
                    // The removal is only tracked by the context until the save below writes it.
                    context.tblUSER_TOTP.RemoveRange(context.tblUSER_TOTP.Where(t => t.refUser == user.Id));
                    context.SaveChangesWithoutNotify();
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = "TcAdmin-Konto wurde zurückgesetzt. Das neue Passwort ist \"TcAdmin\"",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });
                }
            }
            catch (Exception ex)
            {

                string error = $"Zurücksetzen des Passwortes fehlgeschlagen. Grund:\n" + JsonConvert.SerializeObject(ex);
                MainWindow.Instance.NLog.Fatal(error);
                MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = error,
                    MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                    MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                    Title = "Fehler"
                });
            }
        }

        /// <summary>
        /// Checked and Unchecked share the same body. Both pass the box's current state to
        /// SetLogLevel, with null treated as false.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is CheckBox cB)
                {
                    SetLogLevel(cB.IsChecked.GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is CheckBox cB)
                {
                    SetLogLevel(cB.IsChecked.GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Sets the checkbox from the stored level without triggering a save and restart. The
        /// handlers are removed while IsChecked is assigned and attached again afterwards. Removing
        /// a handler that is not attached does nothing.
        /// </summary>
        private void LoadSettings()
        {
            cbLogLevel.Unchecked -= CheckBox_Unchecked;
            cbLogLevel.Checked -= CheckBox_Checked;
            ApplicationProperties appConfig = new ApplicationProperties();
            // With no stored level the box shows unchecked. Otherwise it is checked only when the
            // stored string equals the Debug level's name, so Fatal or any other value shows
            // unchecked.
            if (appConfig.Get(Brabenia.TimeCard.Core.Settings.LogLevel) == null)
            {
                cbLogLevel.IsChecked = false;
            }
            else
            {
                cbLogLevel.IsChecked = appConfig.Get(Brabenia.TimeCard.Core.Settings.LogLevel).Equals(LogLevel.Debug.ToString());
            }

            cbLogLevel.Unchecked += CheckBox_Unchecked;
            cbLogLevel.Checked += CheckBox_Checked;
        }

        /// <summary>
        /// Saves the new level first, then restarts all processes and IIS hosts so the change is
        /// applied through the restart. A Cancel in the stop prompt throws, which routes it through
        /// the catch to hide the spinner and show the error. The level stays saved in that case.
        /// </summary>
        private async void SetLogLevel(bool isChecked)
        {
            await Task.Run(async () =>
            {
                try
                {
                    ShowSpinner();
                    SaveLogLevel(isChecked);
                    if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
                    {
                        if (!MainWindow.RequestFlag(allowYesNoCancel: true, new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = "Der Agent und IIS-Applikationen konnten nicht beendet werden. " +
                              "Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. " +
                              "Klicken Sie OK um fortzufahren.",
                            MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Exclamation,
                            MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.OkCancel,
                            Title = "Fehler"
                        }))
                        {
                            throw new Exception("Benutzerabbruch");
                        }
                    }

                    ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
                    HideSpinner();
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = "Änderung wurde angewendet. Alle timeCard-Prozesse wurden neugestartet.",
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Normal,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Erfolg"
                    });
                }
                catch (Exception ex)
                {
                    HideSpinner();
                    string msg = "Fehler: " + JsonConvert.SerializeObject(ex);
                    MainWindow.Instance.NLog.Fatal(msg);
                    MainWindow.DisplayMessage(new global::InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = msg,
                        MessageRequestStyle = global::InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = global::InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                }
            });
        }

        /// <summary>
        /// Stores the NLog level name, Debug when checked and Fatal otherwise; LoadSettings
        /// compares against the same Debug name.
        /// </summary>
        private void SaveLogLevel(bool isChecked)
        {
            ApplicationProperties appConfig = new ApplicationProperties();
            appConfig.Add(Brabenia.TimeCard.Core.Settings.LogLevel, isChecked ? LogLevel.Debug.ToString() : LogLevel.Fatal.ToString());
        }
    }
}

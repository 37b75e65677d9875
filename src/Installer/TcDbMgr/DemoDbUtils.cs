/*
 * Resets the TIMECARD and e-AU databases to a fresh state and can then fill TIMECARD with demo
 * data. ResetDB runs a fixed sequence: a license export from the existing database, SA user
 * handling and SA password renewal for both update-script generators, a backup of both databases,
 * removal of the old databases and their MDF files, creation and update of both databases, and a
 * license import into the new TIMECARD database. Both methods use the static connections on
 * MainWindow, so these must be set before either is called. SetupDemoMiddleEarth writes into the
 * existing TIMECARD database through a single Entity Framework context.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DatabaseUpdate;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Import;
using Brabenia.TimeCard.InstallerLib;
using Brabenia.TimeCard.InstallerLib.Installation.SQL_Server;
using TcCore.Licence.Export;

namespace Brabenia.TimeCard.TcDbMgr
{
    using CommonDBMgr;
    using eAU_DatabaseUpdate;
    using global::Installer;
    using Newtonsoft.Json;
    using NLog;
    using System.Data.Entity;

    /// <summary>
    /// Utilikties für DemoDatenbank
    /// </summary>
    public class DemoDbUtils
    {
        /// <summary>
        /// Shared class logger. Most outcomes, including errors that are swallowed, are logged only
        /// at Debug level.
        /// </summary>
        private static ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stellt die TIMECARD DB auf "Werkszustand" zurück
        /// </summary>
        public static bool ResetDB()
        {
            // The export runs against the old database before it is removed. A failure here is
            // only logged, and the reset carries on.
            try
            {
                using (Brabenia.TimeCard.EntityFramework.TIMECARDEntities db = new Brabenia.TimeCard.EntityFramework.TIMECARDEntities(MainWindow.Connection, true))
                {
                    LicenseExportUtils.Export(db);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(JsonConvert.SerializeObject(ex));
            }

            // Any exception in this block ends in the catch at the bottom, including the wrapped
            // create failures below. ResetDB therefore reports failure by returning false rather
            // than throwing.
            try
            {

                // SA Benutzer wiederfinden
                Brabenia.TimeCard.InstallerLib.SQLServerHelper.ChangeSaUserToCustomUser(false);

                {
                    // Instance holen, um ggf. SA Password zu erzeugen, falls während der Installation in der Instanz nicht erzeugt wurde
                    var tcUpdateSkr = TCGenerateUpdateSkripts.Instance();

                    // beim Aktuallizieren der TC Datenbank die rückständigen erstellen
                    tcUpdateSkr.RenewSAPassword();

                    // Instance holen, um ggf. SA Password zu erzeugen, falls während der Installation in der Instanz nicht erzeugt wurde
                    var eAUUpdateSkr = EAUGenerateUpdateSkripts.Instance();

                    // beim Aktuallizieren der eAU Datenbank die rückständigen erstellen
                    eAUUpdateSkr.RenewSAPassword();
                }

                ApplicationProperties appProps = new ApplicationProperties();
                String databaseCreateScriptPath = Path.Combine(appProps.Get(Settings.InstallPath), "Database", "TIMECARD_Create.sql");
                // Connection data comes from the application properties. When no SQL database user
                // is stored, DefaultValues.SQLDbUser is used.
                TcDbRequestManager dbRequestManager = new TcDbRequestManager(appProps.Get(Settings.SQLHost), appProps.Get(Settings.SQLServer),
                    appProps.Get(Settings.SQLDatabase), appProps.Get(Settings.SQLDbUser, DefaultValues.SQLDbUser), appProps.Get(SecretSettings.AppId));

                // +++++++++++++++++ BACKUP ++++++++++++++++++++++++

                try
                {
                    // A failed backup does not stop the reset, so the old databases can be dropped
                    // without a backup. The error is only logged.
                    DatabaseBackup.BackupTCandAUDatabases(MainWindow.Connection, MainWindow.EAUconnection);
                }
                catch (Exception ex)
                {
                    Log.Debug($"Backup konnte nicht erstellt werden. Grund:\n{JsonConvert.SerializeObject(ex)}");
                }

                // +++++++++++++++++ TIMECARD ++++++++++++++++++++++++

                // ------ Alte Datenbank löschen ------

                Log.Debug($"Alte Datenbank {Brabenia.TimeCard.Core.DefaultValues.TIMECARDDB_NAME} wird deinstalliert...");
                // The TIMECARD database is removed through the request manager, and then its MDF
                // files are deleted. For e-AU, only the MDF files are deleted below.
                dbRequestManager.DeinstallDatabase();

                Brabenia.TimeCard.InstallerLib.Installation.SQL_Server.SQLServerInstaller.DeleteOldMDFFiles();

                // +++++++++++++++++ e-AU ++++++++++++++++++++++++


                Log.Debug($"Alte Datenbank {Brabenia.TimeCard.Core.DefaultValues.EAUTIMECARDDB_NAME} wird deinstalliert...");
                Brabenia.TimeCard.InstallerLib.Installation.SQL_Server.SQLServerInstaller.DeleteOldEAUMDFFiles();

                // Datenbank initial erstellen
                Log.Debug($"Neue Datenbank {Brabenia.TimeCard.Core.DefaultValues.TIMECARDDB_NAME} wird installiert...");

                Log.Debug($"Updates werden installiert...");

                // +++++++++++++++++ TIMECARD ++++++++++++++++++++++++

                try
                {
                    // Datenbank erstellen
                    SQLServerInstaller.CreateAndUpdateTcDatabase(MainWindow.Connection);
                }
                catch (Exception ex)
                {
                    // Wrapping the exception gives the Fatal log a message that names which of the
                    // two databases failed. When this step fails, the e-AU database is not
                    // created.
                    throw new Exception($"TC Datenbankupdate ist fehlgeschlagen", ex);
                }

                // Datenbank initial erstellen
                Log.Debug($"Neue Datenbank {Brabenia.TimeCard.Core.DefaultValues.EAUTIMECARDDB_NAME} wird installiert...");

                // Datenbank initial erstellen
                Log.Debug($"Updates werden installiert...");

                // +++++++++++++++++ e-AU ++++++++++++++++++++++++

                try
                {
                    // This runs only after the TIMECARD database was created and updated without
                    // an exception.
                    SQLServerInstaller.CreateAndUpdateeAUDatabase(MainWindow.EAUconnection);
                }
                catch (Exception ex)
                {
                    throw new Exception($"eAU Datenbankupdate ist fehlgeschlagen", ex);
                }

				// SA Benutzer löschen
				Brabenia.TimeCard.InstallerLib.SQLServerHelper.ChangeSaUserToCustomUser(false);

				Log.Debug($"Updates wurden installiert");
                Log.Debug($"Installation erfolgreich abgeschlossen.");

                // The import runs on the freshly created database. If it fails, the error is
                // logged but ResetDB still returns true.
                try
                {
                    using (Brabenia.TimeCard.EntityFramework.TIMECARDEntities db = new Brabenia.TimeCard.EntityFramework.TIMECARDEntities(MainWindow.Connection, true))
                    {
                        LicenseExportUtils.Import(db);
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(JsonConvert.SerializeObject(ex));
                }

                Log.Debug($"Datenbank erfolgreich installiert.");
                return true;
            }
            catch (Exception ex)
            {
                Log.Fatal($"Fehler bei der Datenbankinstallation aufgetreten: {JsonConvert.SerializeObject(ex)}");
                return false;
            }
        }


        /// <summary>
        /// Stellt die Datenbank auf "Werkszustand" zurück und lädt die Demodaten
        /// </summary>
        /// <returns>Erfolg - Ja/Nein</returns>
        public static bool SetupDemoMiddleEarth()
        {
            Log.Debug("Mittlere Demo Datenbank wird installiert...");
            DbContextTransaction transaction = null;
            try
            {
                // SA Benutzer wiederfinden
                Brabenia.TimeCard.InstallerLib.SQLServerHelper.ChangeSaUserToCustomUser(false);
                // All demo data goes through this one context. The creators run in this fixed
                // order, with the DE_BW holiday region and three demo persons.
                using (ContextTIMECARD context = new ContextTIMECARD(MainWindow.Connection, true))
                {
                    DemoDb demodb = new DemoDb(context);

                    demodb.CreatHolidayProfile(HolidayRegion.DE_BW);
                    demodb.CreateDepartments();
                    demodb.CreateGroups();
                    demodb.CreateDemoPerson(3);
                    demodb.CreateWorkOperation();
                    demodb.CreateProjects();
                    demodb.CreateSurcharge();

                    // Projects and work operations are read into lists and handed to
                    // CreateBookings, with all five flags set to true.
                    var projects = context.tblPROJECT.ToList();
                    var operations = context.tblWORK_OPERATIONS.ToList();
                    demodb.CreateBookings(projects, operations, true, true, true, true, true);

                    // Changes pending in the context are saved in this single call. An exception
                    // thrown earlier skips it.
                    context.SaveChangesWithoutNotify();
                }
                
                Log.Debug("Demodaten erfolgreich installiert.");
                return true;
            }
            catch (Exception ex)
            {
                try
                {
                    transaction?.Rollback();
                }
                catch { }

                // Unlike ResetDB, failures reach the caller as exceptions. This method therefore
                // either returns true or throws, and never returns false.
                throw ex;
            }
        }

    }
}

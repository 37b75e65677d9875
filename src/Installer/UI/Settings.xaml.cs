/*
 * Runs maintenance operations on the timeCard databases from the installer's settings page:
 * restoring a backup, filling in demo data, rebuilding the database, making a backup, resetting
 * the TcAdmin account and switching the logging level. Most long operations follow one pattern. A
 * click handler asks for confirmation through MainWindow.RequestFlag. Then an async void method
 * shows the spinner, stops the agent services and IIS applications, does the database work inside
 * Task.Run, restarts the processes and reports the result through MainWindow.DisplayMessage.
 * ShowSpinner and HideSpinner go through the dispatcher, so the worker threads can call them. A
 * restore is bracketed by a license export before it and a license import after it, so the current
 * license data can be carried over. Errors are serialized to JSON, logged with NLog and shown to
 * the user rather than rethrown.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonDBMgr;
using eAU_DatabaseUpdate;
using eAU_DbMgr.Direct;
using FontAwesome5;
using Installer;
using InstallerLib.Utils.FlagRequester;
using Microsoft.Win32;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DatabaseUpdate;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.DbMgr.utils;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Installation.Reporting;
using Brabenia.TimeCard.Installer.Installation.IIS;
using Brabenia.TimeCard.Installer.UI.Utils;
using Brabenia.TimeCard.InstallerLib;
using Brabenia.TimeCard.InstallerLib.Installation.SQL_Server;
using Brabenia.TimeCard.InstallerLib.Sys;
using Brabenia.TimeCard.TcDbMgr;
using TcCore.Licence.Export;
using TcCore.utils;
using Path = System.IO.Path;
using Application = System.Windows.Application;

namespace Brabenia.TimeCard.Installer.UI
{
	/// <summary>
	///     Interaktionslogik für Settings.xaml
	/// </summary>
	public partial class Settings : UserControl
	{
		/// <summary>
		/// Raised only by btnBack_Click in this class, always with isSuccessFull set to false.
		/// </summary>
		public event EventHandler<FinishedEventArgs> Finished;

		/// <summary>
		/// HideSpinner runs first so the page starts with the spinner hidden and GridSettings
		/// enabled. LoadSettings then sets the log-level checkbox from the stored setting without
		/// firing its handlers.
		/// </summary>
		public Settings()
		{
			InitializeComponent();
			HideSpinner();
			LoadSettings();
		}

		/// <summary>
		/// Exports the current license data before the user picks a file, so that RestoreAsync can
		/// import it again once the restore is done. A failed export is only logged and does not
		/// stop the restore.
		/// </summary>
		private void btnRestore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var ctx = new TIMECARDEntities(MainWindow.Connection))
				{
					LicenseExportUtils.Export(ctx);
				}
			}
			catch (Exception ex)
			{
				MainWindow.Instance.NLog.Error(JsonConvert.SerializeObject(ex));
			}

			// The filter shows only files starting with TIMECARD_. They can be a plain .bak file
			// or a .zip archive, which may also contain an eAU_TIMECARD_ backup next to the
			// timeCard one.
			var fileDialog = new OpenFileDialog
			{
				Filter = "Datenbanksicherung(TIMECARD_*.bak;TIMECARD_*.zip)|TIMECARD_*.bak;TIMECARD_*.zip"
			};
			var result = fileDialog.ShowDialog();
			if (result == true)
				try
				{
					// The tblDBSAVES object only carries the chosen path and the time parsed from
					// the file name. It goes to TryRestoreDatabase and, once confirmed, on to
					// RestoreAsync.
					TryRestoreDatabase(new tblDBSAVES
					{
						Path = fileDialog.FileName,
						Created = GetDateFromFilePath(fileDialog.FileName)
					});
				}
				catch (Exception ex)
				{
					// Catches only failures that happen synchronously in TryRestoreDatabase. The
					// restore itself runs in RestoreAsync, which reports its own errors.
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = JsonConvert.SerializeObject(ex),
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
				}
		}

		/// <summary>
		/// The prompt depends on whether the database already holds data. A populated database gets
		/// a warning that all data will be deleted first; an empty one gets a plain question.
		/// Declining either prompt returns without any change.
		/// </summary>
		private void btnDemoModus_Click(object sender, RoutedEventArgs e)
		{
			if (DatabaseUtils.CheckIFDatabaseIsPopulated(MainWindow.Connection))
			{
				if (!MainWindow.RequestFlag(true, new MessageRequestData
				{
					Message =
						"Änderungen an der Datenbank wurden erkannt. Möchten Sie wirklich Demodaten einfügen? Dabei werden alle Daten zuerst gelöscht. Ein Migrationsversuch der aktuellen Lizenzeninformationen wird dabei durchgeführt.",
					MessageRequestStyle = EMessageRequestStyle.Warn,
					MessageRequestType = EMessageRequestType.YesNo,
					Title = "Warnung"
				})) return;
			}
			else if (!MainWindow.RequestFlag(true, new MessageRequestData
			{
				Message =
					"Soll die Datenbank mit Demodaten befüllt werden? Ein Migrationsversuch der aktuellen Lizenzeninformationen wird dabei durchgeführt.",
				MessageRequestStyle = EMessageRequestStyle.Question,
				MessageRequestType = EMessageRequestType.YesNo,
				Title = "Sicherheitsfrage"
			}))
			{
				return;
			}

			// InstallDemoDBAsync is async void, so the handler returns at once and the method
			// reports success or failure on its own.
			InstallDemoDBAsync();
		}


		/// <summary>
		/// Demo setup runs in this order: stop the agent and IIS applications, wipe the database
		/// with ResetDB, load the demo data set with SetupDemoMiddleEarth, then restart the
		/// processes. If stopping fails, the user can close the processes by hand and continue.
		/// Cancelling instead hides the spinner and leaves everything untouched.
		/// </summary>
		private async void InstallDemoDBAsync()
		{
			ShowSpinner();
			if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
				if (!MainWindow.RequestFlag(true, new MessageRequestData
				{
					Message =
						"Der Agent und IIS-Applikationen konnten nicht beendet werden. Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. Klicken Sie OK um fortzufahren.",
					MessageRequestStyle = EMessageRequestStyle.Exclamation,
					MessageRequestType = EMessageRequestType.OkCancel,
					Title = "Fehler"
				}))
				{
					HideSpinner();
					return;
				}
			// The database work runs on a pool thread so the UI stays responsive. The spinner
			// calls inside it get back to the UI thread through the dispatcher.
			await Task.Run(() =>
			{
				try
				{
					DemoDbUtils.ResetDB();
					// SetupDemoMiddleEarth reports failure by returning false rather than
					// throwing. Both outcomes reach the process restart at the end of the try
					// block.
					if (DemoDbUtils.SetupDemoMiddleEarth())
					{
						HideSpinner();
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message = "Demodaten wurde erfolgreich eingefügt. IIS wird neugestartet.",
							MessageRequestStyle = EMessageRequestStyle.Normal,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Erfolg"
						});
					}
					else
					{
						HideSpinner();
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message =
								"Ein Fehler ist aufgetreten. Eine genaue Fehlerbeschreibung ist in den Protokollen zu finden. IIS wird neugestartet.",
							MessageRequestStyle = EMessageRequestStyle.Error,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Fehler"
						});
					}

					ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
				}
				catch (Exception e)
				{
					HideSpinner();
					// GetBaseException looks at the innermost exception. A SqlException whose
					// message contains "All Lics used" is treated as a license shortage and gets
					// its own message; every other exception is shown with its serialized details.
					if (e.GetBaseException() is SqlException _e && _e.Message.Contains("All Lics used"))
					{
						MainWindow.Instance.NLog.Fatal(
							"Fehler bei der Datenbankinstallation aufgetreten: Nicht genügend Lizenzen. Testlizenzen können genutzt werden.");
						MainWindow.Instance.NLog.Fatal("Demodaten können nicht übernommen werden." +
						                               JsonConvert.SerializeObject(e));
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message =
								"Demodaten können nicht übernommen werden.\nFehler:\nNicht genügend Lizenzen. Testlizenzen können genutzt werden.",
							MessageRequestStyle = EMessageRequestStyle.Error,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Fehler"
						});
					}
					else
					{
						var msg = "Fehler beim Einrichten der Demo-Datenbank. Grund:\n" + JsonConvert.SerializeObject(e);
						MainWindow.Instance.NLog.Error(msg);
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message = msg,
							MessageRequestStyle = EMessageRequestStyle.Error,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Fehler"
						});
					}
				}
			});
		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
			// Only the event is raised here; nothing on the page is reset or saved.
			Finished?.Invoke(this,
				new FinishedEventArgs
				{
					isSuccessFull = false
				});
		}

		/// <summary>
		/// Reads a timestamp from a name shaped prefix_date_time. The second underscore-separated
		/// part must start with eight digits (year, month, day) and the third with six digits
		/// (hour, minute, second). For example, a third part of 143005 gives 14:30:05. Extra
		/// characters after those digits are ignored. Too few parts, non-digits or an out-of-range
		/// value make it throw, and DateTime.MinValue is returned instead.
		/// </summary>
		private DateTime GetDateFromFilePath(string path)
		{
			try
			{
				var file = Path.GetFileNameWithoutExtension(path);
				var date = file.Split('_')[1];
				var time = file.Split('_')[2];
				return new DateTime(Convert.ToInt32(date.Substring(0, 4)), Convert.ToInt32(date.Substring(4, 2)),
					Convert.ToInt32(date.Substring(6, 2)), Convert.ToInt32(time.Substring(0, 2)),
					Convert.ToInt32(time.Substring(2, 2)), Convert.ToInt32(time.Substring(4, 2)));
			}
			catch (Exception)
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Queued at Render priority through the dispatcher, so it can be called from any thread.
		/// It also disables GridSettings so the page's controls cannot be used while an operation
		/// runs. Being async void, the caller does not wait for the change to take effect.
		/// </summary>
		private async void ShowSpinner()
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				Spinner.Visibility = Visibility.Visible;
				Spinner.Spin = true;
				Spinner.UpdateLayout();
				GridSettings.IsEnabled = false;
			}), DispatcherPriority.Render);
		}

		/// <summary>
		/// Counterpart of ShowSpinner. It hides and stops the spinner and enables GridSettings
		/// again.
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
		/// Full restore pipeline, run on a pool thread. It stops the services and backs up the
		/// current databases, then unpacks the chosen file into a temp folder. Next it restores the
		/// timeCard database and, if present, the eAU database, and updates both schemas. It then
		/// resets passwords and reports and applies the post-restore settings. Finally it restarts
		/// the processes and imports the licenses exported in btnRestore_Click. If a schema update
		/// fails, both databases are rolled back with RestoreFromTempBAK before the error is
		/// reported.
		/// </summary>
		private async void RestoreAsync(tblDBSAVES backup)
		{
			await Task.Run(async () =>
			{
				//Wenn der Agent und die IIS-Applikationen nicht beendet weden konnten
				if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
					if (!MainWindow.RequestFlag(true, new MessageRequestData
					{
						Message =
							"Der Agent und IIS-Applikationen konnten nicht beendet werden. Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. Klicken Sie OK um fortzufahren.",
						MessageRequestStyle = EMessageRequestStyle.Exclamation,
						MessageRequestType = EMessageRequestType.OkCancel,
						Title = "Fehler"
					}))
					{
						HideSpinner();
						return;
					}
				// Stays true only when the safety backup below throws. That case leads to the
				// question of whether to continue without a backup.
				var doDefaultBackupBefore = true;
				try
				{
					ShowSpinner();
					var fullBackupFilePath = DatabaseBackup.BackupTCandAUDatabases(MainWindow.Connection, MainWindow.EAUconnection);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = string.Format("Neue Datensicherung wurde erfolgreich erstellt:{0}", fullBackupFilePath),
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
					doDefaultBackupBefore = false;
				}
				catch (Exception e)
				{
					HideSpinner();
					var msg = "DB Sicherungsinformationen können nicht geladen werden. Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei. Grund:\n" +
					          JsonConvert.SerializeObject(e);
					MainWindow.Instance.NLog.Fatal(msg);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = msg,
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
					doDefaultBackupBefore = true;
				}

				// Declining restarts the processes stopped above, so the system is left running as
				// it was.
				if (doDefaultBackupBefore)
				{
					if (!MainWindow.RequestFlag(true, new MessageRequestData
					{
						Message = "Eine Sicherungsversuch der Datenbank ist fehlgeschlagen, wollen Sie trotzdem fortfahren?",
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.YesNo,
						Title = "Hinweis"
					}))
					{
						HideSpinner();
						ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
						return;
					}
				}

				var Config = new ApplicationProperties();
				// The temp folder lies below the configured backup path. Each backup gets its own
				// entry there, named after the file without its extension: X.zip unpacks into
				// temp\X.
				var tmpPath = Path.Combine(Config.Get(Core.Settings.BackupPath), "temp");
				if (!Directory.Exists(tmpPath))
					Directory.CreateDirectory(tmpPath);
				try
				{
					// filenameOrDirectory is a folder for .zip files but a plain file path for
					// .bak files. The Directory.Exists check further down tells the two cases
					// apart.
					var filenameOrDirectory = Path.Combine(tmpPath, Path.GetFileNameWithoutExtension(backup.Path));
					// Clears what an earlier restore of the same file left behind, so stale
					// entries are not picked up when the folder is scanned.
					if (Directory.Exists(filenameOrDirectory))
						DatabaseBackup.DeleteFilesAndFoldersIn(filenameOrDirectory);
					if (backup.Path.EndsWith(".zip"))
						using (var archive = ZipFile.OpenRead(backup.Path))
						{
							// Entries are written flat using entry.Name. Any folder structure
							// inside the archive is dropped, and entries with the same name
							// overwrite each other.
							foreach (var entry in archive.Entries)
							{
								var destinationPath =
									Path.GetFullPath(Path.Combine(filenameOrDirectory, entry.Name));

								// Create directory if it doesn't exists
								if (!Directory.Exists(filenameOrDirectory))
									Directory.CreateDirectory(filenameOrDirectory);

								// File go to path
								entry.ExtractToFile(destinationFileName: Path.Combine(filenameOrDirectory, entry.Name),
									overwrite: true);
							}
						}
					else if (backup.Path.EndsWith(".bak"))
					{
						// It's a normal .bak file
						if (File.Exists(backup.Path))
						{
							// The .bak file is copied to a file named filenameOrDirectory, not
							// into a folder. Directory.Exists therefore stays false, and the code
							// below uses backup.Path directly.
							File.Copy(backup.Path, filenameOrDirectory, true);
						}
					}
					else
					{
						// Not a correct file
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message = "Falsches Dateiformat",
							MessageRequestStyle = EMessageRequestStyle.Error,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Fehler"
						});
						HideSpinner();
						ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
						return;
					}


					// The SA password is renewed before the request manager is built from the
					// configured host, server, database, user and AppId settings.
					var generator = TCGenerateUpdateSkripts.Instance();
					generator.RenewSAPassword();
					var requestMgr = new TcDbRequestManager(
						Config.Get(Core.Settings.SQLHost),
						Config.Get(Core.Settings.SQLServer),
						Config.Get(Core.Settings.SQLDatabase),
						Config.Get(Core.Settings.SQLDbUser, DefaultValues.SQLDbUser), Config.Get(SecretSettings.AppId));
					try
					{
						string tcBackupPath = null;
						string eauBackupPath = null;
						// For an unpacked zip, each entry is sorted by its name prefix.
						// eAU_TIMECARD_ does not start with TIMECARD_, so the two checks never
						// overlap. If several entries match the same prefix, the last one
						// enumerated wins.
						if (Directory.Exists(filenameOrDirectory))
						{
							var backupFileArray = Directory.EnumerateFileSystemEntries(filenameOrDirectory)
								.ToList();
							foreach (var filePath in backupFileArray)
							{
								var fileName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
								if (fileName.StartsWith("TIMECARD_"))
								{
									tcBackupPath = filePath;
								}
								else if (fileName.StartsWith("eAU_TIMECARD_"))
								{
									eauBackupPath = filePath;
								}
                                    
							}
						} 
						else
						{
							// From a single .bak file only a TIMECARD_ backup can be restored.
							// Setting eauBackupPath to empty skips the eAU restore and the eAU
							// update. An eAU_TIMECARD_ file or an unknown name leaves tcBackupPath
							// null, so the check below ends the restore.
							if (Path.GetFileName(backup.Path).StartsWith("TIMECARD_"))
							{
								tcBackupPath = backup.Path;
								eauBackupPath = string.Empty;
							}
							else if (Path.GetFileName(backup.Path).StartsWith("eAU_TIMECARD_"))
							{
								var errmsg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Diese Datensicherung kann nicht geladen werden. Grund: Eine eAU-Datensicherung darf nicht ohne zugehörige timeCard-Datensicherung geladen werden.\n";
								MainWindow.Instance.NLog.Fatal(errmsg);
								HideSpinner();
								MainWindow.DisplayMessage(new MessageRequestData
								{
									Message = errmsg,
									MessageRequestStyle = EMessageRequestStyle.Error,
									MessageRequestType = EMessageRequestType.Ok,
									Title = "Fehler"
								});
							} 
							else
							{
								var errmsg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Diese Datensicherung kann nicht geladen werden. Grund: Keine TIMECARD-Datensicherung.\n";
								MainWindow.Instance.NLog.Fatal(errmsg);
								HideSpinner();
								MainWindow.DisplayMessage(new MessageRequestData
								{
									Message = errmsg,
									MessageRequestStyle = EMessageRequestStyle.Error,
									MessageRequestType = EMessageRequestType.Ok,
									Title = "Fehler"
								});
                            }
						}
						// Without a timeCard backup the method returns before any database is
						// touched.
						if(string.IsNullOrEmpty(tcBackupPath) )
						{
							var errmsg = "Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten. Datensicherungsdatei nicht gefunden.\n";
							MainWindow.Instance.NLog.Fatal(errmsg);
							HideSpinner();
							MainWindow.DisplayMessage(new MessageRequestData
							{
								Message = errmsg,
								MessageRequestStyle = EMessageRequestStyle.Error,
								MessageRequestType = EMessageRequestType.Ok,
								Title = "Fehler"
							});
							return;
                        }
						
						// The timeCard database is restored first. Its application role then gets
						// the agent password and the timeCard wrap-up scripts run. Only after that
						// do the eAU wrap-up and the eAU restore follow.
						requestMgr.RestoreBackup(tcBackupPath);
						var agentSaPassword = Config.Get(SecretSettings.User_2, "<AGENT_DEFAULT_PASSWORD>");
						requestMgr.AlterRole("app_role_brabenia", agentSaPassword);
						TCGenerateUpdateSkripts.Instance().ExecuteWrapUp();

						using (var ctx = new ContextTIMECARD(MainWindow.EAUconnection))
						{
							EAUGenerateUpdateSkripts.Instance().ExecuteWrapUp(ctx);
						}

						var eaurequestMgr = new eAU_DbMgr.Direct.EAUDbRequestManager(
							Config.Get(Core.Settings.SQLHost),
							Config.Get(Core.Settings.SQLServer),
							Config.Get(Core.Settings.EAUDatabase),
							Config.Get(Core.Settings.SQLDbUser, DefaultValues.SQLDbUser), Config.Get(SecretSettings.AppId));
						// A blank path means a .bak restore or a zip without an eAU entry. In that
						// case the eAU database is left as it is.
						if (!string.IsNullOrWhiteSpace(eauBackupPath))
						{
							eaurequestMgr.RestoreBackup(eauBackupPath);
                        }

						using (var ctx = new ContextTIMECARD(MainWindow.Connection))
						{
							var ver = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.database.version")
								.StringValue;
							try
							{
								// A false result from the update is turned into an exception. The
								// catch then rolls back both databases with RestoreFromTempBAK and
								// rethrows to the handler further down.
								if (!await SQLServerInstaller.CreateAndUpdateTcDatabaseAsync(MainWindow.Connection))
									throw new Exception("See Logs for Error");
							}
							catch (Exception e)
							{
								MainWindow.Instance.NLog.Fatal("Failed performing Update: " + JsonConvert.SerializeObject(e));
								requestMgr.RestoreFromTempBAK("TIMECARD");
								eaurequestMgr.RestoreFromTempBAK("eAU_TIMECARD");
								throw e;
							}
							// The eAU update runs only when an eAU backup was restored. If it
							// fails, both databases are also rolled back, and the cause is wrapped
							// in a new exception.
							if (!string.IsNullOrEmpty(eauBackupPath))
							{
								try
								{
									if (!await SQLServerInstaller.CreateAndUpdateeAUDatabaseAsync(MainWindow.EAUconnection))
										throw new Exception("See Logs for Error");
								}
								catch (Exception e)
								{
									MainWindow.Instance.NLog.Fatal("Failed performing Update: " + JsonConvert.SerializeObject(e));
									requestMgr.RestoreFromTempBAK("TIMECARD");
									eaurequestMgr.RestoreFromTempBAK("eAU_TIMECARD");
									throw new Exception("eAU Datenbankupdate ist fehlgeschlagen", e);
								}
                            }

							// Runs only after both updates have succeeded: user passwords are
							// changed first, then ChangeSaUserToCustomUser is called with false.
							TCGenerateUpdateSkripts.Instance().ChangeUsersPassword();


							SQLServerHelper.ChangeSaUserToCustomUser(false);
						}

						// Reports are imported again from the install path, using InstallerNew's
						// connection and configuration rather than MainWindow's.
						Reporting.ImportReportsFromInstallPath(InstallerNew.Connection, InstallerNew.Config.Get(Core.Settings.InstallPath));

					}
					catch (Exception e)
					{
						// The error report is guarded itself: if logging or displaying fails, a
						// short entry is written through MainWindow.Instance.Log instead. The
						// return that follows skips the post-restore settings, the process restart
						// and the license import.
						try
						{
							var msg = $"Beim Wiederherstellen der Sicherung ist ein Fehler aufgetreten.Datensicherungsdatei.\n Grund:\n{JsonConvert.SerializeObject(e)} ";
							MainWindow.Instance.NLog.Fatal(msg);
							HideSpinner();
							MainWindow.DisplayMessage(new MessageRequestData
							{
								Message = msg,
								MessageRequestStyle = EMessageRequestStyle.Error,
								MessageRequestType = EMessageRequestType.Ok,
								Title = "Fehler"
							});
						}
						catch { MainWindow.Instance.Log("Error RestoreAsync", true); }

						return;
					}


					try
					{
						// Switches SMTP off in the restored database, as the success message tells
						// the user. The key name comes from the first row of viewSettingsKeyname.
						// Each post-restore step has its own try, so a failure is only logged and
						// the remaining steps still run.
						using (var ctxMy = new ContextTIMECARD(MainWindow.Connection))
						{
							tblSETTINGS.InsertOrCreate(ctxMy.viewSettingsKeyname.FirstOrDefault().KeySmtpEnabled,
								false, ctxMy);
							ctxMy.SaveChangesWithoutNotify();
						}
					}
					catch (Exception e)
					{
						MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(e));
					}

					try
					{
						using (var ctxMy = new ContextTIMECARD(MainWindow.Connection))
						{
							// Overwrites CalculationCurrentlyRunning with false, so whatever value
							// was stored in the backup does not carry over.
							tblSETTINGS.InsertOrCreate(ctxMy.viewSettingsKeyname.FirstOrDefault()
								.CalculationCurrentlyRunning, false, ctxMy);
							ctxMy.SaveChangesWithoutNotify();
						}
					}
					catch (Exception e)
					{
						MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(e));
					}

					try
					{
						// Writes the AD connection string into the web configuration again after
						// the restore.
						IISInstaller.ConfigADConnectionStringToWebConfig();
					}
					catch (Exception e)
					{
						MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(e));
					}

					ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();

					// Stores the installer's version in the configuration once the restore has
					// gone through.
					Config.Add(Core.Settings.Version, Versioning.Version);
					HideSpinner();
					// backup.Created comes from GetDateFromFilePath and is DateTime.MinValue when
					// the file name could not be parsed.
					var displayMsg = string.Format("Die Datensicherung vom {0:dd.MM.yyyy HH:mm:ss} konnte erfolgreich wiederhergestellt werden! Der IIS wird in Kürze neugestart. Die SMTP-Einstellungen wurden deaktiviert.\n" +
					                               "Hinweis:\n Lizenzen werden übernommen, wenn die Lizenzinformationen in der geladenen Datenbanksicherung älter sind.",
						backup.Created);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = displayMsg,
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
					try
					{
						// Imports the license data exported in btnRestore_Click. According to the
						// message above, licenses are taken over only when the license information
						// in the restored backup is older. A failure here is reported but does not
						// undo the restore.
						LicenseExportUtils.Import(new TIMECARDEntities(MainWindow.Connection));
					}
					catch (Exception e)
					{
						var exceptiontxt = string.Format("Fehler beim Importieren der Lizenzen. Grund:\n{0}", JsonConvert.SerializeObject(e));
						MainWindow.Instance.NLog.Error(exceptiontxt);
						MainWindow.DisplayMessage(new MessageRequestData
						{
							Message = exceptiontxt,
							MessageRequestStyle = EMessageRequestStyle.Normal,
							MessageRequestType = EMessageRequestType.Ok,
							Title = "Fehler"
						});
					}

					// The temp folder is cleared only on this successful path. After an error its
					// contents stay until the next restore of the same file clears them at the
					// start.
					if (Directory.Exists(filenameOrDirectory))
						DatabaseBackup.DeleteFilesAndFoldersIn(filenameOrDirectory);
                }
				catch (Exception e)
				{
					// Catches failures while preparing and unpacking the backup, such as a zip
					// that cannot be opened or a copy that fails, as well as anything thrown by
					// the steps after the restore.
					HideSpinner();
					var msg = "DB Sicherungsinformationen können nicht geladen werden. Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei. Grund:\n" +
					          JsonConvert.SerializeObject(e);
					MainWindow.Instance.NLog.Fatal(msg);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = msg,
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
				}
			});
		}

		/// <summary>
		/// Confirms the restore, checks that the file exists, then starts RestoreAsync. A missing
		/// file is only a warning, because the path may refer to a disk on the database server
		/// rather than this machine.
		/// </summary>
		private void TryRestoreDatabase(tblDBSAVES selObj)
		{
			if (selObj == null) return;

			var msg = string.Format(
				"Soll die Sicherung vom {0:dd.MM.yyyy HH:mm:ss} wiederhergestellt werden? Ein Migrationsversuch der aktuellen Lizenzeninformationen wird dabei durchgeführt. ",
				selObj.Created);
			if (!MainWindow.RequestFlag(true, new MessageRequestData
			{
				Message = msg,
				MessageRequestStyle = EMessageRequestStyle.Question,
				MessageRequestType = EMessageRequestType.YesNo,
				Title = "Sicherheitsfrage"
			})) return;
			try
			{
				// The spinner is shown before the file check. RestoreAsync shows it again after
				// stopping the processes.
				ShowSpinner();
				var path = selObj.Path;
				if (!File.Exists(path))
				{
					var msg2 = string.Format(
						"Zugehörige Dateisicherung {0} ist nicht auf dem lokalen Maschine vorhanden. Wenn Sie versuchen ein Backup von einem Remoteserver zu laden, fahren Sie mit \"OK\" fort.",
						path);
					if (!MainWindow.RequestFlag(true, new MessageRequestData
					{
						Message = msg2,
						MessageRequestStyle = EMessageRequestStyle.Warn,
						MessageRequestType = EMessageRequestType.OkCancel,
						Title = "Fehler"
					}))
					{
						HideSpinner();
						return;
					}
				}

				// RestoreAsync is async void and returns at its first await. The catch below
				// therefore sees only failures of the checks above, not of the restore itself.
				RestoreAsync(selObj);
			}
			catch (Exception e)
			{
				MainWindow.Instance.NLog.Fatal(e);
				HideSpinner();
				var error =
					"Datenbanksicherung kann nicht erstellt werden. Bitte prüfen Sie ob die Datenbankinstanz und die Datenbank erreichbar sind." +
					JsonConvert.SerializeObject(e);
				MainWindow.Instance.NLog.Fatal(error);
				MainWindow.DisplayMessage(new MessageRequestData
				{
					Message = error,
					MessageRequestStyle = EMessageRequestStyle.Error,
					MessageRequestType = EMessageRequestType.Ok,
					Title = "Fehler"
				});
			}
		}


		private void btnResetDB_Click(object sender, RoutedEventArgs e)
		{
			// Asks through the installer's MessageBoxHandler directly rather than through
			// MainWindow.RequestFlag, as the other handlers do.
			if (!((MainWindow)Application.Current.MainWindow)._installer.MessageBoxHandler.RequestFlag(true, new MessageRequestData
			{
				Message = "Datei TIMECARD_Create.sql aus dem Installationsverzeichnis neu installieren? " +
				          "Alle Daten außer der Lizenzen werden nicht übernommen.",
				MessageRequestStyle = EMessageRequestStyle.Warn,
				MessageRequestType = EMessageRequestType.YesNo,
				Title = "Information"
			})) return;
			ResetDBAsync();
		}

		/// <summary>
		/// Uses the same stop and restart frame as InstallDemoDBAsync but adds no demo data.
		/// ResetDB rebuilds the database and the reports are imported again from the install path.
		/// The processes are restarted on both success and failure.
		/// </summary>
		private async void ResetDBAsync()
		{
			ShowSpinner();
			if (!await ProcessAndServices.KillAllTimeCardProcessesAndIISHosts())
				if (!MainWindow.RequestFlag(true, new MessageRequestData
				{
					Message =
						"Der Agent und IIS-Applikationen konnten nicht beendet werden. Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. Klicken Sie OK um fortzufahren.",
					MessageRequestStyle = EMessageRequestStyle.Exclamation,
					MessageRequestType = EMessageRequestType.OkCancel,
					Title = "Fehler"
				}))
				{
					HideSpinner();
					return;
				}
			await Task.Run(() =>
			{
				try
				{
					DemoDbUtils.ResetDB();
					Reporting.ImportReportsFromInstallPath(MainWindow.Connection, MainWindow.Config.Get(Core.Settings.InstallPath));
					ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
					HideSpinner();
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = "Zurücksetzen der Datenbank erfolgreich. IIS wird neugestartet.",
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
				}
				catch (Exception e)
				{
					HideSpinner();
					ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
					var msg = "Fehler beim Zurücksetzen der Datenbank. Grund:\n" + JsonConvert.SerializeObject(e);
					MainWindow.Instance.NLog.Error(msg);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = msg,
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
				}
			});
		}

		private async void btnBackup_Click(object sender, RoutedEventArgs e)
		{
			// Makes a backup without stopping any process. BackupTCandAUDatabases covers both
			// databases and returns the path that is shown to the user.
			await Task.Run(() =>
			{
				try
				{
					ShowSpinner();
					var fullBackupFilePath = DatabaseBackup.BackupTCandAUDatabases(MainWindow.Connection, MainWindow.EAUconnection);
					HideSpinner();
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = string.Format("Neue Datensicherung wurde erfolgreich erstellt:{0}", fullBackupFilePath),
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
				}
				catch (Exception e)
				{
					var msg =
						"DB Sicherungsinformationen können nicht geladen werden. Evtl. besteht keine Berechtigung für den Zugriff auf den Speicherort der Datensicherungsdatei." +
						JsonConvert.SerializeObject(e);
					MainWindow.Instance.NLog.Fatal(msg);
					HideSpinner();
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = msg,
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
				}
			});
		}

		/// <summary>
		/// Resets the TcAdmin account: clears the failed-login counter, sets the password to
		/// "TcAdmin" and deletes the user's TOTP entries so login works without the second factor.
		/// If no TcAdmin user exists, reading tblPERSON throws and the catch reports the failure.
		/// </summary>
		private void btnResetTcAdminPasswort_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var ctx = new ContextTIMECARD(MainWindow.Connection))
				{
					var user = ctx.tblUSER.Where(u => u.UserName == "TcAdmin").FirstOrDefault();
					var person = user.tblPERSON;
					ctx.uspResetFailCounterForUser(person.Id);
					ctx.uspChangeUserPwd(person.Id, "TcAdmin");
					ctx.tblUSER_TOTP.RemoveRange(ctx.tblUSER_TOTP.Where(t => t.refUser == user.Id));
					ctx.SaveChangesWithoutNotify();
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = "TcAdmin-Konto wurde zurückgesetzt. Das neue Passwort ist \"TcAdmin\"",
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
				}
			}
			catch (Exception e2)
			{
				var msg = "Zurücksetzen des Passwortes fehlgeschlagen. Grund:\n" + JsonConvert.SerializeObject(e2);
				MainWindow.Instance.NLog.Fatal(msg);
				MainWindow.DisplayMessage(new MessageRequestData
				{
					Message = msg,
					MessageRequestStyle = EMessageRequestStyle.Error,
					MessageRequestType = EMessageRequestType.Ok,
					Title = "Fehler"
				});
			}
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				var checkBox = sender as CheckBox;
				// IsChecked is true in this handler, so SetLogLevel receives true. A sender that
				// is not a CheckBox throws, and the exception is only logged.
				SetLogLevel(checkBox.IsChecked.GetValueOrDefault(false));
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
				var checkBox = sender as CheckBox;
				// IsChecked is false in this handler, so SetLogLevel receives false and Fatal is
				// stored.
				SetLogLevel(checkBox.IsChecked.GetValueOrDefault(false));
			}
			catch (Exception ex)
			{
				MainWindow.Instance.NLog.Fatal(JsonConvert.SerializeObject(ex));
			}
		}

		/// <summary>
		/// The handlers are detached while IsChecked is set. Otherwise loading the stored value
		/// would fire SetLogLevel, which saves the level and restarts every process. A missing
		/// setting shows as unchecked.
		/// </summary>
		private void LoadSettings()
		{
			cbLogLevel.Unchecked -= CheckBox_Unchecked;
			cbLogLevel.Checked -= CheckBox_Checked;
			var cfg = new ApplicationProperties();
			if (cfg.Get(Core.Settings.LogLevel) == null)
				cbLogLevel.IsChecked = false;
			else
				cbLogLevel.IsChecked = cfg.Get(Core.Settings.LogLevel).Equals(NLog.LogLevel.Debug.ToString());
			cbLogLevel.Unchecked += CheckBox_Unchecked;
			cbLogLevel.Checked += CheckBox_Checked;
		}

		/// <summary>
		/// The level is saved before the processes are stopped, so it stays saved even when the
		/// user cancels at the prompt. The cancel becomes the exception "Benutzerabbruch", which
		/// the catch shows as an error. The restart is what applies the change, as the success
		/// message says.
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
						if (!MainWindow.RequestFlag(true, new MessageRequestData
						{
							Message =
								"Der Agent und IIS-Applikationen konnten nicht beendet werden. Bitte beenden Sie den timeCard Agent und timeCard eAU Agent(Dienste) und alle timeCard-IIS-Applikationen. Klicken Sie OK um fortzufahren.",
							MessageRequestStyle = EMessageRequestStyle.Exclamation,
							MessageRequestType = EMessageRequestType.OkCancel,
							Title = "Fehler"
						}))
							throw new Exception("Benutzerabbruch");
					ProcessAndServices.StartAllTimeCardProcessesAndIISHosts();
					HideSpinner();
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = "Änderung wurde angewendet. Alle timeCard-Prozesse wurden neugestartet.",
						MessageRequestStyle = EMessageRequestStyle.Normal,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Erfolg"
					});
				}
				catch (Exception e)
				{
					HideSpinner();
					var msg = "Fehler: " + JsonConvert.SerializeObject(e);
					MainWindow.Instance.NLog.Fatal(msg);
					MainWindow.DisplayMessage(new MessageRequestData
					{
						Message = msg,
						MessageRequestStyle = EMessageRequestStyle.Error,
						MessageRequestType = EMessageRequestType.Ok,
						Title = "Fehler"
					});
				}
			});
		}

		/// <summary>
		/// Checked stores Debug and unchecked stores Fatal. LoadSettings tests only for Debug, so
		/// any other stored value shows as unchecked.
		/// </summary>
		private void SaveLogLevel(bool isChecked)
		{
			var cfg = new ApplicationProperties();
			cfg.Add(Core.Settings.LogLevel, isChecked ? NLog.LogLevel.Debug.ToString() : NLog.LogLevel.Fatal.ToString());
		}
	}
}

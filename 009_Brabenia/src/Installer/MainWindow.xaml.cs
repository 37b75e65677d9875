/*
 * Drives the installer's WPF window, which sets up a fresh install, an update, a repair or an
 * uninstall of timeCard and hands the actual work to a shared InstallerNew instance. At startup
 * UpdateStatus compares the version stored in the configuration with this installer's version and
 * picks the screen to show. The install and uninstall runs start on background tasks and report
 * back through installer events, which are marshalled onto the UI thread. Message boxes requested
 * from any thread go through the static DisplayMessage and RequestFlag helpers, which block the
 * caller until the user answers.
 */
using FontAwesome5;
using InstallerLib.Utils.FlagRequester;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.Installer.Download;
using Brabenia.TimeCard.Installer.Sys;
using Brabenia.TimeCard.Installer.UI.Utils;
using Brabenia.TimeCard.InstallerLib;
using Brabenia.TimeCard.InstallerLib.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using TcCore;
using TcCore.utils;

namespace Installer
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Set when UpdateStatus finds an existing installation or the update control is used, and
		/// passed on as InstallOptions.IsUpdate.
		/// </summary>
		private bool _isUpdate;
		/// <summary>
		/// Set only after an install run ends with no errors; settingsUI_Finished reads it to pick
		/// between the start screen and the finish screen.
		/// </summary>
		private bool _isInstallerFinished;

		/// <summary>
		/// Assigned in the constructor, so it stays null until the window has been created.
		/// </summary>
		public static MainWindow Instance { get; private set; }

		public static string LogPath => InstallerNew.LogPath;

		public NLog.Logger NLog => _installer.NLog;
		public static string PlainConnection => InstallerNew.PlainConnection;

		public static string Connection => InstallerNew.Connection;

		public static string EAUconnection => InstallerNew.EAUconnection;

		public static ApplicationProperties Config => InstallerNew.Config;

		public ProgressBar Progress => progress.Progress;

		/// <summary>
		/// Each read scrolls the log box to its end first, so text appended through this property
		/// follows the latest output.
		/// </summary>
		public RichTextBox Loger
		{
			get
			{
				progress.log.ScrollToEnd();
				return progress.log;
			}
		}

		/// <summary>
		/// Defaults to true and is read from the checkbox only on the install button, so an
		/// uninstall started from UpdateStatus runs with the typical setting.
		/// </summary>
		private bool _isTypicalInstall = true;

		public InstallerNew _installer = new InstallerNew();

		public MainWindow()
		{
			// Instance and the JSON default settings are set before anything else so that later
			// code, including exception serialization in GetLast100Chars, sees them.
			Instance = this;
			Newtonsoft.Json.JsonConvert.DefaultSettings = () => new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore };

			// The message handler is registered before InitializeComponent, while the installer
			// event subscriptions need the controls and come after it.
			_installer.MessageBoxHandler.RegisterHandler(OnIncommingMessageBoxHandlerMessage);

			InitializeComponent();

			_installer.OnMessageAdded += OnLog;
			_installer.OnProgressChanged += OnProgressChanged;
			_installer.OnFileChanged += OnFileChanged;
			_installer.OnCopyingFinished += OnCopyingFinished;

			VersionLbl.Content = Versioning.Version3;
			ProductNameLbl.Content = Versioning.PROGRAM_NAME;

			progress.Visibility = Visibility.Collapsed;
			installButton.Focus();
			// Runs last because it reads and changes controls created by InitializeComponent and
			// may shut the application down.
			UpdateStatus();
		}

		/// <summary>
		/// Can be called from any thread; Dispatcher.Invoke runs the message box on the UI thread
		/// and waits until it is closed.
		/// </summary>
		public static void DisplayMessage(MessageRequestData messageRequestData)
		{
			Application.Current.Dispatcher.Invoke(delegate
			{
				((MainWindow)Application.Current.MainWindow)._installer.MessageBoxHandler.DisplayMessage(messageRequestData);
			});
		}

		/// <summary>
		/// Blocks the calling thread until the user answers and returns the handler's answer, so
		/// background install code can ask yes or no questions.
		/// </summary>
		public static bool RequestFlag(bool defaultValue, MessageRequestData messageRequestData, bool inverseUIAnswer = false)
		{
			return Application.Current.Dispatcher.Invoke(() => ((MainWindow)Application.Current.MainWindow)._installer.MessageBoxHandler.RequestFlag(defaultValue, messageRequestData, inverseUIAnswer));
		}

		private async void OnCopyingFinished(object sender, EventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				progress.ChangedFileTextBlock.Visibility = Visibility.Hidden;
			}));
		}

		/// <summary>
		/// Shortens long paths for display. With a 100 character path the difference is 15; the
		/// target "(Changed...) " plus the path is 113 characters, the first 25 are kept, "|...|"
		/// is inserted and the text resumes at index 40, giving 103 characters.
		/// </summary>
		private async void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				int maxLength = 85;
				int differenz = Math.Max(e.FullPath.Length - maxLength, 0);

				string target = "(" + e.ChangeType.ToString() + "...) " + e.FullPath;

				if (differenz > 0)
				{
					int frontFill = 25;
					target = target.Substring(0, frontFill) + "|...|" + target.Substring(frontFill + differenz);
				}

				progress.ChangedFileTextBlock.Text = target;
			}));
		}

		private async void OnProgressChanged(object sender, InstallProgressEventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				Progress.Value = e.Progress;
			}));
		}

		/// <summary>
		/// When the event asks for only the last characters, the message is cut by GetLast100Chars
		/// before being appended.
		/// </summary>
		private async void OnLog(object sender, MessageAddedEventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				if (e.OnlyLastCharacters)
				{
					Loger.AppendText(GetLast100Chars(e.Message));
				}
				else
				{
					Loger.AppendText(e.Message);
				}
			}));
		}

		public void Log(string message, bool onlyLastCharacters = true)
		{
			_installer.Log(message, onlyLastCharacters);
		}
    	
		/// <summary>
		/// Runs the whole mapping and dialog on the UI thread and returns true only when the user
		/// picks Yes or OK. A type or style not mapped here shows a notice and then throws.
		/// </summary>
		private bool OnIncommingMessageBoxHandlerMessage(MessageRequestData data)
		{
			return Application.Current.Dispatcher.Invoke(delegate
			{
				MessageBoxButton mbbutton = MessageBoxButton.OK;
				if (data.MessageRequestType == EMessageRequestType.YesNo)
				{
					mbbutton = MessageBoxButton.YesNo;
				}
				else if (data.MessageRequestType == EMessageRequestType.YesNoCancel)
				{
					mbbutton = MessageBoxButton.OKCancel;
				}
				else if (data.MessageRequestType == EMessageRequestType.Ok)
				{
					mbbutton = MessageBoxButton.OK;
				}
				else
				{
					MessageBox.Show("Unsupported EMessageRequestType " + data.MessageRequestType.ToString());
					throw new Exception("Unsupported EMessageRequestType " + data.MessageRequestType.ToString());
				}

				MessageBoxImage mbimage = MessageBoxImage.None;

				if (data.MessageRequestStyle == EMessageRequestStyle.Normal)
				{
					mbimage = MessageBoxImage.Information;
				}
				else if (data.MessageRequestStyle == EMessageRequestStyle.Warn)
				{
					mbimage = MessageBoxImage.Warning;
				}
				else if (data.MessageRequestStyle == EMessageRequestStyle.Error)
				{
					mbimage = MessageBoxImage.Error;
				}
				else if (data.MessageRequestStyle == EMessageRequestStyle.None)
				{
					mbimage = MessageBoxImage.None;
				}
				else if (data.MessageRequestStyle == EMessageRequestStyle.Exclamation)
				{
					mbimage = MessageBoxImage.Exclamation;
				}
				else if (data.MessageRequestStyle == EMessageRequestStyle.Question)
				{
					mbimage = MessageBoxImage.Question;
				}
				else
				{
					MessageBox.Show(Application.Current.MainWindow, "Unsupported EMessageRequestStyle " + data.MessageRequestStyle.ToString());
					throw new Exception("Unsupported EMessageRequestStyle " + data.MessageRequestStyle.ToString());
				}

				MessageBoxResult box = MessageBox.Show(Application.Current.MainWindow, data.Message, data.Title, mbbutton, mbimage);
				bool result = box == MessageBoxResult.Yes || box == MessageBoxResult.OK;
				return result;
			});
		}

		/// <summary>
		/// Drops the dots and parses the rest, so "1.2.3" becomes 123.
		/// </summary>
		private int VersionStringToInt(string version)
		{
			return Convert.ToInt32(version.Replace(".", ""));
		}

		/// <summary>
		/// Returns true when the database cannot be reached with the plain connection. When it can,
		/// the install counts as typical only if the SQL host is this machine and the server is an
		/// Express edition.
		/// </summary>
		private bool IsTypicalInstall()
		{
			bool connected = false;
			TimeCardDatabase db = null;
			try
			{
				db = new TimeCardDatabase(PlainConnection);
				db.Connect(false);
				connected = true;
			}
			catch (Exception)
			{
				connected = false;
			}

			if (db == null || !connected)
			{
				return true;
			}
			else
			{
				if (!IsLocalhost() || !db.isExpress())
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		private bool IsLocalhost()
		{
			string hostname = Dns.GetHostName();
			if (Config.Get(Settings.SQLHost).Equals(DefaultValues.SQLHost))
			{
				return true;
			}

			if (Config.Get(Settings.SQLHost).Equals("127.0.0.1"))
			{
				return true;
			}

			if (hostname.Contains(Config.Get(Settings.SQLHost)))
			{
				return true;
			}

			IPAddress ip = null;
			if (IPAddress.TryParse(Config.Get(Settings.SQLHost), out ip))
			{
				foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					foreach (UnicastIPAddressInformation address in netInterface.GetIPProperties().UnicastAddresses)
					{
						if (address.Address.Equals(ip))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Chooses the start screen. In uninstall mode it goes straight to the uninstall prompt.
		/// Otherwise, when an install path is configured, the stored version is compared with this
		/// installer's version with the revision dropped: an older one gives the update screen, an
		/// equal one the repair screen, and a newer one an error and shutdown.
		/// </summary>
		private void UpdateStatus()
		{
			try
			{
				if (App.UninstallMode)
				{
					this.UpdateControll_Uninstall(this);
					return;
				}

				string installPath = Config.Get(Settings.InstallPath);
				if (installPath != null)
				{
					cbInstallType.IsChecked = IsTypicalInstall();

					Assembly thisAssem = Assembly.GetExecutingAssembly();

					Version currentVersion = new Version(0, 0, 0, 0);
					Version currentVersionWithoutRevision = new Version(0, 0, 0, 0);
					String config_Vers = Config.Get(Settings.Version);
					if (!string.IsNullOrEmpty(config_Vers))
					{
						currentVersion = Versioning.GetVersion(config_Vers);
						currentVersionWithoutRevision = new Version(currentVersion.Major, currentVersion.Minor, currentVersion.Build);
					}

					if (currentVersion <= new Version(10, 0, 0, 0))
					{
						settingsUI.Visibility = Visibility.Hidden;
						btnSettings.Visibility = Visibility.Hidden;
						return;
					}

					Version newVersion = Versioning.GetVersion();
					Version newVersionWithoutRevision = new Version(newVersion.Major, newVersion.Minor, newVersion.Build);

					if (currentVersionWithoutRevision != new Version(10, 0, 0, 0))
					{
						if (currentVersionWithoutRevision < newVersionWithoutRevision)
						{
							_isUpdate = true;
							InstallButtonsGrid.Visibility = Visibility.Collapsed;
							UpdateControll.Visibility = Visibility.Visible;
							UpdateControll.Update += this.UpdateControll_Update;
							UpdateControll.Uninstall += this.UpdateControll_Uninstall;
							pathBox.IsEnabled = false;
							pathBox.Text = installPath;
							cbInstallType.IsEnabled = false;
							changeButton.Visibility = Visibility.Hidden;
							greetingTxt.Content = "Eine neue Version steht für Sie bereit, klicken Sie Aktualisieren um das Update zu starten.";
						}
						else if (currentVersionWithoutRevision == newVersionWithoutRevision)
						{
							_isUpdate = true;
							InstallButtonsGrid.Visibility = Visibility.Collapsed;
							UpdateControll.Visibility = Visibility.Visible;
							UpdateControll.Update += this.UpdateControll_Update;
							UpdateControll.Uninstall += this.UpdateControll_Uninstall;
							pathBox.IsEnabled = false;
							pathBox.Text = installPath;
							cbInstallType.IsEnabled = false;
							// Equal versions reuse the update flow, relabelled as a repair.
							this.UpdateControll.UpdateBtn.Content = "Reparieren";
							changeButton.Visibility = Visibility.Hidden;
							greetingTxt.Content = "Ihre Software ist auf dem aktuellen Stand";
						}
						else
						{
							string errormsg = string.Format("Auf dieser Maschine wurde bereits der Installer mit Version {0} verwendet. Auf dieser Maschine muss ein Installer dieser oder einer neueren Version verwendet werden.", currentVersion.ToString());
							DisplayMessage(new MessageRequestData
							{
								Message = errormsg,
								MessageRequestStyle = EMessageRequestStyle.Error,
								MessageRequestType = EMessageRequestType.Ok,
								Title = "Fehler",
							});
							Application.Current.Shutdown();
						}
					}
				}
			}
			catch (Exception installEx)
			{
				this.NLog.Fatal("GetVersion info from server failed: ", installEx.ToString());
				Application.Current.Shutdown();
			}
		}

		/// <summary>
		/// Asks for confirmation first; on yes it swaps to the progress view and runs Uninstall on
		/// a new task so the window stays responsive.
		/// </summary>
		private async void UpdateControll_Uninstall(object sender)
		{
			if (RequestFlag(true, new MessageRequestData
			{
				Message = "Möchten Sie timeCard jetzt deinstallieren?",
				MessageRequestStyle = EMessageRequestStyle.Question,
				MessageRequestType = EMessageRequestType.YesNo,
				Title = "Deinstallation",
			}))
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					this.changableContent.Visibility = Visibility.Hidden;
					this.progress.Visibility = Visibility.Visible;
				}));

				Task task = new Task(() =>
				{
					Uninstall();
				});
				task.Start();
			}
		}

		/// <summary>
		/// Called from the update control on the UI thread, so Install runs directly here rather
		/// than through StartInstallTask, always against the configured install path.
		/// </summary>
		private void UpdateControll_Update(object sender)
		{
			_isUpdate = true;
			this.Install(Config.Get(Settings.InstallPath));
		}

		/// <summary>
		/// Downloads the update description as XML and deserializes it into a VersionInfo.TimeCard,
		/// wrapped in a new VersionInfo.
		/// </summary>
		private async Task<VersionInfo> CheckOnlineVersion()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(VersionInfo));
			using (HttpClient client = new HttpClient())
			{
				var dl = client.GetStringAsync("http://support.vendor.example/timeCard/update/timeCard7Update.xml");
				using (StringReader reader = new StringReader(await dl))
				{
					VersionInfo.TimeCard updateInfo = (VersionInfo.TimeCard)serializer.Deserialize(reader);
					return new VersionInfo() { Info = updateInfo };
				}
			}
		}

		/// <summary>
		/// Stores the install type and writes the registry entry for the chosen path before
		/// installing. A typical install starts at once; a custom one first shows the SQL settings
		/// panel, whose custSql_Finished handler starts the install.
		/// </summary>
		private async void InstallButton_Click(object sender, RoutedEventArgs e)
		{
			_isTypicalInstall = cbInstallType.IsChecked.GetValueOrDefault(true);

			FileVersionInfo myAssemInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			RegistryInstall.GenerateIfNotExisting(myAssemInfo.ProductVersion, pathBox.Text);

			string path = pathBox.Text;

			// Install typically or not
			if (cbInstallType.IsChecked.GetValueOrDefault(true))
			{
				StartInstallTask(path);
			}
			else
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					this.changableContent.Visibility = Visibility.Hidden;
					this.progress.Visibility = Visibility.Hidden;
					this.custSql.Visibility = Visibility.Visible;
				}));
			}
		}

		/// <summary>
		/// Runs Install on a thread pool task; because Install is async void, the task ends at its
		/// first await while the install carries on.
		/// </summary>
		private void StartInstallTask(string path)
		{
			Task task = new Task(() =>
			{
				Install(path);
			});
			task.Start();
		}

		/// <summary>
		/// Runs one install or update and then shows the result screen. For updates it first checks
		/// for a hotfix and may stop without changing anything.
		/// </summary>
		private async void Install(string path)
		{
			if (this._isUpdate)
			{
				//Prevent reinstall of same version with hotfix
				string config_Vers = Config.Get(Settings.Version);
				if (!string.IsNullOrEmpty(config_Vers))
				{
					Version currentVersion = Versioning.GetVersion(config_Vers);
					Version currentVersionWithoutRevision = new Version(currentVersion.Major, currentVersion.Minor, currentVersion.Build);

					Version newVersion = Versioning.GetVersion();
					Version newVersionWithoutRevision = new Version(newVersion.Major, newVersion.Minor, newVersion.Build);

					if (currentVersionWithoutRevision == newVersionWithoutRevision && currentVersion.Revision != 0)
						if (!MainWindow.RequestFlag(true, new MessageRequestData
						{
							Message = "Auf diesem timeCard ist ein Hotfix installiert. Falls sie diese Aktion ausführen, muss der Hotfix im Anschluss wieder angewendet werden. Wollen Sie mit der Reparatur fortfahren?",
							MessageRequestStyle = EMessageRequestStyle.Question,
							MessageRequestType = EMessageRequestType.YesNo,
							Title = "Deinstallation",
						}))
							return;

				}
			}

			await Dispatcher.BeginInvoke(new Action(() =>
			{
				this.btnSettings.Visibility = Visibility.Hidden;
				this.changableContent.Visibility = Visibility.Hidden;
				this.progress.Visibility = Visibility.Visible;
			}));

			// The UI was switched to the progress view before this call so that progress and log
			// events show up while it runs.
			await _installer.Install(path, new InstallOptions()
			{
				IsTypicalInstall = _isTypicalInstall,
				IsUpdate = _isUpdate
			}, null);

			await Dispatcher.BeginInvoke(new Action(() =>
			{
				DoneButton.Visibility = Visibility.Visible;
				progress.Visibility = Visibility.Collapsed;
				this.btnSettings.Visibility = Visibility.Hidden;
			}));

			// The installer counts errors during the run; zero leads to the success screen and
			// marks the run finished, otherwise only the error message is shown.
			if (_installer.ErrorCounter == 0)
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					disclaimer.Visibility = Visibility.Visible;
					conGrats.Visibility = Visibility.Visible;
					btnSettings.Visibility = Visibility.Visible;
					_isInstallerFinished = true;
				}));
			}
			else
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					InstallationErrorMessage.Visibility = Visibility.Visible;
				}));
			}
        }

		/// <summary>
		/// Runs the uninstall with the current install type and then replaces the finish screen
		/// texts with the uninstall notice about kept backups and the SQL server.
		/// </summary>
		private async void Uninstall()
		{
			await _installer.Uninstall(new UninstallOptions()
			{
				IsTypicalInstall = _isTypicalInstall
			}, null);

			await Dispatcher.BeginInvoke(new Action(() =>
			{
				progress.Visibility = Visibility.Hidden;
				disclaimer.Visibility = Visibility.Visible;
				conGrats.Visibility = Visibility.Visible;
				conGrats.Content = "timeCard wurde erfolgreich deinstalliert";
				disclaimer.TextWrapping = TextWrapping.Wrap;
				disclaimer.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
				disclaimer.Text = "Ihre Datensicherungen wurden nicht gelöscht und der SQL-Server wurde nicht deinstalliert. Möchten Sie diesen auch entfernen so müssen Sie dies manuell durchführen. Bitte vergessen Sie nicht die Datensicherungen zu sichern. Möglicherweise besteht für diese Daten eine Aufbewahrungspflicht.";
				DoneButton.Visibility = Visibility.Visible;
			}));
		}

		/// <summary>
		/// Opens a single folder picker starting at the current path and leaves the path unchanged
		/// when the dialog is not confirmed.
		/// </summary>
		private void ChangeLocationButton_Click(object sender, RoutedEventArgs e)
		{
			CommonOpenFileDialog folderDialog = new CommonOpenFileDialog();
			folderDialog.Title = "Select Folder";
			folderDialog.IsFolderPicker = true;
			folderDialog.InitialDirectory = pathBox.Text;
			folderDialog.Multiselect = false;

			CommonFileDialogResult result = folderDialog.ShowDialog();
			if (result != CommonFileDialogResult.Ok)
				// No folder selected
				return;

			// Get the folder path
			pathBox.Text = folderDialog.FileName;
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start(e.Uri.ToString());
		}

		private void DoneButton_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		private void Path_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		/// <summary>
		/// Leaves messages under 300 characters unchanged. For a 1000 character message the start
		/// index is 1000 - 301 = 699 and 300 characters from there follow a hint to the log files.
		/// Any exception is logged and "ERROR" is returned in place of the text.
		/// </summary>
		private string GetLast100Chars(string line)
		{
			try
			{
				const int maxLength = 300;
				if (line.Count() < maxLength)
				{
					return line;
				}
				else
				{
					int firstChar = line.Count() - (maxLength + 1);
					string substr = "Mehr Informationen in den Protokolldateien..." + line.Substring(firstChar, line.Count() - 1 - firstChar);
					return substr;
				}
			}
			catch (Exception ex)
			{
				this.NLog.Fatal(ex, "Error getting last 100 chars from string: " + JsonConvert.SerializeObject(ex));
			}

			return "ERROR";
		}

		/// <summary>
		/// Ends the custom install's SQL step: on success it shows the progress view and starts the
		/// install with the current path, otherwise it returns to the start screen.
		/// </summary>
		private async void custSql_Finished(object sender, FinishedEventArgs e)
		{
			if (e.isSuccessFull)
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					this.changableContent.Visibility = Visibility.Hidden;
					this.progress.Visibility = Visibility.Visible;
					this.custSql.Visibility = Visibility.Hidden;
					this.settingsUI.Visibility = Visibility.Hidden;
				}));
				string path = pathBox.Text;
				StartInstallTask(path);
			}
			else
			{
				await Dispatcher.BeginInvoke(new Action(() =>
				{
					this.changableContent.Visibility = Visibility.Visible;
					this.progress.Visibility = Visibility.Hidden;
					this.custSql.Visibility = Visibility.Hidden;
					this.settingsUI.Visibility = Visibility.Hidden;
				}));
			}
		}

		/// <summary>
		/// Swaps every other panel out for the settings panel; settingsUI_Finished decides where to
		/// return.
		/// </summary>
		private async void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				this.progress.Visibility = Visibility.Hidden;
				this.disclaimer.Visibility = Visibility.Hidden;
				this.conGrats.Visibility = Visibility.Hidden;
				this.DoneButton.Visibility = Visibility.Hidden;
				this.settingsUI.Visibility = Visibility.Visible;
				this.btnSettings.Visibility = Visibility.Hidden;
				this.changableContent.Visibility = Visibility.Hidden;
			}));
		}

		/// <summary>
		/// Goes back to the start screen if no install has finished yet, otherwise back to the
		/// finish screen with its Done button.
		/// </summary>
		private async void settingsUI_Finished(object sender, FinishedEventArgs e)
		{
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				if (!_isInstallerFinished)
				{
					this.changableContent.Visibility = Visibility.Visible;
					this.progress.Visibility = Visibility.Hidden;
					this.custSql.Visibility = Visibility.Hidden;
					this.settingsUI.Visibility = Visibility.Hidden;
					this.btnSettings.Visibility = Visibility.Visible;
				}
				else
				{
					this.progress.Visibility = Visibility.Hidden;
					this.disclaimer.Visibility = Visibility.Visible;
					this.conGrats.Visibility = Visibility.Visible;
					this.DoneButton.Visibility = Visibility.Visible;
					this.settingsUI.Visibility = Visibility.Hidden;
					this.btnSettings.Visibility = Visibility.Visible;
				}
			}));
		}
    }
}

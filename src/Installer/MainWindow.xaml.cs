/*
 * Drives the installer's single WPF window: it reads the stored configuration to choose between
 * fresh install, update, repair or uninstall, switches screens by toggling the Visibility of
 * panels, and hands the real work to the InstallerNew object in _installer. Progress, log and
 * file-change events from that object can arrive on other threads and are posted back through
 * Dispatcher.BeginInvoke, while message boxes go through Dispatcher.Invoke so the calling code
 * waits for the user's answer. A fresh install runs from the install button through the partner
 * panel, optionally the custom SQL panel, to StartInstallTask; updates and repairs start from the
 * update control; uninstall runs on its own task. The fields _isUpdate, _isTypicalInstall and
 * _isInstallerFinished carry state between these handlers and must be set before Install or the
 * settings panel reads them.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Installer;
using Brabenia.TimeCard.Installer.Download;
using Brabenia.TimeCard.Installer.Sys;
using Brabenia.TimeCard.InstallerLib;
using Brabenia.TimeCard.InstallerLib.Utils;
using InstallerLib.Utils.FlagRequester;
using Brabenia.TimeCard.Installer.UI.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Serialization;
using TcCore.utils;
using Application = System.Windows.Application;

namespace Installer
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Passed to the installer in InstallOptions and UninstallOptions; only the fresh-install
        /// branch of partnerControl_Finished overwrites it from the checkbox, so updates and
        /// uninstalls send the initial true.
        /// </summary>
        private bool _isTypicalInstall = true;
        /// <summary>
        /// Set by UpdateStatus and UpdateControll_Update; it makes Install check for a hotfix and
        /// makes partnerControl_Finished install straight to the configured path.
        /// </summary>
        private bool _isUpdate = false;
        /// <summary>
        /// Set only after an install that reports no errors; settingsUI_Finished uses it to pick
        /// the view to return to.
        /// </summary>
        private bool _isInstallerFinished = false;
        /// <summary>
        /// Does the install, uninstall and logging work; its events are wired to this window in the
        /// constructor.
        /// </summary>
        public InstallerNew _installer = new InstallerNew();

        /// <summary>
        /// Points to the most recently constructed window; the static helpers below look up
        /// Application.Current.MainWindow instead.
        /// </summary>
        public static MainWindow Instance { get; private set; }
        /// <summary>
        /// These static properties forward to static values on InstallerNew, so every window sees
        /// the same configuration and connection strings.
        /// </summary>
        public static String LogPath { get => InstallerNew.LogPath; }
        public NLog.Logger NLog { get => _installer.NLog;}
        public static string PlainConnection { get => InstallerNew.PlainConnection; }
        public static string Connection { get => InstallerNew.Connection; }
        public static string EAUconnection { get => InstallerNew.EAUconnection; }
        public static ApplicationProperties Config { get => InstallerNew.Config; }

        /// <summary>
        /// Exposes the bar inside the progress panel so OnProgressChanged can set its value.
        /// </summary>
        public ProgressBar Progress { get => progress.Progress; }
        /// <summary>
        /// Each read scrolls the log box to its end before returning it, so every AppendText made
        /// through this property keeps the view near the newest text.
        /// </summary>
        public RichTextBox Loger { get { progress.log.ScrollToEnd(); return progress.log; } }

        public MainWindow()
        {
            // Stored before anything else so code reached from InitializeComponent or UpdateStatus
            // can already use Instance.
            Instance = this;

            // Applies to every JsonConvert call in the process that doesn't pass its own settings;
            // with reference loops ignored, objects that point back to themselves serialize with
            // the repeated reference skipped instead of throwing.
            JsonConvert.DefaultSettings = () =>
            {
                return new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
            };

            // Registered before InitializeComponent and UpdateStatus, so the handler is in place
            // before UpdateStatus can show an error box.
            _installer.MessageBoxHandler.RegisterHandler(OnIncommingMessageBoxHandlerMessage);

            InitializeComponent();

            // Installer events may be raised from worker threads; each handler below posts its UI
            // change to the Dispatcher at Render priority.
            _installer.OnMessageAdded += OnLog;
            _installer.OnProgressChanged += OnProgressChanged;
            _installer.OnFileChanged += OnFileChanged;
            _installer.OnCopyingFinished += OnCopyingFinished;

            VersionLbl.Content = TcCore.utils.Versioning.Version3;
            ProductNameLbl.Content = TcCore.utils.Versioning.PROGRAM_NAME;
            progress.Visibility = Visibility.Collapsed;
            installButton.Focus();

            // Runs last because it reads and changes the named controls created by
            // InitializeComponent and may shut the application down.
            UpdateStatus();
        }

        /// <summary>
        /// Static entry point callable from any thread: Dispatcher.Invoke runs the request
        /// synchronously on the UI thread through the message handler of the main window's
        /// installer.
        /// </summary>
        public static void DisplayMessage(MessageRequestData messageRequestData)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainWindow mainw = (MainWindow)Application.Current.MainWindow;
                mainw._installer.MessageBoxHandler.DisplayMessage(messageRequestData);
            });
        }

        /// <summary>
        /// Same as DisplayMessage but returns the user's answer; the calling thread waits inside
        /// Dispatcher.Invoke until the box is closed, and defaultValue and inverseUIAnswer are
        /// passed on unchanged.
        /// </summary>
        public static bool RequestFlag(bool defaultValue, MessageRequestData messageRequestData, bool inverseUIAnswer = false)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                MainWindow mainw = (MainWindow)Application.Current.MainWindow;
                return mainw._installer.MessageBoxHandler.RequestFlag(defaultValue, messageRequestData, inverseUIAnswer);
            });
        }

        /// <summary>
        /// Hides the changed-file line once copying has ended.
        /// </summary>
        private async void OnCopyingFinished(object sender, EventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                progress.ChangedFileTextBlock.Visibility = Visibility.Hidden;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Shows the file the installer is touching as "(ChangeType...) path", shortening long
        /// paths in the middle so the start of the text stays readable.
        /// </summary>
        private async void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                // Only the path length counts against the 85; the change-type prefix is not
                // included, so the shown text can be longer than 85.
                int maxLength = 85;
                int removedCharacters = Math.Max(e.FullPath.Length - maxLength, 0);
                string toShow = "(" + e.ChangeType.ToString() + "...) " + e.FullPath;
                if (removedCharacters > 0)
                {
                    // Keeps the first 25 characters of the prefixed text, inserts the marker and
                    // cuts exactly the overflow. Example: a 100-character path with ChangeType
                    // Changed gives a 113-character text (13-character prefix); 15 characters are
                    // removed after index 25, leaving 25 + 5 + 73 = 103 characters.
                    int removeAt = 25;
                    toShow = toShow.Substring(0, removeAt) + "|...|" + toShow.Substring(removeAt + removedCharacters);
                }

                progress.ChangedFileTextBlock.Text = toShow;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Copies the reported progress into the bar on the UI thread.
        /// </summary>
        private async void OnProgressChanged(object sender, InstallProgressEventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                Progress.Value = e.Progress;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Appends installer log text to the log box; when the event sets OnlyLastCharacters, long
        /// messages are shortened by GetLast100Chars first.
        /// </summary>
        private async void OnLog(object sender, MessageAddedEventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                if (e.OnlyLastCharacters)
                {
                    Loger.AppendText(GetLast100Chars(e.Message));
                }
                else
                {
                    Loger.AppendText(e.Message);
                }
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Forwards to the installer's log; onlyLastCharacters defaults to true here, so callers
        /// must pass false to ask for the full message.
        /// </summary>
        public void Log(string message, bool onlyLastCharacters = true)
        {
            _installer.Log(message, onlyLastCharacters);
        }

        /// <summary>
        /// Handler registered with the installer's MessageBoxHandler: maps the request type to
        /// buttons and the style to an icon, shows a modal box over the main window and returns
        /// true only for Yes or OK, so No, Cancel or closing the box all give false.
        /// </summary>
        private bool OnIncommingMessageBoxHandlerMessage(MessageRequestData data)
        {
            // Invoke runs inline when already on the UI thread and otherwise blocks the calling
            // thread until the box is closed.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                MessageBoxButton messageBoxButton = MessageBoxButton.OK;
                if (data.MessageRequestType == EMessageRequestType.YesNo)
                {
                    messageBoxButton = MessageBoxButton.YesNo;
                }
                else if (data.MessageRequestType == EMessageRequestType.OkCancel)
                {
                    messageBoxButton = MessageBoxButton.OKCancel;
                }
                else if (data.MessageRequestType == EMessageRequestType.Ok)
                {
                    messageBoxButton = MessageBoxButton.OK;
                }
                else
                {
                    // An unknown type is shown to the user and then thrown, so the exception
                    // reaches whoever made the request.
                    MessageBox.Show("Unsupported EMessageRequestType " + data.MessageRequestType.ToString());
                    throw new Exception("Unsupported EMessageRequestType " + data.MessageRequestType.ToString());
                }

                MessageBoxImage messageBoxImage = MessageBoxImage.None;
                if (data.MessageRequestStyle == EMessageRequestStyle.Normal)
                {
                    messageBoxImage = MessageBoxImage.Asterisk;
                }
                else if (data.MessageRequestStyle == EMessageRequestStyle.Warn)
                {
                    // Warn and Exclamation both map to the exclamation icon.
                    messageBoxImage = MessageBoxImage.Exclamation;
                }
                else if (data.MessageRequestStyle == EMessageRequestStyle.Error)
                {
                    messageBoxImage = MessageBoxImage.Error;
                }
                else if (data.MessageRequestStyle == EMessageRequestStyle.None)
                {
                    messageBoxImage = MessageBoxImage.None;
                }
                else if (data.MessageRequestStyle == EMessageRequestStyle.Exclamation)
                {
                    messageBoxImage = MessageBoxImage.Exclamation;
                }
                else if (data.MessageRequestStyle == EMessageRequestStyle.Question)
                {
                    messageBoxImage = MessageBoxImage.Question;
                }
                else
                {
                    // Unknown styles are handled like unknown types: shown, then thrown.
                    MessageBox.Show(Application.Current.MainWindow, "Unsupported EMessageRequestStyle " + data.MessageRequestStyle.ToString());
                    throw new Exception("Unsupported EMessageRequestStyle " + data.MessageRequestStyle.ToString());
                }

                MessageBoxResult response = MessageBox.Show(Application.Current.MainWindow, data.Message, data.Title, messageBoxButton, messageBoxImage);

                return response == MessageBoxResult.Yes || response == MessageBoxResult.OK;
            });
        }

        /// <summary>
        /// Removes the dots and parses what is left, e.g. "11.2.3" becomes 1123; text that isn't
        /// all digits makes Convert.ToInt32 throw.
        /// </summary>
        private int VersionStringToInt(string version)
        {
            return Convert.ToInt32(version.Replace(".", ""));
        }

        /// <summary>
        /// Chooses the default for the install-type checkbox: true when the configured database
        /// can't be reached, or when it is on this machine and isExpress reports true; false for a
        /// reachable server that is remote or not Express.
        /// </summary>
        private bool IsTypicalInstall()
        {
            bool isConnectable = false;
            TimeCardDatabase database = null;
            try
            {
                // Any exception from construction or from Connect(false) counts as not reachable.
                database = new TimeCardDatabase(PlainConnection);
                database.Connect(false);
                isConnectable = true;
            }
            catch (Exception)
            {
                isConnectable = false;
            }

            if (database == null || !isConnectable)
            {
                return true;
            }

            if (!IsLocalhost() || !database.isExpress())
            {
                return false;
            }

            return true;
        }

        private bool IsLocalhost()
        {
            string host = Dns.GetHostName();

            if (Config.Get(Settings.SQLHost).Equals(DefaultValues.SQLHost))
            {
                return true;
            }
            if (Config.Get(Settings.SQLHost).Equals("127.0.0.1"))
            {
                return true;
            }
            if (host.Contains(Config.Get(Settings.SQLHost)))
            {
                return true;
            }

            IPAddress address = null;
            //check if the SQL-Server host is an ip address and check if we own this ip address
            if (IPAddress.TryParse(Config.Get(Settings.SQLHost), out address))
            {
                // Every unicast address of every interface is compared, whatever the interface's
                // state, since no status filter is applied.
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (unicastIPAddressInformation.Address.Equals(address))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets up the first screen from stored configuration: uninstall mode goes straight to the
        /// uninstall prompt, no stored install path leaves the fresh-install screen, and otherwise
        /// the stored version decides between hiding settings, offering an update, offering a
        /// repair or refusing to run. Any exception is logged as fatal and closes the application.
        /// </summary>
        private void UpdateStatus()
        {
            try
            {
                if (App.UninstallMode)
                {
                    // Passes this window as the sender; the handler doesn't use it.
                    UpdateControll_Uninstall(this);
                    return;
                }

                string path = Config.Get(Settings.InstallPath);

                if (path != null)
                {
                    // Fills only the checkbox default; _isTypicalInstall is not changed here.
                    cbInstallType.IsChecked = IsTypicalInstall();

                    Assembly assembly = Assembly.GetExecutingAssembly();

                    Version installedVersion = new Version(0, 0, 0, 0);
                    Version installedVersionMin = new Version(0, 0, 0, 0);
                    string installedVersionString = Config.Get(Settings.Version);
                    if (!string.IsNullOrEmpty(installedVersionString))
                    {
                        installedVersion = TcCore.utils.Versioning.GetVersion(installedVersionString);
                        installedVersionMin = new Version(installedVersion.Major, installedVersion.Minor, installedVersion.Build);
                    }

                    if (installedVersion <= new Version(10, 0, 0, 0))
                    {
                        settingsUI.Visibility = Visibility.Hidden;
                        btnSettings.Visibility = Visibility.Hidden;
                        return;
                    }
                    Version installerVersion = TcCore.utils.Versioning.GetVersion();
                    Version installerVersionMin = new Version(installerVersion.Major, installerVersion.Minor, installerVersion.Build);

                    if (installedVersionMin != new Version(10, 0, 0, 0))
                    {
                        //New Version
                        if (installedVersionMin < installerVersionMin)
                        {
                            // Update: swaps the install buttons for the update control, locks path
                            // and install type to the existing installation and wires the
                            // control's Update and Uninstall events.
                            _isUpdate = true;

                            InstallButtonsGrid.Visibility = Visibility.Collapsed;
                            UpdateControll.Visibility = Visibility.Visible;
                            UpdateControll.Update += UpdateControll_Update;
                            UpdateControll.Uninstall += UpdateControll_Uninstall;
                            pathBox.IsEnabled = false;
                            pathBox.Text = path;
                            cbInstallType.IsEnabled = false;
                            changeButton.Visibility = Visibility.Hidden;
                            greetingTxt.Content = "Eine neue Version steht für Sie bereit, klicken Sie Aktualisieren um das Update zu starten.";
                        }
                        //Hotfix
                        else if (installedVersionMin == installerVersionMin)
                        {
                            // Same major.minor.build: the update control is reused as a repair,
                            // with its button relabelled.
                            _isUpdate = true;

                            InstallButtonsGrid.Visibility = Visibility.Collapsed;
                            UpdateControll.Visibility = Visibility.Visible;
                            UpdateControll.Update += UpdateControll_Update;
                            UpdateControll.Uninstall += UpdateControll_Uninstall;
                            pathBox.IsEnabled = false;
                            pathBox.Text = path;
                            cbInstallType.IsEnabled = false;
                            UpdateControll.UpdateBtn.Content = "Reparieren";
                            changeButton.Visibility = Visibility.Hidden;
                            greetingTxt.Content = "Ihre Software ist auf dem aktuellen Stand";
                        }
                        else
                        {
                            // The installed version is newer than this installer, so the user is
                            // told and the application closes; DisplayMessage waits until the box
                            // is acknowledged.
                            string message = String.Format("Auf dieser Maschine wurde bereits der Installer mit Version {0} verwendet. Auf dieser Maschine muss ein Installer dieser oder einer neueren Version verwendet werden.", installedVersion.ToString());
                            DisplayMessage(new MessageRequestData
                            {
                                Message = message,
                                MessageRequestStyle = EMessageRequestStyle.Error,
                                MessageRequestType = EMessageRequestType.Ok,
                                Title = "Fehler"
                            });
                            Application.Current.Shutdown();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.NLog.Fatal("GetVersion info from server failed: ", e.ToString());
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Asks for a yes/no confirmation, switches to the progress view, then runs Uninstall on a
        /// thread-pool task. Because Uninstall is async void, that task completes at Uninstall's
        /// first await, not when the uninstall ends.
        /// </summary>
        private async void UpdateControll_Uninstall(object sender)
        {
            if (!RequestFlag(true, new MessageRequestData
            {
                Message = "Möchten Sie timeCard jetzt deinstallieren?",
                MessageRequestStyle = EMessageRequestStyle.Question,
                MessageRequestType = EMessageRequestType.YesNo,
                Title = "Deinstallation"
            }))
            {
                return;
            }

            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                changableContent.Visibility = Visibility.Hidden;
                progress.Visibility = Visibility.Visible;
            }, DispatcherPriority.Render);


            Task uninstallTask = new Task(() =>
            {
                Uninstall();
            });

            uninstallTask.Start();
        }

        /// <summary>
        /// Reads the stored TCP number; if it fails the format check, the partner panel is shown to
        /// collect one and partnerControl_Finished continues the update, otherwise Install starts
        /// at once on the calling thread.
        /// </summary>
        private void UpdateControll_Update(object sender)
        {
            _isUpdate = true;

            string tcpNumber = _installer.GetTCPNumberFromDB();

            if (!InstallerNew.TCPNumberHasValidFormat(tcpNumber))
            {
                btnSettings.Visibility = Visibility.Hidden;
                changableContent.Visibility = Visibility.Hidden;
                PartnerControll.Visibility = Visibility.Visible;
            }
            else
            {
                Install(Config.Get(Settings.InstallPath), tcpNumber);
            }

        }

        /// <summary>
        /// Downloads the update XML, deserializes it as VersionInfo.TimeCard and wraps it in a
        /// VersionInfo; network and XML errors pass to the awaiting caller.
        /// </summary>
        private async Task<VersionInfo> CheckOnlineVersion()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(VersionInfo));

            using (HttpClient client = new HttpClient())
            {
                using (var reader = new StringReader(
                    await client.GetStringAsync("http://support.vendor.example/timeCard/update/timeCard7Update.xml")
                    ))
                {
                    VersionInfo.TimeCard timeCardInfo = (VersionInfo.TimeCard)serializer.Deserialize(reader);
                    return new VersionInfo
                    {
                        Info = timeCardInfo
                    };
                }
            }
        }

        /// <summary>
        /// Starts a fresh install by showing the partner panel; partnerControl_Finished continues
        /// from there.
        /// </summary>
        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            btnSettings.Visibility = Visibility.Hidden;
            changableContent.Visibility = Visibility.Hidden;
            PartnerControll.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs Install on a thread-pool task and returns without waiting; Install reaches the
        /// controls only through the Dispatcher and RequestFlag.
        /// </summary>
        private void StartInstallTask(string path, string tcpNumber, tblREGISTRATIONDATA intermediaryData)
        {
            Task task = new Task(() =>
            {
                Install(path, tcpNumber, intermediaryData);
            });
            task.Start();
        }

        /// <summary>
        /// Checks for a hotfix when updating, switches to the progress view, awaits the installer,
        /// then shows the done screen with either the success texts or the error message, chosen by
        /// the installer's ErrorCounter. Being async void, it can't be awaited and its exceptions
        /// don't reach the caller.
        /// </summary>
        private async void Install(string path, string tcpNumber, tblREGISTRATIONDATA intermediaryData = null)
        {
            if (_isUpdate)
            {
                string installedVersionString = Config.Get(Settings.Version);
                if (!string.IsNullOrEmpty(installedVersionString))
                {
                    Version installedVersion = TcCore.utils.Versioning.GetVersion(installedVersionString);
                    Version installedVersionMin = new Version(installedVersion.Major, installedVersion.Minor, installedVersion.Build);
                    Version installerVersion = TcCore.utils.Versioning.GetVersion();
                    Version installerVersionMin = new Version(installerVersion.Major, installerVersion.Minor, installerVersion.Build);

                    if (installedVersionMin == installerVersionMin && installedVersion.Revision != 0)
                    {
                        if (!RequestFlag(true, new MessageRequestData
                        {
                            Message = "Auf diesem timeCard ist ein Hotfix installiert. Falls sie diese Aktion ausführen, muss der Hotfix im Anschluss wieder angewendet werden. Wollen Sie mit der Reparatur fortfahren?",
                            MessageRequestStyle = EMessageRequestStyle.Question,
                            MessageRequestType = EMessageRequestType.YesNo,
                            Title = "Deinstallation"
                        }))
                        {
                            return;
                        }
                    }
                }
            }

            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                btnSettings.Visibility = Visibility.Hidden;
                changableContent.Visibility = Visibility.Hidden;
                progress.Visibility = Visibility.Visible;
            }, DispatcherPriority.Render);

            // _isTypicalInstall and _isUpdate are read here, so they must already hold the
            // intended values.
            await _installer.Install(path, new InstallOptions()
            {
                IsTypicalInstall = _isTypicalInstall,
                IsUpdate = _isUpdate,
                TCPNumber = tcpNumber
            }, intermediaryData);

            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                DoneButton.Visibility = Visibility.Visible;
                progress.Visibility = Visibility.Collapsed;
                btnSettings.Visibility = Visibility.Hidden;
            }, DispatcherPriority.Render);

            // Any counted error leaves _isInstallerFinished false and shows the error text instead
            // of the success texts.
            if (_installer.ErrorCounter == 0)
            {
                await Dispatcher.BeginInvoke((Action)delegate ()
                {
                    disclaimer.Visibility = Visibility.Visible;
                    conGrats.Visibility = Visibility.Visible;
                    btnSettings.Visibility = Visibility.Visible;
                    _isInstallerFinished = true;
                }, DispatcherPriority.Render);
            }
            else
            {
                await Dispatcher.BeginInvoke((Action)delegate ()
                {
                    InstallationErrorMessage.Visibility = Visibility.Visible;
                }, DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Awaits the installer's uninstall and then replaces the success texts with the uninstall
        /// result texts; they are shown whenever the awaited call returns without throwing.
        /// </summary>
        private async void Uninstall()
        {
            await _installer.Uninstall(new UninstallOptions()
            {
                IsTypicalInstall = _isTypicalInstall
            });

            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                progress.Visibility = Visibility.Hidden;
                disclaimer.Visibility = Visibility.Visible;
                conGrats.Visibility = Visibility.Visible;
                conGrats.Content = "timeCard wurde erfolgreich deinstalliert";
                disclaimer.TextWrapping = TextWrapping.Wrap;
                disclaimer.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                disclaimer.Text = @"Ihre Datensicherungen wurden nicht gelöscht und der SQL-Server wurde nicht deinstalliert. Möchten Sie diesen auch entfernen so müssen Sie dies manuell durchführen. Bitte vergessen Sie nicht die Datensicherungen zu sichern. Möglicherweise besteht für diese Daten eine Aufbewahrungspflicht.";
                DoneButton.Visibility = Visibility.Visible;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Folder picker that opens at the current path; pathBox changes only when the user
        /// confirms with OK.
        /// </summary>
        private void ChangeLocationButton_Click(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.Title = "Select Folder";
            dialog.IsFolderPicker = true;
            dialog.InitialDirectory = pathBox.Text;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                pathBox.Text = dialog.FileName;
            }

        }

        /// <summary>
        /// Passes the link's address to Process.Start so the system opens it.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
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
        /// Works with a 300-character limit: shorter messages are returned whole, longer ones
        /// become a notice pointing to the log files followed by a 300-character tail. Example: for
        /// 1000 characters, start is 1000 - 301 = 699 and the substring covers indices 699 to 998.
        /// A null line makes Count throw, which is logged and turned into "ERROR".
        /// </summary>
        private string GetLast100Chars(string line)
        {
            int chars = 300;
            string result;

            try
            {
                if (line.Count() < chars)
                {
                    result = line;
                }
                else
                {
                    int start = line.Count() - (chars + 1);

                    result = "Mehr Informationen in den Protokolldateien..." + line.Substring(start, line.Count() - 1 - start);
                }
            }
            catch (Exception ex)
            {
                // The exception is serialized with the JSON defaults set in the constructor.
                this.NLog.Fatal(ex, "Error getting last 100 chars from string: " + JsonConvert.SerializeObject(ex));
                result = "ERROR";
            }

            return result;
        }

        /// <summary>
        /// Continues after the custom SQL panel: on success it switches to progress, builds
        /// intermediary registration data (type 3) when the partner panel marks an intermediary,
        /// and starts the install task with the path in pathBox; on failure it returns to the main
        /// content.
        /// </summary>
        private async void custSql_Finished(object sender, FinishedEventArgs e)
        {
            if (e.isSuccessFull)
            {
                await Dispatcher.BeginInvoke((Action)delegate ()
                {
                    changableContent.Visibility = Visibility.Hidden;
                    progress.Visibility = Visibility.Visible;
                    custSql.Visibility = Visibility.Hidden;
                    settingsUI.Visibility = Visibility.Hidden;
                    PartnerControll.Visibility = Visibility.Hidden;
                }, DispatcherPriority.Render);

                string path = pathBox.Text;
                tblREGISTRATIONDATA intermediaryData = null;
                if (PartnerControll.IsIntermediary ?? false)
                {
                    intermediaryData = new tblREGISTRATIONDATA
                    {
                        CompanyName = PartnerControll.Company,
                        Firstname = PartnerControll.Firstname,
                        Surname = PartnerControll.Lastname,
                        Street = PartnerControll.Street,
                        PostCode = PartnerControll.PostCode,
                        City = PartnerControll.City,
                        Country = PartnerControll.Country,
                        Email = PartnerControll.Email,
                        eRegistrationDataType = 3
                    };
                }
                StartInstallTask(path, PartnerControll.TCPNumber, intermediaryData);
            }
            else
            {
                await Dispatcher.BeginInvoke((Action)delegate ()
                {
                    changableContent.Visibility = Visibility.Visible;
                    progress.Visibility = Visibility.Hidden;
                    custSql.Visibility = Visibility.Hidden;
                    settingsUI.Visibility = Visibility.Hidden;
                    PartnerControll.Visibility = Visibility.Hidden;
                }, DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Continues after the partner panel. Updates install straight to the configured path on
        /// the calling thread. Fresh installs take the install type from the checkbox (unset means
        /// typical), create the registry entry, then either start the install task or, for a custom
        /// install, show the SQL panel whose Finished handler starts it. A failed panel returns to
        /// the start screen.
        /// </summary>
        private async void partnerControl_Finished(object sender, FinishedEventArgs e)
        {
            if (e.isSuccessFull)
            {
                if (_isUpdate)
                {
                    await Dispatcher.BeginInvoke((Action)delegate ()
                    {
                        PartnerControll.Visibility = Visibility.Hidden;
                    }, DispatcherPriority.Render);

                    tblREGISTRATIONDATA intermediaryData = null;
                    if (PartnerControll.IsIntermediary ?? false)
                    {
                        intermediaryData = new tblREGISTRATIONDATA
                        {
                            CompanyName = PartnerControll.Company,
                            Firstname = PartnerControll.Firstname,
                            Surname = PartnerControll.Lastname,
                            Street = PartnerControll.Street,
                            PostCode = PartnerControll.PostCode,
                            City = PartnerControll.City,
                            Country = PartnerControll.Country,
                            Email = PartnerControll.Email,
                            eRegistrationDataType = 3
                        };
                    }

                    Install(Config.Get(Settings.InstallPath), PartnerControll.TCPNumber, intermediaryData);
                }
                else
                {
                    await Dispatcher.BeginInvoke((Action)delegate ()
                    {
                        changableContent.Visibility = Visibility.Hidden;
                        progress.Visibility = Visibility.Visible;
                        custSql.Visibility = Visibility.Hidden;
                        settingsUI.Visibility = Visibility.Hidden;
                        PartnerControll.Visibility = Visibility.Hidden;
                    }, DispatcherPriority.Render);

                    // The only place _isTypicalInstall is set from the user's choice; a null
                    // checkbox value counts as typical.
                    _isTypicalInstall = cbInstallType.IsChecked ?? true;

                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    // Created from this assembly's product version and the chosen path before any
                    // install work, so the entry stays even if the custom SQL step is later
                    // cancelled.
                    RegistryInstall.GenerateIfNotExisting(versionInfo.ProductVersion, pathBox.Text);

                    string path = pathBox.Text;
                    //TypicalInstallPath
                    if (cbInstallType.IsChecked ?? true)
                    {
                        tblREGISTRATIONDATA intermediaryData = null;
                        if (PartnerControll.IsIntermediary ?? false)
                        {
                            intermediaryData = new tblREGISTRATIONDATA
                            {
                                CompanyName = PartnerControll.Company,
                                Firstname = PartnerControll.Firstname,
                                Surname = PartnerControll.Lastname,
                                Street = PartnerControll.Street,
                                PostCode = PartnerControll.PostCode,
                                City = PartnerControll.City,
                                Country = PartnerControll.Country,
                                Email = PartnerControll.Email,
                                eRegistrationDataType = 3
                            };
                        }
                        StartInstallTask(path, PartnerControll.TCPNumber, intermediaryData);
                    }
                    //CustomInstallPath
                    else
                    {
                        //CustomSQLServer
                        await Dispatcher.BeginInvoke((Action)delegate ()
                        {
                            // No install is started here; custSql_Finished starts it once the SQL
                            // panel reports success.
                            changableContent.Visibility = Visibility.Hidden;
                            progress.Visibility = Visibility.Hidden;
                            custSql.Visibility = Visibility.Visible;
                            PartnerControll.Visibility = Visibility.Hidden;
                        }, DispatcherPriority.Render);
                    }
                }
            }
            else
            {
                await Dispatcher.BeginInvoke((Action)delegate ()
                {
                    btnSettings.Visibility = Visibility.Visible;
                    changableContent.Visibility = Visibility.Visible;
                    progress.Visibility = Visibility.Hidden;
                    custSql.Visibility = Visibility.Hidden;
                    settingsUI.Visibility = Visibility.Hidden;
                    PartnerControll.Visibility = Visibility.Hidden;
                }, DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Shows the settings panel in place of every other view; settingsUI_Finished brings one
        /// back.
        /// </summary>
        private async void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                progress.Visibility = Visibility.Hidden;
                disclaimer.Visibility = Visibility.Hidden;
                conGrats.Visibility = Visibility.Hidden;
                DoneButton.Visibility = Visibility.Hidden;
                settingsUI.Visibility = Visibility.Visible;
                btnSettings.Visibility = Visibility.Hidden;
                changableContent.Visibility = Visibility.Hidden;
                PartnerControll.Visibility = Visibility.Hidden;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Returns to the start screen if no install has finished successfully yet, otherwise to
        /// the success screen with the done and settings buttons.
        /// </summary>
        private async void settingsUI_Finished(object sender, FinishedEventArgs e)
        {
            await Dispatcher.BeginInvoke((Action)delegate ()
            {
                if (!_isInstallerFinished)
                {
                    changableContent.Visibility = Visibility.Visible;
                    progress.Visibility = Visibility.Hidden;
                    custSql.Visibility = Visibility.Hidden;
                    settingsUI.Visibility = Visibility.Hidden;
                    btnSettings.Visibility = Visibility.Visible;
                    PartnerControll.Visibility = Visibility.Hidden;
                }
                else
                {
                    progress.Visibility = Visibility.Hidden;
                    disclaimer.Visibility = Visibility.Visible;
                    conGrats.Visibility = Visibility.Visible;
                    DoneButton.Visibility = Visibility.Visible;
                    settingsUI.Visibility = Visibility.Hidden;
                    btnSettings.Visibility = Visibility.Visible;
                    PartnerControll.Visibility = Visibility.Hidden;
                }

            }, DispatcherPriority.Render);
        }
    }


}

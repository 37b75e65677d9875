/*
 * Collects SQL Server host, instance, user and password from the form and checks them against the
 * server. If they pass, it stores them in MainWindow.Config and raises Finished with success. The
 * checks run in a fixed order: connection, then the sysadmin role for the given user, then the
 * server version. The first failing check shows an error and returns, leaving the control open.
 * Exceptions are serialized to JSON, appended to the file at MainWindow.LogPath and shown to the
 * user.
 */
using Installer;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr.Direct;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI
{
    using InstallerLib = global::InstallerLib;

    public partial class CustomSQLServer : UserControl
    {
        /// <summary>
        /// A single tooltip instance, reused every time a quote is removed from the password.
        /// </summary>
        private ToolTip tooltip = new ToolTip()
        {
            Content = "Das Passwort enthält mindestens ein Hochkomma(\"). Das Hochkomma wurde entfernt. Bitte wählen Sie ein Password ohne Hochkomma."
        };

        /// <summary>
        /// Raised true only after all checks pass and the settings are stored. Raised false on
        /// cancel or on an exception outside the server checks.
        /// </summary>
        public event EventHandler<Utils.FinishedEventArgs> Finished;
        public CustomSQLServer()
        {
            InitializeComponent();
        }
        
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ip = tbServerAdress.Text;
                var serverName = tbInstance.Text;
                var userName = tbUser.Text;
                var password = tbPassword.Password;

                //Check if Connection vaild and sql-server has version 13 or higher
                TcDbRequestManager dbRequestManager = new TcDbRequestManager(ip, serverName, DefaultValues.SQLDatabase, userName, password);
                // The manager targets DefaultValues.SQLDatabase on the given host and instance,
                // and the checks below run against it one after another.
                try
                {
                    dbRequestManager.CheckConnection(true);

                    var serverRoleIsSysAdmin = dbRequestManager.CheckServerRoleIsSysAdmin(userName);
                    if (!serverRoleIsSysAdmin)
                    {
                        MainWindow.DisplayMessage(new InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = $"Dem Benutzer ist die Serverrolle \"SysAdmin\" nicht zugewiesen. Weisen Sie dem Benutzer die Serverrolle \"SysAdmin\" zu und testen Sie die Verbindung erneut.",
                            MessageRequestStyle = InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                        // Returning here does not raise Finished, so the user can correct the
                        // entries and press OK again.
                        return;
                    }

                    var versionChecked = dbRequestManager.CheckServerVersionGreaterThan13();
                    if (!versionChecked)
                    {

                        MainWindow.DisplayMessage(new InstallerLib.Utils.FlagRequester.MessageRequestData
                        {
                            Message = $"Die Version des angebenen SQL-Server ist zu niedrig. Diese Version wird nicht unterstützt. Geben Sie einen SQL-Server mit der Version 2017(14.0.1000.169) oder höher an.",
                            MessageRequestStyle = InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                            MessageRequestType = InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                            Title = "Fehler"
                        });
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from any of the three checks are logged and shown as JSON. Unlike
                    // the outer handler, this one does not raise Finished, so the form stays open
                    // for another attempt.
                    var s = JsonConvert.SerializeObject(ex);
                    Log(s);
                    MainWindow.DisplayMessage(new InstallerLib.Utils.FlagRequester.MessageRequestData
                    {
                        Message = s,
                        MessageRequestStyle = InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                        MessageRequestType = InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                        Title = "Fehler"
                    });
                    return;

                }

                // These settings are written only after every check has passed; the password is
                // stored under SecretSettings.AppId.
                MainWindow.Config.Add(Core.Settings.SQLHost, ip);
                MainWindow.Config.Add(Core.Settings.SQLServer, serverName);
                MainWindow.Config.Add(Core.Settings.SQLDbUser, userName);
                MainWindow.Config.Add(SecretSettings.AppId, password);

                Finished?.Invoke(this, new Utils.FinishedEventArgs { isSuccessFull = true });
            }
            catch (Exception exp)
            {
                // Covers failures outside the server checks, such as while storing settings or
                // inside a Finished handler. It reports the serialized exception and then signals
                // failure to the listener.
                var s = JsonConvert.SerializeObject(exp);
                Log(s);
                MainWindow.DisplayMessage(new InstallerLib.Utils.FlagRequester.MessageRequestData
                {
                    Message = s,
                    MessageRequestStyle = InstallerLib.Utils.FlagRequester.EMessageRequestStyle.Error,
                    MessageRequestType = InstallerLib.Utils.FlagRequester.EMessageRequestType.Ok,
                    Title = "Fehler"
                });
                Finished?.Invoke(this, new Utils.FinishedEventArgs { isSuccessFull = false });
            }
        }

        /// <summary>
        /// Creates the log file on first use and appends to it afterwards; each call writes the
        /// text followed by a newline.
        /// </summary>
        public void Log(string line)
        {
            if (!File.Exists(MainWindow.LogPath))
            {
                using (StreamWriter sw = File.CreateText(MainWindow.LogPath))
                {
                    sw.WriteLine(line);
                }
            }
            else
            {
                using (StreamWriter sw = File.AppendText(MainWindow.LogPath))
                {
                    sw.WriteLine(line);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
            => Finished?.Invoke(this, new Utils.FinishedEventArgs { isSuccessFull = false });

        /// <summary>
        /// Removes every double quote as soon as one is entered. The new value contains no quotes,
        /// so any further change notification finds nothing to remove.
        /// </summary>
        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrWhiteSpace(tbPassword.Password) && tbPassword.Password.Contains("\""))
            {
                tbPassword.Password = tbPassword.Password.Replace("\"", "");
                tbPassword.ToolTip = tooltip;
                tooltip.IsOpen = true;
            }
        }
    }
}

/*
 * Collects SQL Server connection details from the form, checks them against the server and, on
 * success, writes them into the installer configuration before raising Finished. The checks run in
 * order: connection, sysadmin role for the entered user, then server version. A failing check
 * shows a German error message and returns without raising Finished, so the user can correct the
 * input and retry. Exceptions are serialized to JSON, appended to the log file and shown to the
 * user.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Installer;
using InstallerLib.Utils.FlagRequester;
using Newtonsoft.Json;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Argument;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using Brabenia.TimeCard.DbMgr.Migration;
using Brabenia.TimeCard.Installer.UI.Utils;

namespace Brabenia.TimeCard.Installer.UI
{
    public partial class CustomSQLServer : UserControl
    {
        /// <summary>
        /// A single tooltip, created once and reused, that is shown on the password box whenever
        /// double quotes are stripped from the entered password.
        /// </summary>
        private ToolTip tooltip;

        /// <summary>
        /// Raised with isSuccessFull true after the settings are stored, and with false on cancel
        /// or on an exception outside the connection checks.
        /// </summary>
        public event EventHandler<FinishedEventArgs> Finished;

        public CustomSQLServer()
        {
            this.tooltip = new ToolTip();
            tooltip.Content = "Das Passwort enthält mindestens ein Hochkomma(\"). Das Hochkomma wurde entfernt. Bitte wählen Sie ein Password ohne Hochkomma.";
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string host = tbServerAdress.Text;
                string instance = tbInstance.Text;
                string username = tbUser.Text;
                string password = tbPassword.Password;

                // Built from the raw field values and the default database name. Nothing is
                // trimmed or checked for empty here, so blank fields go straight to the connection
                // check.
                TcDbRequestManager requestManager = new TcDbRequestManager(host, instance, DefaultValues.SQLDatabase, username, password);

                try
                {
                    requestManager.CheckConnection(true);

                    if (!requestManager.CheckServerRoleIsSysAdmin(username))
                    {
                        MainWindow.DisplayMessage(new MessageRequestData
                        {
                            Message = "Dem Benutzer ist die Serverrolle \"SysAdmin\" nicht zugewiesen. Weisen Sie dem Benutzer die Serverrolle \"SysAdmin\" zu und testen Sie die Verbindung erneut.",
                            MessageRequestStyle = EMessageRequestStyle.Error,
                            MessageRequestType = EMessageRequestType.Ok,
                            Title = "Fehler"
                        });

                        return;
                    }

                    if (!requestManager.CheckServerVersionGreaterThan13())
                    {
                        MainWindow.DisplayMessage(new MessageRequestData
                        {
                            Message = "Die Version des angebenen SQL-Server ist zu niedrig. Diese Version wird nicht unterstützt. Geben Sie einen SQL-Server mit der Version 2017(14.0.1000.169) oder höher an.",
                            MessageRequestStyle = EMessageRequestStyle.Error,
                            MessageRequestType = EMessageRequestType.Ok,
                            Title = "Fehler"
                        });

                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the connection or role/version calls end up here. They are
                    // logged and shown, but Finished is not raised, so the control stays open for
                    // another attempt.
                    string serializedException = JsonConvert.SerializeObject(ex);
                    Log(serializedException);

                    MainWindow.DisplayMessage(new MessageRequestData
                    {
                        Message = serializedException,
                        MessageRequestStyle = EMessageRequestStyle.Error,
                        MessageRequestType = EMessageRequestType.Ok,
                        Title = "Fehler"
                    });

                    return;
                }

                // Reached only when all three checks passed. If any Add throws, the outer catch
                // reports the failure through Finished.
                MainWindow.Config.Add(Settings.SQLHost, host);
                MainWindow.Config.Add(Settings.SQLServer, instance);
                MainWindow.Config.Add(Settings.SQLDbUser, username);
                MainWindow.Config.Add(SecretSettings.AppId, password);

                Finished?.Invoke(this, new FinishedEventArgs { isSuccessFull = true });
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner checks, such as from the manager constructor
                // or the config writes, and ends the step with Finished false.
                string serializedException = JsonConvert.SerializeObject(ex);

                Log(serializedException);

                MainWindow.DisplayMessage(new MessageRequestData
                {
                    Message = serializedException,
                    MessageRequestStyle = EMessageRequestStyle.Error,
                    MessageRequestType = EMessageRequestType.Ok,
                    Title = "Fehler"
                });

                Finished?.Invoke(this, new FinishedEventArgs { isSuccessFull = false });
            }
        }

        /// <summary>
        /// Writes one line to the file at MainWindow.LogPath, creating the file when it is absent.
        /// The writer is disposed after each line, so every call opens and closes the file.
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
        
        private void btnCancel_Click(object sender, RoutedEventArgs e) => Finished?.Invoke(this, new FinishedEventArgs { isSuccessFull = false });

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(tbPassword.Password))
            {
                // Assigning Password below raises PasswordChanged again, but the cleaned value has
                // no quote, so the second pass does nothing. For example, typing ab"c leaves abc
                // and opens the tooltip.
                if (tbPassword.Password.Contains("\""))
                {
                    tbPassword.Password = tbPassword.Password.Replace("\"", "");
                    tbPassword.ToolTip = tooltip;
                    tooltip.IsOpen = true;
                }
            }
        }
    }
}

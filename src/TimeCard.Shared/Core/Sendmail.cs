/*
 * Sends queued e-mails from the database over SMTP and records the outcome of each delivery in a
 * history table. Send reads the SMTP options from a settings table, whose key names come from a
 * separate view, then connects and signs in with either user and password or an OAuth2 token
 * obtained by GetConfidentialClientOAuth2Credentials. It then works through a bounded batch of
 * pending receivers. For each one it resolves a display name and gender through GetNameGender,
 * fills the header, footer and logo placeholders from stored templates, adds stored attachments
 * and sends the message. Setup and connection problems are stored as application messages,
 * problems with a single receiver as history rows, and the database context passed in is disposed
 * when Send ends.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.IO;
using System.Configuration;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Smtp;
using MimeKit;
using MimeKit.Utils;
using System.Linq;
using NLog;
using System.Collections.Generic;
using MailKit;
using Newtonsoft.Json;
using MailKit.Security;
using Microsoft.Identity.Client;

namespace Brabenia.TimeCard.Core
{
    /// <summary>
    /// Has no state of its own apart from the shared logger; everything Send needs comes from the
    /// context it is given, so one instance can be reused as long as each call gets a fresh
    /// context.
    /// </summary>
    public class Sendmail
    {
        /// <summary>
        /// Static logger shared by all instances. Most failures are logged at Debug level, while
        /// rate limits, unexpected exceptions and bad app settings go to Fatal.
        /// </summary>
        private static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true only after the batch loop has finished, or has been cut short by a server
        /// limit, and the client has disconnected. It returns false when nothing is pending,
        /// sending is switched off, a setting is invalid, connecting or signing in fails, or any
        /// exception escapes. The context is always disposed on the way out, so the caller must not
        /// use it after this call.
        /// </summary>
        public async Task<bool> Send(TIMECARDEntities timecardDB)
        {
            try
            {
                // Checks first whether anything is waiting to be sent, so that no settings are
                // read and no connection is opened when the queue view is empty.
                if (timecardDB.viewMAIL_NOT_SENT.Any())
                {
                    // Every setting is looked up in two steps: the first row of the key-name view
                    // supplies the key string, and tblSETTINGS is then searched for that key. If
                    // the view has no rows, FirstOrDefault yields null, the property access
                    // throws, and the outer catch returns false.
                    string keySmtpEnabled = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpEnabled;
                    var SMTPEnabled = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySmtpEnabled));
                    if (SMTPEnabled != null)
                    {
                        // A stored enable flag that is null or false stops the run quietly, with
                        // no application message. If the setting row is missing altogether, the
                        // run goes on as if sending were enabled.
                        if (!SMTPEnabled.BooleanValue.HasValue || SMTPEnabled.BooleanValue.Value == false)
                        {
                            return false;
                        }
                    }
                        

                    // Defaults used when a setting row is missing or its value is null. Each block
                    // below only overwrites a default when the row exists and holds a value.
                    string smtpServer = string.Empty;
                    // Port 25 is used unless a numeric port setting is stored.
                    int smtpPort = 25;
                    string smtpUser = string.Empty;
                    string smtpPassword = string.Empty;
                    bool security = false;
                    string sender = "";
                    // Auth mode 1 means user and password, and 2 means an OAuth2
                    // client-credentials token. With any other number the client sends without
                    // signing in.
                    int authmode = 1;
                    string appid365 = "";
                    string clientSecret365 = "";
                    string tenantid365 = "";
                    bool useCertificate = false;
                    string certificatePath = string.Empty;

                    #region Get Settings
                    // Server address, taken from the string value of its setting. A missing row or
                    // an empty value ends the run below with an error message.
                    string keySmtpServer = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpServer;
                    var SMTPServerSettings = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySmtpServer));
                    if (SMTPServerSettings != null)
                        smtpServer = SMTPServerSettings.StringValue;
                    // The server address is the only setting whose absence is reported to the
                    // user; missing credentials or a missing sender only show up later, when
                    // connecting or sending fails.
                    if (string.IsNullOrEmpty(smtpServer))
                    {
                        string message = "Es ist keine Adresse für den SMTP Postausgangsserver konfiguriert.";
                        log.Debug(message);
                        timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                        {
                            Date = DateTime.Now,
                            eType = (int)ApplicationMessageType.ERROR,
                            Subject = "Verbindung Postausgangsserver",
                            eState = (int)ApplicationMessageState.NEW,
                            Text = message
                        });
                        // The message is saved right away because the method returns straight
                        // after, and the finally block disposes the context.
                        await timecardDB.SaveChangesAsync();
                        return false;
                    }

                    // The security flag picks between STARTTLS and an unencrypted connection when
                    // connecting below; if it is missing or null, the connection is unencrypted.
                    string keySecurity = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpSecurity;
                    var SMTPSecurity = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySecurity));
                    if (SMTPSecurity != null)
                    {
                        if (SMTPSecurity.BooleanValue.HasValue)
                            security = SMTPSecurity.BooleanValue.Value;
                    }

                    // The port is stored as a float and truncated by the cast; for example, 587.0
                    // becomes 587 and 587.9 also becomes 587.
                    string keyPort = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpPort;
                    var SMTPPort = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyPort));
                    if (SMTPPort != null)
                    {
                        if (SMTPPort.FloatValue.HasValue)
                            smtpPort = (int)SMTPPort.FloatValue.Value;
                    }
                    // Checks the range after the cast, so a stored 70000 is rejected with a
                    // message, while 0 passes this check and fails only when connecting.
                    if (smtpPort < 0 || smtpPort > 65535)
                    {
                        string message = "Der Port für den SMTP Postausgangsserver muss zwischen 0 und 65535 liegen.";
                        log.Debug(message);
                        timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                        {
                            Date = DateTime.Now,
                            eType = (int)ApplicationMessageType.ERROR,
                            Subject = "Verbindung Postausgangsserver",
                            eState = (int)ApplicationMessageState.NEW,
                            Text = message
                        });
                        await timecardDB.SaveChangesAsync();
                        return false;
                    }

                    // The user name and password below are used only in auth mode 1, and only when
                    // both are non-empty.
                    string keyUserName = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpUser;
                    var SMTPUser = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyUserName));
                    if (SMTPUser != null)
                        smtpUser = SMTPUser.StringValue;
                    
                    // The password is read from the settings table in the same way as every other
                    // string value.
                    string keyUserPassword = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpPassword;
                    var SMTPPassword = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyUserPassword));
                    if (SMTPPassword != null)
                        smtpPassword = SMTPPassword.StringValue;

                    // The sender address is used as the From mailbox and, in auth mode 2, as the
                    // user name in the OAuth2 sign-in.
                    string keySendMailAdress = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpSender;
                    var SMTPSenderMail = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySendMailAdress));
                    if (SMTPSenderMail != null)
                        sender = SMTPSenderMail.StringValue;

                    // Reads the certificate flag in the same way as the other boolean settings;
                    // the flag keeps its default of false when the row or its value is missing.
                    string keyUseCertificate = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpCert;
                    var SMTPCert = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyUseCertificate));
                    if (SMTPCert != null)
                    {
                        if (SMTPCert.BooleanValue.HasValue)
                            useCertificate = SMTPCert.BooleanValue.Value;
                    }

                    // A row whose integer value is null also falls back to mode 1, the same as a
                    // missing row.
                    string keySmtpAuthMode = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtpAuthMode;
                    var SmtpAuthMode = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySmtpAuthMode));
                    if (SmtpAuthMode != null)
                        authmode = (int)SmtpAuthMode.IntValue.GetValueOrDefault(1);

                    // The application id, client secret and tenant id below are passed to the
                    // token request only in auth mode 2.
                    string keySMTP365AppId = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtp365AppId;
                    var SMTP365AppId = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySMTP365AppId));
                    if (SMTP365AppId != null)
                    {
                        appid365 = SMTP365AppId.StringValue;
                    }

                    string keySMTP365ClientSecret = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtp365ClientSecret;
                    var SMTP365ClientSecret = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySMTP365ClientSecret));
                    if (SMTP365ClientSecret != null)
                    {
                        clientSecret365 = SMTP365ClientSecret.StringValue;
                    }

                    string keySmtp365tenantId = timecardDB.viewSettingsKeyname.FirstOrDefault().KeySmtp365tenantId;
                    var Smtp365tenantId = timecardDB.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keySmtp365tenantId));
                    if (Smtp365tenantId != null)
                    {
                        tenantid365 = Smtp365tenantId.StringValue;
                    }


                    #endregion

                    // The using block disposes the SMTP client on every return path; the success
                    // path and the authentication error paths also disconnect explicitly first.
                    using (var mailClient = new SmtpClient())
                    {
                        // Limits the TLS versions the SMTP client will negotiate to 1.2 and 1.3.
                        mailClient.SslProtocols = System.Security.Authentication.SslProtocols.Tls13 | System.Security.Authentication.SslProtocols.Tls12;
                        // MailKit timeouts are in milliseconds, so each network operation on this
                        // client may take up to 30 seconds.
                        mailClient.Timeout = 30000;
                        try
                        {
                            // With security on, StartTls requires STARTTLS and fails when the
                            // server does not offer it; with security off, no TLS is
                            // negotiated at all.
                            await mailClient.ConnectAsync(smtpServer, smtpPort, (security) ? SecureSocketOptions.StartTls : SecureSocketOptions.None);
                        }
                        catch (NotSupportedException e)
                        {
                            // The catch blocks turn each kind of connection failure into its own
                            // user-facing text under the same subject; only the last, general one
                            // includes the serialized exception in the stored text.
                            string message = "Die Verbindung zum SMTP Postausgangsserver ist mit StartTLS konfiguriert, jedoch der Postausgangsserver unterstützt kein StartTLS.";
                            log.Debug(message + ": " + JsonConvert.SerializeObject(e));
                            timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                            {
                                Date = DateTime.Now,
                                eType = (int)ApplicationMessageType.ERROR,
                                Subject = "Verbindung Postausgangsserver",
                                eState = (int)ApplicationMessageState.NEW,
                                Text = message
                            });
                            await timecardDB.SaveChangesAsync();
                            return false;
                        }
                        catch (SslHandshakeException e)
                        {
                            // Reached when the TLS negotiation itself fails, for example because
                            // the certificate is rejected or no common protocol version is found.
                            string message = "Es ist ein Fehler während dem SSL/TLS Verbindungsaufbau aufgetreten.";
                            log.Debug(message + ": " + JsonConvert.SerializeObject(e));
                            timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                            {
                                Date = DateTime.Now,
                                eType = (int)ApplicationMessageType.ERROR,
                                Subject = "Verbindung Postausgangsserver",
                                eState = (int)ApplicationMessageState.NEW,
                                Text = message
                            });
                            await timecardDB.SaveChangesAsync();
                            return false;
                        }
                        catch (System.Net.Sockets.SocketException e)
                        {
                            // Socket errors cover cases such as a host name that cannot be
                            // resolved, a refused port or an unreachable server.
                            string message = "Die Verbindung zum SMTP Postausgangsserver ist nicht möglich. Bitte prüfen Sie die konfigurierte Adresse und den Port des Postausgangsservers.";
                            log.Debug(message + ": " + JsonConvert.SerializeObject(e));
                            timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                            {
                                Date = DateTime.Now,
                                eType = (int)ApplicationMessageType.ERROR,
                                Subject = "Verbindung Postausgangsserver",
                                eState = (int)ApplicationMessageState.NEW,
                                Text = message
                            });
                            await timecardDB.SaveChangesAsync();
                            return false;
                        }
                        catch (UriFormatException e)
                        {
                            // Raised when the configured server string cannot be turned into a
                            // valid host.
                            string message = "Die Verbindung zum SMTP Postausgangsserver ist nicht möglich. Die Adresse des Postausgangsservers ist syntaktisch nicht korrekt.";
                            log.Debug(message + ": " + JsonConvert.SerializeObject(e));
                            timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                            {
                                Date = DateTime.Now,
                                eType = (int)ApplicationMessageType.ERROR,
                                Subject = "Verbindung Postausgangsserver",
                                eState = (int)ApplicationMessageState.NEW,
                                Text = message
                            });
                            await timecardDB.SaveChangesAsync();
                            return false;
                        }
                        catch (Exception ex)
                        {
                            // Catch-all for any other connection failure; the full serialized
                            // exception goes into the stored message so that it can be read later.
                            string message = "Smtp Verbindungsfehler: " + JsonConvert.SerializeObject(ex);
                            log.Debug(message);
                            timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                            {
                                Date = DateTime.Now,
                                eType = (int)ApplicationMessageType.ERROR,
                                Subject = "Verbindung Postausgangsserver",
                                eState = (int)ApplicationMessageState.NEW,
                                Text = message
                            });
                            await timecardDB.SaveChangesAsync();
                            return false;
                        }

                        // Logs the SASL mechanisms the server offers, to help when choosing
                        // between the two auth modes.
                        log.Debug("The SMTP server supports the following SASL mechanisms: {0}", string.Join(", ", mailClient.AuthenticationMechanisms));

                        // Mode 1: the catch below reacts only to AuthenticationException, so other
                        // exceptions thrown here escape to the outer catch, which logs them and
                        // returns false.
                        if (authmode == 1)
                        {
                            try
                            {
                                // Signs in only when the server advertises AUTH. With no AUTH
                                // support, or with an empty user or password, the run goes on
                                // without signing in, and any server demand for it shows up per
                                // message as a send error.
                                if (mailClient.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                                {
                                    if (!string.IsNullOrEmpty(smtpUser) && !string.IsNullOrEmpty(smtpPassword))
                                    {
                                        await mailClient.AuthenticateAsync(smtpUser, smtpPassword);
                                    }
                                }
                            }
                            catch (AuthenticationException)
                            {
                                // A rejected login is reported once as an application message, and
                                // the run ends before any mail is touched, so every pending
                                // receiver stays untouched for the next run.
                                string message = "Die Authentifizierung am SMTP Postausgangsserver ist nicht möglich. Bitte prüfen Sie in den SMTP Einstellungen den Benutzer und das Passwort.";
                                log.Debug(message);
                                timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                {
                                    Date = DateTime.Now,
                                    eType = (int)ApplicationMessageType.ERROR,
                                    Subject = "Authentifizierung Postausgangsserver",
                                    eState = (int)ApplicationMessageState.NEW,
                                    Text = message
                                });
                                await timecardDB.SaveChangesAsync();
                                // Sends QUIT before leaving, since the using block alone would
                                // only close the connection.
                                await mailClient.DisconnectAsync(true);
                                return false;
                            }
                        }
                        else if (authmode == 2)
                        {
                            try
                            {
                                // The OR keeps any protocols already enabled on the process-wide
                                // HTTP setting and adds TLS 1.2 and 1.3 for the token request;
                                // this changes the setting for the whole process, not just this
                                // call.
                                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                                // The token request and the SASL sign-in each get their own
                                // 30-second limit, so a hanging token endpoint cannot hold up the
                                // run indefinitely.
                                var cts = new CancellationTokenSource(new TimeSpan(0, 0, 30));
                                // Gets an app-only access token for the tenant; the method returns
                                // an MSAL result, and only its AccessToken is used.
                                var confidentialClientApplication = await GetConfidentialClientOAuth2Credentials(appid365, clientSecret365, tenantid365, cts.Token);
                                // XOAUTH2 pairs the mailbox to act for, here the configured
                                // sender, with the bearer token.
                                var oauth2 = new SaslMechanismOAuth2(sender, confidentialClientApplication.AccessToken);

                                // A second token source, so that the sign-in gets its full 30
                                // seconds no matter how long the token request took.
                                var cts1 = new CancellationTokenSource(new TimeSpan(0, 0, 30));
                                await mailClient.AuthenticateAsync(oauth2, cts1.Token);
                            }
                            catch (AuthenticationException)
                            {
                                // The same user-facing text as in mode 1 is stored, even though in
                                // this mode the problem lies in the app id, secret, tenant or the
                                // sender's mailbox rights.
                                string message = "Die Authentifizierung am SMTP Postausgangsserver ist nicht möglich. Bitte prüfen Sie in den SMTP Einstellungen den Benutzer und das Passwort.";
                                log.Debug(message);
                                timecardDB.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                {
                                    Date = DateTime.Now,
                                    eType = (int)ApplicationMessageType.ERROR,
                                    Subject = "Authentifizierung Postausgangsserver",
                                    eState = (int)ApplicationMessageState.NEW,
                                    Text = message
                                });
                                await timecardDB.SaveChangesAsync();
                                await mailClient.DisconnectAsync(true);
                                return false;
                            }

                        }

                        // The batch size defaults to 30. It is replaced only when the app setting
                        // parses as an integer; a missing key makes int.Parse throw, which is
                        // logged, and 30 is kept.
                        int maxemailprorun = 30;
                        try
                        {
                            // The app setting is read again on every run, so a changed value
                            // applies from the next call onward.
                            string configentry = ConfigurationManager.AppSettings["MaxEmailsPerMinuten"];
                            maxemailprorun = int.Parse(configentry);
                        }
                        catch (Exception ex)
                        {
                            // A bad value is only logged, so a typo in the configuration silently
                            // keeps the default of 30.
                            log.Fatal("Error parsing appsettings: " + JsonConvert.SerializeObject(ex));
                        }
                        log.Debug("Take " + maxemailprorun);
                        // Takes the oldest pending entries by mail reference, up to the batch
                        // size. ToList loads the whole batch first, so the loop can run further
                        // queries and SaveChangesAsync on the same context while no reader is
                        // open.
                        foreach (var mailNotSent in timecardDB.viewMAIL_NOT_SENT.OrderBy(t => t.refMail).Take(maxemailprorun).ToList())
                        {
                            // A row in the pending view is matched to a receiver by the same Id,
                            // so each row stands for one receiver of one mail.
                            var receiver = timecardDB.ltblMAIL_RECEIVER.Where(t => t.Id == mailNotSent.Id).FirstOrDefault();
                            // A receiver with no address gets an error history row in the else
                            // branch and is not sent.
                            if (receiver != null && !string.IsNullOrEmpty(receiver.Address))
                            {
                                try
                                {
                                    // The name and gender for this receiver come from
                                    // GetNameGender. The name falls back to the raw address, and
                                    // the gender to ALL, which selects the general templates.
                                    MailGender gender;
                                    var mail = receiver.tblMAIL;
                                    string to = receiver.Address;
                                    string name;
                                    GetNameGender(timecardDB, to, receiver.refPerson, out name, out gender);


                                    // A new message is built for each receiver, so every recipient
                                    // gets one message with only its own address and its own
                                    // personalised header and footer.
                                    var message = new MimeMessage();
                                    try
                                    {
                                        // The trimmed sender is used as both display name and
                                        // address. A parse failure is recorded against this
                                        // receiver, and the loop moves on to the next one without
                                        // sending.
                                        message.From.Add(new MailboxAddress(sender.Trim(), sender.Trim()));
                                    }
                                    catch (ParseException exp)
                                    {
                                        string logmessage = "Fehler beim Erstellen der E-Mail. Die Absenderadresse " + sender + " ist ungültig. Fehlertext: " + exp.Message;
                                        log.Debug(logmessage);
                                        ltblMAIL_HISTORY historyAddress = new ltblMAIL_HISTORY()
                                        {
                                            ActionTime = System.DateTime.Now,
                                            eMailState = (int)MailState.ERROR,
                                            Description = logmessage
                                        };
                                        receiver.ltblMAIL_HISTORY.Add(historyAddress);
                                        await timecardDB.SaveChangesAsync();
                                        // Skips to the next receiver once the error row is saved;
                                        // because the sender is the same for every receiver, an
                                        // invalid sender fails each one in turn.
                                        continue;
                                    }
                                    try
                                    {
                                        // The recipient address is trimmed and parsed in the same
                                        // way; an invalid one only fails this receiver.
                                        message.To.Add(new MailboxAddress(to.Trim(), to.Trim()));
                                    }
                                    catch (ParseException exp)
                                    {
                                        string logmessage = "Fehler beim Erstellen der E-Mail. Die Empfängeradresse " + to + " ist ungültig. Fehlertext: " + exp.Message;
                                        log.Debug(logmessage);
                                        ltblMAIL_HISTORY historyAddress = new ltblMAIL_HISTORY()
                                        {
                                            ActionTime = System.DateTime.Now,
                                            eMailState = (int)MailState.ERROR,
                                            Description = logmessage
                                        };
                                        receiver.ltblMAIL_HISTORY.Add(historyAddress);
                                        await timecardDB.SaveChangesAsync();
                                        continue;
                                    }

                                    // The subject is copied as stored, with no placeholder
                                    // replacement.
                                    message.Subject = mail.Subject;

                                    BodyBuilder builder = new BodyBuilder();

                                    // The plain body is always built; the HTML body below is added
                                    // only when the stored HTML is non-empty.
                                    string plain = mail.BodyPlain;
                                    // The header needs the general template, gender ALL, to be
                                    // present; a gender-specific one then replaces it. If there is
                                    // no general header, #HEADER# stays in the text as it is.
                                    if (plain.Contains("#HEADER#"))
                                    {
                                        // Templates are looked up by template kind, body type and
                                        // gender; FirstOrDefault takes one row when several match.
                                        string headerPlain = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.HEADERDEFAULT && t.eMailType == (int)MailType.PLAIN && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                        if (!String.IsNullOrEmpty(headerPlain))
                                        {
                                            // The gender-specific variant only overrides the
                                            // general header; for a receiver of gender ALL, both
                                            // queries return the same row.
                                            string headerPlainGender = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.HEADERDEFAULT && t.eMailType == (int)MailType.PLAIN && t.eMailGender == (int)gender).Select(t => t.Text).FirstOrDefault();
                                            if (!String.IsNullOrEmpty(headerPlainGender))
                                            {
                                                headerPlain = headerPlainGender;
                                            }
                                            // #NAME# is replaced only inside the header and footer
                                            // text; a #NAME# written directly in the mail body is
                                            // left unchanged.
                                            headerPlain = headerPlain.Replace("#NAME#", name);
                                            plain = plain.Replace("#HEADER#", headerPlain);
                                        }
                                    }
                                    // The footer works differently from the header: a
                                    // gender-specific footer is used even when no general one
                                    // exists, and #FOOTER# stays only when both are missing.
                                    if (plain.Contains("#FOOTER#"))
                                    {
                                        // Both footer queries run before either result is checked,
                                        // so the gender-specific one wins whenever it is
                                        // non-empty.
                                        string footerPlain = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.FOOTERDEFAULT && t.eMailType == (int)MailType.PLAIN && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                        string footerPlainGender = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.FOOTERDEFAULT && t.eMailType == (int)MailType.PLAIN && t.eMailGender == (int)gender).Select(t => t.Text).FirstOrDefault();
                                        if (!String.IsNullOrEmpty(footerPlainGender))
                                        {
                                            footerPlain = footerPlainGender;
                                        }
                                        // With no footer text of either kind, the placeholder is
                                        // left as it is.
                                        if (!String.IsNullOrEmpty(footerPlain))
                                        {
                                            footerPlain = footerPlain.Replace("#NAME#", name);
                                            plain = plain.Replace("#FOOTER#", footerPlain);
                                        }
                                    }
                                    // In plain text, both #CR# and #BR# become line breaks; header
                                    // and footer text is inserted first, so its markers are
                                    // converted too.
                                    builder.TextBody = plain.Replace("#CR#", Environment.NewLine).Replace("#BR#", Environment.NewLine);
                                    
                                    // The HTML body goes through the same header and footer steps
                                    // as the plain body, using the HTML templates, and adds the
                                    // logo placeholder.
                                    string html = mail.BodyHtml;
                                    if (!string.IsNullOrEmpty(html))
                                    {
                                        // The HTML header uses the same rule as the plain header:
                                        // the general template is required, and the
                                        // gender-specific one only overrides it.
                                        if (html.Contains("#HEADER#"))
                                        {
                                            string headerHtml = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.HEADERDEFAULT && t.eMailType == (int)MailType.HTML && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                            if (!String.IsNullOrEmpty(headerHtml))
                                            {
                                                string headerHtmlGender = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.HEADERDEFAULT && t.eMailType == (int)MailType.HTML && t.eMailGender == (int)gender).Select(t => t.Text).FirstOrDefault();
                                                if (!String.IsNullOrEmpty(headerHtmlGender))
                                                {
                                                    headerHtml = headerHtmlGender;
                                                }
                                                headerHtml = headerHtml.Replace("#NAME#", name);
                                                html = html.Replace("#HEADER#", headerHtml);
                                            }
                                        }
                                        // The HTML footer uses the same rule as the plain footer:
                                        // the gender-specific template alone is enough.
                                        if (html.Contains("#FOOTER#"))
                                        {
                                            string footerHtml = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.FOOTERDEFAULT && t.eMailType == (int)MailType.HTML && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                            string footerHtmlGender = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.FOOTERDEFAULT && t.eMailType == (int)MailType.HTML && t.eMailGender == (int)gender).Select(t => t.Text).FirstOrDefault();
                                            if (!String.IsNullOrEmpty(footerHtmlGender))
                                            {
                                                footerHtml = footerHtmlGender;
                                            }
                                            if (!String.IsNullOrEmpty(footerHtml))
                                            {
                                                footerHtml = footerHtml.Replace("#NAME#", name);
                                                html = html.Replace("#FOOTER#", footerHtml);
                                            }
                                        }
                                        // #LOGO# is replaced by an inline image that is embedded
                                        // in the message and referenced by content id.
                                        if (html.Contains("#LOGO#"))
                                        {
                                            // Built-in base64 image used as the logo when the
                                            // templates do not supply both logo rows.
                                            string logo = "iVBORw0KGgoAAAANSUhEUgAAAJEAAAAUCAYAAACNpd9IAAAAIGNIUk0AAHolAACAgwAA+f8AAIDpAAB1MAAA6mAAADqYAAAXb5JfxUYAAAAJcEhZcwAACxMAAAsTAQCanBgAAAAYdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjEuMWMqnEsAAAtgSURBVGhDxZoLcBXVHcYTgiAtFQzCzd37IpmoSUhASMJLlPFVGfqyVdv4qLbS6SjFtojQaR0QLBApoNBqH6JjhdZScSwYoDIW7UDFYqtVa61WHZFqReRpQHldtr9v9+x1783eFybwzfxn7/5f5/XtOWfP3pJo1LrOsqzpPpkRjYanxWLWFxKJ/hUleYB/SzQanZGRI1PIaU3BvVQx8Xi8KhKJzESnuFHSeUB/NfpbyTmOW8e/EODfi9gfKZbreFSp2Fgs/CVTVma9UuLZw+HwpxRTVRUaoFyZPvTNpHjcGh0KhT7tJC8A/fv3703cBOLXUre/cF1DvilIDHPeNtK2cuIuJW4p1w3KgaxDFlKXC+nPU42rg+rq6p7Yvh+JhGcGideWIBtxsyjvYpOq5Ojm5n6HHm285XBb08IHptbPTz7ePH9Na8P89XcOWXCwran1wCNDazVoz0SjkSMZcjgSsQ5wfZ/CFlNoP5OzA7Cvz4jNJntx76YYyhzP/WFXb02VzgP3T0pP+R/idx6qgoikjiZuvxsbuRuVU5ZArgfdsnILfgchxwDF0OahQT6I+uZDrm9S1xYNmFNIMEohZQ2+zxKzG3mdmBe4f5U6buN+VywW+bHx7QCRA78f4PcuMdu5vsH9i14OZCu6na7d+iV90KC4fv36fQbbJuOTJvi+xlV9z9h2tLtiTSdNaZ8+ib5PLxmy4lBb0xFIlFzw7Zrk4SeGJ387fVDy4db65IFHm5IHVjW9owHlyYjYSBLZi+xDjhqdEWu994RmAntbum+wqLG4OwNLrovQqTzKcWaoFKjPY76YdxKJ0EBjygm3wx3iE5dOInT3eznzyJGKior+iiHHYE9v8u7h+hFXf99AKmsO7qmy/KBOYez/we8tzRh6GBsbG0+CeKcw4PXkm4f9eVzL3IiPge+ZxIkI+6jL/FisokkEF2mVQ0ThfiBFnC07uVS/jYR2R0oTiURf98FKF7WPnDxs0VvVZ5l2iTfWJ5WFFqxaONg++sRw+wiyeGKtc31wRr29evFgO7ke/ePNB1Ik4rqlrq6uB4WfXFk5IMT9V9A/J5ux/1CJM4HNIREN2EnDz6KSiSDBpqnbQaEkcvNGXkaixpwVBZJoH351QfXzBHdnQMmRIhF1n6OB0xJGPEtxWLPDB8a+H/sZiskEtl8gh2Kx2DlG1QH0xWlc0kjEQDYQtx15hXqMNOqcUB76soWfgYT24BI4sp+8s4wqK3qfUnHflCvPsO+/uc6+Z3Kt3Tqhxk5CotWtDfakr55u34f+vptq96eRyMSmoKeBztJUqs56tbq6/BRjSgG9NxO9zyA4T3E+FEgiTbl66o9Shz/ryTIugSiQRO3qRKPOCXKkSITMNmoPpdT7OvTOrITvPKNPQTMF+m34reG24L2du39ylh2Wvmi1UXcaiiFRj+6hJcvnNth7VzfZu9qa7UU3uDPR8pn19kPzGuw9bU32npVNaSR6y8SmoCcPm6ZU7FpaEh2WFmxdRCLrScr8jcmt8h8kLnBJFQolUVVVVR+jzgly+EjkLFlpwH465e0xPm1GnQJ9VYF9J7G/MqpCIHK2EseyGR1rdJ2KokjUI7RkGYTZ/lCj/R5yxw01DokemlVvL7ttkP3e79H/blhuEqnD0f/dtVtvM4hxY0pBHSg70qkk4rpRSyC/U0sqvrc3NpacZFzTcLxJpGURmzbyKu8Ro05BhCfuv9TpX9omGHVOEHMa/mx8rbXa+xh1p6IYEvXtW7HkhstOt386qdZeeH2NPdcsZ2uYhb55SbW9+Du19qKJNTmXs24M4gU0Sm8i6sx/BDUMfVctZ5u4LdM+hTowtTs63owik9F3WB66cjnj921G7UD9gO5en/17xpQG+u8W7LTTWqTlzaizAv8L8T8ai1nfMKpORzEk6l4WWrJqPhvotc32YcS/nK1c0ODqVzcd9JHI+h9T6LkSdOOReeiYjt2O0lmLyZ0GbN7GmreDyNeJvyRAvowMNyFFkUg6One0RxBEHXCp9H4UQiLsPBDhKzLqlqoj9TrbhKSRiDreg119MxZpwbYcvfZssm/xjgUy4b5qWyvw0Vvcesq+kvhextwB5J2tnLSlyqg6HcWQqFfv8NI7bqy1k5tG2Ec2jLDvnVxnJ58bZa/8yWB7zV1D7OTGESLRCykSGdHAeqJNoza1exFtHPXq2AH4eDNRZnyakENTvjODFEsiAf1lLgkc23ZyjDEmBwXORDnrSF2eNiEZJHL6wu/r5XkTUuhQNBe6keu71O2fqh/yNuXM4I1tkLGnQL5fI/tyEe2TohgSxePhCQNC4R0tn61sv+biqvYxQ+Pt14yvar9o5MD2i0cPbL92XOVTbbOHRPwkEmHUyIP6LR2/GbToVeQLJJCAn0cixWiPoHOmIFmO+zGTCJQxI01Bf0h2dzDcwzWhQBKpjkF1c4S4DSYkk0Q6iNQZkTf7qHy9PdUb93xgw+ycv6jd6i89mNp0t/oJg14kavfrOhvFkAiUneoczYQqJT37mGtPV6hxueNFMo9E2xikz3N/OeJf77fQqHMd5wDg4y1nu/AbR45RATIaOdOEHCuJSnRWg/8iN04+1vPkdU7TCySROu98X73S6hiPV9SZkDQSYdPnhvG0bwJlbDZ6nYyvy3f0EAA9DKOo+2py6MH9GTqnruhuR5fEnjpT62wUSaLCQDKHRFz9G2ttqq9H7z31b2RrGHZvJuqSjbWrTYOWhz+4sfKznnD3Hvq+lJdEx7qx9n+a6E6Z2ud45T8schtbMSgjfhW5mZUiI6Tg+jk3b/gKx6ML0NUkynzF7w5x5mBz9gDYHwvqLGzHm0SK16vwi8aPPNYDOqRDpyUnJ4k64xW/vLxcA6HvTLLrjfFqYyoKmuGJZwtgTdS9Pnhzv5V8K7nNuoX4JDjeJKJAp7Oecu3WAV49v2ZMKWA77iQS4vEBVfj82/iyV7HmctVHxS4nkaBvWdh2yE7fFPyNzw/6oYbY3ZBphlGVUe5d5NyLbZjRdSqOO4kEZiN9+tCHWXXoDs0CxuQA3QkhkUDnN+P3nvE3+XKT6FiWsyASAZ0uz/D53GP0HvJ+6qAfxhDLpj78LaPSSXdfdPo6/xp1yPvNMAA5yz0hJBI00Ph4A3QvqtTgokuRiEGNUMme2QR3Z2A7i0QC/tpH8EbjDWZuEukhCKqbhAE8GXcnjhz5SFSik2j8nP5DjjBTf9GYBPZO0Wls+MPmPhPdyLuUOGaz9Le8WCx8DiTS29vziURFLap8hCx1v7lZE00bsoJ2nhgS6emgUS+5ftZHzE4XGJOfRHrT2KXGZ5HdDKBzmNeZJBIYhEn4+16/s5IoXx13MYAXKYYceUkk0BejiHPOr4h52b9con8J3UuQ61r/LA2xKsl5p+qjfadRp0H1wP4KAsmsueQZqW+ZxiyUKidtH+vardeRbfk2+V1CIirwV9MB7xpVIKjscBUuX2QrjXf+/sDvdUZXgLgfFaPRinHci0TSTZPOA7o/SU+HbOa2IBIB7SV02uvk5PfP0flIZC1zy8orSWL1r0iR46yP9dFWJ1EwSolZqFjX11qhWU0GyFJHO/6I/n2u+lPa35BnudffSLaLQJ5vENx/Alj6cqA/o33AVUR/BtE/G/UXGemcP7vFYpG7qWfer/7u91C9gGR/MIoGBV9Fwqk06Hqjyga9rbXIV/+nicVizokxDdHfNhV/cy4RWfB11nj9mUr3iuPaLJ2HeDxyuVuG88aTd1/hgTy9iJuoWP0BDFUqllzjC61jPK5DtJIS9ylX/aypWl6cRFmggSH2RpPnJv8SpuWF22HUYRayinyruc7GbyjmQtrHsheN6LMTsYuIbUMgprXC5DyvsrIyJD/XPTfMEjw5X5sKR0nJ/wHeds8X8N6rXgAAAABJRU5ErkJggg==";

                                            // The logo uses the template kind for two things: the
                                            // PLAIN row holds the image type, and the HTML row
                                            // holds the base64 image data.
                                            string logoType = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.LOGODEFAULT && t.eMailType == (int)MailType.PLAIN && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                            string logoImage = timecardDB.tblMAIL_TEMPLATE.Where(t => t.eMailTemplate == (int)MailTemplate.LOGODEFAULT && t.eMailType == (int)MailType.HTML && t.eMailGender == (int)MailGender.ALL).Select(t => t.Text).FirstOrDefault();
                                            // Both rows must be non-empty for the stored logo to
                                            // be used; otherwise the built-in image is sent as
                                            // png.
                                            if (!string.IsNullOrEmpty(logoType) && !string.IsNullOrEmpty(logoImage))
                                            {
                                                // Only JPEG or JPG, in any case, give jpeg; any
                                                // other stored type is sent as png, whatever the
                                                // image data really is.
                                                if (logoType.ToUpper() == "JPEG" || logoType.ToUpper() == "JPG")
                                                {
                                                    logoType = "jpeg";
                                                }
                                                else
                                                {
                                                    logoType = "png";
                                                }
                                                logo = logoImage;
                                            }
                                            else
                                            {
                                                logoType = "png";
                                            }

                                            // The decoded bytes become a MIME part of type
                                            // image/jpeg or image/png, sent base64-encoded.
                                            // Invalid base64 in the stored logo throws here and is
                                            // caught by the per-receiver catch.
                                            var embeddedLogo = new MimePart("image", logoType)
                                            {
                                                Content = new MimeContent(new MemoryStream(Convert.FromBase64String(logo)), ContentEncoding.Binary),
                                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                                ContentTransferEncoding = ContentEncoding.Base64,
                                                FileName = "tc_logo." + logoType,
                                                ContentId = MimeUtils.GenerateMessageId()
                                            };
                                            // The img tag points at the generated content id,
                                            // which ties the HTML to the linked resource added
                                            // below.
                                            string strLogo = "<img src='cid:" + embeddedLogo.ContentId + "'>";
                                            html = html.Replace("#LOGO#", strLogo);
                                           
                                            // Adding it to LinkedResources makes the builder put
                                            // the HTML and the image in a related multipart, so
                                            // mail clients show the image inline.
                                            builder.LinkedResources.Add(embeddedLogo);

                                        }

                                        // In HTML, #BR# becomes a br tag, while #CR# only becomes
                                        // a newline in the source, which browsers display as a
                                        // space. The whole body is wrapped in a body element.
                                        builder.HtmlBody = "<body>" + html.Replace("#CR#", Environment.NewLine).Replace("#BR#", "<br/>") + "</body>";
                                    }
                                    // Attachments come from the stored base64 content and are
                                    // added as normal attachments, so they are sent whether or
                                    // not an HTML body exists.
                                    foreach (var mailAttachment in mail.ltblMAIL_ATTACHMENT)
                                    {
                                        // Each stored attachment keeps its own media type, subtype
                                        // and file name; its base64 content is decoded here, and a
                                        // decoding error fails the whole receiver.
                                        var attachment = new MimePart(mailAttachment.MediaType, mailAttachment.MediaSubtype)
                                        {
                                            Content = new MimeContent(new MemoryStream(Convert.FromBase64String(mailAttachment.Content)), ContentEncoding.Binary),
                                            ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                            ContentTransferEncoding = ContentEncoding.Base64,
                                            FileName = mailAttachment.FileName
                                        };

                                        builder.Attachments.Add(attachment);
                                    }

                                    // Puts the text body, the optional HTML body with its linked
                                    // logo, and the attachments together into one MIME tree.
                                    message.Body = builder.ToMessageBody();

                                    string response = string.Empty;
                                    // Every outcome starts as sent, and each catch below switches
                                    // it to ERROR and puts its own text into the stored
                                    // description.
                                    MailState mailState = MailState.SENDED;
                                    try
                                    {
                                        // On success, the server's reply text becomes the
                                        // description of the history row.
                                        response = await mailClient.SendAsync(message);

                                    }
                                    catch (ServiceNotAuthenticatedException exp)
                                    {
                                        string logmessage = "Authentication is required before sending a message: "+exp.Message;
                                        log.Debug(logmessage + ": " + JsonConvert.SerializeObject(exp));
                                        mailState = MailState.ERROR;
                                        response = logmessage;
                                    }
                                    catch (SmtpCommandException exp)
                                    {
                                        // The rate and connection limits are detected by text in
                                        // the server message. Breaking out stores no history row
                                        // for this receiver, ends the batch early, and still leads
                                        // to a disconnect and a return of true; for example, if
                                        // the limit hits on the 5th of 30, only 4 rows are
                                        // written.
                                        if (exp.Message.Contains("Message submission rate for this client has exceeded the configured limit"))
                                        {
                                            string error = "Message submission rate for this client has exceeded the configured limit";
                                            log.Fatal(error);
                                            break;
                                        }

                                        // Same handling as the rate limit: stop the batch without
                                        // recording this receiver.
                                        if (exp.Message.Contains("Concurrent connections limit exceeded"))
                                        {
                                            log.Fatal("Concurrent connections limit exceeded");
                                            break;
                                        }

                                        // Any other SMTP command error marks only this receiver as
                                        // failed, and the loop goes on with the next one on the
                                        // same connection.
                                        string logmessage = "Error sending message: " + JsonConvert.SerializeObject(exp);
                                        log.Debug(logmessage);
                                        mailState = MailState.ERROR;
                                        response = logmessage;

                                        // Adds the rejected mailbox for the three common refusal
                                        // codes; for any other code, the description holds only
                                        // the serialized exception.
                                        switch (exp.ErrorCode)
                                        {
                                            case SmtpErrorCode.RecipientNotAccepted:
                                                response += "; Recipient not accepted: " + exp.Mailbox;
                                                break;
                                            case SmtpErrorCode.SenderNotAccepted:
                                                response += "; Sender not accepted: " + exp.Mailbox;
                                                break;
                                            case SmtpErrorCode.MessageNotAccepted:
                                                response += "; Message not accepted.";
                                                break;
                                        }

                                    }
                                    catch (SmtpProtocolException exp)
                                    {
                                        // A protocol error is recorded like a command error, and
                                        // the loop tries the next receiver with the same client.
                                        string logmessage = "Protocol error while sending message: " + JsonConvert.SerializeObject(exp);
                                        log.Debug(logmessage);
                                        mailState = MailState.ERROR;
                                        response = logmessage;
                                    }
                                    catch (Exception exp)
                                    {
                                        // Any other send failure is recorded against this receiver
                                        // only.
                                        string logmessage = "Exception while sending message: " + JsonConvert.SerializeObject(exp);
                                        log.Debug(logmessage);
                                        mailState = MailState.ERROR;
                                        response = logmessage;
                                    }

                                    // One history row is written per send attempt, holding either
                                    // the server reply or the error text.
                                    ltblMAIL_HISTORY historyNew = new ltblMAIL_HISTORY()
                                    {
                                        ActionTime = System.DateTime.Now,
                                        eMailState = (int)mailState,
                                        Description = response
                                    };
                                    receiver.ltblMAIL_HISTORY.Add(historyNew);
                                    // Saving after each receiver keeps the results already
                                    // recorded if a later receiver or the process fails partway
                                    // through the batch.
                                    await timecardDB.SaveChangesAsync();
                                }
                                catch (Exception exp)
                                {
                                    // Catches errors from building the message, such as a missing
                                    // mail body, invalid base64 data or template lookups, and
                                    // records them as history rows instead of ending the run.
                                    string logmessage = "Beim Erstellen der E-Mail ist ein Fehler augetreten, Fehlertext: " + JsonConvert.SerializeObject(exp);
                                    log.Debug(logmessage);
                                    ltblMAIL_HISTORY historyAddress = new ltblMAIL_HISTORY()
                                    {
                                        ActionTime = System.DateTime.Now,
                                        eMailState = (int)MailState.ERROR,
                                        Description = logmessage
                                    };
                                    receiver.ltblMAIL_HISTORY.Add(historyAddress);
                                    await timecardDB.SaveChangesAsync();
                                    // Moves on to the next pending receiver after the error row is
                                    // saved.
                                    continue;
                                }
                            }
                            else
                            {
                                // Reached when there is no receiver row for the pending entry or
                                // its address is empty; the fixed text is stored as the history
                                // description.
                                string logmessage = "Mailadress is empty";
                                log.Debug(logmessage);
                                ltblMAIL_HISTORY historyAddress = new ltblMAIL_HISTORY()
                                {
                                    ActionTime = System.DateTime.Now,
                                    eMailState = (int)MailState.ERROR,
                                    Description = logmessage
                                };
                                receiver.ltblMAIL_HISTORY.Add(historyAddress);
                                await timecardDB.SaveChangesAsync();
                            }
                        }

                        // QUIT is sent after the loop whether it ran through or stopped at a
                        // server limit.
                        await mailClient.DisconnectAsync(true);

                        // True means a batch was processed, not that every message in it was
                        // delivered; the history rows hold the outcome for each one.
                        return true;
                    }
                }
                // Reached only when nothing was pending.
                return false;
            }
            catch (Exception e)
            {
                // Any exception that escapes the inner handlers, for example from settings lookups
                // or saving, is logged and reported as false.
                log.Fatal("Exception: " + JsonConvert.SerializeObject(e));
                return false;
            }
            finally
            {
                // Runs on every return path, including early returns, so the context passed in is
                // always disposed here.
                timecardDB.Dispose();
            }
        }

        /// <summary>
        /// Resolves the name and gender used in templates. It prefers the person linked to the
        /// receiver, falls back to a person found by address, and otherwise keeps the address as
        /// the name and ALL as the gender.
        /// </summary>
        private void GetNameGender(TIMECARDEntities timecardDB, string to, int? personId, out string name, out MailGender gender)
        {
            // Defaults that stay when no person is found.
            name = to;
            gender = MailGender.ALL;
            tblPERSON person = null;
            // A linked person id that matches no row leaves person null, and the address lookup
            // below is tried.
            if (personId.HasValue)
            {
                person = timecardDB.tblPERSON.Where(t => t.Id == personId.Value).FirstOrDefault();
            }
            if (person == null)
            {
                // The address lookup is used only when exactly one row of address type 1 matches
                // the address; with zero matches or two or more, the name stays the raw address.
                if (timecardDB.tblEMAIL.Where(t => t.eMailAddressType == 1 && t.Email == to).Count() == 1)
                {
                    // Runs the same filter again to read the person reference; a null or
                    // non-positive reference leaves the defaults in place.
                    int? refPerson = timecardDB.tblEMAIL.Where(t => t.eMailAddressType == 1 && t.Email == to).Select(t => t.refPerson).FirstOrDefault();
                    if (refPerson.HasValue && refPerson > 0)
                    {
                        person = timecardDB.tblPERSON.Where(t => t.Id == refPerson).FirstOrDefault();
                    }
                }
            }
            // Missing name parts come out as empty strings in the concatenation, and Trim only
            // removes spaces at the ends; with an empty title, " First Last" becomes "First Last".
            if (person != null)
            {
                // The name prefix is placed between the first name and the surname only when it is
                // non-empty, so no extra space is added for it otherwise.
                if (String.IsNullOrEmpty(person.NamePrefix))
                {
                    name = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                }
                else
                {
                    name = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
                }
                // Sex values are compared with the numbers of the MailGender members; any value
                // other than MAN, WOMAN or OTHER leaves the gender at ALL.
                if (person.Sex.HasValue)
                {
                    switch (person.Sex.Value)
                    {
                        case (int)MailGender.MAN:
                            gender = MailGender.MAN;
                            break;
                        case (int)MailGender.WOMAN:
                            gender = MailGender.WOMAN;
                            break;
                        case (int)MailGender.OTHER:
                            gender = MailGender.OTHER;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets an app-only token through the MSAL client-credentials flow, for the given tenant
        /// and client secret; the caller passes in a token that cancels after 30 seconds.
        /// </summary>
        private static async Task<AuthenticationResult> GetConfidentialClientOAuth2Credentials(
            string clientId,
            string clientSecret,
            string tenantId,
            CancellationToken cancellationToken = default)
        {
            // The authority is built from the tenant id, and the true argument asks MSAL to
            // validate it. A new client application, with its own token cache, is created on every
            // call.
            IConfidentialClientApplication confidentialClientApplication = ConfidentialClientApplicationBuilder
                .Create(clientId)
                .WithAuthority("https://login.microsoftonline.com/" + tenantId, true)
                .WithClientSecret(clientSecret)
                .WithRedirectUri("https://login.microsoftonline.com/common/oauth2/nativeclient")
                .Build();

            // The .default scope asks for all application permissions already granted to the app
            // for that resource, which here is the Outlook mail service.
            string[] scopes = new string[] { "https://outlook.office365.com/.default" };

            // Failures such as a wrong secret or tenant surface as MSAL exceptions, which the
            // caller's AuthenticationException handler does not catch, so they reach the outer
            // catch in Send.
            return await confidentialClientApplication.AcquireTokenForClient(scopes)
                .ExecuteAsync(cancellationToken);
        }


    }
}

/*
 * Sends plain mail over SMTP with SSL, configured from one semicolon-separated settings string.
 * When a certificate file is named, the server's certificate must also match it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Brabenia.TimeCard.Core.Mail
{
    public class Smtp
    {
        private SmtpClient Client { get; set; }

        /// <summary>
        /// Fields are host, port, user, password and certificate path, in that order. An empty last
        /// field, as in "host;587;user;pwd;", skips the certificate match. Fewer than five fields
        /// throw, and a non-numeric port throws FormatException from int.Parse.
        /// </summary>
        public Smtp(string smtpencrypted, int timeoutInSec = 20)
        {
            if (string.IsNullOrEmpty(smtpencrypted)) throw new Exception("invalid smtp settings");

            // SMTP-Host, SMTP-Port, SMTP-Username, SMTP-Passwort, Zertifikat-Pfad
            string[] settings = smtpencrypted.Split(';');
            if (settings.Length < 5)
                throw new Exception("invalid smtp settings");

            this.Client = new SmtpClient(settings[0], int.Parse(settings[1]));
            this.Client.EnableSsl = true;
            this.Client.DeliveryMethod = SmtpDeliveryMethod.Network;
            this.Client.UseDefaultCredentials = false;
            this.Client.Credentials = new NetworkCredential(settings[2], settings[3]);

            // set timeout
            this.Client.Timeout = timeoutInSec * 1000; // milliseconds

            // zertificate
            if (!string.IsNullOrEmpty(settings[4]))
            {
                using (var myCert = X509Certificate.CreateFromCertFile(settings[4]))
                {
                    var validCerts = myCert.GetCertHashString();

                    // The callback is registered on ServicePointManager and so applies to the
                    // whole process. For connections not made by HttpWebRequest, such as this
                    // client's, a certificate passes only with no policy errors and when its hash
                    // string occurs within the loaded certificate's hash string. HttpWebRequest
                    // connections need only the absence of errors.
                    ServicePointManager.ServerCertificateValidationCallback += 
                        (object o, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => 
                        !(o is HttpWebRequest)
                            ? errors == SslPolicyErrors.None && validCerts.Contains(certificate.GetCertHashString())
                            : errors == SslPolicyErrors.None;
                }
            }
        }

        public void Send(TimeCardMailMessage message)
        {
            // This overload passes only From, the first To address, Subject and Body, so other
            // recipients, BodyEncoding and other message settings are not sent. Body here is the
            // framed text from TimeCardMailMessage.
            Client.Send(message.From.ToString(), message.To[0].ToString(), message.Subject, message.Body);
        }
    }
}

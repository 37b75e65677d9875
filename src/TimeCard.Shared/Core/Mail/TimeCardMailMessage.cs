/*
 * Mail message whose body is framed by an optional first and last line fixed at construction.
 */
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace Brabenia.TimeCard.Core.Mail
{
    public class TimeCardMailMessage : MailMessage
    {
        private string body;

        /// <summary>
        /// Hides MailMessage.Body. The setter keeps the raw text and stores FirstLine, a blank
        /// line, the text, a blank line and LastLine in base.Body, skipping absent lines. First
        /// "Hi", body "X" and no last line give "Hi", an empty line, then "X".
        /// </summary>
        public string Body
        {
            get { return base.Body; }
            set { body = value; base.Body = string.Format("{0}{1}{2}", FirstLine == null ? "" : FirstLine + "\n\n", body, LastLine == null ? "" : "\n\n" + LastLine); }
        }


        public string FirstLine { get; private set; }
        public string LastLine { get; private set; }

        public TimeCardMailMessage(string from, string to, string firstLine = null, string lastLine = null)
            : base(from, to)
        {
            this.FirstLine = firstLine;
            this.LastLine = lastLine;
            // Runs after FirstLine and LastLine are set, so base.Body is framed from the start.
            this.Body = "";

            // Default.
            this.BodyEncoding = Encoding.UTF8;

            // Notify about Delivery-Subsystem failures only.
            this.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
        }
    }
}

using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;
using System;
using System.Data.Entity;
using System.Net.Http;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Brabenia.TimeCard.TcTerminalServer.Data;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    static public class StringExtensions
    {
        public static string ToTimeString(this int seconds)
        {
            var sign = string.Empty;
            // The sign is split off first so the hour and minute parts are formed from the
            // absolute value; -3725 becomes "-1:02", not a negative minute count.
            if (seconds < 0)
            {
                // Negating int.MinValue overflows back to itself in unchecked code, so that single
                // input still yields a negative count after this line.
                seconds = -seconds;
                sign = "-";
            }

            // Integer division truncates, so leftover seconds are dropped rather than rounded:
            // 3725 seconds gives 62 minutes and 1 hour, shown as "1:02".
            var minutes = seconds / 60;
            var hours = minutes / 60;

            // Hours are not wrapped at 24, so 90000 seconds gives "25:00"; minutes always end up
            // between 0 and 59 and are padded to two digits.
            minutes = minutes - (60 * hours);

            return sign + string.Format("{0}:{1:00}", hours, minutes);
        }

    }

    static public class DatetimeExtensions
    {

        /// <summary>
        /// Proof is a datetime between two other datetimes
        /// </summary>
        /// <param name="betweendate">Datetime to compare</param>
        /// <param name="onedate">Datetime one in between</param>
        /// <param name="otherdate">Datetime other in between</param>
        /// <returns>Return is the given datetime between the other two</returns>
        public static bool Between(this DateTime betweendate, DateTime oneDate, DateTime otherdate)
        {
            DateTime fromdatetime;
            DateTime todatetime;

            // The two bounds may be passed in either order; they are sorted here so callers need
            // not know which is earlier.
            if (oneDate > otherdate)
            {
                todatetime = oneDate;
                fromdatetime = otherdate;
            }
            else
            {
                todatetime = otherdate;
                fromdatetime = oneDate;
            }

            // Both comparisons are strict, so a moment equal to either bound counts as outside,
            // and equal bounds never contain anything. DateTime comparison looks only at ticks and
            // ignores Kind, so mixing local and UTC values compares raw clock readings.
            if ((betweendate > fromdatetime) && (betweendate < todatetime))
                return true;

            return false;
        }

    }

    public class AddCustomHeaderFilter : System.Web.Http.Filters.ActionFilterAttribute
    {
        /// <summary>
        /// Adds some custom headers to the response and performs an action.
        /// </summary>
        /// <param name="actionExecutedContext">The action executed context.</param>
        public override void OnActionExecuted(System.Web.Http.Filters.HttpActionExecutedContext actionExecutedContext)
        {
            // Any failure while adding headers is swallowed so that the action's result still
            // reaches the client; a null Response, as when the action threw, ends up here too.
            try
            {
                actionExecutedContext.Response.Headers.Add("ServerVersion", "1.0.0.0");
                // The server time carries its UTC offset and uses the controller's shared format,
                // so terminals can read it the same way as other dates from this server.
                actionExecutedContext.Response.Headers.Add("ServerDateTime", DateTimeOffset.Now.ToString(HardwareTerminalController.dateFormatter));
                actionExecutedContext.Response.Headers.Add("UserAgent", "Terminal3");
                // This reports the culture of the thread that runs the filter, so it reflects
                // whatever culture was set for this request.
                actionExecutedContext.Response.Headers.Add("AppLanguage", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            }
            catch (Exception)
            {
                //Nothing!
            }
        }
    }

}

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    /// <summary>
    /// These enums are exchanged with clients, so the explicit numeric values are part of the wire
    /// contract and must not be renumbered.
    /// </summary>
    [DataContract]
    public enum WebClientEnum
    {
        /// <summary>
        /// SOAP Webclient
        /// </summary>
        SOAP = 0,

        /// <summary>
        /// Rest Webclient
        /// </summary>
        Rest = 1
    }

    [DataContract()]
    public enum DoorSecurityMode
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        ///Userinteraction
        /// </summary>
        Userinteraction = 1,

        /// <summary>
        /// Usersecret
        /// </summary>
        Usersecret = 2

    };


    [DataContract()]
    public enum BookingType
    {
        /// <summary>
        /// Come
        /// </summary>
        Come = 0,

        /// <summary>
        /// Go
        /// </summary>
        Go = 1,

        /// <summary>
        /// Picture
        /// </summary>
        Picture = 2,

        /// <summary>
        /// Alert
        /// </summary>
        Alert = 3,

        /// <summary>
        /// Project
        /// </summary>
        Project = 4,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 5,

        /// <summary>
        /// Project end (Dry-Runs only)
        /// </summary>
        ProjectEnd = 6
    };


    [DataContract()]
    public enum BuchungsTyp
    {
        /// <summary>
        /// Kommen
        /// </summary>
        Kommen = 0,

        /// <summary>
        /// Gehen mit Grund
        /// </summary>
        GehenMitGrund = 1
    };

}

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    /// <summary>
    /// The same pin must be given to BCDecrypt that was used for BCEncrypt.
    /// </summary>
    public interface IAES
    {
        byte[] BCEncrypt(string input, string pin);

        byte[] BCDecrypt(byte[] input, string pin);
    }
}

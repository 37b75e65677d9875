/*
 * Gates the start page behind a time-based one-time code and also serves the other pages, the
 * error targets and a version probe. Index takes the secret and a timestamp from the "Secret"
 * configuration row, requires that timestamp to be near the current UTC time, computes the code
 * for it and, if the code equals key, signs the user in with a session cookie.
 */
using Brabenia.TimeCard.Core.Totp;
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using eAU_Manager.core;
using eAU_Manager.Models;
using eAU_Entity.EntityFramework;
using Newtonsoft.Json;

namespace eAU_Manager.Controllers
{
    public class HomeController : EAUdbController
    {
        public ActionResult Index(int? key)
        {
            if (key != null)
            {
                string secret = "TOTP_SECRET_PLACEHOLDER";
                // The default end lies a year ahead, so when the row has no timestamp the window
                // check below fails and access is refused.
                DateTime end = DateTime.Now.AddYears(1);
                tblCONFIGURATION tblconfiguration = EAUdb.tblCONFIGURATIONs.Where(x => x.Key == "Secret").FirstOrDefault();
                if (tblconfiguration != null)
                {
                    secret = tblconfiguration.StringValue;
                    if (tblconfiguration.TimestampValue.HasValue)
                    {
                        end = tblconfiguration.TimestampValue.Value;
                    }
                }

                DateTime now = DateTime.Now.ToUniversalTime();
                // The stored timestamp must fall within 30 seconds either side of now; for
                // example, at 12:00:00 a value of 12:00:20 passes and 12:00:45 does not.
                if (end >= now.AddSeconds(-30) && end <= now.AddSeconds(30))
                {
                    Totp totp = new Totp(secret, "timeCard", 1, Digest.SHA256, 6);
                    // The code is computed for the stored timestamp, not for the current time. A
                    // non-numeric result leaves totpValue at 0.
                    Int32.TryParse(totp.At(end), out var totpValue);
                    if (key == totpValue)
                    {
                        FormsAuthentication.SetAuthCookie("eau", false);
                        ViewBag.Testkonsole = false;
                        return View();
                    }
                }
            }

            return View("Unauthorized");
        }

        public ActionResult About()
        {
            return View();
        }

        public ActionResult Unauthorized()
        {
            return View();
        }

        /// <summary>
        /// The page EAUdbController.OnException redirects a page request to, with the innermost
        /// exception message.
        /// </summary>
        public ActionResult Error(string error)
        {
            ViewBag.Error = error;
            return View();
        }

        /// <summary>
        /// Where EAUdbController.OnException redirects an AJAX request: the message as a JSON
        /// string with status 500, so the calling script can tell it from data and show it.
        /// </summary>
        public ActionResult ErrorAjax(string error)
        {
            Response.StatusCode = 500;
            // Stops IIS from replacing the JSON body with its own error page for the 500 response.
            Response.TrySkipIisCustomErrors = true;
            return Content(JsonConvert.SerializeObject(error), "application/json");
        }

        [AllowAnonymous]
        public ActionResult Version()
        {
            VersionView version = new VersionView
            {
                Version = Versioning.Version
            };

            return Content(JsonConvert.SerializeObject(version), "application/json");
        }
    }
}

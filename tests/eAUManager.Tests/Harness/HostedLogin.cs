using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using eAU_DbMgr.Database;
using eAU_Manager.Controllers;

namespace eAUManager.Tests.Harness
{
    /// <summary>
    /// The login request (Home/Index with a key) in an ASP.NET application domain of its own, as the site
    /// runs: FormsAuthentication writes its cookie to HttpContext.Current and reads its settings through
    /// System.Web's configuration, which under Mono takes over the configuration of the domain it runs in.
    /// </summary>
    public class HostedLogin : MarshalByRefObject
    {
        /// <summary>
        /// An application domain over a site folder whose bin/ is the tests' folder (a symbolic link), as
        /// System.Web loads a site's assemblies from its bin/ only.
        /// </summary>
        public static HostedLogin Create()
        {
            string tests = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string site = Path.Combine(Path.GetTempPath(), "eau-login-site-" + ((uint)tests.GetHashCode()).ToString("x8"));
            Directory.CreateDirectory(site);
            if (!Directory.Exists(Path.Combine(site, "bin")))
            {
                using (var link = System.Diagnostics.Process.Start("ln", "-sfn \"" + tests + "\" \"" + Path.Combine(site, "bin") + "\""))
                    link.WaitForExit();
            }
            return (HostedLogin)ApplicationHost.CreateApplicationHost(typeof(HostedLogin), "/", site);
        }

        public override object InitializeLifetimeService() => null;

        /// <summary>The view shown, the user the forms cookie signs in (or null), and ViewBag.Testkonsole.</summary>
        public string[] Login(string connectionString, string key)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            try
            {
                Reply reply = Site.Run(new HomeController(), "Index", "key=" + key, session: new eAUWebclient(connectionString), signedIn: false);
                HttpCookie cookie = HttpContext.Current.Response.Cookies.Get(FormsAuthentication.FormsCookieName);
                string user = string.IsNullOrEmpty(cookie?.Value) ? null : FormsAuthentication.Decrypt(cookie.Value).Name;
                return new[] { reply.View ?? reply.Redirect, user, Convert.ToString((object)reply.ViewBag.Testkonsole) };
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}

using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using eAU_DbMgr.Database;

namespace eAU_Manager
{
    /// <summary>
    /// The eAU Manager site (IIS site "eAUtimeCard"): the global filters and the routes at the start,
    /// and for every session the eAUWebclient under "eau", from which the controllers
    /// (EAUdbController.EAUdb) take their context of the eAU database. The login (Home/Index with
    /// the TOTP key) reads the database too, so the session holds it before anyone is signed in.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            EAUManagerApp.Start();
        }

        protected void Session_Start()
        {
            Session["eau"] = new eAUWebclient(EAUManagerApp.App.EAUConnectionString);
        }
    }
}

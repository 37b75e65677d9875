/*
 * Sets up MVC conventional routing, looking controllers up in the terminal controllers namespace.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Brabenia.TimeCard.TerminalServer
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps requests for .axd handlers away from MVC.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Example: "/Foo/Bar/5" gives controller Foo, action Bar and id 5, and an empty path
            // falls back to Home/Index.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "Brabenia.TimeCard.TerminalServer.Controllers.Terminal" }
            );
        }
    }
}

/*
 * The ASP.NET entry point, run once when the application domain starts. It registers areas, the
 * Web API configuration, the MVC filters and the MVC routes, in that order, and then sets
 * process-wide Json.NET defaults for JsonConvert calls that pass no settings.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using System.Web.Routing;

namespace Brabenia.TimeCard.TerminalServer
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            AreaRegistration.RegisterAllAreas();
            // Web API routes enter the route table before the MVC routes, so "api/..." paths reach
            // the Web API route first.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);            
            RouteConfig.RegisterRoutes(RouteTable.Routes);

            // Hack: Exclude next properties from all serialization
            Newtonsoft.Json.JsonConvert.DefaultSettings = () => new Newtonsoft.Json.JsonSerializerSettings
            {
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
            };

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string cToken = assembly.GetType().GUID.ToString();
            // Indexing [0] throws if the executing assembly carries no GuidAttribute, and that
            // aborts startup.
            System.Runtime.InteropServices.GuidAttribute attribute = (System.Runtime.InteropServices.GuidAttribute)assembly.GetCustomAttributes(
                typeof(System.Runtime.InteropServices.GuidAttribute), true)[0];
            string assemblyId = attribute.Value;
        }
    }
}

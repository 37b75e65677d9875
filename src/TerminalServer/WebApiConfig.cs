/*
 * Configures Web API at startup and records in a system state row whether the terminal server is
 * running. RecycleWatcher marks the row as running when it is registered and as not running when
 * the host stops it. Its static IsRecycling flag lets other code see that shutdown has begun.
 */
using Newtonsoft.Json;
using Brabenia.TimeCard.TerminalServer.Controllers.Terminal;
using System;
using System.Linq;
using System.Web;
using Brabenia.TimeCard.TerminalServer.Models;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Hosting;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.TcTerminalServer;

namespace Brabenia.TimeCard.TerminalServer
{
    public static class WebApiConfig
    {
        /// <summary>
        /// Kept in a static field so the watcher stays referenced for the life of the application
        /// domain.
        /// </summary>
        private static RecycleWatcher watcher;

        public static void Register(HttpConfiguration config)
        {           
            watcher = new RecycleWatcher();
            // Writes the running state to the database during configuration; a database failure
            // throws out of Register before formatters and routes are set.
            watcher.Register();
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new System.Net.Http.Headers.MediaTypeHeaderValue("application/json"));
            config.Formatters.Add(new BrowserJsonFormatter());
            // Attribute routes are mapped before the convention route below.
            config.MapHttpAttributeRoutes();
            // Turns on CORS support; cross-origin access then depends on EnableCors attributes on
            // controllers or actions.
            config.EnableCors();
            // Example: "api/Foo/Bar" selects controller Foo and action Bar; when the action
            // segment is omitted, Web API picks the action by HTTP verb.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}",
                defaults: new { action = RouteParameter.Optional}
            );
        }

        /// <summary>
        /// Hosting hook: once registered, the host calls Stop when the application domain shuts
        /// down or recycles.
        /// </summary>
        public class RecycleWatcher : IRegisteredObject
        {
            public static bool IsRecycling { get; private set; }

            public void Register()
            {
                IsRecycling = false;
                // Writes the isRunning argument as the row's BoolValue.
                SetCurrentReyclingState(true);
                // Without this registration the host never calls Stop, so the not-running state
                // would never be written.
                HostingEnvironment.RegisterObject(this);
            }

            public void Stop(bool immediate)
            {
                // Set before the write; the stored BoolValue becomes false when the host shuts
                // down.
                IsRecycling = true;
                SetCurrentReyclingState(false);
            }

            /// <summary>
            /// Upserts the one row keyed by ISRUNNINGKEYVALUE: it updates BoolValue and DateValue
            /// when the row exists, otherwise it inserts the row. SingleOrDefault throws if several
            /// rows share the key, and DateValue holds local server time.
            /// </summary>
            private void SetCurrentReyclingState(bool isRunning)
            {
                string keyValue = DatabaseKeys.tblSYSTEM_STATE_KEYS.ISRUNNINGKEYVALUE;
                // The context is disposed when the block ends, after the save.
                using (ContextTIMECARD entities = TerminalServerApp.Entities)
                {
                    tblSYSTEM_STATE state = entities.tblSYSTEM_STATE.SingleOrDefault(x => x.KeyValue == keyValue);
                    if (state != null)
                    {
                        state.BoolValue = isRunning;
                        state.DateValue = DateTime.Now;
                    }
                    else
                    {
                        entities.tblSYSTEM_STATE.Add(new tblSYSTEM_STATE
                        {
                            KeyValue = keyValue,
                            BoolValue = isRunning,
                            DateValue = DateTime.Now
                        });
                    }
                    entities.SaveChangesWithoutNotify();
                }
            }
        }
    }
}

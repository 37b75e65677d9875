/*
 * An action filter that times each Web API action with a stopwatch and logs the request URI with
 * the elapsed milliseconds. Timing runs only while Info logging is enabled, and slow calls or
 * Debug level decide what is logged.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Brabenia.TimeCard.TerminalServer.Filter
{
    public class PerformanceTestAttribute : ActionFilterAttribute
    {
        private readonly ILogger log = LogManager.GetLogger("PerformanceTestFilter");

        /// <summary>
        /// It stays null when Info was disabled at the start, which the null check in
        /// OnActionExecuted relies on.
        /// </summary>
        private Stopwatch stopWatch = null;

        public override void OnActionExecuting(HttpActionContext actionContext)
        {

            if (log.IsInfoEnabled)
            {
                stopWatch = Stopwatch.StartNew();
                stopWatch.Start();
            }
        }

        public override void OnActionExecuted(HttpActionExecutedContext filterContext)
        {
            if (log.IsInfoEnabled && stopWatch != null)
            {
                stopWatch.Stop();
                var time = stopWatch.ElapsedMilliseconds;
                // For example, a 30 ms call is logged only when Debug is enabled, while an 80 ms
                // call is always logged.
                if (time > 50 || log.IsDebugEnabled)
                {
                    log.Info(String.Format("Execution time {0} msec for {1}", time, filterContext.Request.RequestUri));
                }
            }

        }
    }
}

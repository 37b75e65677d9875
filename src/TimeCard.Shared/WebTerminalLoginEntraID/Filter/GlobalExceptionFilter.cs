/*
 * Logs every exception that reaches MVC exception filtering at fatal level through NLog; it
 * replaces the base error-view behaviour and never calls it.
 */
using NLog;
using System;
using System.Web.Mvc;

namespace WebTerminalLoginEntraID.Filter
{
    public class GlobalExceptionFilter : HandleErrorAttribute
    {
        public override void OnException(ExceptionContext filterContext)
        {
            NLog.ILoggerExtensions.Fatal(LogManager.GetCurrentClassLogger(), filterContext.Exception, new LogMessageGenerator(() => "GlobalExceptionFilter unhandled Exception:"));

            // Marking the exception handled stops ASP.NET from propagating it further.
            filterContext.ExceptionHandled = true;
        }
    }
}

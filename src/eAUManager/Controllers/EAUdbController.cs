/*
 * Base controller that gives actions a database context built from a client object stored in the
 * session under "eau". The context is created on first use of EAUdb, cached for the controller's
 * lifetime and disposed with the controller. Unhandled action exceptions are logged and turned
 * into a redirect to the Home controller's error page, which receives the innermost exception's
 * message.
 */
using DevExtreme.AspNet.Mvc;
using eAU_DbMgr;
using eAU_DbMgr.Database;
using eAU_Entity;
using Newtonsoft.Json;
using NLog;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Routing;

namespace eAU_Manager.Controllers
{
    public abstract class EAUdbController : Controller
    {
        /// <summary>
        /// Cached context. It is null until EAUdb is first read, and null again after DisposeCtx.
        /// </summary>
        private ContextEAU _ctx;
        /// <summary>
        /// Named after the concrete controller type. The null check in OnException lets logging be
        /// skipped when it is missing.
        /// </summary>
        protected readonly Common.Logging.ILog log;
        protected eAU_DbMgr.ContextEAU EAUdb
        {
            get
            {
                // A missing session entry throws. A probe context is then created and disposed at
                // once, only to confirm that CreateCtx returns non-null. A second context is then
                // created and cached, so each later read reuses it.
                if (_ctx == null)
                {
                    eAUWebclient eAUd = Session["eau"] as eAUWebclient;
                    if (eAUd == null)
                        throw new InvalidOperationException("eau is null");

                    using (var ctxTest = eAUd.CreateCtx())
                    {
                        if (ctxTest == null)
                        {
                            throw new InvalidOperationException("Fehler beim Ansprechen der Datenbank. Mögliche Gründe: Session ist nicht mehr gültig, timeCard Server wurde neu gestartet. Bitte alle Browser Fenster schließen und timeCard erneut öffnen.");
                        }
                    }

                    _ctx = (Session["eau"] as eAUWebclient).CreateCtx();
                }

                return _ctx;
            }
        }


        protected override void OnException(ExceptionContext filterContext)
        {
            if (filterContext.ExceptionHandled)
                return;//already handled

            try
            {
                if (log != null)
                {
                    log.Error(m => m(filterContext.Exception.Message));
                    log.Error(m => m(filterContext.Exception.StackTrace));
                }

                // Walk to the innermost exception so the error page shows the root cause, not a
                // wrapper's message.
                Exception e = filterContext.Exception;
                while (e.InnerException != null)
                    e = e.InnerException;

                string redirect = filterContext.HttpContext.Request.IsAjaxRequest()
                     ? "ErrorAjax"
                     : "Error";


                filterContext.Result = RedirectToAction(redirect, "Home", new RouteValueDictionary { { "Error", e.Message } });
                filterContext.ExceptionHandled = true;
                // Discards output the failed action already wrote, so only the redirect goes out.
                filterContext.HttpContext.Response.Clear();
            }
            catch (Exception)
            {
                //Ignore error here
            }

        }


        public EAUdbController()
        {
            this.log = Common.Logging.LogManager.GetLogger(this.GetType().Name);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The base class is disposed first, then the context. A later EAUdb read would create
            // a new context.
            this.DisposeCtx();
        }
        public void DisposeCtx()
        {
            if (this._ctx != null)
                this._ctx.Dispose();
            this._ctx = null;
        }
    }
}

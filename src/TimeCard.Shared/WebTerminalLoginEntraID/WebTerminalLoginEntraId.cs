/*
 * Hosts the web terminal application. The constructor publishes itself as the static instance,
 * then runs a one-row settings query against the base connection string and ignores any failure.
 * Callers then create short-lived database contexts through the two factory methods. Both
 * factories share that connection string and turn on lazy loading and proxy creation.
 */
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;

namespace WebTerminalLoginEntraID
{
    public class WebTerminalLoginEntraId : global::Brabenia.TimeCard.Core.Application
    {
        public static WebTerminalLoginEntraId App { get; private set; }
        #region Constructor
        public WebTerminalLoginEntraId() : base(typeof(WebTerminalLoginEntraId).Name)
        {
            // Every construction overwrites App, so the last instance created is the one exposed.
            App = this;
            InitDbConnection();
        }
        #endregion
        public override ApplicationProperties InitConfig()
        {
            try
            {
                Config = new ApplicationProperties();
                return Config;
            }
            catch (Exception)
            {
                // If the ApplicationProperties constructor throws, Config keeps its previous value
                // and null is returned.
                return null;
            }
        }

        public void InitDbConnection()
        {
            try
            {
                using (ContextTIMECARD contextTIMECARD = new ContextTIMECARD(base.ConnectionString, true))
                {
                    contextTIMECARD.LazyLoading = true;
                    // Proxy creation is off only for this check context; the factory contexts turn
                    // it on.
                    contextTIMECARD.ProxyCreation = false;
                    // ToList forces the query to execute for at most one row, so an unreachable
                    // database surfaces here and is swallowed without failing construction.
                    contextTIMECARD.tblSETTINGS.Take(1).ToList();
                }
            }
            catch (Exception)
            {
            }
        }

        // スレッドセーフでクエリを返す闘比を揃える為にインスタンス化クラスを作成する
        internal ContextTIMECARD CreateCtx()
        {
            try
            {
                // Each call returns a new context that the caller owns and must dispose.
                ContextTIMECARD ctx = new ContextTIMECARD(base.ConnectionString, true);
                ctx.LazyLoading = true;
                ctx.ProxyCreation = true;
                return ctx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // スレッドセーフでクエリを返す闘比を揃える為にインスタンス化クラスを作成する
        internal CtxTcPublic CreatePublicCtx()
        {
            try
            {
                // Set up the same way as CreateCtx, but for the CtxTcPublic context type.
                CtxTcPublic ctx = new CtxTcPublic(base.ConnectionString, true);
                ctx.LazyLoading = true;
                ctx.ProxyCreation = true;
                return ctx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

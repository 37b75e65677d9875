/*
 * Runs a real controller in-process against hand-built request, response and session objects, so
 * tests can check what MVC would have sent back. Run parses the query and form strings, builds a
 * FakeContext, puts the session value in place, fills the route values and calls
 * IController.Execute. Execute then drives the filters, model binding, the action and its result
 * into FakeResponse. The static constructor registers the site's routes and swaps every view
 * engine for RecordingViewEngine once, before the first Run. Rendering a view therefore stores its
 * name and model in HttpContext.Items instead of producing markup, and Reply reads those back from
 * the same context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using eAU_DbMgr.Database;

namespace eAUManager.Tests.Harness
{
    /// <summary>
    /// Runs a request through an eAU Manager controller as MVC does (IController.Execute: authorization
    /// and exception filters, model binding from the query and the form, the action, its result) over a
    /// fake HttpContextBase, with the site's routes and a view engine that records which view was chosen.
    /// </summary>
    public static class Site
    {
        static Site()
        {
            // The static constructor runs a single time, so the routes are added once however many
            // requests the tests make. URL generation in the controllers, such as redirects,
            // depends on them.
            eAU_Manager.RouteConfig.RegisterRoutes(RouteTable.Routes);
            // Clearing first means no other engine is asked, so every view lookup lands in
            // RecordingViewEngine and succeeds.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new RecordingViewEngine());
        }

        /// <summary>
        /// One request. session: the eAUWebclient under "eau" (null: none); signedIn: the forms user "eau".
        /// </summary>
        public static Reply Run(Controller controller, string action, string query = null, string form = null,
            eAUWebclient session = null, bool signedIn = true, bool ajax = false, object id = null, string verb = null,
            bool antiForgery = true)
        {
            // Without antiForgery the token check of the posting forms is left out (it needs a real
            // HttpContext.Current); every other filter stays.
            if (!antiForgery)
                controller.ActionInvoker = new WithoutAntiForgery();
            // The verb defaults to POST when a form is given and GET otherwise. For example,
            // Run(c, "Save", form: "a=1") arrives as a POST whose Form holds a=1.
            var context = new FakeContext(verb ?? (form != null ? "POST" : "GET"), Parse(query), Parse(form), ajax, signedIn);
            if (session != null)
                context.FakeSession["eau"] = session;

            var route = new RouteData();
            // MVC reads the controller name from the route, and the recorded view name is built
            // from it too. The type name minus "Controller" gives it, so SETTINGSController
            // becomes SETTINGS.
            route.Values["controller"] = controller.GetType().Name.Replace("Controller", "");
            route.Values["action"] = action;
            if (id != null)
                route.Values["id"] = id;

            // Reply keeps only references to the controller and the context, so its properties
            // read whatever state the request left behind once Execute returns.
            var reply = new Reply { Controller = controller, Context = context };
            // The controller is disposed after Execute, and Reply.ViewBag is still read from this
            // same instance afterwards.
            using (controller)
            {
                ((IController)controller).Execute(new RequestContext(context, route));
            }
            return reply;
        }

        /// <summary>
        /// Turns a query-style string into a collection. Null or empty input gives an empty
        /// collection, never null, so FakeRequest can index query and form without checks. A
        /// repeated key keeps all its values under one name.
        /// </summary>
        private static NameValueCollection Parse(string pairs)
        {
            var values = new NameValueCollection();
            if (string.IsNullOrEmpty(pairs))
                return values;
            foreach (string pair in pairs.Split('&'))
            {
                int eq = pair.IndexOf('=');
                // A pair without '=' becomes a key with an empty value. Only the value has '+'
                // turned into a space, and this happens before unescaping:
                // "Error=Die+Datenbank+fehlt" yields "Die Datenbank fehlt", while "a%2Bb" still
                // yields "a+b".
                values.Add(Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')));
            }
            return values;
        }
    }

    /// <summary>
    /// An action invoker that takes the filters MVC would run and removes each
    /// ValidateAntiForgeryTokenAttribute from the authorization filters. The other authorization,
    /// action, result and exception filters are left as they were.
    /// </summary>
    class WithoutAntiForgery : ControllerActionInvoker
    {
        protected override FilterInfo GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            FilterInfo filters = base.GetFilters(controllerContext, actionDescriptor);
            // ToList copies the matches first, because removing from AuthorizationFilters while
            // enumerating it would throw.
            foreach (IAuthorizationFilter filter in filters.AuthorizationFilters.OfType<ValidateAntiForgeryTokenAttribute>().ToList())
                filters.AuthorizationFilters.Remove(filter);
            return filters;
        }
    }

    /// <summary>What the response holds after the request.</summary>
    public class Reply
    {
        public Controller Controller;
        public FakeContext Context;

        /// <summary>
        /// This is 200 unless the action, a filter or a redirect changed it, because FakeResponse
        /// starts at 200.
        /// </summary>
        public int Status => Context.FakeResponse.StatusCode;
        /// <summary>
        /// Everything written to the response: "view Home/About" for a rendered view, or the
        /// serialized text of a JSON result.
        /// </summary>
        public string Body => Context.FakeResponse.Output.ToString();
        public string ContentType => Context.FakeResponse.ContentType;
        public string Redirect => Context.FakeResponse.RedirectLocation;
        /// <summary>
        /// View and Model stay null when no view was rendered, for example after a redirect or a
        /// JSON result, since only RecordedView.Render sets these items.
        /// </summary>
        public string View => Context.Items["view"] as string;
        public object Model => Context.Items["model"];
        /// <summary>
        /// Because this is dynamic, tests cast each value they read, as in
        /// (string)reply.ViewBag.PageName.
        /// </summary>
        public dynamic ViewBag => Controller.ViewBag;
    }

    /// <summary>
    /// Finds every requested view, partial or full, and answers with a RecordedView; the master
    /// name and the cache flag are ignored.
    /// </summary>
    class RecordingViewEngine : IViewEngine
    {
        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache) => Find(controllerContext, partialViewName);

        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache) => Find(controllerContext, viewName);

        private ViewEngineResult Find(ControllerContext controllerContext, string viewName)
        {
            // The name joins the route's controller value and the view name MVC resolved, so
            // "Home" and "About" give "Home/About". A missing controller value makes
            // GetRequiredString throw.
            return new ViewEngineResult(new RecordedView(controllerContext.RouteData.GetRequiredString("controller") + "/" + viewName), this);
        }

        public void ReleaseView(ControllerContext controllerContext, IView view)
        {
        }

        class RecordedView : IView
        {
            private readonly string name;

            public RecordedView(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Stores the view name and model where Reply.View and Reply.Model read them, and
            /// writes "view " plus the name so Body is not empty. A second render in the same
            /// request, such as a partial, overwrites both items, so the last render wins.
            /// </summary>
            public void Render(ViewContext viewContext, TextWriter writer)
            {
                viewContext.HttpContext.Items["view"] = name;
                viewContext.HttpContext.Items["model"] = viewContext.ViewData.Model;
                writer.Write("view " + name);
            }
        }
    }

    /// <summary>
    /// The public Fake* fields let Run and the tests reach the concrete fakes, while MVC sees only
    /// the overridden base properties.
    /// </summary>
    public class FakeContext : HttpContextBase
    {
        public readonly FakeRequest FakeRequest;
        public readonly FakeResponse FakeResponse = new FakeResponse();
        public readonly FakeSession FakeSession = new FakeSession();
        private readonly Hashtable items = new Hashtable();
        private IPrincipal user;

        public FakeContext(string verb, NameValueCollection query, NameValueCollection form, bool ajax, bool signedIn)
        {
            FakeRequest = new FakeRequest(verb, query, form, ajax, signedIn);
            // Signed in gives a Forms identity named "eau". Signed out gives an empty name, which
            // GenericIdentity reports as not authenticated, so authorization filters treat the
            // request as anonymous.
            user = new GenericPrincipal(new GenericIdentity(signedIn ? "eau" : "", signedIn ? "Forms" : ""), new string[0]);
        }

        public override HttpRequestBase Request => FakeRequest;
        public override HttpResponseBase Response => FakeResponse;
        public override HttpSessionStateBase Session => FakeSession;
        public override IDictionary Items => items;
        /// <summary>
        /// The setter lets filters or actions replace the principal for the rest of the request.
        /// </summary>
        public override IPrincipal User { get => user; set => user = value; }
        public override object GetService(Type serviceType) => null;
    }

    /// <summary>
    /// Answers from the parsed query and form, an optional Ajax header and fixed root-path values.
    /// This is what routing, model binding and IsAjaxRequest read.
    /// </summary>
    public class FakeRequest : HttpRequestBase
    {
        private readonly string verb;
        private readonly NameValueCollection query;
        private readonly NameValueCollection form;
        private readonly NameValueCollection headers = new NameValueCollection();
        private readonly bool signedIn;

        public FakeRequest(string verb, NameValueCollection query, NameValueCollection form, bool ajax, bool signedIn)
        {
            this.verb = verb;
            this.query = query;
            this.form = form;
            this.signedIn = signedIn;
            // IsAjaxRequest looks for this header value, so ajax: true is what makes a request
            // count as Ajax.
            if (ajax)
                headers["X-Requested-With"] = "XMLHttpRequest";
        }

        public override string HttpMethod => verb;
        /// <summary>
        /// Writes are ignored, so the verb chosen in Run holds for the whole request.
        /// </summary>
        public override string RequestType { get => verb; set { } }
        public override NameValueCollection QueryString => query;
        public override NameValueCollection Form => form;
        public override NameValueCollection Headers => headers;
        public override NameValueCollection ServerVariables => new NameValueCollection();
        /// <summary>
        /// Builds a fresh collection on each read, with the query first and then the form; a key
        /// present in both lists both values.
        /// </summary>
        public override NameValueCollection Params => new NameValueCollection { query, form };
        /// <summary>
        /// Looks in the query first, then the form, then the headers. With query "a=1" and form
        /// "a=2", this["a"] is "1".
        /// </summary>
        public override string this[string key] => query[key] ?? form[key] ?? headers[key];
        public override bool IsAuthenticated => signedIn;
        /// <summary>
        /// The request always sits at the application root, so app-relative paths and generated
        /// URLs start from "/".
        /// </summary>
        public override string ApplicationPath => "/";
        public override string AppRelativeCurrentExecutionFilePath => "~/";
        public override string PathInfo => "";
        public override string RawUrl => "/";
        public override Uri Url => new Uri("http://127.0.0.1/");
        /// <summary>
        /// Reports the URL-encoded form type only when the form has fields, and an empty type
        /// otherwise; writes are ignored.
        /// </summary>
        public override string ContentType { get => form.Count > 0 ? "application/x-www-form-urlencoded" : ""; set { } }
        /// <summary>
        /// Every read gets a new, empty body stream.
        /// </summary>
        public override Stream InputStream => new MemoryStream();
        public override HttpCookieCollection Cookies { get; } = new HttpCookieCollection();
        public override HttpFileCollectionBase Files => new FakeFiles();
        /// <summary>
        /// Reads that skip request validation get the same query, form, headers and cookies through
        /// this wrapper, so both kinds of read agree.
        /// </summary>
        public override UnvalidatedRequestValuesBase Unvalidated => new FakeUnvalidated(this);
        /// <summary>
        /// There is nothing to do here, so no input is ever refused by request validation.
        /// </summary>
        public override void ValidateInput()
        {
        }

        /// <summary>
        /// No uploads: the count is zero and any name yields an empty list.
        /// </summary>
        class FakeFiles : HttpFileCollectionBase
        {
            public override int Count => 0;
            public override string[] AllKeys => new string[0];
            public override IList<HttpPostedFileBase> GetMultiple(string name) => new HttpPostedFileBase[0];
        }

        class FakeUnvalidated : UnvalidatedRequestValuesBase
        {
            private readonly FakeRequest request;

            public FakeUnvalidated(FakeRequest request)
            {
                this.request = request;
            }

            public override NameValueCollection Form => request.form;
            public override NameValueCollection QueryString => request.query;
            public override NameValueCollection Headers => request.headers;
            public override HttpCookieCollection Cookies => request.Cookies;
            public override string this[string field] => request[field];
        }
    }

    /// <summary>
    /// Keeps the status, content type, redirect and written text in memory. Header calls are
    /// accepted and dropped.
    /// </summary>
    public class FakeResponse : HttpResponseBase
    {
        private readonly StringWriter output = new StringWriter();
        private readonly FakeCache cache = new FakeCache();

        public override int StatusCode { get; set; } = 200;
        public override string StatusDescription { get; set; }
        public override string ContentType { get; set; }
        public override Encoding ContentEncoding { get; set; } = Encoding.UTF8;
        public override string RedirectLocation { get; set; }
        public override bool SuppressFormsAuthenticationRedirect { get; set; }
        public override bool TrySkipIisCustomErrors { get; set; }
        /// <summary>
        /// The setter is ignored so the buffer Reply.Body reads is never swapped out.
        /// </summary>
        public override TextWriter Output { get => output; set { } }
        public override HttpCookieCollection Cookies { get; } = new HttpCookieCollection();
        public override HttpCachePolicyBase Cache => cache;
        /// <summary>
        /// A redirect is detected only by RedirectLocation having been set.
        /// </summary>
        public override bool IsRequestBeingRedirected => RedirectLocation != null;
        public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
        public override void Write(string s) => output.Write(s);
        public override void Write(char ch) => output.Write(ch);
        public override void Write(object obj) => output.Write(obj);
        /// <summary>
        /// Empties the buffer in place, so the StringWriter stays the same object Reply reads.
        /// </summary>
        public override void Clear() => output.GetStringBuilder().Clear();
        public override void ClearContent() => Clear();
        public override void ClearHeaders() { }
        public override void AppendHeader(string name, string value) { }
        public override void AddHeader(string name, string value) { }

        /// <summary>
        /// Records 302 and the location and returns, whatever endResponse says; nothing is written
        /// to the body.
        /// </summary>
        public override void Redirect(string url, bool endResponse)
        {
            StatusCode = 302;
            RedirectLocation = url;
        }

        public override void Redirect(string url) => Redirect(url, true);

        /// <summary>
        /// Swallows cache-policy calls, such as those AuthorizeAttribute makes for an authorized
        /// request, and records none of them.
        /// </summary>
        class FakeCache : HttpCachePolicyBase
        {
            public override void SetProxyMaxAge(TimeSpan delta) { }
            public override void AddValidationCallback(HttpCacheValidateHandler handler, object data) { }
            public override void SetCacheability(HttpCacheability cacheability) { }
            public override void SetNoStore() { }
        }
    }

    public class FakeSession : HttpSessionStateBase
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public override object this[string name]
        {
            // A missing name reads as null rather than throwing; setting a name replaces any
            // earlier value.
            get => values.TryGetValue(name, out object value) ? value : null;
            set => values[name] = value;
        }

        public override void Remove(string name) => values.Remove(name);
        public override int Count => values.Count;
        public override NameObjectCollectionBase.KeysCollection Keys => new NameValueCollection().Keys;
        /// <summary>
        /// A fixed ID, the same for every request.
        /// </summary>
        public override string SessionID => "test";
    }
}
